/*
 * Drives one enemy, which is a regular soldier, a boss or a zombie, through a per-frame loop.
 * Update moves it along optional waypoints into its assigned cover. Non-zombies then run a timed
 * cycle of hiding, standing up, aiming, firing raycast shots at the player's head and returning to
 * cover. Bosses also swap guns, throw grenades and move to another cover after repeated hits.
 * Zombies skip guns and shooting, walk with a sideways sway that grows near the player, and play
 * proximity voice lines. Start must run first, and on death a coroutine plays the death animation,
 * reports to the level manager, resets timers and cover use, and deactivates the object.
 */
using System.Collections;
using UnityEngine;

public class EnemeyController : MonoBehaviour
{
    [SerializeField] bool testModeLocal;
    /// <summary>
    /// Always returns false, so every debug text update and Debug.DrawRay guarded by testingMode is
    /// skipped; testModeLocal only affects the volume log in Dialog.Play.
    /// </summary>
    private bool testingMode { get { return false; } }
    // Base Gun Setting
    private const float HandgunShootRateBase = 1f, HandgunShootPowerBase = 5f, HandgunShootTimeBase = 1f;
    private const float MachinegunShootRateBase = 1f, MachinegunShootPowerBase = 1, MachinegunShootTimeBase = 1f;


    [Separator("Boss Debug")]
    public bool AllowGrenade = true;
    public bool AllowChangeDamageCover = true;
    public bool AllowChangeBackToCoverReciveDamage = true;
    public bool AllowChangeGun = true;
    /// <summary>
    /// Distance at which the enemy counts as having reached a waypoint, or as close enough to its
    /// cover to stop running and settle into it.
    /// </summary>
    public float MaxDisSitCover = 0.5f;
    private float SpeedMoveDefault = 5;
    private float SpeedRotateDefault = 150;
    /// <summary>
    /// Movement speed used for zombies in place of the AI-level based SpeedMove.
    /// </summary>
    [HideInInspector] public float ZombieMoveSpeed = 1;
    /// <summary>
    /// Third probability gate for a shot to damage the player; DecreaseAccuracyDelayt lowers it for
    /// a second after a hit and leaves it 5% lower afterwards.
    /// </summary>
    private float StaminaSafty = 1f;
    /// <summary>
    /// Seconds from death to deactivation; Start doubles it for zombies, and SetDeadDelay spends
    /// the first 2 of them before counting the kill.
    /// </summary>
    private float TimeRemoveDead = 3f;
    /// <summary>
    /// Cleared once the enemy is seated in a cover whose health controller is not dead, and set
    /// again when it stands up to shoot.
    /// </summary>
    [HideInInspector] public bool OutCover = true;

    /// <summary>
    /// Extra Euler rotation applied to the head bone after LookAt in HeadLookController.
    /// </summary>
    [SerializeField] private Vector3 headLookOffset = new Vector3(0, -90, -90);

    #region Obj


    #region Public

    [System.Serializable]
    public enum Type { Base, boss, Zombie }

    [Separator("Dialogue")]
    public Dialog MovingDialog, KillYouDialog, ThrowGrenadeDialog;
    [Space]
    public Dialog ZombieDialogueIdle;
    public Dialog ZombieDialogueShout, ZombieDialogueDamage, ZombieDialogueAttack, ZombieDialogueLaugh, ZombieDialogueDead;

    /// <summary>
    /// One set of voice clips for a single situation. Init must be called with the owning enemy
    /// before Play or Stop, because both use that enemy's AudioSource, position and type.
    /// </summary>
    [System.Serializable]
    public class Dialog
    {
        [SerializeField] private AudioClip[] Dialdogs;
        [SerializeField] private AudioClip[] DialdogsPersian;
        private AudioSource audioSource { get { return instance.audioSource; } }
        /// <summary>
        /// Volume is clamp01(1.1 - distance * 0.02). At 5 units or closer it is full, at 30 units
        /// it is 0.5, and at 55 or more it is silent.
        /// </summary>
        private const float EnemyDeathDistanceVolumeFactor = 0.02f;
        private EnemeyController instance;
        /// <summary>
        /// Remembered so the next random pick can avoid playing the same clip twice in a row.
        /// </summary>
        private AudioClip lastPlayedAudioClip;
        public void Init(EnemeyController en)
        {
            instance = en;
        }
        public void Play(bool randomize = false, bool force = false)
        {
            // Non-zombie lines are suppressed while the level manager's enemyTalkingDialogue flag
            // is set. Any line also waits for the current one to finish. Force skips both checks.
            if (instance.EnemyType != EnemeyController.Type.Zombie && instance.levelManager.enemyTalkingDialogue && !force)
                return;
            if (audioSource.isPlaying && !force)
                return;
            audioSource.volume = Mathf.Clamp01(1.1f - (Vector3.Distance(instance.playerTransform.position, instance.transform.position) * EnemyDeathDistanceVolumeFactor));
            audioSource.pitch = Random.Range(0.9f, 1.1f);
            // Unforced zombie lines play at half the distance-based volume.
            if (instance.EnemyType == EnemeyController.Type.Zombie && !force)
                audioSource.volume /= 2;
            if (instance.testModeLocal)
                print("Audio Play Volume: " + audioSource.volume.ToString());

            AudioClip dialogue;
            // The Persian list is used only when that language is selected and the list has clips;
            // otherwise the default list is used, and when both are empty nothing plays.
            if (DatabaseManager.Instance.settings.language == DatabaseManager.Settings.Language.Persian && DialdogsPersian.Length != 0)
            {
                // Redraws while the pick equals the last clip, but only when there is more than
                // one clip, so a single-clip list cannot loop forever.
                do
                {
                    dialogue = DialdogsPersian[Random.Range(0, DialdogsPersian.Length)];
                } while (DialdogsPersian.Length > 1 && dialogue == lastPlayedAudioClip);
                lastPlayedAudioClip = dialogue;
            }
            else if (Dialdogs.Length != 0)
            {
                do
                {
                    dialogue = Dialdogs[Random.Range(0, Dialdogs.Length)];
                } while (Dialdogs.Length > 1 && dialogue == lastPlayedAudioClip);
                lastPlayedAudioClip = dialogue;
            }
            else
            {
                return;
            }

            if (dialogue)
                audioSource.PlayOneShot(dialogue);
            // Reports the clip length to the level manager through SendDialogueState.
            instance.SendDialogueState(dialogue.length);
        }
        public void Stop()
        {
            audioSource.Stop();
        }
    }

    /// <summary>
    /// Shared by every Dialog of this enemy; Start routes it to the first mixer group matching Fx.
    /// </summary>
    private AudioSource audioSource;

    public bool ZombieIsTrigger;
    #region Setup
    #region Components

    /// <summary>
    /// Health of the player target. Shots damage the player or their cover only while this is set,
    /// and it is assigned outside this class.
    /// </summary>
    [HideInInspector] public HealthController TargetHealth;

    #region Movements
    [Separator("Movement Setting")]
    public CoverPosController CoverPos;
    /// <summary>
    /// Current turning speed in degrees per second. It is raised on entering or leaving cover and
    /// eased back to SpeedRotateDefault while moving or aiming.
    /// </summary>
    float SpeedRunningRotate;
    /// <summary>
    /// Seconds since a boss's last gun swap, compared against SecondaryGun.MaxTimeAvailable.
    /// </summary>
    float TimerChangeGun = 0;
    Animator animator;
    bool NowChangeGun;
    /// <summary>
    /// Optional waypoints walked before reaching CoverPos. NextPath holds the one currently
    /// targeted and stays null until SetEnemyPath runs.
    /// </summary>
    public Transform[] enemyPaths;
    Transform NextPath;
    #endregion
    #region Manager
    LevelManager levelManager;
    #endregion
    #region Guns


