/*
 * Runs the in-game overlay: control and power-up buttons, the ammo and magazine readout, the
 * player health bar with its blood-screen effect, the aim pointer, the timer warning pulse and an
 * optional FPS counter. Awake registers the static instance, caches animators and builds the
 * button array. Start then initialises the nested helpers and records the timer's starting
 * colours, which the timer-reset methods later restore. Show resets the overlay for a level, loads
 * power-up counts into grenadeCount, healthCount and artillaryCount, and starts a coroutine that
 * shows the quick-buy panel for a few seconds. Update advances the target health bar's fade each
 * frame during play. Nested serializable classes keep their own inspector references and reach
 * back through HUD.instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Awake and Start dereference GunPointer, ReloadBtn, HealthKitBtn, TxtTimer and TimeBackground
/// without null checks, so those inspector references must be assigned.
/// </summary>
public class HUD : MonoBehaviour
{
    public EnemyShootDirection enemyShootDirection;
    public TargetHealthbar targetHealthbar;
    public MissionQuests missionQuests;
    public PowerupQuickBuy powerupQuickBuy;

    /// <summary>
    /// Set by the first HUD whose Awake runs; TargetHealthbar and PowerupQuickBuy call back into
    /// the HUD through it.
    /// </summary>
    public static HUD instance;
    public GameObject grenadEnemyIcon;
    public GameObject headShotIcon;
    public Text levelTitle;

    [Separator("Btns")]
    public GameObject controllButtonsRoot;
    public GameObject analogButtonsRoot;
    public Button ShootBtn;
    public Button ReloadBtn;
    public Button CoverBtn;
    public Button ChangGunBtn;
    public Button LeftBtn;
    public Button RightBtn;

    /// <summary>
    /// Cached in Awake from ReloadBtn's children; it needs states named "Alarm" and "Blank", which
    /// ReloadButtonAlarm plays by name.
    /// </summary>
    Animator reloadButtonAnimator;
    [SerializeField, Space]
    private Image gunIcon;
    [SerializeField]
    private Sprite PistolSprite;
    [SerializeField]
    private Sprite MachingunSprite;
    [SerializeField, Space]
    private Image CoverImage;
    [SerializeField]
    private Sprite InCoverSprite;
    [SerializeField]
    private Sprite OutCoverSprite;

    [Space]
    public Button GrenadeBtn;
    public Text GrenadeCount;
    public Button HealthKitBtn;
    public Text HealthKitCount;
    public Button ArtillaryBtn;
    public Text ArtillaryCount;
    Animator healthButtonAnimator;
    /// <summary>
    /// The nine control buttons, filled in Awake; InteractibleAllButtons toggles every entry, so
    /// none may be null.
    /// </summary>
    Button[] allButtons;

    [Separator("Sliders")]
    public Slider HealthSlider;
    /// <summary>
    /// An Image rather than a Slider: its fillAmount shows the fraction of the magazine still
    /// loaded.
    /// </summary>
    public Image ClipSizeSlider;
    public Color FullHealthColor;
    public Color LowHealthColor;
    public Image BloodScreenImage;

    [Separator("Pointers")]
    public GameObject GunPointer;
    public GameObject GrenadePointer;

    /// <summary>
    /// Cached from GunPointer in Awake; SetGunPointer, FocusGunPointer and the aim-colour methods
    /// all write to it.
    /// </summary>
    Image GunImage;

    [Separator("Time")]
    public Text TxtTimer;
    public Image TimeBackground;
    public Color AlterTimerColor = Color.red;
    /// <summary>
    /// Length of the PingPong cycle in AlterTimeEndAnimate: the timer text scale swings between 0.5
    /// and 0.5 plus this value.
    /// </summary>
    public float AlterTimerSpeed = 0.5f;

    [Separator("Bullets")]
    public Text TxtAllBullets;
    public Text OutOfAmmoIMage;

    [Separator("FPS")]
    [SerializeField]
    bool showFPS;
    [SerializeField]
    Text FPSTxt;


    /// <summary>
    /// Frame-rate accumulators for GetSecondFPS: elapsed time and frame count for the current
    /// second, and the count from the last completed second.
    /// </summary>
    private float deltaTime;
    private int deltaFrameCount;
    private int fps;

    /// <summary>
    /// Destroy takes effect only at the end of the frame, so the caching below still runs on a
    /// duplicate HUD.
    /// </summary>
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
        GunImage = GunPointer.GetComponent<Image>();
        reloadButtonAnimator = ReloadBtn.gameObject.GetComponentInChildren<Animator>();
        healthButtonAnimator = HealthKitBtn.gameObject.GetComponentInChildren<Animator>();
        allButtons = new Button[9];
        allButtons[0] = ShootBtn;
        allButtons[1] = ReloadBtn;
        allButtons[2] = CoverBtn;
        allButtons[3] = ChangGunBtn;
        allButtons[4] = LeftBtn;
        allButtons[5] = RightBtn;
        allButtons[6] = GrenadeBtn;
        allButtons[7] = HealthKitBtn;
        allButtons[8] = ArtillaryBtn;
    }

    void Start()
    {
        // With no FPS text assigned, showFPS is forced off so Update never writes to a missing
        // Text.
        if (!FPSTxt)
            showFPS = false;
        if (FPSTxt)
            FPSTxt.gameObject.SetActive(showFPS);
        // EnemyShootDirection.Init reads CameraController.Instance, so the camera controller must
        // exist by the time Start runs.
        enemyShootDirection.Init();
        targetHealthbar.Init();
        // Captured before any warning pulse tints the timer; AlterTimeEndReset and EndTime restore
        // these two colours.
        FristTimerColor = TxtTimer.color;
        FristTimeBackgroundColor = TimeBackground.color;
        ReloadButtonAlarm(false);
        HealthButtonAlarm(false);
    }

    void Update()
    {
        // The target health bar's fade timer only counts down while UIManager.InGame is true;
        // outside gameplay it stays frozen.
        if (UIManager.InGame)
        {
            targetHealthbar.InternalUpdate();
        }
        if (showFPS)
        {
            FPSTxt.text = GetSecondFPS();
        }
    }
    #region Some pieces
    /// <summary>
    /// Called at the start of a level, and by EndLessStartAgain. Power-up counts must load first
    /// because the grenade and artillery tutorial checks at the end read them.
    /// </summary>
    public void Show()
    {
        PowerupsInitState();
        ActiveControllButtons(true);
        GrenadeEnemyShow(false);
        HeadshotShow(false);
        SetGrenadePointer(false);
        OutOfAmmo(false);
        ShowTitle();
        missionQuests.Show();
        powerupQuickBuy.Hide();
        // QuickPowerupBuy waits in real time, so the panel still appears and hides while the
        // game's time scale is zero.
        StartCoroutine(QuickPowerupBuy());
        BloodScreenImage.enabled = false;
        ReloadButtonAlarm(false);
        HealthButtonAlarm(false);
        // Only chapter 0, levels 0 to 3 trigger a tutorial scenario here, one or two per level;
        // other levels trigger none from this chain.
        if (DatabaseManager.Instance.Chapters.currentChapterIndex == 0 && DatabaseManager.Instance.Chapters.currentLevelIndex == 0)
        {
            TutorialManager.Instance.CheckTutorialSenario("HudAnalogController", false);
            TutorialManager.Instance.CheckTutorialSenario("HudFire", false);
        }
        else if (DatabaseManager.Instance.Chapters.currentChapterIndex == 0 && DatabaseManager.Instance.Chapters.currentLevelIndex == 1)
        {
            TutorialManager.Instance.CheckTutorialSenario("HudCoverChange", false);
            TutorialManager.Instance.CheckTutorialSenario("HudCoverInOut", false);
        }
        else if (DatabaseManager.Instance.Chapters.currentChapterIndex == 0 && DatabaseManager.Instance.Chapters.currentLevelIndex == 2)
        {
            TutorialManager.Instance.CheckTutorialSenario("HudCoverChange3", false);
        }
        else if (DatabaseManager.Instance.Chapters.currentChapterIndex == 0 && DatabaseManager.Instance.Chapters.currentLevelIndex == 3)
        {
            TutorialManager.Instance.CheckTutorialSenario("HudChangeGun", false);
        }
        if (grenadeCount > 0)
        {
            TutorialManager.Instance.CheckTutorialSenario("HudGrenade", false);
        }
        if (artillaryCount > 0)
        {
            TutorialManager.Instance.CheckTutorialSenario("HudArtillary", false);
        }
    }

    /// <summary>
    /// A null cover hides both side arrows and the gun pointer. Otherwise the pointer is shown and
    /// each arrow appears only when a neighbouring cover position exists on that side.
    /// </summary>
    public void ControllBtnLeftRight(CoverPosController CoverPosInfo)
    {
        if (CoverPosInfo == null)
        {
            LeftBtn.gameObject.SetActive(false);
            RightBtn.gameObject.SetActive(false);
            GunPointer.SetActive(false);

            return;
        }

        GunPointer.SetActive(true);
        if (CoverPosInfo.LeftCoverPos == null)
        {
            LeftBtn.gameObject.SetActive(false);
        }
        else
        {
            LeftBtn.gameObject.SetActive(true);
        }

        if (CoverPosInfo.RightCoverPos == null)
        {
            RightBtn.gameObject.SetActive(false);
        }
        else
        {
            RightBtn.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Only toggles interactable, so the shoot button stays visible. ReloadeButtonActive, by
    /// contrast, hides the whole reload button.
    /// </summary>
    public void ShootButtonActive(bool value)
    {
        ShootBtn.interactable = value;
    }

    public void ReloadeButtonActive(bool value)
    {
        ReloadBtn.gameObject.SetActive(value);
    }

    /// <summary>
    /// Plays the animator states by name, so the reload button's animator must contain "Alarm" and
    /// "Blank".
    /// </summary>
    void ReloadButtonAlarm(bool value)
    {
        if (value)
        {
            reloadButtonAnimator.Play("Alarm");
        }
        else
        {
            reloadButtonAnimator.Play("Blank");
        }
    }

    void HealthButtonAlarm(bool value)
    {
        if (value)
        {
            healthButtonAnimator.Play("Alarm");
        }
        else
        {
            healthButtonAnimator.Play("Blank");
        }
    }


    public void ShowBullets(int CurrentBullets, int AllBullets, int MagazinSize)
    {
        string allBulletsText = AllBullets.ToString();
        // The cast keeps the division from being integer division: 12 of 30 gives 0.4. A
        // MagazinSize of zero does not throw; float division gives infinity or NaN.
        ClipSizeSlider.fillAmount = (float)CurrentBullets / MagazinSize;
        // A reserve whose text has more than four characters is shown as infinity with no alarm.
        // 99999 becomes "∞", while 9999 and -999 are shown as numbers.
        if (allBulletsText.Length > 4)
        {
            TxtAllBullets.text = " ∞ ";
            ReloadButtonAlarm(false);
        }
        else
        {
            TxtAllBullets.text = AllBullets.ToString();
            // The reload alarm runs while fewer than five rounds are loaded: 4 turns it on and 5
            // turns it off.
            if (CurrentBullets < 5)
                ReloadButtonAlarm(true);
            else
                ReloadButtonAlarm(false);
        }
    }

    public void ActiveControllButtons(bool value)
    {
        ActivateAllButtonsRoot(value);
        ActivateAnalog(value);
    }

    public void ShowTime(string GetTime)
    {
        TxtTimer.text = GetTime;
    }

    /// <summary>
    /// Shows the pointer only when it is not already active, and always hides it on false.
    /// </summary>
    public void SetGrenadePointer(bool value)
    {
        if (value && !GrenadePointer.activeSelf)
        {
            GrenadePointer.SetActive(true);
        }
        else if (!value)
        {
            GrenadePointer.SetActive(false);
        }
    }

    /// <summary>
    /// Changing the pointer sprite also forces the pointer visible.
    /// </summary>
    public void SetGunPointer(Sprite GetPointer)
    {
        GunImage.sprite = GetPointer;
        GunPointer.SetActive(true);
    }

    public void TurnOnPointer(bool value)
    {
        GunPointer.SetActive(value);
    }

    /// <summary>
    /// The title is hidden first and shown again only in Mission mode, with the current level's
    /// name.
    /// </summary>
    public void ShowTitle()
    {
        levelTitle.gameObject.SetActive(false);
        if (GameManager.instance.gameMod == GameManager.GameMod.Mission)
        {
            levelTitle.text = DatabaseManager.Instance.Chapters.CurrentLevel.GetLevelName;
            levelTitle.gameObject.SetActive(true);
        }
    }

    public void FocusGunPointer(float value)
    {
        // Scale is 1 + (1 − value) / 2: a value of 0 gives 1.5 and a value of 1 gives 1.0, so the
        // pointer shrinks as focus rises.
        GunPointer.transform.localScale = Vector3.one * (1 + (1f - value) / 2f);
        Color pointerColor = GunImage.color;
        // Alpha is 0.7 + value, so any value of 0.3 or more reaches full opacity. Only alpha
        // changes; the colour set by the aim-colour methods is kept.
        pointerColor.a = 0.7f + value;
        GunImage.color = pointerColor;
    }
    #endregion

    #region Powerups
    /// <summary>
    /// Loads each power-up's active count from DatabaseManager into the HUD fields, then redraws
    /// the buttons with a zero change.
    /// </summary>
    private void PowerupsInitState()
    {
        grenadeCount = DatabaseManager.Instance.powerUp.GetActiveCount(DatabaseManager.PowerUp.typePowerUp.Grenade);
        healthCount = DatabaseManager.Instance.powerUp.GetActiveCount(DatabaseManager.PowerUp.typePowerUp.Health);
        artillaryCount = DatabaseManager.Instance.powerUp.GetActiveCount(DatabaseManager.PowerUp.typePowerUp.Artillary);
        PowerupsRefresh();
    }

    /// <summary>
    /// A delta of 0 just re-clamps each count and resets its text and interactable state from it.
    /// </summary>
    public void PowerupsRefresh()
    {
        PowerupUpdate(DatabaseManager.PowerUp.typePowerUp.Grenade, 0);
        PowerupUpdate(DatabaseManager.PowerUp.typePowerUp.Health, 0);
        PowerupUpdate(DatabaseManager.PowerUp.typePowerUp.Artillary, 0);
    }

    /// <summary>
    /// Update Powerups info In UI
    /// </summary>
    public void PowerupUpdate(DatabaseManager.PowerUp.typePowerUp type, int AdValue)
    {
        // The delta is added, then the count is clamped to 0 to 1000. For example, count 2 with
        // AdValue −3 gives −1, which becomes 0: the text is emptied and the button disabled. A
        // type other than these three changes nothing.
        if (type == DatabaseManager.PowerUp.typePowerUp.Grenade)
        {
            grenadeCount += AdValue;
            grenadeCount = Mathf.Clamp(grenadeCount, 0, 1000);
            if (grenadeCount > 0)
            {
                GrenadeCount.text = grenadeCount.ToString();
                GrenadeBtn.interactable = true;
            }
            else
            {
                GrenadeCount.text = "";
                GrenadeBtn.interactable = false;
            }
        }
        else if (type == DatabaseManager.PowerUp.typePowerUp.Health)
        {
            healthCount += AdValue;
            healthCount = Mathf.Clamp(healthCount, 0, 1000);
            if (healthCount > 0)
            {
                HealthKitCount.text = healthCount.ToString();
                HealthKitBtn.interactable = true;
            }
            else
            {
                HealthKitCount.text = "";
                HealthKitBtn.interactable = false;
            }
        }
        else if (type == DatabaseManager.PowerUp.typePowerUp.Artillary)
        {
            artillaryCount += AdValue;
            artillaryCount = Mathf.Clamp(artillaryCount, 0, 1000);
            if (artillaryCount > 0)
            {
                ArtillaryCount.text = artillaryCount.ToString();
                ArtillaryBtn.interactable = true;
            }
            else
            {
                ArtillaryCount.text = "";
                ArtillaryBtn.interactable = false;
            }
        }
    }

    /// <summary>
    /// Each button is shown only when the caller allows it and the power-up is unlocked. The
    /// refresh then sets interactable from the current counts.
    /// </summary>
    public void ActivatePowerUpButtons(bool Graneade = true, bool Health = true, bool Artillary = true)
    {
        GrenadeBtn.gameObject.SetActive(Graneade && DatabaseManager.Instance.powerUp.Unlocked(DatabaseManager.PowerUp.typePowerUp.Grenade));
        HealthKitBtn.gameObject.SetActive(Health && DatabaseManager.Instance.powerUp.Unlocked(DatabaseManager.PowerUp.typePowerUp.Health));
        ArtillaryBtn.gameObject.SetActive(Artillary && DatabaseManager.Instance.powerUp.Unlocked(DatabaseManager.PowerUp.typePowerUp.Artillary));
        PowerupsRefresh();
    }

    /// <summary>
    /// Skips the unlock check and adds one to each enabled power-up's HUD count only; nothing is
    /// written to DatabaseManager. Disabled types are hidden and made non-interactable.
    /// </summary>
    public void ActivateTutorialPowerUpButtons(bool Graneade, bool Health, bool Artillary)
    {
        GrenadeBtn.gameObject.SetActive(Graneade);
        GrenadeBtn.interactable = Graneade;
        if (Graneade)
        {
            PowerupUpdate(DatabaseManager.PowerUp.typePowerUp.Grenade, 1);
        }
        HealthKitBtn.gameObject.SetActive(Health);
        HealthKitBtn.interactable = Health;
        if (Health)
        {
            PowerupUpdate(DatabaseManager.PowerUp.typePowerUp.Health, 1);
        }
        ArtillaryBtn.gameObject.SetActive(Artillary);
        ArtillaryBtn.interactable = Artillary;
        if (Artillary)
        {
            PowerupUpdate(DatabaseManager.PowerUp.typePowerUp.Artillary, 1);
        }
    }

    /// <summary>
    /// Active/DeActive Artillary power-up button
    /// </summary>
    public void ArtillarySetActive(bool value)
    {
        ArtillaryBtn.gameObject.SetActive(value);
    }
    #endregion

    /// <summary>
    /// Sets the same state on all nine buttons.
    /// </summary>
    public void InteractibleAllButtons(bool value)
    {
        for (int i = 0; i < allButtons.Length; i++)
        {
            allButtons[i].interactable = value;
        }

        // Enabling every button would also enable power-ups with a zero count; the refresh
        // disables those again.
        if (value)
        {
            PowerupsRefresh();
        }
        // In chapter 0, level 0 the joystick is activated whatever value is passed.
        if (DatabaseManager.Instance.Chapters.currentChapterIndex == 0 && DatabaseManager.Instance.Chapters.currentLevelIndex == 0)
        {
            InputManager.instance.Joy.ActivateAnalog(true);
        }
    }

    public void ActivateAllButtonsRoot(bool value)
    {
        controllButtonsRoot.SetActive(value);
    }

    public void ActivateAnalog(bool value)
    {
        analogButtonsRoot.SetActive(value);
    }

    /// <summary>
    /// Hides the gun pointer and both control roots at the end of a level.
    /// </summary>
    public void Win()
    {
        GunPointer.SetActive(false);
        ActiveControllButtons(false);
    }

    /// <summary>
    /// Show already re-enables the control buttons; turning on the pointer afterwards makes it
    /// visible even if no cover has set it yet.
    /// </summary>
    public void EndLessStartAgain()
    {
        Show();
        GunPointer.SetActive(true);
        ActiveControllButtons(true);
    }

    /// <summary>
    /// The icon shows the other weapon type: holding a handgun shows the machine-gun sprite, and
    /// the reverse. Any other gun type leaves the icon as it is.
    /// </summary>
    public void ChangeSpriteChangeGuns()
    {
        if (PlayerManager.Instance.currentGun.type == GunController.Type.HandGun)
        {
            gunIcon.sprite = MachingunSprite;
        }
        else if (PlayerManager.Instance.currentGun.type == GunController.Type.MachineGun)
        {
            gunIcon.sprite = PistolSprite;
        }
    }

    /// <summary>
    /// Replaces the whole colour, including the alpha set by FocusGunPointer, until FocusGunPointer
    /// runs again.
    /// </summary>
    public void ChangeAimColorToTarget(bool value)
    {
        GunImage.color = value ? Color.green : Color.white;
    }

    public void ChangeAimColorToFoundAutotTarget(bool value)
    {
        GunImage.color = value ? Color.yellow : Color.white;
    }

    /// <summary>
    /// Like the gun icon, the sprite shows the state a press would switch to: in cover shows the
    /// out-of-cover sprite.
    /// </summary>
    public void ChangeSpriteChangeCoverState()
    {
        if (PlayerManager.Instance.PlayerStateCurrent == PlayerManager.PlayerState.InCover)
        {
            CoverImage.sprite = OutCoverSprite;
        }
        else if (PlayerManager.Instance.PlayerStateCurrent == PlayerManager.PlayerState.OutCover)
        {
            CoverImage.sprite = InCoverSprite;
        }
    }

    /// <summary>
    /// Always hides the icon first. Showing it also triggers the enemy-grenade tutorial scenario.
    /// </summary>
    public void GrenadeEnemyShow(bool value)
    {
        grenadEnemyIcon.SetActive(false);
        if (value)
        {
            grenadEnemyIcon.SetActive(true);
            TutorialManager.Instance.CheckTutorialSenario("HudEnemyGrenade", false);
        }
    }

    /// <summary>
    /// False hides the icon at once. Each true call starts its own one-second coroutine, and the
    /// first one to finish hides the icon.
    /// </summary>
    public void HeadshotShow(bool value)
    {
        headShotIcon.SetActive(false);
        if (value)
        {
            StartCoroutine(HeadShotHide());
        }
    }

    IEnumerator HeadShotHide()
    {
        headShotIcon.SetActive(true);
        yield return new WaitForSeconds(1);
        HeadshotShow(false);
    }



    /// <summary>
    /// Show Bloodscreen
    /// </summary>
    public void Healthbar(float Value)
    {
        // Compared against the slider's old value before it is overwritten. For example, slider 50
        // and Value 56 gives 56 > 55, which counts as healed.
        bool Healed = Value > HealthSlider.value * 1.1f;
        HealthSlider.value = Value;
        // The square root pulls the colour towards full health: at 25% health it lies halfway
        // between the low and full colours.
        Color newColor = Color.Lerp(LowHealthColor, FullHealthColor, Mathf.Pow(Value / HealthSlider.maxValue, 0.5f));
        HealthSlider.fillRect.GetComponent<Image>().color = newColor;
        // Healing or full health clears the blood screen. Below 30% of max, the screen stays on
        // for 1000000 seconds, until the next call replaces it. Any other hit gives a one-second
        // flash.
        if (Healed || Value == HealthSlider.maxValue)
        {
            BloodScreenImage.enabled = false;
            HealthButtonAlarm(false);
        }
        else if (Value < HealthSlider.maxValue * 0.30f)
        {
            ActiveDangerState(1000000);
            HealthButtonAlarm(true);
        }
        else
        {

            ActiveDangerState(1);
            HealthButtonAlarm(false);
        }
    }

    Coroutine dangerScreenCoroutine;
    /// <summary>
    /// The running blood coroutine is stopped first, so only one coroutine writes the image's
    /// alpha.
    /// </summary>
    public void ActiveDangerState(float bloodDuration)
    {
        if (dangerScreenCoroutine != null)
            StopCoroutine(dangerScreenCoroutine);

        dangerScreenCoroutine = StartCoroutine(BloodScreen(bloodDuration));
    }


    public IEnumerator BloodScreen(float bloodTimer)
    {
        BloodScreenImage.enabled = true;
        // The overlay is flipped by 0 or 180 degrees at random.
        BloodScreenImage.rectTransform.localEulerAngles = new Vector3(0, 0, (Random.value > 0.5f ? 1 : 0) * 180);
        float timeForFade = 0;
        // The peak alpha grows as health falls. At 80% health, 0.2 is clamped up to 0.4; at 10%
        // health it is 0.9.
        float maxAlpha = Mathf.Clamp(1 - (HealthSlider.value / HealthSlider.maxValue), 0.4f, 0.95f);
        Color tempColor = BloodScreenImage.color;
        while (timeForFade < bloodTimer)
        {
            timeForFade += Time.deltaTime;
            // Alpha pulses between half and all of maxAlpha; |sin(2t)| repeats every π/2 seconds,
            // about 1.57.
            tempColor.a = maxAlpha * (0.5f + 0.5f * Mathf.Abs(Mathf.Sin(timeForFade * 2)));
            BloodScreenImage.color = tempColor;
            yield return null;
        }
        // After the timed pulse, each frame keeps 1 − 2·deltaTime of the remaining alpha before
        // the image is disabled.
        while (tempColor.a > 0)
        {
            tempColor.a = Mathf.Lerp(tempColor.a, 0, Time.deltaTime * 2);
            BloodScreenImage.color = tempColor;
            yield return null;
        }
        BloodScreenImage.enabled = false;
    }

    /// <summary>
    /// The coroutine handle is kept so AlterTimeEndReset can stop the pulse. The background tint
    /// stays until a reset or EndTime.
    /// </summary>
    public void AlterTimeEnd(float timer)
    {
        alterTimeEndAnimate = StartCoroutine(AlterTimeEndAnimate(timer));
        TimeBackground.color = AlterTimerColor;
        AudioManager.Instance.SFX.PlayAlarmEndTime();
    }

    /// <summary>
    /// Restores the scale and the colours captured in Start, then stops the pulse if one is
    /// running.
    /// </summary>
    public void AlterTimeEndReset()
    {
        TxtTimer.transform.localScale = Vector3.one;
        TxtTimer.color = FristTimerColor;
        TimeBackground.color = FristTimeBackgroundColor;
        if (alterTimeEndAnimate != null) StopCoroutine(alterTimeEndAnimate);
    }

    /// <summary>
    /// Runs for timer seconds, counted with scaled deltaTime. The text is left at its last scale
    /// and colour until it is reset.
    /// </summary>
    IEnumerator AlterTimeEndAnimate(float timer)
    {
        float cahcTime = timer;
        while (cahcTime > 0)
        {
            cahcTime -= Time.deltaTime;
            // PingPong(Time.time, 0.5) runs from 0 to 0.5 and back, so with the default speed the
            // scale swings between 0.5 and 1.0.
            TxtTimer.transform.localScale = new Vector3(Mathf.PingPong(Time.time, AlterTimerSpeed) + .5f, Mathf.PingPong(Time.time, AlterTimerSpeed) + .5f, Mathf.PingPong(Time.time, AlterTimerSpeed) + .5f);
            // The lerp factor never exceeds AlterTimerSpeed, so with 0.5 the text only reaches
            // halfway to the alert colour.
            TxtTimer.color = Color.Lerp(FristTimerColor, AlterTimerColor, Mathf.PingPong(Time.time, AlterTimerSpeed));
            yield return new WaitForEndOfFrame();
        }
    }

    Color FristTimerColor, FristTimeBackgroundColor;
    Coroutine alterTimeEndAnimate;
    /// <summary>
    /// Restores the timer's starting look and plays the end-time sound.
    /// </summary>
    public void EndTime()
    {
        TxtTimer.transform.localScale = Vector3.one;
        TxtTimer.color = FristTimerColor;
        TimeBackground.color = FristTimeBackgroundColor;
        AudioManager.Instance.SFX.PlayEndTime();
    }

    /// <summary>
    /// The check on activeSelf stops repeated true calls from stacking fade coroutines; false hides
    /// the text at once.
    /// </summary>
    public void OutOfAmmo(bool value)
    {
        if (value && !OutOfAmmoIMage.gameObject.activeSelf)
        {
            OutOfAmmoIMage.gameObject.SetActive(true);
            OutOfAmmoIMage.color += new Color(0, 0, 0, 1);
            StartCoroutine(OutOfAmmoAnim());
        }
        else if (!value)
        {
            OutOfAmmoIMage.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Alpha starts at 1 and falls by deltaTime each frame, reaching about 0 after one second. Then
    /// the text is hidden.
    /// </summary>
    IEnumerator OutOfAmmoAnim()
    {
        float outOfAmmoTimer = 0;
        Color outOfAmmoColor = OutOfAmmoIMage.color;
        outOfAmmoColor.a = 1;
        OutOfAmmoIMage.color = outOfAmmoColor;
        while (outOfAmmoTimer < 1)
        {
            outOfAmmoTimer += Time.deltaTime;
            outOfAmmoColor.a -= Time.deltaTime;
            OutOfAmmoIMage.color = outOfAmmoColor;
            yield return new WaitForEndOfFrame();
        }
        OutOfAmmo(false);
    }

    /// <summary>
    /// Counts frames until the accumulated time reaches one second, then publishes that count: 58
    /// frames over 1.01 s shows "58". Until the first full second the text is "0".
    /// </summary>
    string GetSecondFPS()
    {
        deltaTime += Time.deltaTime;
        deltaFrameCount++;
        if (deltaTime >= 1)
        {
            fps = deltaFrameCount;
            deltaFrameCount = 0;
            deltaTime = 0.0f;
        }
        return fps.ToString();
    }

    /// <summary>
    /// Shows an arrow on the left or right of the screen pointing towards an enemy that fired, with
    /// separate hit and miss animations.
    /// </summary>
    [System.Serializable]
    public class EnemyShootDirection
    {
        [System.Serializable]
        public class Pointer
        {
            public RectTransform root;
            public Image ImageHit;
            public Image ImageMiss;
            [HideInInspector]
            public bool Showing;
            float TimerActivated;

            Animator animatorHit;
            Animator animatorMiss;

            /// <summary>
            /// Rotates the arrow root to the given angle and caches both animators on first use. It
            /// then restarts the hit or miss animation with the "Restart" trigger.
            /// </summary>
            public void ShowDirection(float angle, bool Hitted)
            {
                TimerActivated = Time.time;
                root.localEulerAngles = Vector3.forward * angle;

                if (animatorHit == null || animatorMiss == null)
                {
                    animatorHit = ImageHit.gameObject.GetComponent<Animator>();
                    animatorMiss = ImageMiss.gameObject.GetComponent<Animator>();
                }
                if (Hitted)
                {
                    animatorHit.SetTrigger("Restart");
                }
                else
                {
                    animatorMiss.SetTrigger("Restart");
                }

                Showing = true;
            }
            private float DelayTime = 2;

        }

        public Pointer Left;
        public Pointer Right;

        private Transform lookDirection;

        List<Pointer> pointers = new List<Pointer>();

        /// <summary>
        /// Must run before Show. Each call appends Left and Right to pointers again.
        /// </summary>
        public void Init()
        {
            pointers.Add(Left);
            pointers.Add(Right);
            lookDirection = CameraController.Instance.transform;
        }

        public void Show(Transform enemyTr, bool hitted)
        {
            // Vector from the enemy to the camera. For an enemy straight ahead it is parallel to
            // the camera's backward axis, so the signed angle below is 0.
            Vector3 targetDir = lookDirection.position - enemyTr.position;

            float angle = Vector3.SignedAngle(targetDir, -lookDirection.forward, Vector3.up);

            // Within ±15 degrees no arrow is shown. Beyond that the angle is doubled and capped at
            // 70: −20 becomes −40 on the Right arrow, and 50 becomes 100, clamped to 70, on the
            // Left arrow.
            if (angle < -15)
            {
                angle = Mathf.Clamp(angle * 2, -70, -30);
                Right.ShowDirection(angle, hitted);
            }
            else if (angle > 15)
            {
                angle = Mathf.Clamp(angle * 2, 30, 70);
                Left.ShowDirection(angle, hitted);
            }
        }
    }

    /// <summary>
    /// Shows the health, icon and colour of the enemy just hit, then fades the bar out and hides
    /// it.
    /// </summary>
    [System.Serializable]
    public class TargetHealthbar
    {
        public GameObject Root;
        public Slider Healthbar;
        public Image ImageTarget;
        public Sprite BaseEnemySprite;
        public Color BaseEnemyColor;
        public Sprite BossEnemySprite;
        public Color BossEnemyColor;
        public Sprite VehicleEnemySprite;
        public Color VehicleEnemyColor;
        public Sprite HeliCoopterEnemySprite;
        public Color HeliCoopterEnemyColor;
        public Sprite ExplosdableSprite;
        public Color ExplodableColor;
        public Sprite OtherSprite;
        public Color OtherColor;

        CanvasGroup group;
        Image sliderColor;
        RectTransform sliderRect;
        Vector2 sliderRectSize;
        Vector3 sliderRectPos;
        float timer;
        float DelayHide = 0.7f;
        public void Init()
        {
            Root.SetActive(false);
            // Starting at −DelayHide makes the first InternalUpdate hide the root at once.
            timer = -DelayHide;
            group = Root.GetComponent<CanvasGroup>();
            sliderColor = Healthbar.fillRect.GetComponent<Image>();
            sliderRect = Healthbar.GetComponent<RectTransform>();
            // The original size and position are saved so each show scales from them and changes
            // never compound.
            sliderRectSize = sliderRect.sizeDelta;
            sliderRectPos = sliderRect.localPosition;
        }



        public void ShowBaseEnemytHealth(HealthController enemyShowHealth)
        {
            // A target with Resistance above 90 shows nothing. A dead target only zeroes the
            // slider, without refreshing the timer, so the bar fades out as scheduled.
            if (enemyShowHealth.Resistance > 90)
            {
                return;
            }
            if (enemyShowHealth.dead)
            {
                Healthbar.value = 0;
                return;
            }
            HUD.instance.HeadshotShow(enemyShowHealth.HeadShot);
            float sliderRectPosDir = 1;
            // The enemy type sets the sprite, the colour and a vertical offset factor: 1 base, 1.2
            // boss, 1.5 vehicle, 2 helicopter. Explodable and other targets use −1, which mirrors
            // the bar's offset across the vertical centre. The explodable check applies only when
            // the type matches none of the four.
            if (enemyShowHealth.enemyType == HealthController.EnemyType.BaseEnemy)
            {
                ImageTarget.sprite = BaseEnemySprite;
                ImageTarget.color = BaseEnemyColor;
                sliderColor.color = BaseEnemyColor;
                sliderRectPosDir = 1;

            }
            else if (enemyShowHealth.enemyType == HealthController.EnemyType.BossEnemy)
            {
                ImageTarget.sprite = BossEnemySprite;
                ImageTarget.color = BossEnemyColor;
                sliderColor.color = BossEnemyColor;
                sliderRectPosDir = 1.2f;
            }
            else if (enemyShowHealth.enemyType == HealthController.EnemyType.VehicleEnemy)
            {
                ImageTarget.sprite = VehicleEnemySprite;
                ImageTarget.color = VehicleEnemyColor;
                sliderColor.color = VehicleEnemyColor;
                sliderRectPosDir = 1.5f;
            }
            else if (enemyShowHealth.enemyType == HealthController.EnemyType.Helicoopter)
            {
                ImageTarget.sprite = HeliCoopterEnemySprite;
                ImageTarget.color = HeliCoopterEnemyColor;
                sliderColor.color = HeliCoopterEnemyColor;
                sliderRectPosDir = 2;
            }
            else if (enemyShowHealth.explodable)
            {
                ImageTarget.sprite = ExplosdableSprite;
                ImageTarget.color = ExplodableColor;
                sliderColor.color = ExplodableColor;
                sliderRectPosDir = -1;
            }
            else
            {
                ImageTarget.sprite = OtherSprite;
                ImageTarget.color = OtherColor;
                sliderColor.color = OtherColor;
                sliderRectPosDir = -1;

            }
            timer = DelayHide;
            Healthbar.value = enemyShowHealth.health;
            // Width grows with resistance, kept between 1 and 5. Resistance 0 gives 0.5, raised to
            // 1; 4 gives 2.5; 20 gives 10.5, capped at 5. The Other type is always 1.
            float rectScale = Mathf.Clamp(0.5f + enemyShowHealth.Resistance / 2f, 1, 5);
            if (enemyShowHealth.enemyType == HealthController.EnemyType.Other)
            {
                rectScale = 1;
            }
            sliderRect.sizeDelta = new Vector2(sliderRectSize.x * rectScale, sliderRectSize.y);
            sliderRect.localPosition = new Vector3(sliderRectPos.x, sliderRectPos.y * sliderRectPosDir, sliderRectPos.z);
            group.alpha = 1;
            Root.SetActive(true);
        }

        /// <summary>
        /// A show sets the timer to 0.7, and the bar stays fully opaque while it is non-negative.
        /// Alpha is then timer + 1, falling from 1 to 0.3 over the next 0.7 s, after which the root
        /// is deactivated.
        /// </summary>
        public void InternalUpdate()
        {
            timer -= Time.deltaTime;
            if (timer < -DelayHide)
            {
                if (Root.activeSelf)
                    Root.SetActive(false);
            }
            else if (timer < 0)
            {
                group.alpha = timer + 1;
            }
        }
    }

    /// <summary>
    /// Shows the current level's star objectives and marks them as they are completed.
    /// </summary>
    [System.Serializable]
    public class MissionQuests
    {
        /// <summary>
        /// MissionStar is a struct, so it is changed in place through missionStars[index]; copying
        /// an element into a local would lose newDone and the cached animator.
        /// </summary>
        [System.Serializable]
        public struct MissionStar
        {
            public GameObject starRoot;
            public Text starDesc;
            public Text starChecked;
            [HideInInspector]
            public MissionQuests instanceClass;

            Animator animator;
            [HideInInspector]
            public bool newDone;

            public void Hide()
            {
                starRoot.SetActive(false);
            }

            /// <summary>
            /// Resets newDone. A target completed earlier shows its check mark in doneBeforeColor,
            /// which is read through instanceClass, so that must be set first.
            /// </summary>
            public void Show(DatabaseManager.Chapter.Item.LevelItems.Star.Target targetStar)
            {
                newDone = false;
                starRoot.SetActive(true);
                starDesc.text = targetStar.GetDescription;
                starChecked.gameObject.SetActive(targetStar.done);
                if (targetStar.done)
                {
                    starChecked.color = instanceClass.doneBeforeColor;
                }
                if (animator == null)
                {
                    animator = starRoot.GetComponentInChildren<Animator>();
                }
                if (animator)
                {
                    animator.StopPlayback();
                }
            }

            /// <summary>
            /// Marks the star as completed during this level, in doneNowColor, and plays its
            /// animation if an animator was found.
            /// </summary>
            public void Done()
            {
                starChecked.gameObject.SetActive(true);
                starChecked.color = instanceClass.doneNowColor;
                if (animator)
                {
                    animator.Play(0);
                }
                newDone = true;
            }
        }
        public MissionStar[] missionStars;
        public Color doneNowColor = Color.green;
        public Color doneBeforeColor = Color.green;
        public Text missionHeader;

        /// <summary>
        /// newDone stops a repeat call from playing the reward sound twice for the same star; Show
        /// resets it.
        /// </summary>
        public void Done(int index)
        {
            if (missionStars[index].newDone)
                return;
            missionStars[index].Done();
            AudioManager.Instance.SFX.PlayRewardShow();
        }

        /// <summary>
        /// Mission mode sets the header and fills the stars. Endless and Zombie set their own
        /// header and hide every star. Any other mode falls through to the star loop.
        /// </summary>
        public void Show()
        {
            if (GameManager.instance.gameMod == GameManager.GameMod.Mission)
            {
                UIHelper.Instance.titleGamemodeMission.SetText(missionHeader, false);
            }
            else if (GameManager.instance.gameMod == GameManager.GameMod.EndLess)
            {
                UIHelper.Instance.titleGamemodeEndless.SetText(missionHeader, false);
                Hide();
                return;
            }
            else if (GameManager.instance.gameMod == GameManager.GameMod.Zombie)
            {
                UIHelper.Instance.titleGamemodeZombie.SetText(missionHeader, false);
                Hide();
                return;
            }
            DatabaseManager.Chapter.Item.LevelItems.Star stars = DatabaseManager.Instance.Chapters.CurrentLevel.Stars;
            // Slot i − 1 shows stars.targets[i], so targets[0] has no slot. Slots with no target
            // are hidden: with three slots and three targets, slots 0 and 1 show targets 1 and 2,
            // and slot 2 is hidden.
            for (int i = 1; i <= missionStars.Length; i++)
            {
                if (i >= stars.targets.Length)
                {
                    missionStars[i - 1].Hide();
                }
                else
                {
                    // Set before Show, because Show and Done read the colours through
                    // instanceClass.
                    missionStars[i - 1].instanceClass = this;
                    missionStars[i - 1].Show(stars.targets[i]);
                }
            }
        }
        public void Hide()
        {
            for (int i = 0; i < missionStars.Length; i++)
            {
                missionStars[i].Hide();
            }
        }
    }

    /// <summary>
    /// Offers a one-tap purchase of grenade (items[0]), health kit (items[1]) and artillery
    /// (items[2]) for coins.
    /// </summary>
    [System.Serializable]
    public class PowerupQuickBuy
    {
        public GameObject QuickBuyRoot;

        [Space]
        public Button QuickBuyGrenade;
        public Text QuickGrenadeRepository;

        public Button QuickBuyHealth;
        public Text QuickHealthRepository;

        public Button QuickBuyArtillary;
        public Text QuickArtillaryRepository;


        /// <summary>
        /// The init flag ensures the click listeners are added only once, although Show runs again
        /// after every purchase.
        /// </summary>
        bool init;
        public void Show()
        {
            if (!init)
            {
                init = true;
                QuickBuyGrenade.onClick.AddListener(QuickBuyGrenadeFunc);
                QuickBuyHealth.onClick.AddListener(QuickBuyHealthFunc);
                QuickBuyArtillary.onClick.AddListener(QuickBuyArtillaryFunc);
            }

            // Each count label shows the repository, capped at the current level's capacity.
            QuickGrenadeRepository.text = Mathf.Min(DatabaseManager.Instance.powerUp.items[0].Repository, DatabaseManager.Instance.powerUp.items[0].GetCurrentLevelcapacity).ToString();
            QuickHealthRepository.text = Mathf.Min(DatabaseManager.Instance.powerUp.items[1].Repository, DatabaseManager.Instance.powerUp.items[1].GetCurrentLevelcapacity).ToString();
            QuickArtillaryRepository.text = Mathf.Min(DatabaseManager.Instance.powerUp.items[2].Repository, DatabaseManager.Instance.powerUp.items[2].GetCurrentLevelcapacity).ToString();

            // A buy button is visible only while coins cover the price and the repository is below
            // capacity.
            QuickBuyGrenade.gameObject.SetActive(DatabaseManager.Instance.CurrencyProfile.Coin.Value >= DatabaseManager.Instance.powerUp.items[0].GetPrice && DatabaseManager.Instance.powerUp.items[0].Repository < DatabaseManager.Instance.powerUp.items[0].GetCurrentLevelcapacity);
            QuickBuyHealth.gameObject.SetActive(DatabaseManager.Instance.CurrencyProfile.Coin.Value >= DatabaseManager.Instance.powerUp.items[1].GetPrice && DatabaseManager.Instance.powerUp.items[1].Repository < DatabaseManager.Instance.powerUp.items[1].GetCurrentLevelcapacity);
            QuickBuyArtillary.gameObject.SetActive(DatabaseManager.Instance.CurrencyProfile.Coin.Value >= DatabaseManager.Instance.powerUp.items[2].GetPrice && DatabaseManager.Instance.powerUp.items[2].Repository < DatabaseManager.Instance.powerUp.items[2].GetCurrentLevelcapacity);
            QuickBuyRoot.SetActive(true);
        }

        public void Hide()
        {
            QuickBuyRoot.SetActive(false);
            QuickBuyGrenade.gameObject.SetActive(false);
            QuickBuyHealth.gameObject.SetActive(false);
            QuickBuyArtillary.gameObject.SetActive(false);
        }

        /// <summary>
        /// Coins are deducted before Show runs again, so the button hides if the new balance no
        /// longer covers the price or the repository is now full. The HUD count also rises by one.
        /// </summary>
        private void QuickBuyGrenadeFunc()
        {
            DatabaseManager.Instance.CurrencyProfile.Coin.AddValue(-DatabaseManager.Instance.powerUp.items[0].GetPrice, AnalyticsManager.ResourceItems.PowerUp, AnalyticsManager.ResourceID.Grenade);
            DatabaseManager.Instance.powerUp.items[0].AddRepasitory(1);
            AudioManager.Instance.SFX.PlayBuyItem();
            AnalyticsManager.Instance.EventPowerupBuy(DatabaseManager.PowerUp.typePowerUp.Grenade, 1);
            HUD.instance.PowerupUpdate(DatabaseManager.PowerUp.typePowerUp.Grenade, 1);
            Show();
        }
        private void QuickBuyHealthFunc()
        {
            DatabaseManager.Instance.CurrencyProfile.Coin.AddValue(-DatabaseManager.Instance.powerUp.items[1].GetPrice, AnalyticsManager.ResourceItems.PowerUp, AnalyticsManager.ResourceID.HealthKit);
            DatabaseManager.Instance.powerUp.items[1].AddRepasitory(1);
            AudioManager.Instance.SFX.PlayBuyItem();
            AnalyticsManager.Instance.EventPowerupBuy(DatabaseManager.PowerUp.typePowerUp.Health, 1);

            HUD.instance.PowerupUpdate(DatabaseManager.PowerUp.typePowerUp.Health, 1);
            Show();
        }
        private void QuickBuyArtillaryFunc()
        {
            DatabaseManager.Instance.CurrencyProfile.Coin.AddValue(-DatabaseManager.Instance.powerUp.items[2].GetPrice, AnalyticsManager.ResourceItems.PowerUp, AnalyticsManager.ResourceID.Artillary);
            DatabaseManager.Instance.powerUp.items[2].AddRepasitory(1);
            AudioManager.Instance.SFX.PlayBuyItem();
            AnalyticsManager.Instance.EventPowerupBuy(DatabaseManager.PowerUp.typePowerUp.Artillary, 1);
            HUD.instance.PowerupUpdate(DatabaseManager.PowerUp.typePowerUp.Artillary, 1);
            Show();
        }
    }

    /// <summary>
    /// Active power-up counts, loaded by PowerupsInitState and changed only through PowerupUpdate,
    /// which keeps them between 0 and 1000.
    /// </summary>
    [HideInInspector]
    public int grenadeCount;
    [HideInInspector]
    public int healthCount;
    [HideInInspector]
    public int artillaryCount;
    /// <summary>
    /// Shows the quick-buy panel 0.5 s after Show and hides it 4.5 s later. Both waits use real
    /// time.
    /// </summary>
    IEnumerator QuickPowerupBuy()
    {
        yield return new WaitForSecondsRealtime(0.5f);
        powerupQuickBuy.Show();
        yield return new WaitForSecondsRealtime(4.5f);
        powerupQuickBuy.Hide();
    }
}
