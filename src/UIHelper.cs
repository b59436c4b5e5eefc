/*
 * Holds scene-wide UI resources behind a static instance that Awake sets: icons, English and
 * Persian fonts, bilingual text pairs and configured popup messages. Langs and LangsMultiLine pick
 * English or Farsi by the saved language setting and apply the matching font. In Persian they
 * scale each Text's font size once, tracked in a shared set. The popup methods take MessageClass
 * texts, append or format values into them, and pass confirm and cancel callbacks to
 * PopUpController. Awake must run before any SetText or LanguageSetFont call, because those read
 * m_instance.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Serialization;

public class UIHelper : MonoBehaviour
{
    [System.Serializable]
    public class Icons
    {
        public Sprite coinIcon;
        public Sprite StarIcon;
        public Sprite GiftIcon;
        public Sprite Sucsee;
    }

    private static UIHelper m_instance;
    public static UIHelper Instance => m_instance;

    public Icons icons;
    public Font englishGeneralFont;
    public Font persianGeneralFont;
    public Font persianGeneralBoldFont;

    [System.Serializable]
    public struct Langs
    {
        public string English;
        public string Farsi;

        /// <summary>
        /// Only English picks the English string. Every other language value returns Farsi.
        /// </summary>
        public string GetText()
        {
            return DatabaseManager.Instance.settings.language == DatabaseManager.Settings.Language.English ? English : Farsi;
        }

        public void SetText(Text text, bool bold = false)
        {
            // With English the regular English font is used whatever bold is. Otherwise bold
            // chooses between the two Persian fonts.
            text.font = DatabaseManager.Instance.settings.language == DatabaseManager.Settings.Language.English ? m_instance.englishGeneralFont : bold ? m_instance.persianGeneralBoldFont : m_instance.persianGeneralFont;
            text.text = DatabaseManager.Instance.settings.language == DatabaseManager.Settings.Language.English ? English : Farsi;
            // HashSet.Add returns false for a Text it already holds, so the size is multiplied
            // only on the first call. For example, size 30 with factor 1.2 becomes 36 once and
            // stays 36 on later calls instead of compounding. The int cast truncates: 25 × 1.1 =
            // 27.5 gives 27.
            if (DatabaseManager.Instance.settings.language == DatabaseManager.Settings.Language.Persian && m_instance.persianScaledTexts.Add(text))
            {
                text.fontSize = (int) (text.fontSize * m_instance.persianFontScaleFactor);
            }
        }
    }

    [System.Serializable]
    public struct LangsMultiLine
    {
        [Multiline]
        public string English;
        [Multiline]
        public string Farsi;

        public string GetText()
        {
            return DatabaseManager.Instance.settings.language == DatabaseManager.Settings.Language.English ? English : Farsi;
        }

        public void SetText(Text text, bool bold = false)
        {
            text.font = DatabaseManager.Instance.settings.language == DatabaseManager.Settings.Language.English ? m_instance.englishGeneralFont : bold ? m_instance.persianGeneralBoldFont : m_instance.persianGeneralFont;
            text.text = DatabaseManager.Instance.settings.language == DatabaseManager.Settings.Language.English ? English : Farsi;
            if (DatabaseManager.Instance.settings.language == DatabaseManager.Settings.Language.Persian && m_instance.persianScaledTexts.Add(text))
            {
                text.fontSize = (int) (text.fontSize * m_instance.persianFontScaleFactor);
            }
        }
    }

    [Separator("Language Texts")]
    public Langs buttonPlay;
    public Langs buttonArmor;
    public Langs buttonBack;
    public Langs titleCharacter;
    public Langs titlePowerup;
    public Langs titlePerk;
    public Langs titleHandGun;
    public Langs titleMachineGun;
    public Langs titleShop;
    public Langs titleGunLevel;
    public Langs titleGunClass;
    public Langs titleGunInfoPower;
    public Langs titleGunInfoRate;
    public Langs titleGunInfoMagazine;
    public Langs titleGunInfoReload;
    public Langs titleGunInfoAccuracy;

    public Langs titleGamemodeMission;
    public Langs titleGamemodeEndless;
    public Langs titleGamemodeZombie;

    public Langs titleCharacterSpeed;
    public Langs titleCharacterPower;

    public Langs textStar;
    public Langs textBuy;
    public Langs textPrice;
    public Langs textDirectBuyIAP;
    public Langs textUpgrade;
    public Langs textFullUpgrade;
    public Langs textActivePerk;

    public Langs textQualitySetting;
    public Langs textQualityLow;
    public Langs textQualityMedium;
    public Langs textQualityHigh;
    public Langs textAudioSetting;
    public Langs textAudioMusic;
    public Langs textAudioSFX;
    public Langs textSensitivitySetting;
    public Langs textSensitivityTitle;

    public Langs textPowerupCapacityLevel;
    public Langs textPowerupRepository;
    public LangsMultiLine textPowerupDescriptionGrenade;
    public LangsMultiLine textPowerupDescriptionHealth;
    public LangsMultiLine textPowerupDescriptionArtillary;

    [Separator("Popups")]
    [Space(10)]
    [SerializeField] MessageClass popUpForExitGame;
    [Space(10)]
    [SerializeField] MessageClass popUpForAcceptUpgrade;
    [Space(10)]
    [SerializeField] MessageClass popUpForAcceptBuyGuns;
    [Space(10)]
    [SerializeField] MessageClass popUpForAcceptBuyCharacter;
    [Space(10)]
    [SerializeField] MessageClass popUpForAcceptBuyPerks;
    [Space(10)]
    [SerializeField] MessageClass popUpNoMony;
    [Space(10)]
    [SerializeField] MessageClass popUpLastLevelNotDone;
    [Space(10)]
    [SerializeField] MessageClass popUpNeedMoreStar;
    [Space(10)]
    [SerializeField] MessageClass popUpDirectBougt;
    [Space(10)]
    [SerializeField] MessageClass popUpNeedMoreCoin;
    [Space(10)]
    [SerializeField] MessageClass popTutorialCongrats;
    [Space(10)]
    [SerializeField] MessageClass popUpForGetReward;
    [Space(10)]
    [SerializeField] MessageClass popUpForNetworkProblem;
    [Space(10)]
    [SerializeField] MessageClass popUpForRateUS;
    [Space(10)]
    [SerializeField] MessageClass popUpForEndWave;
    [Space(10)]
    [SerializeField] MessageClass popUpForEndChapter;
    [Space(10)]
    [SerializeField] MessageClass popUpForPauseGame;
    [Space(10)]
    [SerializeField] MessageClass popUpForLockPowerUp;
    [Space(10)]
    [SerializeField] MessageClass popUpForPraise;
    [Space(10)]
    [SerializeField] MessageClass popUpDescription;
    [Space(10)]
    public float persianFontScaleFactor = 1;
    // the texts already scaled by persianFontScaleFactor, so each is scaled once from its own size
    readonly System.Collections.Generic.HashSet<Text> persianScaledTexts = new System.Collections.Generic.HashSet<Text>();

    void Awake()
    {
        // The last UIHelper to run Awake becomes the shared instance.
        m_instance = this;
    }
    #region Popup Actions
    /// <summary>
    /// Shows the pop - up exit game.
    /// </summary>
    public void ShowPopUpExitGame()
    {
        // Confirming calls Application.Quit. The cancel callback is empty, so cancelling only
        // closes the popup.
        PopUpController.Show(popUpForExitGame, Application.Quit, () => { }, null);
    }

    public void ShowPopUpGunUpgrade(string GetPrice)
    {
        // The price goes on a new indented line followed by " $ ". For example, "1500" turns the
        // message into message + "\n  1500 $ ". Inserting at Length is the same as appending.
        GetPrice = "\n  " + GetPrice + " $ ";
        PopUpController.Show(popUpForAcceptUpgrade.GetMessage.Insert(popUpForAcceptUpgrade.GetMessage.Length, GetPrice), Menu_GunShop.Instance.AcceptUpgradePurchase, Menu_GunShop.Instance.CancelUpgrade, new UnityEngine.Vector2(0.38f, -0.3f), false);
    }

    public void ShowPopUpAcceptBuyGun(string GetPrice)
    {
        GetPrice = "\n  " + GetPrice + " $ ";

        PopUpController.Show(popUpForAcceptBuyGuns.GetMessage.Insert(popUpForAcceptBuyGuns.GetMessage.Length, GetPrice), Menu_GunShop.Instance.AcceptGunPurchase, () => { }, icons.coinIcon);
    }

    public void ShowPopUpAcceptBuyCharacter(string GetPrice)
    {
        GetPrice = "\n  " + GetPrice + " $ ";
        PopUpController.Show(popUpForAcceptBuyCharacter.GetMessage.Insert(popUpForAcceptBuyCharacter.GetMessage.Length, GetPrice), Menu_Armory.Instance.AcceptCharacterPurchase, () => { }, icons.coinIcon);
    }

    public void ShowPopUpAcceptBuyPerk(string GetPrice)
    {
        GetPrice = "\n  " + GetPrice + " $ ";
        PopUpController.Show(popUpForAcceptBuyPerks.GetMessage.Insert(popUpForAcceptBuyPerks.GetMessage.Length, GetPrice), Menu_Perk.Instance.AcceptBuy, () => { }, icons.coinIcon);
    }

    public void ShowPopUpNoMony()
    {
        PopUpController.Show(popUpNoMony.GetMessage, popUpNoMony.icon);
    }

    public void ShowPopUpLastLevelNotDone()
    {
        PopUpController.Show(popUpLastLevelNotDone.GetMessage, popUpLastLevelNotDone.icon);
    }

    public void ShowPopNeedMoreStar(int GetNeedStar)
    {
        PopUpController.Show(popUpNeedMoreStar.GetMessage + " " + GetNeedStar, icons.StarIcon);
    }

    public void ShowPopDirectBougt(int price, UnityAction action)
    {
        // A zero price shows nothing, and action is never called.
        if (price == 0)
            return;
        // The configured message is a format string whose {0} receives the money-formatted price.
        PopUpController.Show(string.Format(popUpDirectBougt.GetMessage, StringHelpers.MoneyFormat(price)), action, () => { }, popUpDirectBougt.icon);
    }

    public void ShowPopNeedMoreCoin()
    {
        // Confirming opens the coin shop with the analytics reason "NeedCoin". This popup uses
        // popUpNoMony's icon.
        PopUpController.Show(popUpNeedMoreCoin.GetMessage, value => {
            UIManager.Instance.OpenShopPage("NeedCoin");
        }, popUpNoMony.icon, Color.white);
    }

    public void ShowPopTutorialCongrats()
    {
        PopUpController.Show(popTutorialCongrats.GetMessage, icons.Sucsee);
    }

    public void ShowPopUpGetReward(int reward)
    {
        // {0} in the configured message receives the reward amount.
        string message = string.Format(popUpForGetReward.GetMessage, reward);
        PopUpController.Show(message, icons.Sucsee, () => { });
    }

    public void ShowPopUpNetworkProblem(UnityAction action = null)
    {
        // A null action is replaced with an empty one, so PopUpController always gets a callable
        // delegate.
        if(action == null)
            action = () => { };
        PopUpController.Show(popUpForNetworkProblem, action);
    }

    public void ShowPopUpShowPopUpRateUS(UnityAction action = null)
    {
        if (action == null)
            action = () => { };
        PopUpController.Show(popUpForRateUS, action, () => { });
    }

    public void ShowPopUpEndWave(int IndexWave, int NextWaveEnemyValue, int reward)
    {
        // Time is paused before the popup opens and resumed only in the close callback. Format
        // slots: {0} wave index, {1} next wave's enemy value, {2} money-formatted reward.
        AudioManager.Instance.SFX.Cheer.getGoodRank.PlayOneShot();
        TimeManager.Pause();
        PopUpController.Show(string.Format(popUpForEndWave.GetMessage, IndexWave, NextWaveEnemyValue, StringHelpers.MoneyFormat(reward)), popUpForEndWave.icon, ()=> 
        {
            TimeManager.Resume();
        }, Color.white);
    }

    public void ShowPopUpEndChapter(UnityAction action)
    {
        AudioManager.Instance.SFX.Cheer.getExelentRank.PlayOneShot();
        PopUpController.Show(string.Format(popUpForEndChapter.GetMessage), icons.Sucsee, action, Color.white);
    }

    public void ShowPopUpPauseGame()
    {
        // Confirming calls InputManager's BtnPauseBackToMainMenu, and cancelling calls its
        // BtnPauseGame.
        PopUpController.Show(popUpForPauseGame.GetMessage, InputManager.instance.BtnPauseBackToMainMenu, InputManager.instance.BtnPauseGame, null);
    }

    public void ShowPopUpLockPowerUp(int GetNeededStar)
    {
        // {0} receives the needed star count as text.
        PopUpController.Show(string.Format(popUpForLockPowerUp.GetMessage, GetNeededStar.ToString()), popUpForLockPowerUp.icon);
    }

    public void PopUpForUnlockedItem(string Type, string Name, Sprite Icon,Sprite ImageIcon)
    {
        // Type fills {0} and Name fills {1} of the praise message. The reward message and
        // ImageIcon are passed as extra content.
        PopUpController.Show(string.Format(popUpForPraise.GetMessage,Type,Name),popUpForPraise.icon, Color.white, popUpForGetReward.GetMessage, ImageIcon);
    }

    public void PopStatisicsDescription(string Description, string current)
    {
        // The description and current value are joined with a single space.
        PopUpController.Show($"{Description} {current}", popUpDescription.icon);
    }
    #endregion
    /// <summary>
    /// Hides the popup.
    /// </summary>
    public void HidePopup()
    {
        PopUpController.Hide();
    }
    /// <summary>
    /// Languages the set font.
    /// </summary>
    /// <param name="text">Text.</param>
    public void LanguageSetFont(Text text, bool bold = false)
    {
        // Uses the same font rule as Langs.SetText but leaves the text unchanged. It shares
        // persianScaledTexts, so a Text scaled by either path is never scaled twice.
        text.font = DatabaseManager.Instance.settings.language == DatabaseManager.Settings.Language.English ? m_instance.englishGeneralFont : bold ? m_instance.persianGeneralBoldFont : m_instance.persianGeneralFont;
        if (DatabaseManager.Instance.settings.language == DatabaseManager.Settings.Language.Persian && m_instance.persianScaledTexts.Add(text))
        {
            text.fontSize = (int) (text.fontSize * m_instance.persianFontScaleFactor);
        }
    }

        /// <summary>
        /// Animator state names passed to Animator.Play. They must match the state names in the
        /// controllers, or Play finds no state.
        /// </summary>
        public const string RotateStateAnimation = "Rotate";
        public const string ShowStateAnimation = "Show";
        public const string HideStateAnimation = "Hide";
        public const string HideForceStateAnimation = "HideForce";
        public const string IdleStateAnimation = "Idle";
        public const string DefaultStateAnimation = "Default";
        public const string SelectStateAnimation = "Select";
        public const string RefreshStateAnimation = "Refresh";
}