    /// <summary>
    /// Inspector settings for one weapon slot. InitGun picks one prefab at random and copies
    /// ShootRate and ShootPower onto its controller, while ShootingTime sets how long each standing
    /// phase fires.
    /// </summary>
    [System.Serializable]
    public class Gun
    {
        public UnityEngine.GameObject[] GunPrefabs;
        public float ShootRate = 0.5f;
        public float ShootPower = 10f;
        /// <summary>
        /// Read only for the secondary slot: the boss swaps weapons each time this many seconds
        /// pass in ChangGun.
        /// </summary>
        [Range(10, 60)] public float MaxTimeAvailable = 0f;
        public float ShootingTime = 3f;
    }
    [Separator("Guns")]
    public Gun MainGun;
    public Gun SecondaryGun;
    /// <summary>
    /// The active weapon. ChangGun swaps it between the two instantiated controllers, and
    /// ActiveGunClass tracks the matching Gun settings.
    /// </summary>
    [Space] public GunController currentGun;
    GunController mainGunController;
    GunController secondGunController;
    Gun ActiveGunClass;
    #endregion

    #endregion

    [Separator("AI And Shoot Setting")]
    public Type EnemyType;
    /// <summary>
    /// 0 means unset, and LevelDifficaultyAI fills it only in that case. It feeds accuracy, speed,
    /// timings, grenade delay, pointer delay and hit reactions.
    /// </summary>
    [Tooltip("If default zero, Got value from level difficaulty AI")]
    [Range(0, 10)]
    [SerializeField] private int AILevel = 0;
    [HideInInspector]
    public int LevelDifficaultyAI
    {
        // Keeps an inspector AI level above 0, but always turns on automatic tuning. Start applies
        // that tuning, so the derived gun and cover values only change if this is set before
        // Start.
        set
        {
            if (AILevel == 0)
            {
                AILevel = value;
            }
            audtoSettingByAI = true;
        }
    }
    bool audtoSettingByAI;
    #region Cover Items
    /// <summary>
    /// Ranges from which SetRndItems draws each cycle's hide time, aiming delay and wait before
    /// returning to cover; automatic tuning in Start overwrites them.
    /// </summary>
    [Space] public Vector2 MinMaxCoverTime;
    public Vector2 MinMaxStartAming, MinMaxWaitBackCover;
    #endregion

    #region Boss State

    /// <summary>
    /// Tracks a boss's recent hits so that enough of them close together push it to another cover;
    /// the delay and minimum are fixed at 2.
    /// </summary>
    [System.Serializable]
    public struct GetBullet
    {
        public float BaseReactionByGetBullet;
        [HideInInspector] public int NumberGetBullet;
        [HideInInspector] public float GetBulletAtTime;
        public float GetBulletTimeDelay { get { return 2; } }
        public float MinBulletGotToCover { get { return 2; } }
    }
    GetBullet BossGetBulletReaction;

    #endregion



    #endregion

    #region HUD

    [Separator("HUD")]
    [SerializeField] private TextMesh TxtMesh;
    [SerializeField] private TextMesh TxtBossState;
    [SerializeField] private GameObject Pointer;
    /// <summary>
    /// Origin of the shot raycasts; Start sets it to the first gun's fire point.
    /// </summary>
    Transform RayPos;
    /// <summary>
    /// Time.time when the HUD pointer was last shown, used by CeckPointerShow to decide when to
    /// show it again.
    /// </summary>
    float pointerLastShowTime = 0;
    #endregion

    #region Initiators

    #region Color And Mask

    [Separator("Color And Mask")]
    public Color[] MaskColors;
    /// <summary>
    /// Material whose _MaskColor is set to a random entry of MaskColors.
    /// </summary>
    Material material;

    #endregion

    #endregion
    #endregion

    const string GunShootPlaceName = "Gun_Shoot_point";
    const string HeadName = "Head";
    const string SpineName = "Spine";

    Transform GunShotPlace;


    /// <summary>
    /// Found in Start. The player's head is both aim point and look target, and the enemy's head
    /// and spine drive HeadLookController.
    /// </summary>
    Transform playerTransform, playerHeadTarget, EnemyHeadTarget, EnemySpine;


    //shooting
    float TimerOutOfCover, TimerInCover, TimeThrowGrenade, TimerThrowGrenade;
    /// <summary>
    /// Grenade delay before the AI adjustment; BossTimeThrowGrenade subtracts 0.5 seconds per AI
    /// level.
    /// </summary>
    const float BaseTimeThrowGrenade = 15f;
    /// <summary>
    /// Random offset from the player's head where a shot's trail ends: below the head on a hit,
    /// around it on a miss.
    /// </summary>
    Vector3 offsetTrailTarget;

    //input
    float RndShootRate;
    /// <summary>
    /// Per-shot values redrawn by SetRandomGunParameter within 10% of the current gun's rate and
    /// power.
    /// </summary>
    float RndShootPower;
    /// <summary>
    /// Per-cycle timings drawn by SetRndItems.
    /// </summary>
    float RndCoverTime, RndAmingTime, RndWaitingReturnCover;
    /// <summary>
    /// Seconds since the last shot. Initialised to RndShootRate so the first shot of a phase fires
    /// as soon as aiming ends.
    /// </summary>
    float TimerCurrentBullet = 0;

    #region Animation Tag Name
    const string gunTypeTrigger = "GunType";
    const string DeadTrigger = "Dead";
    const string DeadByExplosionTrigger = "ExplosionDead";
    const string CoverTrigger = "CoverType";
    const string ChangeCoverTrigger = "ChangeCover";
    const string ShootingTrigger = "Shoot";
    const string Grenade = "Grenade";

    const string ZombieWalkType = "WalkType";
    const string ZombieHitType = "HitType";
    const string SpeedMultiplier = "SpeedMultiplier";
    const string ZombieEating = "ZombieEating";
    #endregion

    /// <summary>
    /// ActiveShooting is set on reaching cover and cleared when heading back. InCover stays true
    /// from arrival through standing and firing until the return begins.
    /// </summary>
    bool ActiveShooting, InCover;

    public HealthController health;
    PlayerManager playerManager;
    PlayerController playerController;
    CoverPosController PlayerCover;

    /// <summary>
    /// False when no HealthController is assigned, so checks before Start treat the enemy as alive.
    /// </summary>
    [HideInInspector] public bool dead { get { return (health && health.dead); } }

    /// <summary>
    /// Animator cover pose taken from the cover position, forced to 1 once the cover is destroyed,
    /// and reapplied when returning to cover.
    /// </summary>
    int CoverTypeIndex;
    int currentPaths;
    private int RndHandGun = 0, RndMachingGun = 0;
    /// <summary>
    /// Distance in units within which zombies slow down and sway harder, and beyond which they use
    /// idle rather than attack voice lines.
    /// </summary>
    const int distZombieNear = 10;
    private float distZombieFromPlayer;
    private float distZombieFactor;
    /// <summary>
    /// AILevel tenths, minus half of the player's speed factor while the player is changing cover.
    /// AILevel 7 gives 0.7 against a player who stays put.
    /// </summary>
    private float ShotAccuracy { get { return (AILevel * 0.1f) - (playerManager.CoverInChanging ? playerManager.characterSpeedFactor / 2 : 0); } }
    /// <summary>
    /// Point the enemy steps to when standing up; one of the cover's shooting points is chosen at
    /// each return to cover.
    /// </summary>
    private Transform selectRandShootPoint;

