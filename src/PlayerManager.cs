/*
 * Runs the player in a cover-based shooter as a singleton MonoBehaviour built around one
 * PlayerState value. Public calls from the HUD and game flow (Shoot, Reload, ChangeCover,
 * CoverInOut, ChangeGun, grenade, health kit, artillery, end-of-game) mostly set that state and
 * start coroutines. Update then moves the transform toward shooting points or the next cover,
 * pushes a camera mode chosen from the state, and aims grenades. Coroutines later restore
 * previousPlayerState or switch to nextPlayerState after a delay. Init needs the controller,
 * health, HUD and camera references fetched in Start, and it sets playerTr, which
 * SetFristPlayerPos uses.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so the most recently awakened PlayerManager is the one every caller
    /// reaches.
    /// </summary>
    public static PlayerManager Instance;

    // CURRENT STATE
    private PlayerState playerPrivateState;
    public PlayerState PlayerStateCurrent { get => playerPrivateState; set => playerPrivateState = value; }
    /// <summary>
    /// True while walking to either neighbouring cover; most actions check this and refuse to
    /// start.
    /// </summary>
    public bool CoverInChanging { get { return PlayerStateCurrent == PlayerState.ChangingToRight || PlayerStateCurrent == PlayerState.ChangingToLeft; } }
    /// <summary>
    /// Reads the HealthController flag; Update reacts to it only once, because it sets EndGame
    /// afterwards.
    /// </summary>
    public bool Dead { get => health.dead; }

    // Controller
    public PlayerController controller;
    public GunController Gun;
    public GunController MachineGun;
    public HealthController health;
    public CameraController camera;

    //Currents
    public CoverPosController coverCurrent;

    //All CoverPos List
    public Transform[] CoverPosList;

    //SET GAME START OR END
    public bool EndGame, StartGame;

    /// <summary>
    /// All values are seconds. ShootDelay is the minimum wait in StartDelayShooting. ReloadDelay is
    /// handed to the controller in Init. ChangingGunDelay plus 0.2 is the lock time in
    /// StartChangingGun.
    /// </summary>
    public float ShootDelay = 0.5f, ReloadDelay = 1, ChangingGunDelay = 1;

    [HideInInspector]
    public float characterSpeedFactor;

    [Space]
    [SerializeField] float RotateSpeed = 200;
    [SerializeField] float MoveSpeed = 5;
    [SeparatorAttribute("Audio")]
    [SerializeField] private AudioClip audioSfxGrenade;
    [SerializeField] private AudioClip audioSfxGrenadeDrop, audioSfxGrenadeDropPersian;
    [SerializeField] private AudioClip audioSfxHealth, audioSfxHealthPersian;
    [SerializeField] private AudioClip[] audioSfxArtillary, audioSfxArtillaryPersian;
    [SerializeField] private AudioClip audioSfxHeadshot, audioSfxHeadshotPersian;
    [SerializeField] private AudioClip audioSfxOutOfAmmo, audioSfxOutOfAmmoPersian;
    [SerializeField] private AudioClip[] audioSfxMissionCompleated, audioSfxMissionCompleatedPersion;
    [SeparatorAttribute("Camera Info")]
    [SerializeField] Transform camLookTarget, camPosFollow;
    [SeparatorAttribute("Cutscene Info")]
    public CutsceneManager[] cutsceneWin;
    public CutsceneManager[] cutsceneFailTime, cutsceneZombieFail, cutsceneDead, cutsceneIntro;
    [HideInInspector]
    public GunController currentGun;
    InputManager inputManager;
    HUD hud;
    Transform playerTr;
    CoverPosController coverPosNext;
    Vector3 shootingLocation;
    /// <summary>
    /// InChangeGun blocks overlapping gun swaps and shooting. GoingBackToCover drives
    /// BackToCoverCenter. GoingOutFromCover stays true while GoToShootPoint is still moving, and
    /// StartDelayShooting waits on it.
    /// </summary>
    bool InChangeGun, EndSetCam, GoingBackToCover, GoingOutFromCover;
    /// <summary>
    /// Integer copies of the state that CheckStates compares to detect a change between frames.
    /// </summary>
    int LastStateIndex, NowStateIndex;
    bool grenadeMode;
    /// <summary>
    /// granadeTouchPos is the aimed landing point written each frame by GrenadeTargeting.
    /// granadeAnalogDist is the aim distance, clamped between minGrenadeDistance and
    /// maxGrenadeDropDistance.
    /// </summary>
    Vector3 granadeTouchPos;
    float granadeAnalogDist;
    float maxGrenadeDropDistance;
    const int maxGrenadeDistance = 25;
    const int minGrenadeDistance = 5;
    [HideInInspector]
    public bool GreandeKillingState;
    /// <summary>
    /// previousPlayerState is the state that reloads, powerups and gun swaps return to.
    /// nextPlayerState is the state StartDelayShooting and StartChangingGun switch to when they
    /// finish, and Shoot can change it while they wait.
    /// </summary>
    PlayerState previousPlayerState, playerpreviousPrivateState, nextPlayerState;
    bool InCutscene;

    /// <summary>
    /// Kept so that a second powerup stops the pending timer instead of letting two timers restore
    /// state at different moments.
    /// </summary>
    Coroutine DelayusePowerup;

    private void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        //camera
        camera = CameraController.Instance;
        //controller
        controller = GetComponent<PlayerController>();
        //instante
        inputManager = InputManager.instance;
        hud = HUD.instance;
        //health
        health = GetComponent<HealthController>();
        // Marks this HealthController as the player's.
        health.type = HealthController.Type.Player;

        // Create audio source for SFX
        audioSFXSource = gameObject.AddComponent<AudioSource>();
        // Takes the first mixer group matching "Fx"; if the mixer has no such group, the [0] index
        // throws.
        audioSFXSource.outputAudioMixerGroup = AudioManager.Instance.audioMixer.FindMatchingGroups("Fx")[0];
    }


    void Update()
    {
        // Runs before the cutscene and death checks, so state changes are tracked even while other
        // logic is skipped.
        CheckStates();

        if (InCutscene) return;

        // EndGame is set inside this block, so the death handling runs only on the first frame the
        // player is dead.
        if (Dead && !EndGame)
        {
            controller.DeadControl(Dead);
            controller.ChangeCoverPos(0);
            LevelManager.Instance.PlayerDead();
            SetCamSetate();
            EndGame = true;
            StartGame = false;
            return;
        }
        // The order matters here. Firing and cover walking use this frame's state before the
        // camera mode is chosen, and the movement helpers each return early unless their own state
        // applies.
        Shooting();
        if (CoverInChanging)
            CoverChanging();

        SetCamSetate();
        GoToShootPoint();
        BackToCoverCenter();
        GrenadeTargeting();
    }

    /// <summary>
    /// Spine aiming happens here, after the frame's Update work, and is skipped when dead or in a
    /// cutscene.
    /// </summary>
    private void LateUpdate()
    {
        if (Dead || InCutscene) return;
        SpineController();
    }



    /// <summary>
    /// Character and gun prefabs and the gun parameters are assigned before controller.Init(),
    /// which is what provides handGun and machineGun, read right after. State is forced to InCover
    /// first so the optional ChangeGun below is allowed.
    /// </summary>
    public void Init()
    {
        EndGame = false;
        //set ways
        controller.characterPrefab = DatabaseManager.Instance.CharactersProfile.GetCharPrefab();
        controller.gunPrefab = DatabaseManager.Instance.HandGunsProfile.GetGunPrefab();
        controller.machinegunPrefab = DatabaseManager.Instance.MachinGunsProfile.GetGunPrefab();
        // set character speed factor
        characterSpeedFactor = DatabaseManager.Instance.CharactersProfile.GetCharSpeed();

        //set Gunfire Power controller.characterPrefab
        health.Resistance = DatabaseManager.Instance.CharactersProfile.GetCharPower();
        //setGun Parametr
        DatabaseManager.Instance.HandGunsProfile.SetGunParametrs(controller.gunPrefab);
        DatabaseManager.Instance.MachinGunsProfile.SetGunParametrs(controller.machinegunPrefab);

        playerTr = transform;
        playerTr.rotation = Quaternion.identity;


        //SetState
        nextPlayerState = previousPlayerState = PlayerStateCurrent = PlayerState.InCover;
        // Mission mode always restores full health. EndLess and Zombie modes reset only on wave 0,
        // so damage carries over between later waves.
        SetCover(true);
        //Health
        if (GameManager.instance.gameMod == GameManager.GameMod.Mission) health.Reset();
        else if (GameManager.instance.gameMod == GameManager.GameMod.EndLess && LevelManager.Instance.WaveIndex == 0) health.Reset();
        else if (GameManager.instance.gameMod == GameManager.GameMod.Zombie && LevelManager.Instance.WaveIndex == 0) health.Reset();
        //clear
        if (controller.CharacterObject) Destroy(controller.CharacterObject);
        //setController
        if (!controller) print("controller");
        if (!camera) print("camera");
        controller.SpineLookTarget = camera.SpineTarget;
        // set character controller reload delay
        controller.reloadDelay = ReloadDelay;
        // initialize controller
        controller.Init();
        //set
        Gun = currentGun = controller.handGun;
        MachineGun = controller.machineGun;

        // In chapter 0 outside tutorial mode, the player starts with the machine gun, because
        // ChangeGun toggles away from the hand gun assigned just above.
        if (DatabaseManager.Instance.Chapters.currentChapterIndex == 0 && LevelManager.Instance && !LevelManager.Instance.TutorialMode) ChangeGun();

        currentGun.HUDTargetUpdate();
        // Animation speed is the inverse of reload time; for example, a ReloadSpeed of 2 s plays
        // the reload at 0.5× speed.
        controller.ReloadAnimationSpeed(1 / currentGun.ReloadSpeed);
        controller.ChangeCoverAnimationSpeed(characterSpeedFactor);
        //Show Bullet
        hud.ShowBullets(currentGun.CurrentBullets, currentGun.AllBullets, currentGun.MagazineSize);
        // Runs before the camera copies MaxZoom and SensitivityWeight, so the early-level help is
        // reflected in the camera. PerkSetup runs after the copy, so perk zoom changes reach the
        // camera on the next ChangeGun.
        ExtraLowerLevelsAssistant();
        //SetCamera
        camera.CamZoomShoot.x = currentGun.MaxZoom;
        camera.weightSensitivity = currentGun.SensitivityWeight;
        camera.LookTarget = camLookTarget;
        SendCamState(CameraController.CameState.Follow, camPosFollow);
        //GranadeSetup
        maxGrenadeDropDistance = maxGrenadeDistance + DatabaseManager.Instance.CharactersProfile.GetCharPower() * 5;

        PerkSetup();
    }

    public void GameStart(bool value)
    {
        PlayerStateCurrent = PlayerState.InCover;
        StartGame = value;
    }

    public void Clear()
    {
        Destroy(controller.CharacterObject);
    }

    /// <summary>
    /// Needs playerTr, which is only set in Init, so Init has to run first.
    /// </summary>
    public void SetFristPlayerPos(CoverPosController Pos)
    {
        coverCurrent = Pos;
        PlayerStateCurrent = PlayerState.InCover;

        playerTr.position = coverCurrent.transform.position;
    }

    public void ChangeGun()
    {
        // Gun swaps are allowed only from InCover, OutCover or InSooting, and never while a swap
        // is already in progress.
        if (InChangeGun || PlayerStateCurrent == PlayerState.ChangingGun) return;
        if (PlayerStateCurrent != PlayerState.InCover
            && PlayerStateCurrent != PlayerState.OutCover
            && PlayerStateCurrent != PlayerState.InSooting) return;

        InChangeGun = true;
        // Both saved states take the current one, so StartChangingGun returns to it unless Shoot
        // changes nextPlayerState during the swap.
        previousPlayerState = nextPlayerState = PlayerStateCurrent;
        PlayerStateCurrent = PlayerState.ChangingGun;
        // Toggles between the two guns; index 0 is the hand gun and index 1 is the machine gun on
        // the controller.
        if (currentGun == MachineGun)
        {
            currentGun = Gun;
            controller.ChangeGun(0);
        }
        else if (currentGun == Gun)
        {
            currentGun = MachineGun;
            controller.ChangeGun(1);
        }
        currentGun.HUDTargetUpdate();
        controller.ReloadAnimationSpeed(1 / currentGun.ReloadSpeed);
        hud.ShowBullets(currentGun.CurrentBullets, currentGun.AllBullets, currentGun.MagazineSize);
        StartCoroutine(StartChangingGun());

        camera.CamZoomShoot.x = currentGun.MaxZoom;
        camera.weightSensitivity = currentGun.SensitivityWeight;
    }


    /// <summary>
    /// The first four checks run even when the guard below rejects the input. They rewrite the
    /// pending states so that a press or release made during a reload, a step out or a gun swap is
    /// honoured once that action ends.
    /// </summary>
    public void Shoot(bool value)
    {
        // Releasing fire mid-reload after shooting makes the reload end in OutCover instead of
        // resuming fire.
        if (!value && PlayerStateCurrent == PlayerState.InReloading && previousPlayerState == PlayerState.InSooting)
            previousPlayerState = PlayerState.OutCover;
        // Releasing fire while still stepping out makes StartDelayShooting stop at OutCover.
        if (!value && PlayerStateCurrent == PlayerState.GoingOutCover)
            nextPlayerState = PlayerState.OutCover;
        if (PlayerStateCurrent == PlayerState.ChangingGun && previousPlayerState == PlayerState.OutCover)
        {
            if (value) nextPlayerState = PlayerState.InSooting;
            else nextPlayerState = PlayerState.OutCover;
        }

        // Pressing fire mid-reload from OutCover makes the reload end in InSooting, so firing
        // resumes.
        if (value && PlayerStateCurrent == PlayerState.InReloading && previousPlayerState == PlayerState.OutCover)
            nextPlayerState = previousPlayerState = PlayerState.InSooting;

        if (Dead || CoverInChanging || InChangeGun || PlayerStateCurrent == PlayerState.InReloading || PlayerStateCurrent == PlayerState.InPowerup || !StartGame) return;

        if (!value)
        {
            controller.Shooting(false);

            // Releasing fire while shooting leaves the player standing out of cover rather than
            // ducking back.
            if (PlayerStateCurrent == PlayerState.InSooting && !CoverInChanging) SetCover(false);

            return;
        }

        if (PlayerStateCurrent != PlayerState.InSooting)
        {
            // From cover, the player first steps out through StartDelayShooting and starts firing
            // on arrival. From OutCover, firing begins at once.
            if (PlayerStateCurrent == PlayerState.InCover)
            {
                controller.CoverCurrentType(0);
                StartCoroutine(StartDelayShooting());
                nextPlayerState = PlayerState.InSooting;
            }
            else if (PlayerStateCurrent == PlayerState.OutCover)
            {
                controller.CoverCurrentType(0);
                PlayerStateCurrent = PlayerState.InSooting;
                controller.Shooting(true);
            }

        }
    }

    public void Reload()
    {
        // A full magazine makes this a no-op.
        if (currentGun.FullAmmo()) return;

        // Recorded before Shoot(false) below, so a reload started mid-fire returns to InSooting
        // unless fire is released in the meantime.
        previousPlayerState = PlayerStateCurrent;
        if (!currentGun.CanRelod())
        {
            // The spoken out-of-ammo line is skipped while another clip is still playing on this
            // source, so repeated presses don't stack it.
            if (!audioSFXSource.isPlaying)
            {
                if (DatabaseManager.Instance.settings.language == DatabaseManager.Settings.Language.English)
                    audioSFXSource.PlayOneShot(audioSfxOutOfAmmo);
                else
                    audioSFXSource.PlayOneShot(audioSfxOutOfAmmoPersian);
            }
            hud.OutOfAmmo(true);
            TutorialManager.Instance.CheckTutorialSenario("HudOutOfAmmo", false);
            return;
        }
        // A duplicate reload, or one requested while walking between covers, only re-enables the
        // HUD buttons.
        if (PlayerStateCurrent == PlayerState.InReloading || CoverInChanging)
        {
            hud.InteractibleAllButtons(true);
            return;
        }
        // Stops firing before the state becomes InReloading; this call would be ignored after that
        // change.
        Shoot(false);
        PlayerStateCurrent = PlayerState.InReloading;
        controller.ReloadAnims();
        StartCoroutine(Reloading());
    }

    public void ChangeCover(bool RightCover)
    {
        if (CoverInChanging || Dead || PlayerStateCurrent == PlayerState.InReloading || PlayerStateCurrent == PlayerState.InPowerup) return;

        // Picks the neighbouring cover on the requested side. A missing neighbour leaves the state
        // unchanged and refreshes and disables the direction buttons instead.
        coverPosNext = RightCover ? coverCurrent.RightCoverPos : coverCurrent.LeftCoverPos;

        if (coverPosNext)
        {
            PlayerStateCurrent = RightCover ? PlayerState.ChangingToRight : PlayerState.ChangingToLeft;
            controller.ChangeCoverPos(1);
            controller.Shooting(false);
        }
        else
        {
            hud.ControllBtnLeftRight(coverCurrent);
            hud.InteractibleAllButtons(false);
        }
    }

    public void CoverInOut()
    {
        // Only toggles between InCover and OutCover; every other state ignores the call.
        if (PlayerStateCurrent != PlayerState.InCover && PlayerStateCurrent != PlayerState.OutCover) return;

        if (PlayerStateCurrent == PlayerState.InCover)
        {
            // Stepping out reuses the shooting step-out path with OutCover as the end state.
            StartCoroutine(StartDelayShooting());
            nextPlayerState = PlayerState.OutCover;

            //play Cover Animation
            controller.CoverCurrentType(0);


        }
        else if (PlayerStateCurrent == PlayerState.OutCover || PlayerStateCurrent == PlayerState.InSooting)
        {
            // If the current cover has a health component and its health is at or below 0, cover
            // animation type 1 is used; otherwise the cover's own type is used. GoingBackToCover
            // then lets BackToCoverCenter walk the player back.
            if (coverCurrent.healthController && coverCurrent.healthController.originalObject && coverCurrent.healthController.health <= 0) controller.CoverCurrentType(1);
            else controller.CoverCurrentType(coverCurrent.coverTypeIndex);
            GoingBackToCover = true;
        }
    }

    public bool GrenadePreapare()
    {
        // Returns false when a cover change or reload is running, so the caller can leave the
        // grenade unused.
        if (CoverInChanging || PlayerStateCurrent == PlayerState.InReloading) return false;
        Shoot(false);

        grenadeMode = true;
        controller.Grenade(1);

        previousPlayerState = PlayerStateCurrent;
        PlayerStateCurrent = PlayerState.InPowerup;

        // The aim distance starts at one third of (10 + max range); for example, a max of 35 gives
        // 15 units.
        granadeAnalogDist = (10 + maxGrenadeDropDistance) / 3;

        hud.TurnOnPointer(false);
        hud.ActivateAllButtonsRoot(false);

        audioSFXSource.PlayOneShot(audioSfxGrenade);
        return true;
    }

    AudioSource audioSFXSource;

    /// <summary>
    /// Throws at granadeTouchPos as last computed by GrenadeTargeting. In levels with no zombie
    /// waves, a language-specific voice line plays instead of the plain grenade sound.
    /// </summary>
    public void GrenadeDrop()
    {
        if (LevelManager.Instance && LevelManager.Instance.waveZombie.Length == 0)
        {
            if (DatabaseManager.Instance.settings.language == DatabaseManager.Settings.Language.English)
                audioSFXSource.PlayOneShot(audioSfxGrenadeDrop);
            else
                audioSFXSource.PlayOneShot(audioSfxGrenadeDropPersian);
        }
        else
        {
            audioSFXSource.PlayOneShot(audioSfxGrenade);
        }

        grenadeMode = false;
        controller.Grenade(2);
        FXManager.Instance.GrenadePlayerOff();
        StartCoroutine(GranadeDroppingProcess(granadeTouchPos));
        PlayerStateCurrent = PlayerState.InPowerup;
        // The 2 s timer and GranadeDroppingProcess both restore previousPlayerState; the drop
        // process does so after 1.5 s, unless a cover change is running.
        if (DelayusePowerup != null) StopCoroutine(DelayusePowerup);
        DelayusePowerup = StartCoroutine(DelayUsePowerUp(2));

        hud.SetGrenadePointer(false);
        DatabaseManager.Instance.powerUp.Use(DatabaseManager.PowerUp.typePowerUp.Grenade);
        hud.PowerupUpdate(DatabaseManager.PowerUp.typePowerUp.Grenade, -1);

        LevelManager.Instance.statistics.UseXGrenade++;
    }

    public void GrenadeCancel()
    {
        grenadeMode = false;
        FXManager.Instance.GrenadePlayerOff();
        controller.Grenade(0);
        hud.ActivateAllButtonsRoot(true);
        // Returns to the state saved in GrenadePreapare, since no grenade was used.
        PlayerStateCurrent = previousPlayerState;
        hud.TurnOnPointer(true);
    }


    public bool UseHealthKit()
    {
        if (CoverInChanging || PlayerStateCurrent == PlayerState.InReloading) return false;
        Shoot(false);

        // Forces the return state to InCover, so DelayUsePowerUp puts the player in cover after 2
        // s whatever they were doing.
        previousPlayerState = PlayerState.InCover;
        PlayerStateCurrent = PlayerState.InPowerup;
        health.AddHealth(DatabaseManager.Instance.powerUp.healthKitPower);
        DatabaseManager.Instance.powerUp.Use(DatabaseManager.PowerUp.typePowerUp.Health);
        hud.PowerupUpdate(DatabaseManager.PowerUp.typePowerUp.Health, -1);
        // SetCover writes InCover to the state and refreshes the cover-button sprite.
        SetCover(true);
        controller.CoverCurrentType(1);
        if (DelayusePowerup != null) StopCoroutine(DelayusePowerup);
        DelayusePowerup = StartCoroutine(DelayUsePowerUp(2));
        if (DatabaseManager.Instance.settings.language == DatabaseManager.Settings.Language.English)
            audioSFXSource.PlayOneShot(audioSfxHealth);
        else
            audioSFXSource.PlayOneShot(audioSfxHealthPersian);
        return true;
    }

    /// <summary>
    /// Same flow as UseHealthKit, but the state is set to InPowerup last, after SetCover.
    /// </summary>
    public bool UseArtillary()
    {
        if (CoverInChanging || PlayerStateCurrent == PlayerState.InReloading) return false;
        Shoot(false);

        previousPlayerState = PlayerState.InCover;
        SetCover(true);
        controller.CoverCurrentType(1);
        if (DelayusePowerup != null) StopCoroutine(DelayusePowerup);
        DelayusePowerup = StartCoroutine(DelayUsePowerUp(2));
        DatabaseManager.Instance.powerUp.Use(DatabaseManager.PowerUp.typePowerUp.Artillary);
        hud.PowerupUpdate(DatabaseManager.PowerUp.typePowerUp.Artillary, -1);
        // Picks a random clip index from 0 to Length - 1, since the integer Random range excludes
        // its upper bound.
        if (DatabaseManager.Instance.settings.language == DatabaseManager.Settings.Language.English)
            audioSFXSource.PlayOneShot(audioSfxArtillary[Random.RandomRange(0, audioSfxArtillary.Length)]);
        else
            audioSFXSource.PlayOneShot(audioSfxArtillaryPersian[Random.RandomRange(0, audioSfxArtillaryPersian.Length)]);
        PlayerStateCurrent = PlayerState.InPowerup;
        return true;
    }


    /// <summary>
    /// Only the machine gun receives bonus ammunition.
    /// </summary>
    public void GetBulletBonus(int GetValue)
    {
        MachineGun.AllBullets += GetValue;
    }

    void BackToCoverCenter()
    {
        // Moves only while a return to cover is pending and no other action has taken the state.
        if (!GoingBackToCover || CoverInChanging || PlayerStateCurrent == PlayerState.InCover || PlayerStateCurrent == PlayerState.InReloading || PlayerStateCurrent == PlayerState.InPowerup) return;

        // Walks back until within 0.2 units. On arrival, SetCover makes the state InCover, which
        // ends this method's work on later frames.
        if (Vector3.Distance(playerTr.position, coverCurrent.transform.position) > 0.2f)
        {
            playerTr.position = Vector3.MoveTowards(playerTr.position, coverCurrent.transform.position, Time.deltaTime * MoveSpeed * characterSpeedFactor);
        }
        else
        {
            SetCover(true);
            StartCoroutine(BackToCoverDelay());
        }
    }

    /// <summary>
    /// Disables the HUD until the state is InCover. It then auto-reloads when the magazine is below
    /// 30% (for example, 8 / 30 ≈ 0.27 triggers it); the float cast keeps the ratio fractional.
    /// </summary>
    IEnumerator BackToCoverDelay()
    {
        hud.InteractibleAllButtons(false);
        yield return new WaitWhile(() => PlayerStateCurrent != PlayerState.InCover);
        if (((float)currentGun.CurrentBullets / currentGun.MagazineSize) < 0.3f) Reload();
        else if (PlayerStateCurrent != PlayerState.InPowerup) hud.InteractibleAllButtons(true);
        GoingBackToCover = false;
    }

    void GoToShootPoint()
    {
        // Works only during the GoingOutCover step that StartDelayShooting sets.
        if (!StartGame || EndGame || CoverInChanging || GoingBackToCover || CoverInChanging) return;


        if (PlayerStateCurrent == PlayerState.GoingOutCover)
        {
            if (coverCurrent == null || !coverCurrent.ShootingPoint) return;
            shootingLocation = coverCurrent.ShootingPoint.position;
            // A positive signed yaw from the cover's forward to the camera's forward selects the
            // right shooting point, and a negative one selects the left. Either falls back to the
            // central ShootingPoint when that side is not set.
            if (Vector3.SignedAngle(coverCurrent.transform.forward, camera.transform.forward, Vector3.up) > 0)
            {
                if (coverCurrent.ShootingPointRight) shootingLocation = coverCurrent.ShootingPointRight.position;
            }
            else
            {
                if (coverCurrent.ShootingPointLeft) shootingLocation = coverCurrent.ShootingPointLeft.position;
            }



            // Moves at the base MoveSpeed, not scaled by characterSpeedFactor, and clears
            // GoingOutFromCover within 0.1 units so StartDelayShooting can continue.
            if (Vector3.Distance(transform.position, shootingLocation) > 0.1f)
            {
                GoingOutFromCover = true;
                playerTr.position = Vector3.MoveTowards(transform.position, shootingLocation, Time.deltaTime * MoveSpeed * 1);
            }
            else
            {
                GoingOutFromCover = false;
            }
        }



    }

    //EndGame
    public void EndGameWin()
    {
        // Stops play, cancels any cover movement and starts the win animation, HUD screen and a
        // random language-specific completion clip.
        StartGame = false;
        EndGame = true;
        GoingOutFromCover = false;
        GoingBackToCover = false;

        controller.CutsceneEndWin();

        EndSetCam = false;
        SendCamState(CameraController.CameState.Cutscene, null);

        hud.Win();

        if (DatabaseManager.Instance.settings.language == DatabaseManager.Settings.Language.English)
            audioSFXSource.PlayOneShot(audioSfxMissionCompleated[Random.RandomRange(0, audioSfxMissionCompleated.Length)]);
        else
            audioSFXSource.PlayOneShot(audioSfxMissionCompleatedPersion[Random.RandomRange(0, audioSfxMissionCompleatedPersion.Length)]);

    }

    public void EndGameLose()
    {
        StartGame = false;
        EndGame = true;
        GoingOutFromCover = false;
        GoingBackToCover = false;
        // Zombie mode uses the zombie cutscene. Otherwise a living player gets the fail cutscene
        // and a dead player gets the death cutscene.
        if (GameManager.instance.gameMod == GameManager.GameMod.Zombie)
        {
            controller.CutsceneZombiesFail();
            CutsceneZombieFail();
        }
        else if (!Dead)
        {
            controller.CutsceneEndFail();
            CutscenePlayFail();
        }
        else
        {
            CutscenePlayDead();
        }

        EndSetCam = false;
        SendCamState(CameraController.CameState.Cutscene, null);
    }

    public void SetStartCutScene()
    {
        // While InCutscene is true, Update stops after CheckStates and LateUpdate skips spine
        // aiming.
        InCutscene = true;
        EndSetCam = false;
        SetCamSetate();
    }
    public void SetEndCutscene()
    {
        InCutscene = false;
        EndSetCam = false;
        controller.ResetAnimation();
    }


    /// <summary>
    /// Three independent random checks must all pass. For example, with Accuracy 0.8, the first
    /// passes 80% of the time, and the distance limit falls between 12 and 27 units. The last check
    /// passes with probability SensitivityWeight^4, which is about 0.66 for a weight of 0.9.
    /// </summary>
    public bool HeadshotChance(Vector3 targetPos)
    {
        if (Random.value > currentGun.Accuracy) return false; //weapon accuracy
        if (Vector3.Distance(targetPos, transform.position) > (Random.value + currentGun.Accuracy) * 15) return false; // distance
        if (Random.value > Mathf.Pow(currentGun.SensitivityWeight, 4)) return false;

        return true;
    }

    public void HeadshotSFX()
    {
        if (DatabaseManager.Instance.settings.language == DatabaseManager.Settings.Language.English)
            audioSFXSource.PlayOneShot(audioSfxHeadshot);
        else
            audioSFXSource.PlayOneShot(audioSfxHeadshotPersian);
    }

    /// <summary>
    /// Each cutscene method instantiates one random prefab from its array; an empty array throws,
    /// because index 0 does not exist.
    /// </summary>
    public void CutscenePlayIntro()
    {
        Instantiate(cutsceneIntro[Random.RandomRange(0, cutsceneIntro.Length)]);
    }
    public void CutscenePlayWin()
    {
        Instantiate(cutsceneWin[Random.RandomRange(0, cutsceneWin.Length)]);
    }
    public void CutscenePlayFail()
    {
        Instantiate(cutsceneFailTime[Random.RandomRange(0, cutsceneFailTime.Length)]);
    }
    public void CutsceneZombieFail()
    {
        Instantiate(cutsceneZombieFail[Random.RandomRange(0, cutsceneZombieFail.Length)]);
    }
    public void CutscenePlayDead()
    {
        Instantiate(cutsceneDead[Random.RandomRange(0, cutsceneDead.Length)]);
    }

    /// <summary>
    /// Applies active perks once, from Init; null slots are skipped.
    /// </summary>
    void PerkSetup()
    {
        foreach (var item in DatabaseManager.Instance.perk.perkActives)
        {
            if (item != null)
            {
                if (item.typePerk == DatabaseManager.Perk.TypePerk.Cover)
                {
                    // The Cover perk raises resistance by Power percent; for example, Power 20
                    // multiplies it by 1.2.
                    health.Resistance *= 1 + item.Power / 100f;
                }
                else if (item.typePerk == DatabaseManager.Perk.TypePerk.Magzine)
                {
                    // Sets the magazine size to Power percent of itself; for example, 30 with
                    // Power 120 becomes 36.
                    Gun.MagazineSize = Gun.MagazineSize * item.Power / 100;
                    MachineGun.MagazineSize = MachineGun.MagazineSize * item.Power / 100;
                }
                else if (item.typePerk == DatabaseManager.Perk.TypePerk.Scope)
                {
                    // The Scope perk lowers MaxZoom by Power and adds Power/100 to Accuracy; for
                    // example, Power 10 adds 0.1.
                    Gun.MaxZoom -= item.Power;
                    MachineGun.MaxZoom -= item.Power;
                    Gun.Accuracy += item.Power / 100f;
                    MachineGun.Accuracy += item.Power / 100f;
                }
            }
        }

    }

    void ExtraLowerLevelsAssistant()
    {
        if (DatabaseManager.Instance.Chapters.currentChapterIndex == 0)
        {
            // In chapter 0, the assistance fades with level index. For example, level 2 of 10
            // gives 0.8, which lowers the hand gun zoom by 3.2 and sets its sensitivity to 0.68,
            // and lowers the machine gun zoom by 2.4 and sets its sensitivity to 0.76.
            float assistant = 1 - ((float)DatabaseManager.Instance.Chapters.currentLevelIndex / DatabaseManager.Instance.Chapters.Items.Length);

            Gun.MaxZoom -= assistant * 4;
            MachineGun.MaxZoom -= assistant * 3;

            Gun.SensitivityWeight = 1 - assistant * 0.4f;
            MachineGun.SensitivityWeight = 1 - assistant * 0.3f;
        }
    }

    IEnumerator StartDelayShooting()
    {
        // GoingOutCover is what makes GoToShootPoint move the player. The coroutine waits at least
        // ShootDelay, then until that movement ends.
        PlayerStateCurrent = PlayerState.GoingOutCover;
        hud.InteractibleAllButtons(false);
        yield return new WaitForSeconds(ShootDelay);
        yield return new WaitWhile(() => GoingOutFromCover);
        // Uses nextPlayerState as it is now, so a fire release during the wait ends in OutCover
        // instead of InSooting.
        PlayerStateCurrent = nextPlayerState;
        if (PlayerStateCurrent == PlayerState.InSooting) controller.Shooting(true);
        else if (!CoverInChanging) SetCover(false);

        hud.InteractibleAllButtons(true);
    }

    /// <summary>
    /// Called every frame from Update and fires only in InSooting.
    /// </summary>
    public void Shooting()
    {
        if (Dead || EndGame || PlayerStateCurrent != PlayerState.InSooting) return;

        if (PlayerStateCurrent == PlayerState.InSooting)
        {
            // When the gun reports it can't fire, a reload is attempted and the firing animation
            // stops.
            if (!currentGun.Shooting())
            {
                Reload();
                controller.Shooting(false);
            }
            else
            {
                // Keeps the player easing toward the chosen shooting point while firing;
                // FireRateLag pauses the firing animation between shots.
                playerTr.position = Vector3.MoveTowards(transform.position, shootingLocation, Time.deltaTime * MoveSpeed * characterSpeedFactor);
                if (currentGun.FireRateLag) controller.Shooting(false);
                else controller.Shooting(true);
            }
            hud.ShowBullets(currentGun.CurrentBullets, currentGun.AllBullets, currentGun.MagazineSize);
        }
        else
        {
            controller.Shooting(false);
        }
    }

    IEnumerator Reloading()
    {
        hud.InteractibleAllButtons(false);
        currentGun.ReloadPlaySFX();
        yield return new WaitForSeconds(currentGun.ReloadSpeed);
        currentGun.Reloading();
        // If a cover change is running when the reload ends, its changing state is kept instead of
        // being replaced by the saved one.
        if (CoverInChanging) previousPlayerState = PlayerStateCurrent;
        PlayerStateCurrent = previousPlayerState;
        hud.ShowBullets(currentGun.CurrentBullets, currentGun.AllBullets, currentGun.MagazineSize);
        hud.InteractibleAllButtons(true);
    }

    IEnumerator StartChangingGun()
    {
        hud.InteractibleAllButtons(false);
        yield return new WaitForSeconds(ChangingGunDelay + 0.2f);
        hud.InteractibleAllButtons(true);
        InChangeGun = false;
        // A swap started in cover always returns to cover; otherwise the state becomes
        // nextPlayerState, which Shoot may have set during the swap.
        if (previousPlayerState == PlayerState.InCover) PlayerStateCurrent = previousPlayerState;
        else PlayerStateCurrent = nextPlayerState;
    }

    /// <summary>
    /// Runs each frame while changing cover, in three distance bands. Beyond 2 units the player
    /// turns to face the path. Between 0.2 and 2 units the player turns to match the destination
    /// rotation and the move animation stops. At 0.2 units or less the player snaps into place and
    /// the new cover becomes current.
    /// </summary>
    void CoverChanging()
    {
        if (Dead) return;

        playerTr.position = Vector3.MoveTowards(transform.position, coverPosNext.transform.position, Time.deltaTime * MoveSpeed * characterSpeedFactor);
        controller.CoverCurrentType(coverPosNext.coverTypeIndex);

        float Distance = Vector3.Distance(transform.position, coverPosNext.transform.position);
        if (Distance > 2)
        {
            Quaternion Directon = Quaternion.LookRotation(coverPosNext.transform.position - playerTr.position, Vector3.up);
            // Keeps only the y and w parts of the rotation so the turn stays about the vertical
            // axis.
            Directon = new Quaternion(0, Directon.y, 0, Directon.w);

            playerTr.rotation = Quaternion.RotateTowards(transform.rotation, Directon, Time.deltaTime * RotateSpeed * characterSpeedFactor);
            hud.InteractibleAllButtons(false);
        }
        else if (Distance > 0.2f)
        {
            playerTr.rotation = Quaternion.RotateTowards(transform.rotation, coverPosNext.transform.rotation, Time.deltaTime * RotateSpeed * characterSpeedFactor);
            hud.InteractibleAllButtons(false);
            controller.ChangeCoverPos(0);
        }
        else
        {
            playerTr.rotation = coverPosNext.transform.rotation;
            playerTr.position = coverPosNext.transform.position;
            coverCurrent = coverPosNext;
            coverPosNext = null;
            hud.InteractibleAllButtons(true);
            hud.ControllBtnLeftRight(coverCurrent);
            SetCover(true);
        }
    }

    /// <summary>
    /// The only place besides direct assignments that switches between InCover and OutCover, and it
    /// also refreshes the cover-button sprite.
    /// </summary>
    void SetCover(bool inCover)
    {
        if (inCover) PlayerStateCurrent = PlayerState.InCover;
        else PlayerStateCurrent = PlayerState.OutCover;

        HUD.instance.ChangeSpriteChangeCoverState();

    }

    void SpineController()
    {
        // The spine aims only when the player is out of cover and free: not moving between covers,
        // returning, stepping out, reloading, swapping guns or using a powerup.
        if (!CoverInChanging && !GoingBackToCover && PlayerStateCurrent != PlayerState.InCover && PlayerStateCurrent != PlayerState.InPowerup && PlayerStateCurrent != PlayerState.GoingOutCover && PlayerStateCurrent != PlayerState.InReloading && PlayerStateCurrent != PlayerState.ChangingGun)
            controller.SpineController();
    }

    void SetCamSetate()
    {
        // Death forces the cutscene camera mode regardless of state.
        if (Dead)
        {
            EndSetCam = false;
            SendCamState(CameraController.CameState.Cutscene, null);
            return;
        }

        // States without a branch here, such as GoingOutCover, InPowerup and ChangingGun, send
        // nothing and leave the camera in its last mode.
        if (CoverInChanging)
        {
            SendCamState(CameraController.CameState.Follow, null);
        }
        else if (PlayerStateCurrent == PlayerState.InCover)
        {
            SendCamState(CameraController.CameState.Looking, camPosFollow);
        }
        else if (PlayerStateCurrent == PlayerState.OutCover)
        {
            SendCamState(CameraController.CameState.Looking, camPosFollow);
        }
        else if (PlayerStateCurrent == PlayerState.InSooting)
        {

            SendCamState(CameraController.CameState.Shooting, camPosFollow);
        }
        else if (PlayerStateCurrent == PlayerState.InReloading)
        {
            SendCamState(CameraController.CameState.Looking, camPosFollow);
        }
    }

    void SendCamState(CameraController.CameState GetState, Transform GetPos)
    {
        // Once EndGame is true, or no camera exists, nothing is sent.
        if (EndGame || !camera) return;

        camera.setCamState(GetState, GetPos);
        EndSetCam = true;
    }

    /// <summary>
    /// Clears EndSetCam whenever the state's integer value differs from the previous frame's.
    /// </summary>
    void CheckStates()
    {
        NowStateIndex = (int)PlayerStateCurrent;
        if (NowStateIndex != LastStateIndex)
        {
            LastStateIndex = (int)PlayerStateCurrent;
            EndSetCam = false;
        }
    }


    void GrenadeTargeting()
    {
        if (!grenadeMode) return;

        // Vertical input changes the aim distance by half its value per frame, clamped to 5 up to
        // the max range. The fallback landing point is flattened to y = 0.
        granadeAnalogDist += inputManager.Vertical / 2;
        granadeAnalogDist = Mathf.Clamp(granadeAnalogDist, minGrenadeDistance, maxGrenadeDropDistance);
        Vector3 drop = playerTr.position + (camera.transform.forward * granadeAnalogDist);
        granadeTouchPos = new Vector3(drop.x, 0, drop.z);

        //grenade throw range
        int raycastLenghtOffset = (camera.transform.eulerAngles.x < 15 || camera.transform.eulerAngles.x > 180) ? 10 : 1;
        RaycastHit hit;
        if (Physics.Raycast(new Ray(camera.transform.position + camera.transform.forward * raycastLenghtOffset, camera.transform.forward), out hit, (maxGrenadeDropDistance - raycastLenghtOffset)))
        {
            // A hit moves the landing point onto the surface and shows the ground marker. A miss
            // hides the marker, shows the HUD pointer and keeps the flat fallback point.
            granadeTouchPos = hit.point;
            hud.SetGrenadePointer(false);
            FXManager.Instance.GrenadePos(granadeTouchPos);
        }
        else
        {
            hud.SetGrenadePointer(true);
            FXManager.Instance.GrenadePlayerOff();
        }
    }

    IEnumerator GranadeDroppingProcess(Vector3 granadeTarget)
    {

        // Power and radius are read at throw time, so later changes don't affect a grenade already
        // thrown.
        int grenadePower = DatabaseManager.Instance.powerUp.grenadePower;
        int grenadeRadius = DatabaseManager.Instance.powerUp.grenadeRadius;

        yield return new WaitForSeconds(1);
        GreandeKillingState = true;
        yield return new WaitForSeconds(0.5f);
        // After a 1.5 s flight, LevelManager may move the target before the explosion is spawned.
        granadeTarget = LevelManager.Instance.CheckGrenadeSnapToHeli(granadeTarget);


        FXManager.Instance.Explosion(granadeTarget, grenadePower, grenadeRadius, FXManager.ExplosionType.Grenade);
        // The saved state is restored here unless a cover change is running; the gun pointer is
        // also restored.
        if (!CoverInChanging) PlayerStateCurrent = previousPlayerState;
        hud.TurnOnPointer(true);
        hud.SetGunPointer(currentGun.Pointer);
        yield return new WaitForSeconds(1);
        GreandeKillingState = false;
        controller.Grenade(0);
        AnalyticsManager.Instance.EventPowerupUse(DatabaseManager.PowerUp.typePowerUp.Grenade);
    }
    /// <summary>
    /// Locks the HUD for the given delay, then unlocks it and restores the state saved before the
    /// powerup.
    /// </summary>
    IEnumerator DelayUsePowerUp(float delay)
    {
        hud.InteractibleAllButtons(false);
        yield return new WaitForSeconds(delay);
        hud.InteractibleAllButtons(true);
        hud.ActivateAllButtonsRoot(true);
        PlayerStateCurrent = previousPlayerState;
    }

    /// <summary>
    /// The explicit integer values are what CheckStates compares to detect state changes.
    /// </summary>
    public enum PlayerState
    {
        InCover = 0,
        ChangingToRight = 1,
        ChangingToLeft = 2,
        OutCover = 3,
        GoingOutCover = 4,
        InSooting = 5,
        InReloading = 6,
        InPowerup = 7,
        Dead = 8,
        ChangingGun = 9,
    }
}
