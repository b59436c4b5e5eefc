/*
 * Shop page for one gun class. The caller sets currentGunClass before Show, which starts at that
 * class's Index. The next and back buttons step through Items, and ShowGun redraws the page each
 * time: it selects a bought gun, fills texts and buttons, and swaps the 3D model under gunPoint.
 * Buying and upgrading take two steps. The Btn methods check lock and coins and open a
 * confirmation popup. The Accept methods make the purchase and take the coins. Stat bars show each
 * gun's values as a fraction of the class-wide maximum.
 */
using UnityEngine;
using UnityEngine.UI;

public class Menu_GunShop : MonoBehaviourUI
{
    /// <summary>
    /// Public static field set in Awake. The Instance property returns the same value.
    /// </summary>
    public static Menu_GunShop m_instance;

    /// <summary>
    /// Must be set before Show, which reads its Index.
    /// </summary>
    [HideInInspector] public DatabaseManager.GunClass currentGunClass;

    [SerializeField] Image imageGun;
    [SerializeField] Text TxtGunName;
    [SerializeField] Text TxtGunClass;
    [SerializeField] Text TxtGunUpgradeLevel;
    [SerializeField] GameObject gunNextButton;
    [SerializeField] GameObject gunPrevButton;
    [SerializeField] GameObject LockIcon;
    [SerializeField] GameObject buttonBuy;
    [SerializeField] Text TxtPrice;
    [SerializeField] GameObject buttonUpgrade;
    [SerializeField] Text TxtUpgrade;
    [SerializeField] Text TxtUpgradePrice;
    [SerializeField] Button buttonBackPage;

    [Space(10)]
    [SerializeField] Transform gunPoint;
    /// <summary>
    /// The model currently shown. ShowGun destroys it and makes a new one each time.
    /// </summary>
    GameObject gunInStage;

    [Separator("Gun Infos")]
    [SerializeField] GunInfo infoPower;
    [SerializeField] GunInfo infoRate;
    [SerializeField] GunInfo infoMagazine;
    [SerializeField] GunInfo infoReload;
    [SerializeField] GunInfo infoAccuracy;

    /// <summary>
    /// Index into currentGunClass.Items, kept between 0 and the last index by the next and back
    /// buttons.
    /// </summary>
    int currentGun;

    [System.Serializable]
    public class GunInfo
    {
        public Text title;
        public Slider slider;
        public Text txtValue;

        public void Set(float value, float maxValue)
        {
            // The bar shows value over maxValue, so 30 of 50 fills 0.6. The text is rounded to one
            // decimal, so 12.345 shows as 12.3.
            slider.value = value / maxValue;
            txtValue.text = (Mathf.Round(value * 10.0f) / 10.0f).ToString();
        }
    }

    public static Menu_GunShop Instance
    {
        get
        {
            return m_instance;
        }
    }

    private void Awake()
    {
        m_instance = this;
    }

    void Start()
    {
        // The back button returns to the armory page.
        buttonBackPage.onClick.AddListener(UIManager.Instance.OpenPageArmory);
        UIHelper.Instance.buttonBack.SetText(buttonBackPage.GetComponentInChildren<Text>(), false);
        UIHelper.Instance.titleGunInfoPower.SetText(infoPower.title, false);
        UIHelper.Instance.titleGunInfoRate.SetText(infoRate.title, false);
        UIHelper.Instance.titleGunInfoMagazine.SetText(infoMagazine.title, false);
        UIHelper.Instance.titleGunInfoReload.SetText(infoReload.title, false);
        UIHelper.Instance.titleGunInfoAccuracy.SetText(infoAccuracy.title, false);
    }

    public override void Show()
    {
        base.Show();
        UIManager.Instance.StageGun.SetActive(true);
        // Opens on the class's Index, the gun selected last time.
        currentGun = currentGunClass.Index;
        ShowGun();
        AnalyticsManager.Instance.EventOpeningPage("GunShop");
    }

    public override void Hide()
    {
        base.Hide();
        UIManager.Instance.StageGun.SetActive(false);
    }

    public void BtnNextGun()
    {
        AudioManager.Instance.SFX.PlayChangeItemButtom();
        // The click sound plays even at the last gun, where nothing changes.
        if (currentGun >= currentGunClass.Items.Length - 1)
        {
            return;
        }
        currentGun++;
        ShowGun();
    }

    public void BtnBackGun()
    {
        AudioManager.Instance.SFX.PlayChangeItemButtom();
        if (currentGun <= 0)
        {
            return;
        }
        currentGun--;
        ShowGun();
    }

    public void BtnBuyGun()
    {
        DatabaseManager.GunClass.ItemClass gun = currentGunClass.Items[currentGun];
        // A locked gun shows how many stars unlock it, and buying stops there.
        if (!gun.unlockedItem)
        {
            AudioManager.Instance.SFX.PlayLockItem();
            UIHelper.Instance.ShowPopNeedMoreStar(gun.unlockStars);
            return;
        }
        AudioManager.Instance.SFX.PlayBuyItem();
        // Coins are checked here, before the confirmation popup. AcceptGunPurchase takes the price
        // without checking again.
        if (DatabaseManager.Instance.CurrencyProfile.Coin.Value < gun.GetPrice)
        {
            UIHelper.Instance.ShowPopUpNoMony();
            return;
        }
        UIHelper.Instance.ShowPopUpAcceptBuyGun(StringHelpers.MoneyFormat(gun.GetPrice));
    }