    /// <summary>
    /// Set when a zombie reaches a ZombieTrigger collider.
    /// </summary>
    public bool Eating;
    [SerializeField] private float headLang;

    public enum ShootHitedType
    {
        Player, Cover, Fail
    }

    #endregion
    #region init
    private void Awake()
    {

    }
    // Start is called before the first frame update
    void Start()
    {
        // Caches the level and player singletons, which must exist when the enemy starts.
        levelManager = LevelManager.Instance;
        playerManager = PlayerManager.Instance;
        playerController = playerManager.controller;
        playerTransform = playerManager.transform;
        playerHeadTarget = playerController.HeadBone;

        animator = GetComponent<Animator>();

        SpeedRunningRotate = SpeedRotateDefault;

        SetFristColors();
        health = GetComponent<HealthController>();
        health.type = HealthController.Type.Enemy;
        // SetDead runs when the HealthController reports death and starts the delayed death
        // sequence.
        health.deathDelegate += SetDead;
        if (EnemyType == Type.boss)
            health.canHeadshot = false;

        audioSource = GetComponent<AudioSource>();
        // Sends this enemy's voice lines through the first mixer group whose name matches Fx.
        audioSource.outputAudioMixerGroup = AudioManager.Instance.audioMixer.FindMatchingGroups("Fx")[0];

        MovingDialog.Init(this);
        KillYouDialog.Init(this);
        ThrowGrenadeDialog.Init(this);

        ZombieDialogueIdle.Init(this);
        ZombieDialogueShout.Init(this);
        ZombieDialogueDamage.Init(this);
        ZombieDialogueAttack.Init(this);
        ZombieDialogueLaugh.Init(this);
        ZombieDialogueDead.Init(this);


        // Scans the animator hierarchy. The gun mount must be named exactly Gun_Shoot_point, while
        // head and spine take the first transform whose name contains Head or Spine.
        foreach (var item in animator.GetComponentsInChildren<Transform>())
        {
            if (item.name.Equals(GunShootPlaceName))
            {
                GunShotPlace = item;
            }
            if (!EnemyHeadTarget && item.name.Contains(HeadName))
            {
                EnemyHeadTarget = item;
            }
            if (!EnemySpine && item.name.Contains(SpineName))
            {
                EnemySpine = item;
            }
        }

        if (EnemyType == Type.Zombie)
        {
            // A zero resistance is replaced by one scaled from AILevel; at level 3 that is 0.5 + 2
            // * 0.7 = 1.9.
            if (health.Resistance == 0f)
                health.Resistance = 0.5f + ((AILevel - 1) * 0.7f);
            TimeRemoveDead *= 2f;
            animator.SetInteger(ZombieWalkType, Random.Range(0, 5));
            // Zombies stop here, so they get no guns, timing ranges, child hit colliders or hit
            // delegates.
            return;
        }

        // Automatic tuning replaces the inspector gun and cover values before InitGun copies them
        // onto the gun controllers.
        if (audtoSettingByAI)
        {
            if (MainGun.GunPrefabs.Length != 0)
            {
                // Only the first prefab's gun type picks the formula. For a handgun at AILevel 5
                // this gives rate 2 - 5/6.5 ≈ 1.23, shooting time 2 + 5/3 ≈ 3.67 and power 5 + 7.5
                // = 12.5.
                if (MainGun.GunPrefabs[0].GetComponent<GunController>().type == GunController.Type.HandGun)
                {
                    MainGun.ShootRate = 2 - (AILevel / 6.5f);
                    MainGun.ShootingTime = 2 + (AILevel / 3f);
                    MainGun.ShootPower = HandgunShootPowerBase + (AILevel * 15f / 10f);
                }

                else if (MainGun.GunPrefabs[0].GetComponent<GunController>().type == GunController.Type.MachineGun)
                {
                    MainGun.ShootRate = 0.5f - (AILevel / 25f); //From 0.5 - 0.1  
                    MainGun.ShootingTime = MachinegunShootTimeBase + (AILevel / 5f); //From 1 - 3
                    MainGun.ShootPower = MachinegunShootPowerBase + (AILevel / 2.5f); // From 1 - 5
                }
            }

            // Same formulas as the main gun, applied to the secondary slot when it has prefabs.
            if (SecondaryGun.GunPrefabs.Length != 0)
            {
                if (SecondaryGun.GunPrefabs[0].GetComponent<GunController>().type == GunController.Type.HandGun)
                {
                    SecondaryGun.ShootRate = 2 - (AILevel / 6.5f);
                    SecondaryGun.ShootingTime = 2 + (AILevel / 3f);
                    SecondaryGun.ShootPower = HandgunShootPowerBase + (AILevel * 15f / 10f);
                }

                else if (SecondaryGun.GunPrefabs[0].GetComponent<GunController>().type == GunController.Type.MachineGun)
                {
                    SecondaryGun.ShootRate = 0.5f - (AILevel / 25f); //From 0.5 - 0.1  
                    SecondaryGun.ShootingTime = MachinegunShootTimeBase + (AILevel / 5f); //From 1 - 3
                    SecondaryGun.ShootPower = MachinegunShootPowerBase + (AILevel / 2.5f); // From 1 - 5
                }
            }

            // At AILevel 5 the hide time range becomes (5, 7), the aiming delay range about (2.33,
            // 4.33), and the wait before returning (2, 3).
            MinMaxCoverTime = new Vector2(8, 10) - Vector2.one * (AILevel + 1f) / 2f;
            MinMaxStartAming = new Vector2(4, 6) - Vector2.one * (AILevel) / 3f;
            MinMaxWaitBackCover = new Vector2(3, 4) - Vector2.one * (AILevel) / 5f;

            if (health.Resistance == 0f)
                health.Resistance = 0.5f + ((AILevel - 1) * 0.7f);

        }
        #region Init Gun
        InitGun();

        #endregion

        SetRandomGunParameter();
        // Starts the bullet timer at the shot interval so the first shot of the first phase is not
        // delayed.
        TimerCurrentBullet = RndShootRate;
        SetRndItems();
        // Follows the health type setup above, because the added child HealthControllers copy it.
        SetSendHitMessage();

        RayPos = currentGun.firePoint;

        if (CoverPos)
        {
            selectRandShootPoint = CoverPos.ShootingPoint;
        }

        if (TxtMesh)
        {
            TxtMesh.gameObject.SetActive(testingMode);
        }

        if (TxtBossState)
        {
            TxtBossState.text = "Boss AI level =  " + AILevel.ToString();
        }

        // Any hit hides the HUD pointer and briefly lowers StaminaSafty.
        health.hitDelegate += () =>
        {
            ActivateHUDPointer(false);
        };

        health.hitDelegate += DecreaseAccuracyByHit;

        ActivateHUDPointer(false);
    }
    #endregion

