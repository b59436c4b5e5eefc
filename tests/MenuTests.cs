/*
 * Drives the main menu through scripted commands and checks what the screen dump, the saved
 * profile and the live managers hold afterwards. Each test starts from a fresh scene with 500
 * coins and no stars. Run feeds commands and returns their log, and Screen gives the text of the
 * open pages and popups. Saved and Restart reload the game so that saved prefs are read again, and
 * this is how the tests check that progress persists. Static switches such as the culture, the
 * store's paid flag and an environment variable are restored in finally blocks so that later tests
 * do not see them.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests : SceneTest
{
    /// <summary>
    /// Commands and texts used by many tests: answering yes to a confirm popup, closing an info
    /// popup, and the popup shown when the coins do not cover a price.
    /// </summary>
    const string Yes = "tap PopUpController.Answer true", Ok = "tap PopUpController.Ok", NoCoins = "popup: You don't have enough coins.";
    /// <summary>
    /// Star prefs that open the five-star gates. After these are saved, the endless map opens
    /// instead of asking for stars.
    /// </summary>
    static readonly (string, int)[] FiveStars = { ("C1_L1_Star", 111), ("C1_L2_Star", 11) };

    static DatabaseManager Data => DatabaseManager.Instance;

    /// <summary>
    /// Takes one snapshot of the screen and requires every part to be a substring of it, so the
    /// parts are checked against the same state.
    /// </summary>
    static void Shows(params string[] parts)
    {
        string screen = Screen;
        foreach (string part in parts)
            Assert.Contains(part, screen);
    }

    // Saved data as a former run left it, read by a new start.
    void Saved(params (string key, int value)[] prefs)
    {
        foreach (var (key, value) in prefs)
            PlayerPrefs.SetInt(key, value);
        // The restart has to come after the prefs are written, because only a new start reads
        // them.
        Restart();
    }

    [Fact]
    public void TheGameStartsOnTheMainPageWithTheHeader()
    {
        string screen = Screen;
        Assert.Contains("page: Menu_Main", screen);
        Assert.Contains("Menu_Header/TxtCoin: 500", screen);
        Assert.Contains("Menu_Header/TxtStar: 0", screen);
    }

    [Fact]
    public void ProgressIsKeptOverARestart()
    {
        // The gun costs 300 coins, so the coins drop from 500 to 200. Clicking back from the
        // settings page is what keeps the music volume of 0.5 for the restart.
        Run("tap UIManager.OpenPageSecGunShop", "tap Menu_GunShop.BtnNextGun", "tap Menu_GunShop.BtnBuyGun", Yes,
            "tap UIManager.OpenSettingPage", "slide sliderMusic 0.5", "click Menu_Setting/buttonBackPage");
        // Gems are added in code with no menu command, to check that a currency changed outside
        // the UI is kept too.
        Data.CurrencyProfile.Gem.AddValue(7);
        Saved(("C1_L1_Star", 11));
        Run("tap UIManager.OpenPageArmory");
        Shows("Menu_Header/TxtCoin: 200", "Menu_Header/TxtStar: 2", "Menu_Armory/TxtSecGunName: Beretta");
        Assert.Equal(0.5f, Data.settings.MusicVolume);
        Assert.Equal(7, Data.CurrencyProfile.Gem.Value);
    }

    [Fact]
    public void PagesOpenAndGoBackAndEscapeAsksToExit()
    {
        // The one-second wait lets the page switch finish before the active flags are read.
        Run("tap UIManager.OpenSettingPage", "wait 1");
        Assert.Equal((false, true), (Menu_Main.Instance.gameObject.activeSelf, Menu_Setting.Instance.gameObject.activeSelf));
        Run("tap UIManager.OpenProfilePage");
        Shows("page: Menu_Profile");
        // The profile page replaces the settings page instead of stacking on it, and BackPage
        // returns to settings.
        Assert.DoesNotContain("Menu_Setting/", Screen);
        Run("tap UIManager.BackPage");
        Shows("page: Menu_Setting");
        Run("tap UIManager.BackToMenu", "key Escape");
        Shows("page: Menu_Main", "popup: Do you want to exit the game?");
        Assert.Equal((true, false), (Menu_Main.Instance.gameObject.activeSelf, Menu_Setting.Instance.gameObject.activeSelf));
        // Run returns the log of the commands, so answering no must not log a quit call.
        Assert.DoesNotContain("Application.Quit", Run("tap PopUpController.Answer false"));
        Assert.DoesNotContain("popup:", Screen);
    }

    [Fact]
    public void MissionMapShowsRewardStarsAndLocks()
    {
        Run("tap UIManager.OpenPageMapMisson");
        Shows("Menu_Map/textLevelDescriptions: Docks", "Menu_Map/textLevelReward: 500", "starText: Finish with 30 seconds left");
        Run("tap Menu_Map.SelectLevel 1");
        Shows("popup: Finish the last level first.");
        // A refused level choice keeps the current level index at 0.
        Assert.Equal(0, Data.Chapters.currentLevelIndex);
    }

    [Fact]
    public void EndlessAndZombieMapsNeedStars()
    {
        Run("tap UIManager.OpenPageMapEndLess");
        Shows("popup: You need more stars: 5");
        // Ok closes the first star popup before the zombie map is tried. The two maps need 5 stars
        // and 1 star.
        Run(Ok, "tap UIManager.OpenPageMapZombie");
        Shows("popup: You need more stars: 1");
        Saved(FiveStars);
        Run("tap UIManager.OpenPageMapEndLess");
        Shows("Menu_Map/textChapterTitle: Harbor: Endless", "Menu_Map/textLevelReward: 500");
        Run("tap UIManager.BackToMenu", "tap UIManager.OpenPageMapZombie");
        Shows("Menu_Map/textLevelDescriptions: Survive the zombie waves");
    }

    [Fact]
    public void ArmoryBuysAndSelectsACharacter()
    {
        Run("tap UIManager.OpenPageArmory", "tap Menu_Armory.BtnNextCharacter", "click BtnBuyCharacter");
        // The character costs 400, which leaves 100 of the 500 coins. The next character is gated
        // by 3 stars instead.
        Shows("popup: Buy this character for\n  400 $");
        Run(Yes);
        Shows("Menu_Header/TxtCoin: 100");
        Assert.DoesNotContain("BtnBuyCharacter/Text: Buy", Screen);
        Run("tap Menu_Armory.BtnNextCharacter", "click BtnBuyCharacter");
        Shows("popup: You need more stars: 3");
        // A plain restart, with no prefs added, has to keep the bought character selected.
        Restart();
        Run("tap UIManager.OpenPageArmory");
        Shows("Menu_Armory/TxtCharacterName: Ranger");
    }

    [Fact]
    public void GunShopBuysSelectsAndUpgrades()
    {
        Run("tap UIManager.OpenPageSecGunShop", "tap Menu_GunShop.BtnNextGun", "tap Menu_GunShop.BtnBuyGun");
        Shows("popup: Buy this gun for\n  300 $");
        // 500 − 300 = 200 coins after buying. The upgrade then costs the other 200, which brings
        // the gun to level 2 with power 29.
        Run(Yes);
        Shows("Menu_Header/TxtCoin: 200");
        Assert.Equal(1, Data.HandGunsProfile.Index);
        Run("tap Menu_GunShop.BtnUpgradeGun", Yes);
        Shows("Menu_Header/TxtCoin: 0", "Menu_GunShop/TxtGunUpgradeLevel: Level 2", "Menu_GunShop/infoPower/txtValue: 29");
        Run("tap Menu_GunShop.BtnBackGun");
        // Stepping back to the first gun also makes it the profile's selected index again.
        Assert.Equal(0, Data.HandGunsProfile.Index);
    }

    [Fact]
    public void PerksAreBoughtActivatedAndDeactivated()
    {
        Run("tap UIManager.OpenPerkPage", "tap Menu_Perk.BtnSelectPerk 0");
        Shows("popup: Buy this perk for\n  150 $");
        // Perks 0 and 3 each cost 150, so 500 − 150 − 150 = 200. Each lands in the active list in
        // the order bought.
        Run(Yes, "tap Menu_Perk.BtnSelectPerk 3", Yes);
        Shows("Menu_Header/TxtCoin: 200");
        Assert.Equal(new[] { "Vest1", "Magazine" }, Data.perk.perkActives.Where(p => p != null).Select(p => p.Name));
        // A second tap on a bought, active perk turns it off but keeps it owned.
        Run("tap Menu_Perk.BtnSelectPerk 0");
        Assert.True(Data.perk.item[0].bought && !Data.perk.item[0].ActiveThis);
    }

    [Fact]
    public void PowerUpsAreBought()
    {
        Run("tap UIManager.OpenPowerupPage");
        Shows("Menu_PowerUp/Grenade/txtRepository: In store: 3");
        // Two grenade clicks raise the store from 3 to 5 and one health click gives 4. The three
        // clicks take 280 coins in all, leaving 220.
        Run("click Menu_PowerUp/Grenade", "click Menu_PowerUp/Grenade", "click Menu_PowerUp/Health");
        Shows("Grenade/txtRepository: In store: 5", "Health/txtRepository: In store: 4", "Menu_Header/TxtCoin: 220");
    }

    [Fact]
    public void UnpaidPackGivesNothingAndSocialCoinsComeOnce()
    {
        // The store is unpaid by default here, so the pack logs a failure and the coins stay at
        // 500.
        Assert.Contains("IAP failed: purchase of coin_pack_1 not paid", Run("tap UIManager.OpenShopPage 0", "click CoinPage/CoinPack1"));
        Shows("Menu_Header/TxtCoin: 500");
        // Each social link gives 100 coins only the first time. The Ok taps close the reward
        // popups, and the repeated taps add nothing.
        Run("tap Menu_Shop.OpenTelegram", Ok, "tap Menu_Shop.OpenInstagram", Ok, "tap Menu_Shop.OpenTelegram", "tap Menu_Shop.OpenInstagram");
        Shows("Menu_Header/TxtCoin: 700");
        // After the restart both links still pay nothing, so the claimed state is saved.
        Restart();
        Run("tap Menu_Shop.OpenTelegram", "tap Menu_Shop.OpenInstagram");
        Shows("Menu_Header/TxtCoin: 700");
    }

    [Fact]
    public void SettingsSetMixerAndQuality()
    {
        Run("tap UIManager.OpenSettingPage", "slide sliderSfx 0.5", "slide sliderMusic 0.05", "tap Menu_Setting.SetQuality 1");
        AudioManager.Instance.audioMixer.GetFloat("FXSounds", out float sfx);
        AudioManager.Instance.audioMixer.GetFloat("MusicVol", out float music);
        // A slider value of 0.5 must give −10 on the effects mixer, and 0.05 must push the music
        // below −80.
        Assert.Equal(-10f, sfx);
        Assert.True(music < -80f);
        Assert.Equal(1, QualitySettings.GetQualityLevel());
        // Quality level 1 turns the vintage post effect on and bloom off.
        Assert.True(CameraController.Instance.PostFxVintage.enabled && !CameraController.Instance.PostFxBloom.enabled);
        Run("click Menu_Setting/buttonBackPage");
        Restart();
        // The saved music volume is −80, which is the low slider value after the settings page is
        // closed.
        Assert.Equal((-80f, 1), (Data.settings.MusicVolume, Data.settings.QualityIndex));
    }

    [Fact]
    public void ProfileNameIsKeptAndAShortOneRefused()
    {
        // A two-letter name is refused: the page stays open and no user name shows.
        Run("tap UIManager.OpenProfilePage", "type InputUsername ab", "click Menu_Profile/Accept");
        Shows("page: Menu_Profile");
        Assert.DoesNotContain("TxtUserName", Screen);
        Run("type InputUsername Alice", "click Menu_Profile/Accept");
        Shows("page: Menu_Main");
        Restart();
        // The accepted name must still be in the header after a restart.
        Shows("Menu_Header/TxtUserName: Alice");
    }

    [Fact]
    public void PopupsRunTheAnswerGiven()
    {
        Run("tap UIManager.OpenPopUpTest");
        Shows("popup: Test Message : Go To Armory?");
        // Answering no leaves the main page. Answering yes on the same test popup opens the
        // armory.
        Run("tap PopUpController.Answer false");
        Shows("page: Menu_Main");
        Run("tap UIManager.OpenPopUpTest", Yes);
        Shows("page: Menu_Armory");
        Run("tap UIHelper.ShowPopUpNoMony");
        Shows(NoCoins);
        Run(Ok);
        Assert.DoesNotContain("popup:", Screen);
    }

    [Fact]
    public void PersianTextsAreScaledOnceHoweverOftenTheyAreShown()
    {
        // Persian language and a 1.5 scale are set directly. The armory is then opened twice and
        // the perk page's hint is closed, so the same texts are shown more than once.
        Data.settings.language = DatabaseManager.Settings.Language.Persian;
        UIHelper.Instance.persianFontScaleFactor = 1.5f;
        Run("tap UIManager.OpenPageArmory", "tap UIManager.BackPage", "tap UIManager.OpenPageArmory", "tap UIManager.OpenPerkPage", "click Hint/Close");
        // Scaling again would multiply by 1.5 once more, so one fixed size of 21 after repeated
        // showings checks that each text is scaled once. The check covers a menu text and a
        // tutorial text.
        Assert.Equal(21, Menu_Armory.Instance.GetComponentsInChildren<UnityEngine.UI.Text>(true).First(t => t.name == "TxtSecGunUpgradeLevel").fontSize);
        Assert.Equal(21, TutorialManager.Instance.GetComponentsInChildren<UnityEngine.UI.Text>(true).First(t => t.name == "Text").fontSize);
    }

    // Starts again on a device whose decimal separator is a comma.
    void RestartOnACommaDecimalDevice()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        // The old culture is restored in finally, so a failing restart cannot leave the comma
        // culture on later tests.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            Restart();
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void SavedForceVersionShowsItsPage()
    {
        // A forced version is saved as a float pref and read on a start with a comma decimal
        // separator.
        PlayerPrefs.SetFloat("VersionForceUpdate", 2f);
        RestartOnACommaDecimalDevice();
        Shows("CheckVersion/forceUpdatePage/Text");
        // The download button must log an OpenURL whose address ends in the app identifier.
        Assert.Contains("OpenURL https://cafebazaar.ir/app/" + Application.identifier, Run("click CheckVersion/downloadUpdateBtn"));
        // The forced page has no back button, so the click reports that no such button exists.
        Assert.Contains("no Button named CheckVersion/backBtn", Run("click CheckVersion/backBtn"));
    }

    [Fact]
    public void ItemsOutOfReachSaySoAndTakeNothing()
    {
        // Two steps forward reach a hand gun gated by 2 stars. Perk 5 needs 3 stars, and the
        // second gun on the other gun page costs more than 500 coins.
        Run("tap UIManager.OpenPageSecGunShop", "tap Menu_GunShop.BtnNextGun", "tap Menu_GunShop.BtnNextGun", "tap Menu_GunShop.BtnBuyGun");
        Shows("popup: You need more stars: 2");
        Run(Ok, "tap UIManager.OpenPerkPage", "tap Menu_Perk.BtnSelectPerk 5");
        Shows("popup: You need more stars: 3");
        Run(Ok, "tap UIManager.OpenPagePreGunShop", "tap Menu_GunShop.BtnNextGun", "tap Menu_GunShop.BtnBuyGun");
        Shows(NoCoins);
        Saved(FiveStars);
        // Even with the five-star prefs, the third character costs more than the 500 coins, so the
        // coins stay unchanged.
        Run("tap UIManager.OpenPageArmory", "tap Menu_Armory.BtnNextCharacter", "tap Menu_Armory.BtnNextCharacter", "click BtnBuyCharacter");
        Shows(NoCoins, "Menu_Header/TxtCoin: 500");
        // None of the refused items may be marked bought: hand gun 2, machine gun 1 and the third
        // character's first type.
        Assert.False(Data.HandGunsProfile.Items[2].bought || Data.MachinGunsProfile.Items[1].bought || Data.CharactersProfile.characterItems[2].characterTypes[0].bought);
    }

    [Fact]
    public void APerkReplacesTheOneOfItsKind()
    {
        // 2000 coins are saved so that all four perks can be bought.
        Saved(("C1_L1_Star", 111), ("Currency_Coin_", 2000));
        Run("tap UIManager.OpenPerkPage");
        foreach (int perk in new[] { 0, 1, 3, 4 })
            Run("tap Menu_Perk.BtnSelectPerk " + perk, Yes);
        // Perk 1 is a vest like perk 0 and takes its place, so the active list holds three perks.
        // 2000 − 950 = 1,050, shown with a thousands separator. Perks 0 and 3 cost 150 each, so
        // perks 1 and 4 cost 650 together.
        Assert.Equal(new[] { "Vest2", "Magazine", "ZoomScope1" }, Data.perk.perkActives.Select(p => p.Name));
        Assert.True(Data.perk.item[0].bought && !Data.perk.item[0].ActiveThis);
        Shows("Menu_Header/TxtCoin: 1,050");
    }

    [Fact]
    public void ADoneLevelOpensTheNext()
    {
        // A star value saved for level 1 lets level index 1 be chosen without a popup.
        Saved(("C1_L1_Star", 1));
        Run("tap UIManager.OpenPageMapMisson", "tap Menu_Map.SelectLevel 1");
        Assert.DoesNotContain("popup:", Screen);
        Shows("Menu_Map/textLevelDescriptions: Warehouse", "Menu_Map/textLevelReward: 640");
        Run("tap Menu_Map.BtnNextChapter");
        Shows("popup: You need more stars: 5");
    }

    [Fact]
    public void APaidPackAddsItsCoinsOnce()
    {
        // The store's static paid flag is reset in finally, because other tests expect unpaid
        // purchases.
        BazaarPlugin.BazaarIAB.StoreTestPaid = true;
        try
        {
            Assert.Contains("IAP paid: coin_pack_2", Run("tap UIManager.OpenShopPage 0", "click CoinPage/CoinPack2"));
        }
        finally
        {
            BazaarPlugin.BazaarIAB.StoreTestPaid = false;
        }
        Restart();
        // 500 + 5000 = 5,500 after the restart. The product id is recorded, and an analytics
        // resource event is logged for the coins.
        Shows("Menu_Header/TxtCoin: 5,500");
        Assert.Equal("coin_pack_2", Data.Store.StoreIAP);
        Assert.Contains("Resource Source Coin 5000 Store CoinPack", GameAnalyticsSDK.GameAnalytics.Events);
    }

    [Fact]
    public void AWrongCommandOrNameSaysSoAndTheRunGoesOn()
    {
        // Each bad command returns an error line instead of throwing, and a valid command after
        // them still opens its page.
        Assert.Contains("unknown command: jump", Run("jump"));
        Assert.Contains("not in the scene: Menu_Nothing", Run("tap Menu_Nothing.Show"));
        Assert.Contains("no such method: UIManager.OpenNothing", Run("tap UIManager.OpenNothing"));
        Assert.Contains("no Button named Nothing", Run("click Nothing"));
        Run("tap UIManager.OpenPageArmory");
        Shows("page: Menu_Armory");
    }

    [Fact]
    public void RemoteNormalVersionShowsItsPage()
    {
        // A temp JSON file whose path goes into an environment variable acts as the remote config.
        // The variable is cleared in finally after the restart has read it.
        string configs = Path.GetTempFileName();
        File.WriteAllText(configs, "{\"ForceUpdate\": \"0.5\", \"NormalUpdate\": \"1.5\"}");
        Environment.SetEnvironmentVariable("GAMEANALYTICS_REMOTE_CONFIGS", configs);
        try
        {
            // The comma culture makes sure that the dotted numbers in the JSON are read under a
            // different decimal separator.
            RestartOnACommaDecimalDevice();
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAMEANALYTICS_REMOTE_CONFIGS", null);
        }
        // Unlike the forced page, the normal update page has a back button, and clicking it closes
        // all of the version pages.
        Shows("CheckVersion/normalUpdatePage/Text");
        Run("click CheckVersion/backBtn");
        Assert.DoesNotContain("CheckVersion/", Screen);
    }

    [Fact]
    public void QuickBuyInALevel()
    {
        // The grenade store starts empty, so one quick buy in the level must give 1 grenade for
        // 100 of the 500 coins.
        Saved(("Repasitory_Grenade", 0));
        Run("tap UIManager.OpenPageArmory", "tap UIManager.BtnStartGame", "wait 1", "click QuickBuyGrenade");
        Assert.Equal(400, Data.CurrencyProfile.Coin.Value);
        Assert.Equal(1, Data.powerUp.GetRepasitory(DatabaseManager.PowerUp.typePowerUp.Grenade));
    }
}
