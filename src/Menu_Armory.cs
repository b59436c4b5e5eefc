/*
 * Runs the armory screen, where the player pages through characters, sees the selected machine gun
 * and hand gun, active perks and power-ups, and buys or selects characters. Show reads the saved
 * indices from DatabaseManager, spawns a preview of the current character on a stage and raises
 * the quality level, which Hide restores after unloading unused assets. Paging spawns a new
 * preview, then either shows the lock icon and buy button or saves the character as selected
 * through FinalSelectChar. Buying runs BtnBuyChar, which checks stars and coins and opens a
 * confirm popup, then AcceptCharacterPurchase, which charges coins and selects the character. Show
 * needs Start to have run first, because Start caches databaseManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class Menu_Armory : MonoBehaviourUI
{
    /// <summary>
    /// Set in Awake and returned by Instance; if several armory panels wake, the last one to run
    /// Awake is the one kept.
    /// </summary>
    public static Menu_Armory m_instance;

    public Image imagePrimaryGun;
    public Image imageSecondaryGun;
    [SerializeField] Text TxtPreGunName;
    [SerializeField] Text TxtSecGunName;
    [SerializeField] Text TxtPreGunUpgradeLevel;
    [SerializeField] Text TxtSecGunUpgradeLevel;
    [SerializeField] Text TxtCharacterName;
    [SerializeField] GameObject characterNextButton;
    [SerializeField] GameObject characterPrevButton;
    [SerializeField] GameObject LockIcon;
    [SerializeField] Button BtnBuyCharacter;
    [SerializeField] Text TxtPriceCharacter;


    [SerializeField] Slider sliderPower;
    [SerializeField] Slider sliderSpeed;

    [SerializeField] Image[] ActivePerksShow;
    [SerializeField] Text[] ActivePerksPowerShow;



    [SerializeField][Space] UIPowerUpItem[] powerUpItems;

    [Space][SerializeField] Button playGame;
    [SerializeField] Button backPage;


    /// <summary>
    /// Cached in Start and null before it, so every method that reads profiles depends on Start
    /// having run.
    /// </summary>
    DatabaseManager databaseManager;
    int currentPrimaryGun;
    int currentSecondaryGun;
    int currentCharacter;
    /// <summary>
    /// Saved gun indices as read in Show; they also seed currentPrimaryGun and currentSecondaryGun.
    /// </summary>
    int lastIndexPreGun;
    int lastIndexSecGun;
    /// <summary>
    /// Quality level captured in Show before it forces level 5, so that Hide can put it back.
    /// </summary>
    int initQualityLevel;

    /// <summary>
    /// Show Character
    /// </summary>
    [Space(10)]
    [SerializeField] GameObject characterStage;
    [SerializeField] Transform characterPoint;
    /// <summary>
    /// The single preview instance; InstnaceCharacter destroys it before spawning the next one, so
    /// only one character stands on the stage.
    /// </summary>
    GameObject characterInStage;

    [Separator("Texts Language")]
    [SerializeField] Text titleCharacter;
    [SerializeField] Text titlePowerup;
    [SerializeField] Text titlePerk;
    [SerializeField] Text titleHandGun;
    [SerializeField] Text titleMachineGun;
    [SerializeField] Text titleCharacterSpeed;
    [SerializeField] Text titleCharacterPower;

    public static Menu_Armory Instance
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

    /// <summary>
    /// Wires the buy, play and back buttons and fills every label with its localized text through
    /// UIHelper.
    /// </summary>
    void Start()
    {
        BtnBuyCharacter.onClick.AddListener(BtnBuyChar);
        playGame.onClick.AddListener(UIManager.Instance.BtnStartGame);
        backPage.onClick.AddListener(UIManager.Instance.BackToMenuMap);
        UIHelper.Instance.buttonPlay.SetText(playGame.GetComponentInChildren<Text>(), false);
        UIHelper.Instance.buttonBack.SetText(backPage.GetComponentInChildren<Text>(), false);
        UIHelper.Instance.titleCharacter.SetText(titleCharacter, false);
        UIHelper.Instance.titlePowerup.SetText(titlePowerup, false);
        UIHelper.Instance.titlePerk.SetText(titlePerk, false);
        UIHelper.Instance.titleHandGun.SetText(titleHandGun, false);
        UIHelper.Instance.titleMachineGun.SetText(titleMachineGun, false);
        UIHelper.Instance.titleCharacterSpeed.SetText(titleCharacterSpeed, false);
        UIHelper.Instance.titleCharacterPower.SetText(titleCharacterPower, false);
        UIHelper.Instance.textBuy.SetText(BtnBuyCharacter.GetComponentInChildren<Text>(), false);
        databaseManager = DatabaseManager.Instance;
    }

    public override void Show()
    {
        base.Show();

        characterStage.SetActive(true);

        // Starts from the saved character, so the screen opens on the current selection.
        currentCharacter = databaseManager.CharactersProfile.Index;

        CheckCharacterNextButton();
        InstnaceCharacter();


        lastIndexPreGun = databaseManager.MachinGunsProfile.Index;
        lastIndexSecGun = databaseManager.HandGunsProfile.Index;
        currentPrimaryGun = lastIndexPreGun;
        currentSecondaryGun = lastIndexSecGun;
        SetMachineGun(currentPrimaryGun);
        SetHandGun(currentSecondaryGun);
        ShowActivePerks();
        FristSetBuyBtns();

        // Raises quality to level 5 for the preview; the previous level is stored first so Hide
        // can restore it.
        initQualityLevel = QualitySettings.GetQualityLevel();
        QualitySettings.SetQualityLevel(5);

        for (int i = 0; i < powerUpItems.Length; i++)
        {
            powerUpItems[i].Init();
        }
    }

    public override void Hide()
    {
        base.Hide();
        characterStage.SetActive(false);
        // Asks Unity to release assets that are no longer referenced after the screen closes.
        Resources.UnloadUnusedAssets();
        QualitySettings.SetQualityLevel(initQualityLevel);
    }

    /// <summary>
    /// Advances one character. The lock icon and buy button are cleared first, so they stay hidden
    /// even when the early return fires at the last index (with 4 characters, index 3 stops here).
    /// A character that is not unlocked gets the lock icon, and one whose first type is not bought
    /// gets the buy button and returns without saving. Only an owned character is saved as the
    /// selection.
    /// </summary>
    public void BtnNextCharacter()
    {
        AudioManager.Instance.SFX.PlayChangeItemButtom();

        LockIcon.SetActive(false);
        BtnBuyCharacter.gameObject.SetActive(false);
        if (currentCharacter >= databaseManager.CharactersProfile.characterItems.Length - 1)
        {
            return;
        }
        currentCharacter++;
        CheckCharacterNextButton();
        InstnaceCharacter();
        if (!databaseManager.CharactersProfile.characterItems[currentCharacter].CheckUnlock())
        {
            TxtPriceCharacter.text = StringHelpers.MoneyFormat(databaseManager.CharactersProfile.characterItems[currentCharacter].characterTypes[0].price);
            LockIcon.SetActive(true);
        }
        if (!databaseManager.CharactersProfile.characterItems[currentCharacter].characterTypes[0].bought)
        {
            BtnBuyCharacter.gameObject.SetActive(true);
            TxtPriceCharacter.text = StringHelpers.MoneyFormat(databaseManager.CharactersProfile.characterItems[currentCharacter].characterTypes[0].price);
            return;
        }
        FinalSelectChar();
    }

    /// <summary>
    /// Mirror of BtnNextCharacter going backwards; at index 0 nothing changes apart from the
    /// cleared lock and buy UI.
    /// </summary>
    public void BtnBackCharacter()
    {
        AudioManager.Instance.SFX.PlayChangeItemButtom();

        LockIcon.SetActive(false);
        BtnBuyCharacter.gameObject.SetActive(false);
        if (currentCharacter <= 0)
        {
            return;
        }
        currentCharacter--;
        CheckCharacterNextButton();
        InstnaceCharacter();
        if (!databaseManager.CharactersProfile.characterItems[currentCharacter].CheckUnlock())
        {
            LockIcon.SetActive(true);
        }
        if (!databaseManager.CharactersProfile.characterItems[currentCharacter].characterTypes[0].bought)
        {
            BtnBuyCharacter.gameObject.SetActive(true);
            TxtPriceCharacter.text = StringHelpers.MoneyFormat(databaseManager.CharactersProfile.characterItems[currentCharacter].characterTypes[0].price);
            return;
        }
        FinalSelectChar();
    }

    /// <summary>
    /// Records the purchase of type 0 and subtracts its price by adding a negative amount tagged
    /// with the character's analytics id. It relies on BtnBuyChar having already checked unlock
    /// state and coin balance. It then refreshes the header coin display, hides the buy button and
    /// saves the character as selected.
    /// </summary>
    public void AcceptCharacterPurchase()
    {
        databaseManager.CharactersProfile.characterItems[currentCharacter].Purchase(0);
        databaseManager.CurrencyProfile.Coin.AddValue(-databaseManager.CharactersProfile.characterItems[currentCharacter].characterTypes[0].price, AnalyticsManager.ResourceItems.Character, GetAnalyticID());
        Menu_Header.Instance.ShowUserCoin();
        BtnBuyCharacter.gameObject.SetActive(false);
        FinalSelectChar();
    }
    /// <summary>
    /// Maps indices 0 to 9 to Character_1 to Character_10. Any other index, such as 10, falls back
    /// to Character_1.
    /// </summary>
    AnalyticsManager.ResourceID GetAnalyticID()
    {
        switch (currentCharacter)
        {
            case 0:
                return AnalyticsManager.ResourceID.Character_1;
            case 1:
                return AnalyticsManager.ResourceID.Character_2;
            case 2:
                return AnalyticsManager.ResourceID.Character_3;
            case 3:
                return AnalyticsManager.ResourceID.Character_4;
            case 4:
                return AnalyticsManager.ResourceID.Character_5;
            case 5:
                return AnalyticsManager.ResourceID.Character_6;
            case 6:
                return AnalyticsManager.ResourceID.Character_7;
            case 7:
                return AnalyticsManager.ResourceID.Character_8;
            case 8:
                return AnalyticsManager.ResourceID.Character_9;
            case 9:
                return AnalyticsManager.ResourceID.Character_10;
            default:
                return AnalyticsManager.ResourceID.Character_1;
        }
    }

    /// <summary>
    /// Next shows only while a later character exists and Prev only above index 0; with 4
    /// characters, index 3 shows only Prev.
    /// </summary>
    void CheckCharacterNextButton()
    {
        characterNextButton.SetActive(currentCharacter < databaseManager.CharactersProfile.characterItems.Length - 1);
        characterPrevButton.SetActive(currentCharacter > 0);
    }

    /// <summary>
    /// Same lock and buy checks as paging, but it never calls FinalSelectChar, so opening the
    /// screen saves nothing about characters.
    /// </summary>
    void FristSetBuyBtns()
    {
        LockIcon.SetActive(false);
        BtnBuyCharacter.gameObject.SetActive(false);
        if (!databaseManager.CharactersProfile.characterItems[currentCharacter].CheckUnlock())
        {
            LockIcon.SetActive(true);
        }
        if (!databaseManager.CharactersProfile.characterItems[currentCharacter].characterTypes[0].bought)
        {
            BtnBuyCharacter.gameObject.SetActive(true);
            TxtPriceCharacter.text = StringHelpers.MoneyFormat(databaseManager.CharactersProfile.characterItems[currentCharacter].characterTypes[0].price);
        }
    }

    /// <summary>
    /// Shows the icon and name and saves the index as the profile's current machine gun. The level
    /// label is first set to ClassLevel, then passed through titleGunLevel.SetText, and the result
    /// is used as a format string that receives upgradeLevel + 1, so a stored upgradeLevel of 0
    /// displays as 1.
    /// </summary>
    void SetMachineGun(int index)
    {
        imagePrimaryGun.sprite = databaseManager.MachinGunsProfile.Items[index].UiIcon;
        databaseManager.MachinGunsProfile.SetGun(index);
        databaseManager.MachinGunsProfile.Save();
        TxtPreGunName.text = databaseManager.MachinGunsProfile.Items[index].GetName;
        TxtPreGunUpgradeLevel.text = databaseManager.MachinGunsProfile.Items[index].ClassLevel.ToString();
        UIHelper.Instance.titleGunLevel.SetText(TxtPreGunUpgradeLevel, false);
        TxtPreGunUpgradeLevel.text = string.Format(TxtPreGunUpgradeLevel.text, databaseManager.MachinGunsProfile.Items[index].upgradeLevel + 1);
    }
    /// <summary>
    /// Hand-gun counterpart of SetMachineGun, writing to the secondary image and labels and saving
    /// to HandGunsProfile.
    /// </summary>
    void SetHandGun(int index)
    {
        imageSecondaryGun.sprite = databaseManager.HandGunsProfile.Items[index].UiIcon;
        databaseManager.HandGunsProfile.SetGun(index);
        databaseManager.HandGunsProfile.Save();
        TxtSecGunName.text = databaseManager.HandGunsProfile.Items[index].GetName;
        TxtSecGunUpgradeLevel.text = databaseManager.HandGunsProfile.Items[index].ClassLevel.ToString();
        UIHelper.Instance.titleGunLevel.SetText(TxtSecGunUpgradeLevel, false);
        TxtSecGunUpgradeLevel.text = string.Format(TxtSecGunUpgradeLevel.text, databaseManager.HandGunsProfile.Items[index].upgradeLevel + 1);
    }

    /// <summary>
    /// Replaces the preview with the first type of the current character, parented under
    /// characterPoint. The weapon depends on time in a 60-second cycle: at Time.time 75, 75 % 60 =
    /// 15 &lt; 30, which picks the hand gun (0); at 100 the remainder is 40, which picks the
    /// machine gun (1).
    /// </summary>
    void InstnaceCharacter()
    {
        Destroy(characterInStage);
        characterInStage = Instantiate(databaseManager.CharactersProfile.characterItems[currentCharacter].characterTypes[0].Item, characterPoint);
        var gun = Time.time % 60 < 30 ? 0 : 1;
        // Every child named Gun_Shoot_point gets its own copy of the chosen gun, with local
        // rotation zeroed so it lines up with that point.
        foreach (var child in characterInStage.GetComponentsInChildren<Transform>())
        {
            if (string.Equals(child.name, "Gun_Shoot_point"))
            {
                var go_gun = Instantiate(gun == 0 ? DatabaseManager.Instance.HandGunsProfile.GetGunPrefab() : DatabaseManager.Instance.MachinGunsProfile.GetGunPrefab(), child);
                go_gun.transform.localEulerAngles = Vector3.zero;
            }
        }
        // The MenuIdle integer uses the same 0 or 1 as the gun choice, so the idle pose matches
        // the weapon held.
        characterInStage.GetComponent<Animator>().SetInteger("MenuIdle", gun);
        characterInStage.GetComponent<Animator>().SetTrigger("MenuIdleTrigger");
        ShowInfos();
    }

    /// <summary>
    /// Power is divided by 3 and speed by 2 before going to the sliders; a power of 1.5 gives 0.5.
    /// English uses name, and any other language uses persianName.
    /// </summary>
    void ShowInfos()
    {
        sliderPower.value = databaseManager.CharactersProfile.GetCharPowerForUI(currentCharacter) / 3f;
        sliderSpeed.value = databaseManager.CharactersProfile.GetCharSpeedForUI(currentCharacter) / 2f;
        TxtCharacterName.text = databaseManager.settings.language == DatabaseManager.Settings.Language.English ? databaseManager.CharactersProfile.characterItems[currentCharacter].name : databaseManager.CharactersProfile.characterItems[currentCharacter].persianName;
    }

    /// <summary>
    /// A slot shows a perk only if perkActives reaches that index, the entry is non-null and it has
    /// a non-empty name; otherwise it shows NonePerkSprite and empty text. Power reads like "2X".
    /// ActivePerksPowerShow must be at least as long as ActivePerksShow.
    /// </summary>
    void ShowActivePerks()
    {
        for (int i = 0; i < ActivePerksShow.Length; i++)
        {
            if (databaseManager.perk.perkActives.Length > i && databaseManager.perk.perkActives[i] != null && !string.IsNullOrEmpty(databaseManager.perk.perkActives[i].GetName))
            {
                ActivePerksShow[i].sprite = databaseManager.perk.perkActives[i].sprite;
                ActivePerksPowerShow[i].text = databaseManager.perk.perkActives[i].PowerX.ToString() + "X";
            }
            else
            {
                ActivePerksShow[i].sprite = databaseManager.perk.NonePerkSprite;
                ActivePerksPowerShow[i].text = "";
            }


        }
    }

    /// <summary>
    /// A locked character plays the lock sound and opens the need-stars popup with its unlockStars.
    /// The buy sound plays before the coin check, so it also sounds when coins fall short. Only
    /// when the balance covers the price does the confirm popup open, showing the formatted price.
    /// </summary>
    void BtnBuyChar()
    {
        print(databaseManager.CharactersProfile.characterItems[currentCharacter].CheckUnlock());
        if (!databaseManager.CharactersProfile.characterItems[currentCharacter].CheckUnlock())
        {
            AudioManager.Instance.SFX.PlayLockItem();
            UIHelper.Instance.ShowPopNeedMoreStar(databaseManager.CharactersProfile.characterItems[currentCharacter].characterTypes[0].unlockStars);
            return;
        }
        AudioManager.Instance.SFX.PlayBuyItem();
        int price = databaseManager.CharactersProfile.characterItems[currentCharacter].characterTypes[0].price;
        if (databaseManager.CurrencyProfile.Coin.Value < price)
        {
            UIHelper.Instance.ShowPopUpNoMony();
            return;
        }
        UIHelper.Instance.ShowPopUpAcceptBuyCharacter(StringHelpers.MoneyFormat(price));
    }

    /// <summary>
    /// Saves the current index as the chosen character; both paths that reach here have confirmed
    /// that its first type is bought.
    /// </summary>
    void FinalSelectChar()
    {
        databaseManager.CharactersProfile.SetChar(currentCharacter);
        databaseManager.CharactersProfile.Save();

    }
}