    // Update is called once per frame
    void Update()
    {
        // Nothing runs once the enemy is dead or the level has ended.
        if (dead || levelManager.endGame)
            return;

        // Zombies only move, talk and show the pointer. Other types also shoot, and bosses
        // additionally throw grenades and swap guns.
        if (EnemyType == Type.Zombie)
        {
            // Movement runs before ZomibeDialogueIdle because ZombieSpeedFactor, called while
            // walking, refreshes the distance the dialogue reads.
            Movement();
            ZomibeDialogueIdle();
            CeckPointerShow();

            return;
        }

        Movement();
        Shooting();
        BossTimeThrowGrenade();

        ChangGun();
        CeckPointerShow();
    }

    private void LateUpdate()
    {
        if (dead)
            return;
        // Runs after animation, so the head rotation set here overrides the animated pose for this
        // frame.
        HeadLookController();
    }

    private void OnTriggerEnter(Collider other)
    {
        // A zombie entering a collider tagged ZombieTrigger tells the level, freezes its walk
        // speed and picks eating animation 1 or 2.
        if (EnemyType == Type.Zombie && other.tag.Equals("ZombieTrigger"))
        {
            levelManager.ZombiesIsTrigger(true);
            Eating = true;
            animator.SetFloat(SpeedMultiplier, 0f);
            animator.SetInteger(ZombieEating, Random.Range(1, 3));
        }
    }
    #region Action
    public void ActiveAI()
    {
        // Clears the Dead integer so the death sequence can run again after reactivation.
        animator.SetInteger(DeadTrigger, 0);
    }
    /// <summary>
    /// Advances the index before reading it, so with currentPaths at 0 the first call targets
    /// enemyPaths[1]. Past the last waypoint the target becomes CoverPos itself. Movement calls
    /// this on reaching each waypoint.
    /// </summary>
    public void SetEnemyPath()
    {
        if (enemyPaths.Length == 0)
            return;
        currentPaths++;
        if (enemyPaths.Length > currentPaths)
        {
            NextPath = enemyPaths[currentPaths];
        }
        else
        {
            NextPath = CoverPos.transform;
        }
    }
    public void ThrowGrenade()
    {
        // Throws only while seated in cover with the shooting cycle active, and only if FXManager
        // currently allows enemy grenades.
        if (!InCover || !ActiveShooting)
            return;

        if (!FXManager.Instance.EnemeyCanUseGrenade)
            return;

        if (Random.value < 0.5f)
            ThrowGrenadeDialog.Play();

        FXManager.Instance.EnemyDropGrenade(GetComponent<HealthController>());
        HUD.instance.GrenadeEnemyShow(true);

        animator.SetTrigger(Grenade);
        // Moves the out-of-cover timer to the end of the stand, aim, fire and wait cycle, so with
        // a pause factor of 1 the next Shooting pass sends the enemy back into cover.
        TimerOutOfCover = ActiveGunClass.ShootingTime + RndAmingTime + RndWaitingReturnCover;
    }

    public void ReceiveBullet()
    {
        if (EnemyType == Type.boss)  // Change Cover
        {
            if (!AllowChangeBackToCoverReciveDamage)
                return;

            if (!InCover || !ActiveShooting)
                return;

            if (TxtBossState)
                TxtBossState.text = "Get Hit : " + BossGetBulletReaction.NumberGetBullet.ToString() + "/" + Mathf.Abs(AILevel - 12).ToString();

            // Check Current Time vs Last GetBullet
            if (BossGetBulletReaction.GetBulletAtTime - levelManager.remainTime > BossGetBulletReaction.GetBulletTimeDelay)
                BossGetBulletReaction.NumberGetBullet = 0;


            // The hit count resets when the level's remainTime has moved more than 2 from the
            // value stored at the previous hit, so only hits close together accumulate.
            BossGetBulletReaction.NumberGetBullet++;
            BossGetBulletReaction.GetBulletAtTime = levelManager.remainTime;

            // The hits needed are |AILevel - 10 + 2|: 8 at level 0, 3 at level 5 and 2 at level
            // 10. Reaching that count forces a cover change, ends the current cycle and restarts
            // the grenade timer.
            if (BossGetBulletReaction.NumberGetBullet >= Mathf.Abs(AILevel - 10 + BossGetBulletReaction.MinBulletGotToCover))
            {
                ChangeCover(true);
                TimerOutOfCover = ActiveGunClass.ShootingTime + RndAmingTime + RndWaitingReturnCover;
                TimerThrowGrenade = 0;
                BossGetBulletReaction.NumberGetBullet = 0;
            }
        }

        if (EnemyType == Type.Zombie)
        {
            // Zombies blend in hit reaction 1 to 3 on animator layer 1. Restarting the coroutine
            // on each hit keeps the layer active until 0.4 seconds after the latest hit.
            animator.SetLayerWeight(1, 1f);
            animator.SetInteger(ZombieHitType, Random.Range(1, 4));
            if (resetHitParametrsCoroutine != null)
                StopCoroutine(resetHitParametrsCoroutine);
            resetHitParametrsCoroutine = StartCoroutine(resetHitParametrs());
        }
    }
    Coroutine resetHitParametrsCoroutine;
    IEnumerator resetHitParametrs()
    {
        yield return new WaitForSeconds(0.4f);
        animator.SetLayerWeight(1, 0f);
        animator.SetInteger(ZombieHitType, 0);
        StopCoroutine(resetHitParametrsCoroutine);
    }
    #endregion

