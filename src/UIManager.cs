/*
 * Switches between the menu and the in-game HUD, and navigates menu pages. Each Open method moves
 * CurrentPage into LastPage, sets the new page, hides the old one through HideLastPage, shows the
 * new one and toggles the 3D main-menu scene. BackPage swaps the two fields, so back goes only one
 * step, and repeated backs alternate between two pages. Start needs the DatabaseManager,
 * Menu_Header and Menu_Main instances to exist. Escape opens the exit popup only while InGame is
 * false.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// User interface manager.
/// </summary>

public sealed class UIManager : MonoBehaviour
{
    private static UIManager m_instance;
    public static bool InGame;
    public static UIManager Instance => m_instance;

    public GameObject MenuRoot;
    public GameObject hudRoot;
    public GameObject Header;
    public GameObject Stage;
    public GameObject StageGun;
    public Transform MainMenu3DLocationParent;

    private GameObject NowMainMenu3DObject;

    void Awake()
    {
        m_instance = this;
        // CurrentPage is still null here, so LastPage starts null. HideLastPage skips null, so the
        // first OpenPageMainMenu hides nothing.
        LastPage = CurrentPage;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    DatabaseManager databaseManager;
    void Start()
    {
        // Cached in Start rather than Awake, so DatabaseManager.Instance is read after scene
        // Awakes have run. ShowMenu depends on this field.
        databaseManager = DatabaseManager.Instance;
        ShowMenu();
        Menu_Header.Instance.Show();
        OpenPageMainMenu();
    }

    private void Update()
    {
        if (!InGame && Input.GetKeyDown(KeyCode.Escape))
            UIHelper.Instance.ShowPopUpExitGame();
    }

    #region Menu Show And Hide
    /// <summary>
    /// Shows the menu.
    /// </summary>
    public void ShowMenu()
    {
        InGame = false;
        MenuRoot.SetActive(true);
        Header.SetActive(true);
        hudRoot.SetActive(false);
        Stage.SetActive(true);
        AudioManager.Instance.ChangeMusic(AudioManager.Instance.Music.MainMenu);
        // An existing 3D location is reactivated and reused. Otherwise one is built from a random
        // chapter. The int Random.Range excludes its maximum, so three chapters give index 0, 1 or
        // 2.
        if(NowMainMenu3DObject)
        {
            NowMainMenu3DObject.SetActive(true);
            return;
        }

        int chapterIndex = UnityEngine.Random.Range(0, databaseManager.Chapters.Items.Length);

        GameObject locPrefab = databaseManager.Chapters.Items[chapterIndex].MainMenu3DLocation;
        // A chapter without a prefab leaves NowMainMenu3DObject null. ActivateLocation then does
        // nothing, and the next ShowMenu draws again.
        if (locPrefab)
        {
            NowMainMenu3DObject = Instantiate(locPrefab, MainMenu3DLocationParent);
        }
    }

    /// <summary>
    /// Shows the hude.
    /// </summary>
    public void ShowHud()
    {
        InGame = true;
        MenuRoot.SetActive(false);
        Header.SetActive(false);
        hudRoot.SetActive(true);
        Stage.SetActive(false);
        StageGun.SetActive(false);
        HUD.instance.Show();
    }
    #endregion
    #region Menu Page

    /// <summary>
    /// Opens the back page.
    /// </summary>
    public void BackPage()
    {
        AudioManager.Instance.SFX.PlayBackButtom();
        // Example: after opening Map from Main, Back makes Current Main and Last Map. Map is
        // hidden, Main is shown and the 3D location returns.
        MonoBehaviourUI tempPage = CurrentPage;
        CurrentPage = LastPage;
        LastPage = tempPage;

        HideLastPage();

        CurrentPage.Show();
        if (CurrentPage == Menu_Main.Instance)
        {
            ActivateLocation(true);
        }
    }
    /// <summary>
    /// Hides the last page.
    /// </summary>
    private void HideLastPage()
    {
        // Skips a null page and the page that is now current, so reopening the current page does
        // not hide it.
        if (this.LastPage != null && this.LastPage != this.CurrentPage)
        {
            this.LastPage.Hide();
        }
    }

    /// <summary>
    /// Opens the Page MainMenu.
    /// </summary>
    public void OpenPageMainMenu()
    {
        this.LastPage = this.CurrentPage;
        this.CurrentPage = Menu_Main.Instance;
        HideLastPage();
        Menu_Main.Instance.Show();
        ActivateLocation(true);
    }

    /// <summary>
    /// Opens the map page mission.
    /// </summary>
    public void OpenPageMapMisson()
    {
        GameManager.instance.gameMod = GameManager.GameMod.Mission;
        // The chapter's last level is set before the map is shown.
        databaseManager.Chapters.SetLastLevel();
        this.LastPage = this.CurrentPage;
        this.CurrentPage = Menu_Map.Instance;
        HideLastPage();
        Menu_Map.Instance.Show();
        ActivateLocation(false);
        AudioManager.Instance.SFX.PlayClick();
    }

    /// <summary>
    /// Opens the map page endless mission.
    /// </summary>
    public void OpenPageMapEndLess()
    {
        // Endless needs at least 5 stars. With fewer, the star popup shows 5 and the page does not
        // change. Otherwise chapter and level indices reset to 0.
        int starCount = databaseManager.CurrencyProfile.StarsScore;
        if (starCount < 5)
        {
            UIHelper.Instance.ShowPopNeedMoreStar(5);
            return;
        }
        GameManager.instance.gameMod = GameManager.GameMod.EndLess;
        databaseManager.Chapters.currentChapterIndex = 0;
        databaseManager.Chapters.currentLevelIndex = 0;
        this.LastPage = this.CurrentPage;
        this.CurrentPage = Menu_Map.Instance;
        HideLastPage();
        Menu_Map.Instance.Show();
        ActivateLocation(false);
        AudioManager.Instance.SFX.PlayClick();
    }

    /// <summary>
    /// Opens the map page zombie mission.
    /// </summary>
    public void OpenPageMapZombie()
    {
        int starCount = databaseManager.CurrencyProfile.StarsScore;
        // Zombie mode needs at least 1 star. Like endless, it resets chapter and level indices to
        // 0.
        if (starCount < 1)
        {
            UIHelper.Instance.ShowPopNeedMoreStar(1);
            return;
        }

        GameManager.instance.gameMod = GameManager.GameMod.Zombie;
        databaseManager.Chapters.currentChapterIndex = 0;
        databaseManager.Chapters.currentLevelIndex = 0;
        this.LastPage = this.CurrentPage;
        this.CurrentPage = Menu_Map.Instance;
        HideLastPage();
        Menu_Map.Instance.Show();
        ActivateLocation(false);
        AudioManager.Instance.SFX.PlayClick();
    }

    /// <summary>
    /// Opens the page map.
    /// </summary>
    public void BackToMenuMap()
    {
        this.LastPage = this.CurrentPage;
        this.CurrentPage = Menu_Map.Instance;
        HideLastPage();
        Menu_Map.Instance.Show();
    }

    public void OpenPageArmory()
    {
        // A true ChapterStarLock leaves the page unchanged.
        if (databaseManager.Chapters.ChapterStarLock())
            return;
        this.LastPage = this.CurrentPage;
        this.CurrentPage = Menu_Armory.Instance;
        HideLastPage();
        Menu_Armory.Instance.Show();
    }

    /// <summary>
    /// Opens the pre gun shop.
    /// </summary>
    public void OpenPagePreGunShop()
    {
        this.LastPage = this.CurrentPage;
        this.CurrentPage = Menu_GunShop.Instance;
        HideLastPage();
        // The single gun shop page is set to machine guns here and to hand guns in
        // OpenPageSecGunShop.
        Menu_GunShop.Instance.currentGunClass = databaseManager.MachinGunsProfile;
        Menu_GunShop.Instance.Show();
    }

    /// <summary>
    /// Opens the sec gun shop.
    /// </summary>
    public void OpenPageSecGunShop()
    {
        this.LastPage = this.CurrentPage;
        this.CurrentPage = Menu_GunShop.Instance;
        HideLastPage();
        Menu_GunShop.Instance.currentGunClass = databaseManager.HandGunsProfile;
        Menu_GunShop.Instance.Show();
    }

    /// <summary>
    /// Opens the page profile.
    /// </summary>
    public void OpenProfilePage()
    {
        // Without this guard LastPage would become the same page, and Back would return to itself.
        if (this.CurrentPage == Menu_Profile.Instance)
            return;
        this.LastPage = this.CurrentPage;
        this.CurrentPage = Menu_Profile.Instance;
        HideLastPage();
        Menu_Profile.Instance.Show();
        ActivateLocation(false);
    }

    /// <summary>
    /// Opens the page setting.
    /// </summary>
    public void OpenSettingPage()
    {
        if (this.CurrentPage == Menu_Setting.Instance)
            return;
        this.LastPage = this.CurrentPage;
        this.CurrentPage = Menu_Setting.Instance;
        HideLastPage();
        Menu_Setting.Instance.Show();
        ActivateLocation(false);
    }

    /// <summary>
    /// Opens the shop page.
    /// </summary>
    /// <param name="shopType">Shop type.</param>
    public void OpenShopPage(int shopType)
    {
        if (this.CurrentPage == Menu_Shop.Instance)
            return;
        this.LastPage = this.CurrentPage;
        this.CurrentPage = Menu_Shop.Instance;
        HideLastPage();
        // The int is cast to ShopType by its numeric value. Analytics always records "Menu".
        Menu_Shop.Instance.shopType = (Menu_Shop.ShopType)shopType;
        Menu_Shop.Instance.Show();
        ActivateLocation(false);
        AnalyticsManager.Instance.EventOpenShopReason("Menu");
    }

    /// <summary>
    /// Opens the page shop.
    /// </summary>
    public void OpenShopPage(string reason)
    {
        if (this.CurrentPage == Menu_Shop.Instance)
            return;
        this.LastPage = this.CurrentPage;
        this.CurrentPage = Menu_Shop.Instance;
        HideLastPage();
        // The string overload always opens the Coin tab and reports the given reason to analytics.
        // The need-coin popup uses it.
        Menu_Shop.Instance.shopType = Menu_Shop.ShopType.Coin;
        Menu_Shop.Instance.Show();
        ActivateLocation(false);
        AnalyticsManager.Instance.EventOpenShopReason(reason);
    }

    /// <summary>
    /// Opens the page about us.
    /// </summary>
    public void OpenAboutPage()
    {
        this.LastPage = this.CurrentPage;
        this.CurrentPage = Menu_AboutUs.Instance;
        HideLastPage();
        Menu_AboutUs.Instance.Show();
        ActivateLocation(false);
    }

    /// <summary>
    /// Opens the perk page.
    /// </summary>
    public void OpenPerkPage()
    {
        this.LastPage = this.CurrentPage;
        this.CurrentPage = Menu_Perk.Instance;
        HideLastPage();
        Menu_Perk.Instance.Show();
    }

    /// <summary>
    /// Opens the page powerup.
    /// </summary>
    public void OpenPowerupPage()
    {
        this.LastPage = this.CurrentPage;
        this.CurrentPage = Menu_PowerUp.Instance;
        HideLastPage();
        CurrentPage.Show();
    }

    public void OpenPowerupPageQuick()
    {
        this.LastPage = this.CurrentPage;
        this.CurrentPage = Menu_PowerUp.Instance;
        HideLastPage();
        CurrentPage.Show();
        // Same as OpenPowerupPage but with the page's back button turned off.
        Menu_PowerUp.Instance.SwitchBackButton(false);
    }

    public void BtnStartGame()
    {
        AudioManager.Instance.SFX.PlayStartGameButtom();
        this.LastPage = this.CurrentPage;
        // Armory becomes current without Show, so the previous page is hidden unless it was
        // Armory. BackToMenu later hides Armory when Main becomes current.
        this.CurrentPage = Menu_Armory.Instance;
        HideLastPage();
        GameManager.instance.Init();
        Resources.UnloadUnusedAssets();
        ShowHud();
        // The 3D location is destroyed. The next ShowMenu builds a fresh one from a random
        // chapter.
        Destroy(NowMainMenu3DObject);
    }

    public void BackToMenu()
    {
        ShowMenu();
        OpenPageMainMenu();
        Menu_Header.Instance.Show();
        ActivateLocation(true);
    }

    #endregion
    #region Test
    /// <summary>
    /// Opens the popup test demo.
    /// </summary>
    public void OpenPopUpTest()
    {
        // Confirming opens the armory, and cancelling does nothing.
        PopUpController.Show("Test Message : Go To Armory?", () =>
        {
            OpenPageArmory();
        }, () =>
        {
        }, UIHelper.Instance.icons.StarIcon, Color.red);
    }
    #endregion
    /// <summary>
    /// Opens the web link address.
    /// </summary>
    /// <param name="url">Url.</param>
    public void OpenWebLinkAddress(string url)
    {
        Application.OpenURL(url);
    }
    /// <summary>
    /// Activates the location.
    /// </summary>
    /// <param name="value">If set to <c>true</c> value.</param>
    private void ActivateLocation(bool value)
    {
        // Does nothing until a 3D location has been built.
        if (NowMainMenu3DObject)
            NowMainMenu3DObject.SetActive(value);
    }
    /// <summary>
    /// Gets the last page.
    /// </summary>
    /// <value>The last page.</value>
    public MonoBehaviourUI LastPage { get; private set; }
    /// <summary>
    /// Gets the current page.
    /// </summary>
    /// <value>The current page.</value>
    public MonoBehaviourUI CurrentPage { get; private set; }
}
