/*
 * Runs the shop page, which shows one of three tab pages (coins, medals, power-ups) chosen by
 * shopType and refreshes each item after IAPManager's SkuCkeck calls back. Tab buttons set
 * shopType and call Show again, which hides all three roots and activates the chosen one. Show and
 * Hide also report the page opening and the time spent in it to AnalyticsManager. A free-coin
 * panel grants a one-time coin reward per social link, recorded with a PlayerPrefs key.
 */
using System.Collections;
using UnityEngine.UI;
using UnityEngine;
using System;
using System.Collections.Generic;
public class Menu_Shop : MonoBehaviourUI
{
    public static Menu_Shop m_instance;

    public static Menu_Shop Instance { get { return m_instance; } }

    public ShopType shopType;

    /// <summary>
    /// Coins granted once per social link, with the message shown as given.
    /// </summary>
    [SerializeField] int rewardCoin = 100;
    [SerializeField] string rewardCoinMessage = "Congratulations, you give ";

    [SerializeField] Pages PowerupPage;
    [SerializeField] Pages MedalPage;
    [SerializeField] Pages CoinPage;

    [SerializeField] Button BtnCoinPage;
    [SerializeField] Button BtnMedalPage;
    [SerializeField] Button BtnPowerUpPage;
    [SerializeField] Button buttonBackPage;

    private void btnCoinPage()
    {
        shopType = ShopType.Coin;
        Show();
    }

    private void btnMedalPage()
    {
        shopType = ShopType.Medal;
        Show();
    }

    private void btnPowerUpPage()
    {
        shopType = ShopType.PowerUp;
        Show();
    }

    /// <summary>
    /// Set only when the page opens from hidden, so switching tabs does not restart the timer.
    /// </summary>
    private float timeEnteredPage;

    private void Awake()
    {
        m_instance = this;
    }

    #region Free Coin Page

    [Separator("Free Coin")]
    [SerializeField] Animator freeCoinPanel;
    [SerializeField] Button freeCoinBtnl;

    [SerializeField] string telegramURL;
    /// <summary>
    /// Only the key's presence marks the reward as paid; the stored value is never read.
    /// </summary>
    private const string telegramFreeCoinPaidKEY = "TelegramFreeCoinPaid";

    [SerializeField] string instagramURL;
    private const string instagramFreeCoinPaidKEY = "InstagramFreeCoinPaid";

    #endregion

    private bool loadedOnlinePrice;

    private void Start()
    {
        BtnCoinPage.onClick.AddListener(delegate { btnCoinPage(); });
        BtnMedalPage.onClick.AddListener(delegate { btnMedalPage(); });
        BtnPowerUpPage.onClick.AddListener(delegate { btnPowerUpPage(); });
        UIHelper.Instance.buttonBack.SetText(buttonBackPage.GetComponentInChildren<Text>());
        buttonBackPage.onClick.AddListener(UIManager.Instance.BackPage);
    }

    /// <summary>
    /// Only records the type; a following Show picks the page from it.
    /// </summary>
    public void SetType(ShopType type)
    {
        shopType = type;
    }

    public override void Show()
    {
        // Read before base.Show runs, so it reflects the state from before this call.
        bool opened = !show;
        base.Show();
        // InitItems runs in the callback, whenever IAPManager calls back, independent of the page
        // switch below.
        IAPManager.Instance.SkuCkeck(()=>
        {
            InitItems();
         });

        // All roots go off first so only the chosen one stays active; a type not listed leaves
        // none visible.
        CoinPage.Root.SetActive(false);
        MedalPage.Root.SetActive(false);
        PowerupPage.Root.SetActive(false);
        switch (shopType)
        {
            case ShopType.Coin:
                CoinPage.Root.SetActive(true);
                break;
            case ShopType.Medal:
                MedalPage.Root.SetActive(true);
                break;
            case ShopType.PowerUp:
                PowerupPage.Root.SetActive(true);
                break;
            default:
                break;
        }

        if (opened)
        {
            timeEnteredPage = Time.time;
            AnalyticsManager.Instance.EventOpeningPage("Shop");
        }
    }
    public override void Hide()
    {
        base.Hide();

        // Time spent is measured from the last opening: entered at 12.0 s and hidden at 47.5 s
        // reports 35.5.
        AnalyticsManager.Instance.EventOpenShopSpendTime(Time.time - timeEnteredPage);
    }

    private void InitItems()
    {
        foreach (var item in CoinPage.shopItems)
        {
            item.Init();
        }

        foreach (var item in MedalPage.shopItems)
        {
            item.Init();
        }

        foreach (var item in PowerupPage.shopItems)
        {
            item.Init();
        }
    }

    public void PurchaseDone()
    {
        Menu_Header.Instance.Show();
    }

    #region FreeCoin

    public void ShowFreeCoin()
    {
        freeCoinPanel.gameObject.SetActive(true);
        // Interactable state is taken from TapsellManager when the panel opens and is not
        // refreshed while it stays open.
        freeCoinBtnl.interactable = TapsellManager.Instance.allowToPlay;
    }

    IEnumerator HideFreeCoin()
    {
        freeCoinPanel.Play("Hide");
        // Real time, so the wait completes even when Time.timeScale is 0.
        yield return new WaitForSecondsRealtime(animationDuration);
        freeCoinPanel.gameObject.SetActive(false);
    }

    public void OpenTelegram()
    {
        // The link opens on every call, but the reward is granted only while the PlayerPrefs key
        // is absent; telegramURL supplies the path after the t.me host.
        Application.OpenURL("https://t.me/" + telegramURL);
        if (PlayerPrefs.HasKey(telegramFreeCoinPaidKEY))
        {
            return;
        }
        PopUpController.Show(rewardCoinMessage);
        DatabaseManager.Instance.CurrencyProfile.Coin.AddValue(rewardCoin, AnalyticsManager.ResourceItems.Profile, AnalyticsManager.ResourceID.Social);
        // SetInt creates the key that blocks later rewards, and Save writes it out at once so it
        // survives the app closing.
        PlayerPrefs.SetInt(telegramFreeCoinPaidKEY, 0);
        PlayerPrefs.Save();
    }

    public void OpenInstagram()
    {
        // Uses the Instagram app's URI scheme with the configured user name rather than a web
        // address.
        Application.OpenURL("instagram://user?username=" + instagramURL);
        if (PlayerPrefs.HasKey(instagramFreeCoinPaidKEY))
        {
            return;
        }
        PopUpController.Show(rewardCoinMessage);
        DatabaseManager.Instance.CurrencyProfile.Coin.AddValue(rewardCoin, AnalyticsManager.ResourceItems.Profile, AnalyticsManager.ResourceID.Social);
        PlayerPrefs.SetInt(instagramFreeCoinPaidKEY, 0);
        PlayerPrefs.Save();
    }

    #endregion

    void LoadProductsPrice()
    {
        // Without an IAPManager nothing is refreshed.
        if (IAPManager.Instance == null)
        {
            return;
        }
        string[] skus = new string[IAPManager.Instance.Products.Length];
        for (int i = 0; i < IAPManager.Instance.Products.Length; i++)
        {
            skus[i] = IAPManager.Instance.Products[i].productId;
        }
        IAPManager.Instance.SkuCkeck(InitItems);
    }

    void SetProductsIAP(List<BazaarPlugin.BazaarSkuInfo> skus)
    {

    }

    [Serializable]
    public struct Pages
    {
        public GameObject Root;
        public UIShopItem[] shopItems;

    }

    public enum ShopType { Coin, Medal, PowerUp }
}