    #region Functions
    /// <summary>
    /// Boss-only weapon swap. Once SecondaryGun.MaxTimeAvailable seconds pass, a swap is queued and
    /// carried out on the first frame InCover is false, which is while the boss heads back to
    /// cover. The animator gun type and shot parameters are then updated.
    /// </summary>
    void ChangGun()
    {
        if (EnemyType != Type.boss)  // Change Gun
            return;

        if (!AllowChangeGun)
            return;

        if (secondGunController == null)
            return;


        TimerChangeGun += Time.deltaTime;
        if (TimerChangeGun >= SecondaryGun.MaxTimeAvailable)
        {
            NowChangeGun = true;
            TimerChangeGun = 0;
        }
        if (NowChangeGun)
        {
            if (InCover)
                return;

            if (currentGun == mainGunController)
            {

                mainGunController.gameObject.SetActive(false);
                secondGunController.gameObject.SetActive(true);
                currentGun = secondGunController;
                ActiveGunClass = SecondaryGun;
            }
            else if (currentGun == secondGunController)
            {
                mainGunController.gameObject.SetActive(true);
                secondGunController.gameObject.SetActive(false);
                currentGun = mainGunController;
                ActiveGunClass = MainGun;
            }

            // Animator GunType values: 0 handgun, 1 machine gun, 2 rocket launcher, 3 rifle.
            if (currentGun.type == GunController.Type.HandGun)
            {
                if (TxtBossState)
                    TxtBossState.text = "Gun: HandGun ";
                animator.SetInteger(gunTypeTrigger, 0);
            }
            else if (currentGun.type == GunController.Type.MachineGun)
            {
                if (TxtBossState)
                    TxtBossState.text = "Gun: MachineGun";
                animator.SetInteger(gunTypeTrigger, 1);
            }
            else if (currentGun.type == GunController.Type.RocketLauncher)
            {
                if (TxtBossState)
                    TxtBossState.text = "Gun: RocketLauncher";
                animator.SetInteger(gunTypeTrigger, 2);
            }
            else if (currentGun.type == GunController.Type.Rifle)
            {
                if (TxtBossState)
                    TxtBossState.text = "Gun: Rifle";
                animator.SetInteger(gunTypeTrigger, 3);
            }
            SetRandomGunParameter();
            NowChangeGun = false;
        }
    }
    /// <summary>
    /// Returns true only for a boss that may change cover, whose cover health has dropped to
    /// MinimumDamage or below, and whose cover offers a result from SelectBestCover.
    /// </summary>
    private bool BossChangeCover()
    {
        if (!AllowChangeDamageCover)
            return false;

        if (EnemyType != Type.boss)
            return false;

        if (CoverPos == null)
            return false;

        if (CoverPos.healthController.health > CoverPos.MinimumDamage)
            return false;

        if (CoverPos.SelectBestCover() != null)
        {
            if (TxtBossState)
                TxtBossState.text = "CoverPos.healthController.health < MinimumDamageBossCover";

            return true;
        }
        return false;
    }
    private void BossTimeThrowGrenade()
    {

        if (!levelManager.PowerUpAllowGrenade)
            return;


        if (EnemyType != Type.boss)
            return;

        if (!AllowGrenade)
            return;

        TimeThrowGrenade = BaseTimeThrowGrenade - AILevel * 0.5f;  // zero = 15 : 10 = 10     sec minimum delay without new cover by receiving bullet for throw grenade
        // The timer grows every frame, and a throw is attempted only after it exceeds the delay,
        // for example 13 seconds at AILevel 4.
        TimerThrowGrenade += Time.deltaTime;

        if (TimeThrowGrenade >= TimerThrowGrenade)
            return;

        // If the delay passes while the boss is not seated and shooting, the wait starts over
        // rather than throwing later.
        if (!InCover || !ActiveShooting)
        {
            if (TxtBossState)
                TxtBossState.text = "Can't Throw Grenade \nTime Delay ThrowGrenade = " + TimeThrowGrenade.ToString();

            TimerThrowGrenade = 0;
            return;
        }

        ThrowGrenade();

        if (TxtBossState)
            TxtBossState.text = " Now Throw Grenade \nTime Delay ThrowGrenade = " + TimeThrowGrenade.ToString();

        TimerThrowGrenade = 0;
    }
    /// <summary>
    /// Shows the pointer again once 8 + AILevel seconds have passed since it was last shown, 4
    /// fewer for zombies; for a level 5 soldier that is 13 seconds. Hits and death hide it.
    /// </summary>
    void CeckPointerShow()
    {
        if (Time.time > (pointerLastShowTime + 8 + AILevel - ((EnemyType == Type.Zombie) ? 4 : 0)) && Pointer && !Pointer.activeSelf)
        {
            ActivateHUDPointer(true);
        }
    }
    void ActivateHUDPointer(bool value)
    {
        if (!Pointer)
            return;

        if (value)
            pointerLastShowTime = Time.time;

        // Scales the pointer with distance from the player's head as 1 + distance / 14, so 28
        // units gives 3.
        if (value && Pointer && playerHeadTarget && !Pointer.activeSelf)
            Pointer.transform.localScale = Vector3.one * (1f + (Vector3.Distance(transform.position, playerHeadTarget.position) / 14f));

        Pointer.SetActive(value);
    }
    /// <summary>
    /// Runs only while the enemy has a cover and is not in it. Far from the cover it walks to
    /// NextPath and advances waypoints, or snaps straight to the cover when no waypoint is set.
    /// Within MaxDisSitCover a non-zombie eases into the cover's position and pose, and within 0.1
    /// units it is marked in cover and starts the shooting cycle.
    /// </summary>
    void Movement()
    {
        if (CoverPos != null && !InCover)
        {
            float distance = Vector3.Distance(transform.position, CoverPos.transform.position);
            // Marks the cover as taken, so cover changes skip it.
            CoverPos.Used = true;
            animator.SetInteger(CoverTrigger, 0);
            if (distance > MaxDisSitCover)
            {
                if (NextPath != null)
                {
                    if (Vector3.Distance(transform.position, NextPath.transform.position) > MaxDisSitCover)
                    {
                        if (testingMode && TxtMesh)
                            TxtMesh.text = "Run To Cover";
                        Vector3 relativePos = NextPath.transform.position - transform.position;
                        Quaternion rotation = Quaternion.LookRotation(relativePos, Vector3.up);
                        SpeedRunningRotate = Mathf.Lerp(SpeedRunningRotate, SpeedRotateDefault, Time.deltaTime);
                        // Turn speed scales with SpeedMove over the default, so a zombie at speed
                        // 1 turns at a fifth of the rate.
                        transform.rotation = Quaternion.RotateTowards(transform.rotation, rotation, Time.deltaTime * SpeedRunningRotate * (SpeedMove / SpeedMoveDefault));

                        // Forward speed falls off with the angle to the waypoint: 1 within 10
                        // degrees, 0.5 at 20 and 0.25 at 40, so the enemy mostly turns before
                        // running.
                        float clampDot = Mathf.Clamp01(10f / Vector3.Angle(transform.forward, relativePos));

                        Vector3 direction = transform.forward;
                        // Zombies sway sideways with a sine offset by their instance id.
                        // ZombieSpeedFactor is evaluated before distZombieFactor is read, so the
                        // sway uses this frame's distance and grows as the zombie nears the
                        // player.
                        if (EnemyType == Type.Zombie)
                            direction += ((0.2f + AILevel / 10f) * transform.right * Mathf.Sin((Time.time + gameObject.GetInstanceID()) * (0.5f + AILevel / 5f)) * ZombieSpeedFactor() * distZombieFactor);
                        transform.Translate(direction * Time.deltaTime * SpeedMove * clampDot * ZombieSpeedFactor(), Space.World);

                        animator.SetFloat(SpeedMultiplier, SpeedMove * clampDot * ZombieSpeedFactor());
                        return;
                    }
                    else
                    {
                        SetEnemyPath();
                        return;
                    }
                }
                else
                {
                    // Without a waypoint the enemy is parented and placed at the cover at once,
                    // keeping its own rotation unless the cover's rotation y component is
                    // positive.
                    transform.SetParent(CoverPos.transform);
                    transform.position = CoverPos.transform.position;
                    transform.rotation = (CoverPos.transform.rotation.y > 0) ? CoverPos.transform.rotation : transform.rotation;
                    return;
                }
            }

            if (EnemyType == Type.Zombie)
                return;

            transform.position = Vector3.Lerp(transform.position, CoverPos.transform.position, Time.deltaTime * SpeedMoveDefault);
            if (CoverPos.transform.rotation.y != 0)
            {
                transform.rotation = Quaternion.Lerp(transform.rotation, CoverPos.transform.rotation, Time.deltaTime * 10);
            }
            else
            {
                transform.rotation = Quaternion.Lerp(transform.rotation, new Quaternion(0, 180, 0, 0), Time.deltaTime * 10);
            }
            animator.SetInteger(ChangeCoverTrigger, 0);
            CoverTypeIndex = CoverPos.coverTypeIndex;
            if (CoverPos.healthController.destroyed)
                CoverTypeIndex = 1;

            animator.SetInteger(CoverTrigger, CoverTypeIndex);
            // Arrival within 0.1 units seats the enemy: it is parented to the cover, the cover
            // plays its entrance, and a moving line plays 80% of the time.
            if (distance < 0.1f)
            {
                transform.SetParent(CoverPos.transform);
                CoverPos.EntranceAnimate();

                if (testingMode && TxtMesh)
                    TxtMesh.text = "InCover ";
                if (Random.value < 0.8f)
                    MovingDialog.Play();
                SpeedRunningRotate = SpeedRotateDefault * 2;
                ActiveShooting = true;
                InCover = true;
                // OutCover stays set when the cover's health controller is dead.
                if (!CoverPos.healthController.dead)
                    OutCover = false;
            }
        }
    }