    public void AcceptGunPurchase()
    {
        DatabaseManager.GunClass.ItemClass gun = currentGunClass.Items[currentGun];
        gun.Purchase();
        // A negative amount is recorded as coins spent on a gun.
        DatabaseManager.Instance.CurrencyProfile.Coin.AddValue(-gun.GetPrice, AnalyticsManager.ResourceItems.Gun, AnalyticsManager.ResourceID.Gun);
        ShowGun();
    }

    public void BtnUpgradeGun()
    {
        DatabaseManager.GunClass.ItemClass gun = currentGunClass.Items[currentGun];
        if (!gun.HaveUpgrade)
        {
            AudioManager.Instance.SFX.PlayFullItemButtom();
            return;
        }
        if (DatabaseManager.Instance.CurrencyProfile.Coin.Value < gun.NextUpgradePrice)
        {
            UIHelper.Instance.ShowPopUpNoMony();
            return;
        }
        // Previews the after-upgrade stats while the popup is open. CancelUpgrade puts the current
        // values back.
        ShowGunInfos(true);
        UIHelper.Instance.ShowPopUpGunUpgrade(StringHelpers.MoneyFormat(gun.NextUpgradePrice));
    }

    public void AcceptUpgradePurchase()
    {
        DatabaseManager.GunClass.ItemClass gun = currentGunClass.Items[currentGun];
        // Captured before UpgradePurchase, so the amount taken matches the price shown, whatever
        // NextUpgradePrice returns afterward. Coins are taken only when the upgrade succeeds.
        int price = gun.NextUpgradePrice;
        if (gun.UpgradePurchase())
        {
            DatabaseManager.Instance.CurrencyProfile.Coin.AddValue(-price, AnalyticsManager.ResourceItems.Gun, AnalyticsManager.ResourceID.GunUpgrade);
            AudioManager.Instance.SFX.PlayAddValueButtom();
        }
        ShowGun();
    }

    public void CancelUpgrade()
    {
        ShowGunInfos(false);
    }

    void ShowGun()
    {
        DatabaseManager.GunClass.ItemClass gun = currentGunClass.Items[currentGun];
        if (gun.bought)
        {
            // Viewing a bought gun selects it, so just browsing changes the equipped gun and the
            // next Show's starting index.
            currentGunClass.Select(currentGun);
        }
        // Arrows hide at the ends of the list.
        gunNextButton.SetActive(currentGun < currentGunClass.Items.Length - 1);
        gunPrevButton.SetActive(currentGun > 0);
        imageGun.sprite = gun.UiIcon;
        TxtGunName.text = gun.GetName;
        TxtGunClass.text = string.Format(UIHelper.Instance.titleGunClass.GetText(), gun.ClassLevel);
        // upgradeLevel counts from 0, so it is shown from 1.
        TxtGunUpgradeLevel.text = string.Format(UIHelper.Instance.titleGunLevel.GetText(), gun.upgradeLevel + 1);
        LockIcon.SetActive(!gun.unlockedItem);
        buttonBuy.SetActive(!gun.bought);
        TxtPrice.text = StringHelpers.MoneyFormat(gun.GetPrice);
        buttonUpgrade.SetActive(gun.bought);
        TxtUpgrade.text = gun.HaveUpgrade ? UIHelper.Instance.textUpgrade.GetText() : UIHelper.Instance.textFullUpgrade.GetText();
        // A fully upgraded gun shows no price.
        TxtUpgradePrice.text = gun.HaveUpgrade ? StringHelpers.MoneyFormat(gun.NextUpgradePrice) : "";
        ShowGunInfos(false);

        Destroy(gunInStage);
        // The new model is placed as a child of gunPoint.
        gunInStage = Instantiate(currentGunClass.GetUIGunPrefab(currentGun), gunPoint);
    }

    void ShowGunInfos(bool upgrade)
    {
        DatabaseManager.GunClass.ItemClass gun = currentGunClass.Items[currentGun];
        // Each bar shows either the current value or the after-upgrade value, against the same
        // class-wide maximum so guns compare on one scale.
        infoPower.Set(upgrade ? gun.TargetBulletPower : gun.BulletPower, currentGunClass.GeneralMaxValuePower);
        infoRate.Set(upgrade ? gun.targetSpeedShot : gun.SpeedShot, currentGunClass.GeneralMaxValueShotRate);
        infoMagazine.Set(upgrade ? gun.TargetMagazineSize : gun.MagazineSize, currentGunClass.GeneralMaxValueMagazinSize);
        infoReload.Set(upgrade ? gun.TargetReloadTime : gun.ReloadTime, currentGunClass.GeneralMaxValueReloadSpeed);
        infoAccuracy.Set(upgrade ? gun.TargetAccuracy : gun.Accuracy, currentGunClass.GeneralMaxValueAccuracy);
    }
}