    /// <summary>
    /// Runs each frame once seated. The enemy hides for RndCoverTime; then, if the level allows it
    /// to shoot, it steps to its shooting point, turns to the player and counts TimerOutOfCover.
    /// With ShootingTime 3, aiming 2, wait 2 and pause factor 1 it aims from 0 to 2 s, fires from 2
    /// to 5 s, holds until 7 s and then returns with new random timings.
    /// </summary>
    void Shooting()
    {
        if (!ActiveShooting || GameManager.instance.GameIsEnd)
            return;

        TimerInCover += Time.deltaTime;

        if (TimerInCover > RndCoverTime)
        {
            // While the level refuses, the enemy stays hidden and its out-of-cover timer does not
            // advance.
            if (!levelManager.CheckGeneralEnemyCanShoot(this))
                return;

            transform.position = Vector3.MoveTowards(transform.position, selectRandShootPoint.position, Time.deltaTime * SpeedMove);

            if (testingMode && TxtMesh)
                TxtMesh.text = "Standing";
            animator.SetInteger(CoverTrigger, 0);
            TimerOutOfCover += Time.deltaTime;
            OutCover = true;
            Quaternion rotation = Quaternion.LookRotation(playerTransform.position - transform.position, Vector3.up);
            SpeedRunningRotate = Mathf.Lerp(SpeedRunningRotate, SpeedRotateDefault, Time.deltaTime);
            // Aim turning is faster at higher AI levels, 1.5 times at level 5.
            transform.rotation = Quaternion.RotateTowards(transform.rotation, rotation, Time.deltaTime * SpeedRunningRotate * (1f + AILevel / 10f));
            if (TimerOutOfCover < ActiveGunClass.ShootingTime + RndAmingTime * GameManager.instance.ABtestEnemyPauseTimeFactor)
            {

                if (testingMode && TxtMesh)
                    TxtMesh.text = "aiming";
                // Roughly a 10% chance of a taunt on frames when aiming is within 0.1 seconds of
                // ending.
                if (Random.value < 0.1f && Mathf.Abs(TimerOutOfCover - RndAmingTime) < 0.1f)
                    KillYouDialog.Play();
                if (TimerOutOfCover > RndAmingTime)
                {
                    if (testingMode && TxtMesh)
                        TxtMesh.text = "Shooting";

                    TimerCurrentBullet += Time.deltaTime;

                    if (TimerCurrentBullet >= RndShootRate)
                    {
                        SetRandomGunParameter();
                        ShootHitedType shootHitedType;
                        RaycastHit hit;

                        // The aim point is the player's head minus a random offset of up to 1 -
                        // ShotAccuracy below and to either side, so accuracy 0.7 gives 0.3 units
                        // of spread. Rocket launchers lower the offset by 2, which puts their aim
                        // about 2 units above the head.
                        Vector3 offsetTarget = Random.Range(0, 1f - ShotAccuracy) * Vector3.up + Random.Range(-1f + ShotAccuracy, 1f - ShotAccuracy) * Vector3.right;
                        if (currentGun.type == GunController.Type.RocketLauncher)
                            offsetTarget += (2f * Vector3.down);

                        if (!RayPos)
                            RayPos = currentGun.firePoint;

                        Vector3 RayDist = (playerHeadTarget.position - offsetTarget) - RayPos.position;

                        // The ray is exactly as long as the distance to the aim point. Nothing in
                        // the way counts as a clear shot at the player, a hit within 2 units of
                        // the aim point counts as hitting the player's cover, and any other hit is
                        // a miss.
                        if (Physics.Raycast(RayPos.position, RayDist, out hit, RayDist.magnitude))
                        {
                            var distRayHitPointToStartPoint = Vector3.Distance(hit.point, RayPos.position);
                            if (Vector3.Distance(hit.point, playerHeadTarget.position - offsetTarget) < 2)
                            {
                                if (testingMode)
                                    Debug.DrawRay(RayPos.position, RayDist.normalized * distRayHitPointToStartPoint, Color.blue, 1f);
                                shootHitedType = ShootHitedType.Cover;
                            }
                            else
                            {
                                if (testingMode)
                                    Debug.DrawRay(RayPos.position, RayDist.normalized * distRayHitPointToStartPoint, Color.red, 1f);
                                shootHitedType = ShootHitedType.Fail;
                            }
                        }
                        else
                        {
                            if (testingMode)
                                Debug.DrawRay(RayPos.position, RayDist, Color.green, 1f);
                            shootHitedType = ShootHitedType.Player;
                        }

                        currentGun.ParticleFire(); //particle
                        currentGun.ShootingSound(); // Sound

                        animator.SetBool(ShootingTrigger, true);

                        PlayerCover = playerManager.coverCurrent;

                        // Chance the player is exposed: the cover's base value normally, 0.5 while
                        // changing cover, and 1 - cover health / 100 while in or leaving cover,
                        // which is 0.2 at 80 health.
                        float cahnceHiTtoPlayer = PlayerCover.CoverBaseSafty;

                        if (playerManager.CoverInChanging)
                            cahnceHiTtoPlayer = 0.5f;
                        else if (playerManager.PlayerStateCurrent == PlayerManager.PlayerState.InCover ||
                            playerManager.PlayerStateCurrent == PlayerManager.PlayerState.GoingOutCover)
                            cahnceHiTtoPlayer = 1f - PlayerCover.healthController.health / 100f;


                        bool hitPlayer = false;
                        //Damage
                        if (TargetHealth != null && shootHitedType != ShootHitedType.Fail)
                        {
                            if (shootHitedType == ShootHitedType.Cover)
                            {
                                PlayerCover.healthController.Damage(RndShootPower);
                                currentGun.VisualShootingTrail(hit.point);
                                currentGun.HitSplashFX(PlayerCover.healthController, hit.point);
                            }
                            else if (!TargetHealth.dead)
                            {
                                // Damage needs three independent rolls: exposure, ShotAccuracy
                                // times nearness (8 / distance, capped at 1), and StaminaSafty. At
                                // accuracy 0.7 and 16 units the middle roll passes 35% of the
                                // time.
                                float distNearFactor = Mathf.Clamp01(8f / Vector3.Distance(playerHeadTarget.position, transform.position));
                                if (Random.value < cahnceHiTtoPlayer && Random.value < ShotAccuracy * distNearFactor && Random.value < StaminaSafty)
                                {
                                    hitPlayer = true;
                                    TargetHealth.Damage(RndShootPower);
                                    CameraController.Instance.CameraShake(RndShootPower / 100f);
                                    currentGun.VisualShootingTrail(playerHeadTarget.position);
                                    offsetTrailTarget = new Vector3(Random.value > 0.5f ? -0.2f : 0.2f, Random.Range(0, -1f), 0);
                                    currentGun.HitSplashFX(TargetHealth, playerHeadTarget.position + offsetTrailTarget);
                                }
                                else
                                {
                                    offsetTrailTarget = new Vector3(Random.value > 0.5f ? -0.5f : 0.5f, Random.Range(0, 0.5f), 0);
                                    currentGun.VisualShootingTrail(playerHeadTarget.position + offsetTrailTarget);
                                }
                            }
                        }
                        else
                        {
                            // A miss, or a shot with no target health, draws the trail to the
                            // raycast hit and uses the hit collider's tag for the splash effect.
                            currentGun.VisualShootingTrail(hit.point);
                            currentGun.HitSplashFX(hit.collider.tag, hit.point);
                        }
                        TimerCurrentBullet = 0f;

                        // The HUD direction indicator shows every shot and flags whether it
                        // damaged the player.
                        HUD.instance.enemyShootDirection.Show(transform, hitPlayer);
                    }

                    // Non-machine guns drop the shoot animation 0.1 seconds after each shot.
                    if (TimerCurrentBullet > 0.1f && currentGun.type != GunController.Type.MachineGun)  // MachingunType, it always shooting
                        animator.SetBool(ShootingTrigger, false);

                }
            }
            else
            {
                animator.SetBool(ShootingTrigger, false);
                if (testingMode && TxtMesh)
                    TxtMesh.text = "EndShooting \n Wait Return Cover";

                // The pause factor scales only the wait here, and only the aiming delay in the
                // earlier check.
                if (TimerOutOfCover > ActiveGunClass.ShootingTime + RndAmingTime + RndWaitingReturnCover * GameManager.instance.ABtestEnemyPauseTimeFactor)
                {

                    if (testingMode && TxtMesh)
                        TxtMesh.text = "BackToCover";
                    if (Random.value < 0.2f)
                        MovingDialog.Play();
                    else if (Random.value < 0.2f)
                        ZombieDialogueLaugh.Play();

                    animator.SetInteger(CoverTrigger, CoverTypeIndex);
                    SetRndItems();
                    // Clearing InCover hands control back to Movement, which eases the enemy into
                    // cover and restarts the cycle when it arrives.
                    InCover = false;
                    TimerInCover = 0;
                    TimerOutOfCover = 0;
                    TimerCurrentBullet = RndShootRate;
                    levelManager.RemoveFromEnemyShotingList(this);
                    ActiveShooting = false;
                    SpeedRunningRotate = SpeedRotateDefault * 5;
                    // Next standing point: the right point half the time if it exists, otherwise
                    // the left point half the time if it exists, otherwise the central shooting
                    // point.
                    if (CoverPos.ShootingPointRight && Random.value > 0.5f)
                    {
                        selectRandShootPoint = CoverPos.ShootingPointRight;
                    }
                    else if (CoverPos.ShootingPointLeft && Random.value > 0.5f)
                    {
                        selectRandShootPoint = CoverPos.ShootingPointLeft;
                    }
                    else
                    {
                        selectRandShootPoint = CoverPos.ShootingPoint;
                    }
                    if (!CoverPos.healthController.dead)
                        OutCover = false;
                }
            }
        }
    }
    /// <summary>
    /// A boss takes its cover's SelectBestCover result. When forced and there is none, it takes a
    /// free right cover (50%) or a free left cover, and if nothing qualifies it stays. Other types
    /// try a free right or left neighbour and move only when Random.Range(0, 10) exceeds AILevel:
    /// 60% of the time at level 3, never at 9 or above.
    /// </summary>
    void ChangeCover(bool ForceChange)
    {
        if (EnemyType == Type.boss)
        {
            if (!AllowChangeDamageCover)
                return;

            CoverPosController bossselectCover = CoverPos.SelectBestCover();
            if (bossselectCover == null && !ForceChange)
                return;

            if (ForceChange && bossselectCover == null)
            {

                if (CoverPos.RightCoverPos && Random.value > 0.5f && !CoverPos.RightCoverPos.Used)
                    bossselectCover = CoverPos.RightCoverPos;

                else if (CoverPos.LeftCoverPos && !CoverPos.LeftCoverPos.Used)
                    bossselectCover = CoverPos.LeftCoverPos;

                if (bossselectCover == null)
                    return;
            }

            // Releasing the old cover and clearing InCover makes Movement walk to the new one.
            InCover = false;
            CoverPos.Used = false;

            CoverPos = bossselectCover;
            animator.SetInteger(ChangeCoverTrigger, Random.Range(1, 5));

            if (TxtBossState)
                TxtBossState.text = "Selected Best Cover ";
        }
        else
        {
            if (Random.value > 0.5f && CoverPos.RightCoverPos && !CoverPos.RightCoverPos.Used)
            {
                if (Random.Range(0, 10) > AILevel)
                {
                    CoverPos.Used = false;
                    CoverPos = CoverPos.RightCoverPos;
                    animator.SetInteger(ChangeCoverTrigger, Random.Range(1, 5));
                }
            }
            else if (CoverPos.LeftCoverPos && !CoverPos.LeftCoverPos.Used)
            {
                if (Random.Range(0, 10) > AILevel)
                {
                    CoverPos.Used = false;
                    CoverPos = CoverPos.LeftCoverPos;
                    animator.SetInteger(ChangeCoverTrigger, Random.Range(1, 5));
                }
            }
        }
    }

    void SetRndItems()
    {
        RndCoverTime = Random.Range(MinMaxCoverTime.x, MinMaxCoverTime.y);
        RndAmingTime = Random.Range(MinMaxStartAming.x, MinMaxStartAming.y);
        RndWaitingReturnCover = Random.Range(MinMaxWaitBackCover.x, MinMaxWaitBackCover.y);
    }

    /// <summary>
    /// Draws the shot interval and power within 10% of the current gun controller's values, so rate
    /// 1 gives 0.9 to 1.1 seconds. Called before every shot and after gun swaps.
    /// </summary>
    void SetRandomGunParameter()
    {
        RndShootRate = Random.Range(currentGun.ShootingSpeedRate * 0.9f, currentGun.ShootingSpeedRate * 1.1f);
        RndShootPower = Random.Range(currentGun.Power * 0.9f, currentGun.Power * 1.1f);
    }

    private void SetDead(bool DeadByExplosion)
    {
        StartCoroutine(SetDeadDelay(DeadByExplosion));
    }

    /// <summary>
    /// Picks a death animation only if none is set yet. Zombies always get index 1, with the
    /// explosion trigger when killed by one, and others get 2. The kill is counted after 2 seconds.
    /// At TimeRemoveDead the enemy is reported by type, its cover is freed and its state is reset
    /// before deactivation.
    /// </summary>
    IEnumerator SetDeadDelay(bool DeadByExplosion)
    {
        ActivateHUDPointer(false);
        if (animator.GetInteger(DeadTrigger) == 0)
        {
            var DeadAnimationIndex = EnemyType == Type.Zombie ? Random.Range(1, 2) : 2;
            var deadTriggegerName = DeadByExplosion && EnemyType == Type.Zombie ? DeadByExplosionTrigger : DeadTrigger;
            animator.SetInteger(ZombieWalkType, -1);
            animator.SetInteger(deadTriggegerName, DeadAnimationIndex);
            animator.SetInteger(ChangeCoverTrigger, 0);
        }

        if (EnemyType == Type.Zombie)
            ZombieDialogueDead.Play(false, true);

        yield return new WaitForSeconds(2.0f);
        levelManager.Enemies.AllDeadEnemiesCounter++;
        // Waits the rest of TimeRemoveDead: 1 more second for soldiers and 4 for zombies.
        yield return new WaitForSeconds(TimeRemoveDead - 2f);
        if (EnemyType == Type.Base)
        {

            levelManager.BaseEnemyDeadInfos(this.gameObject);
            CoverPos.SetKilledTime();

        }
        else if (EnemyType == Type.boss)
        {
            levelManager.RemoveBossEnemyFromList(this.gameObject);
            CoverPos.SetKilledTime();
        }
        else if (EnemyType == Type.Zombie)
        {
            levelManager.BaseEnemyDeadInfos(this.gameObject);
        }

        ActiveShooting = false;
        levelManager.RemoveFromEnemyShotingList(this);
        InCover = false;
        CoverPos.GetComponent<CoverPosController>().Used = false;
        health.Reset();
        TimerOutOfCover = 0;
        TimerCurrentBullet = 0;
        TimerInCover = 0;
        currentPaths = 0;
        // Reparents the enemy away from its cover before deactivating it.
        transform.SetParent(levelManager.transform);
        gameObject.SetActive(false);
    }
    /// <summary>
    /// Adds a HealthController to every child capsule collider that lacks one, pointing RootHealth
    /// at this enemy's health so hits on body parts reach it.
    /// </summary>
    private void SetSendHitMessage()
    {
        foreach (var item in GetComponentsInChildren<CapsuleCollider>())
        {
            if (!item.GetComponent<HealthController>())
            {
                var health = item.gameObject.AddComponent<HealthController>();
                if (this.health.type == HealthController.Type.Enemy)
                {
                    health.type = HealthController.Type.Enemy;
                }
                health.RootHealth = this.health;
                health.metrialType = this.health.metrialType;
            }
        }
    }

    private void SetFristColors()
    {
        // Takes the first material of the first skinned mesh renderer; an empty MaskColors leaves
        // its colour unchanged.
        material = GetComponentInChildren<SkinnedMeshRenderer>().materials[0];
        if (MaskColors.Length != 0)
        {
            material.SetColor("_MaskColor", MaskColors[Random.Range(0, MaskColors.Length)]);
        }
    }
    /// <summary>
    /// Instantiates a random main gun prefab under the gun mount as the active gun, plus a hidden
    /// secondary when prefabs are given, and copies each slot's rate and power onto its controller.
    /// MainGun must have at least one prefab, and GunShotPlace must have been found in Start.
    /// </summary>
    public void InitGun()
    {
        var gunRnd = Instantiate(MainGun.GunPrefabs[Random.Range(0, MainGun.GunPrefabs.Length)].gameObject, GunShotPlace);
        gunRnd.transform.localEulerAngles = Vector3.zero;
        currentGun = gunRnd.GetComponent<GunController>();
        ActiveGunClass = MainGun;
        mainGunController = currentGun;
        mainGunController.ShootingSpeedRate = MainGun.ShootRate;
        mainGunController.Power = MainGun.ShootPower;
        mainGunController.SetRocketLuncherPower(MainGun.ShootPower);

        if (SecondaryGun.GunPrefabs.Length != 0)
        {
            var secondGunRnd = Instantiate(SecondaryGun.GunPrefabs[Random.Range(0, SecondaryGun.GunPrefabs.Length)].gameObject, GunShotPlace);
            secondGunRnd.transform.localEulerAngles = Vector3.zero;
            secondGunController = secondGunRnd.GetComponent<GunController>();
            secondGunController.gameObject.SetActive(false);
            secondGunController.ShootingSpeedRate = SecondaryGun.ShootRate;
            secondGunController.Power = SecondaryGun.ShootPower;
            secondGunController.SetRocketLuncherPower(SecondaryGun.ShootPower);
        }

        // Sets the animator gun type for the starting weapon, using the same numbers as ChangGun.
        if (currentGun.type == GunController.Type.HandGun)
        {
            animator.SetInteger(gunTypeTrigger, 0);
        }
        if (currentGun.type == GunController.Type.MachineGun)
        {
            animator.SetInteger(gunTypeTrigger, 1);
        }
        if (currentGun.type == GunController.Type.RocketLauncher)
        {
            animator.SetInteger(gunTypeTrigger, 2);
        }
        SetRandomGunParameter();
    }
    /// <summary>
    /// Zombies use ZombieMoveSpeed; others move at (1 + AILevel/10) * 5, which is 7 at level 4.
    /// </summary>
    private float SpeedMove
    {
        get
        {
            if (EnemyType == Type.Zombie)
                return ZombieMoveSpeed; //1f   Speed MOve Zombie
            return (1f + AILevel / 10f) * SpeedMoveDefault;
        }
    }
    /// <summary>
    /// For zombies, refreshes the distance to the player's head and a nearness factor clamp01((10 -
    /// d) / 10). It returns a multiplier that halves at contact and wobbles by a third with a sine;
    /// at 4 units the factor is 0.6 and the result is about 0.47 to 0.93. Other types get 1.
    /// </summary>
    float ZombieSpeedFactor()
    {
        if (EnemyType != Type.Zombie)
            return 1f;
        distZombieFromPlayer = Vector3.Distance(playerHeadTarget.position, transform.position);
        distZombieFactor = Mathf.Clamp01((distZombieNear - distZombieFromPlayer) / distZombieNear);

        return (1f - 0.5f * distZombieFactor) * (1f - Mathf.Sin(Time.time + gameObject.GetInstanceID()) / 3f);
    }
    void SendDialogueState(float time)
    {
        levelManager.GetDialogueState(time);
    }
    /// <summary>
    /// Farther than 10 units plays idle lines, within 0.05 of 10 stops the current line, and closer
    /// plays attack lines; Play skips while a line is still playing.
    /// </summary>
    void ZomibeDialogueIdle()
    {
        if (distZombieFromPlayer > distZombieNear)
        {
            ZombieDialogueIdle.Play(true);
            return;
        }
        else if (Mathf.Abs(distZombieFromPlayer - distZombieNear) < 0.05f)
        {
            ZombieDialogueIdle.Stop();
            return;
        }
        ZombieDialogueAttack.Play(true);
    }
    /// <summary>
    /// Points the head bone at the player's head and applies headLookOffset. When the head's up
    /// axis is more than 80 degrees from the spine's around world up, it rotates the head back
    /// about its right axis by an amount proportional to the excess.
    /// </summary>
    public void HeadLookController()
    {
        if (EnemyHeadTarget && EnemySpine)
        {
            EnemyHeadTarget.LookAt(playerHeadTarget.position);
            EnemyHeadTarget.rotation *= Quaternion.Euler(headLookOffset);
            float maxAngle = 80f;
            float angle = Vector3.SignedAngle(EnemyHeadTarget.up, EnemySpine.up, Vector3.up);
            float angleOut = angle > 0 ? angle - maxAngle : angle + maxAngle;
            if (Mathf.Abs(angle) > maxAngle)
            {
                EnemyHeadTarget.RotateAround(EnemyHeadTarget.position, EnemyHeadTarget.right, angleOut * -Mathf.PI);
            }
        }
    }
    bool HitDamageDisordering;
    /// <summary>
    /// Ignored while a previous hit's penalty is still running, so overlapping hits do not stack.
    /// </summary>
    void DecreaseAccuracyByHit()
    {
        if (!HitDamageDisordering)
        {
            StartCoroutine(DecreaseAccuracyDelayt());
        }
    }
    /// <summary>
    /// Cuts StaminaSafty to a third for one second, then restores 95% of its earlier value:
    /// starting at 1 it drops to 0.33, returns to 0.95, and becomes 0.9025 after the next hit.
    /// </summary>
    IEnumerator DecreaseAccuracyDelayt()
    {
        var intiAcu = StaminaSafty;
        StaminaSafty /= 3;
        HitDamageDisordering = true;
        yield return new WaitForSeconds(1f);
        StaminaSafty = intiAcu * 0.95f;
        HitDamageDisordering = false;
    }

    #endregion
}
