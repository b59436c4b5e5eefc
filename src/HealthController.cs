/*
 * Tracks hit points for a player, enemy or obstacle, and for body parts or pieces that point at a
 * RootHealth and pass their damage up to it. Start works out the object's kind, puts the
 * destruction steps in ascending threshold order and, for roots, gathers child controllers that
 * have colliders and registers them with LevelManager. Damage applies the headshot bonus on child
 * parts. On the root it divides the hit by Resistance, then runs the death callbacks, explosion,
 * statistics and HUD updates. DamageVisualStep and PlayHitSound then swap meshes, spawn effects
 * and play sounds for the new health.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HealthController : MonoBehaviour
{
    /// <summary>
    /// Set in the Inspector, but Start turns anything other than Enemy into Obstacle unless a
    /// PlayerManager sits on the root, or on this object when there is no root.
    /// </summary>
    public Type type;
    [HideInInspector]
    public DeathDelegate deathDelegate;
    [HideInInspector]
    public HitDelegate hitDelegate;
    [HideInInspector]
    public EnemyType enemyType;
    /// <summary>
    /// Set on the root by a child part's successful headshot in Damage.
    /// </summary>
    [HideInInspector]
    public bool HeadShot;
    /// <summary>
    /// Set in Damage once health reaches zero; the dead property reads Health directly instead of
    /// this flag.
    /// </summary>
    [HideInInspector]
    public bool destroyed;
    /// <summary>
    /// When assigned, this controller is a part: Health reads the root's value, Damage forwards to
    /// the root, and Awake and Start copy the root's kind, explosion and resistance settings.
    /// </summary>
    public HealthController RootHealth;
    /// <summary>
    /// Built in Start for roots; entries that are filtered out become null slots instead of being
    /// removed, so readers must skip nulls.
    /// </summary>
    [HideInInspector]
    public HealthController[] ChildrenHealths;
    /// <summary>
    /// Cached in Awake; Start on a root uses it to drop child controllers that have no collider.
    /// </summary>
    [HideInInspector]
    public Collider collider;
    [Separator("Power")]
    public float health = 100;
    /// <summary>
    /// Divisor for incoming damage, clamped to 0.01..100000 in Damage: 2 halves every hit, 0.5
    /// doubles it. DamageVisualStep also uses it to scale camera shake.
    /// </summary>
    public float Resistance = 1;
    public bool canHeadshot = true;
    [Separator("Visual & Destruction")]
    public GameObject originalObject;
    /// <summary>
    /// Damage stages keyed by stepHealth. Start reverses the array when the first threshold is
    /// above the second, so DamageVisualStep can walk them in ascending order: 70,40,10 becomes
    /// 10,40,70. Only the first two entries are compared.
    /// </summary>
    public DestructionSteps[] destructionSteps = new DestructionSteps[0];
    [Header("Dead Actions")]
    public bool destroyOriginalByDead;
    public AudioClip deadSFX;
    public Animator deadAnimate;
    public string animateState = "Show";
    [Space(10)]
    public bool explodable;
    public int explosionPower;
    public int explosionRadius;
    /// <summary>
    /// Index of the most damaged stage shown so far. It starts at destructionSteps.Length, meaning
    /// none, and only decreases, so each stage's effects fire at most once.
    /// </summary>
    int currentStep;
    [HideInInspector]
    public delegate void DeathDelegate(bool DeadByExplosion);
    [HideInInspector]
    public delegate void HitDelegate();
    /// <summary>
    /// Fall-off per world unit in VolumeDistance: at 0.02 a sound 10 units away plays at 0.8, and
    /// the volume reaches zero at 50 units.
    /// </summary>
    public float EnemyDeathDistanceVolumeFactor = 0.02f;

    [Serializable]
    public struct DestructionSteps
    {
        public int stepHealth;
        public GameObject stepMesh;
        public GameObject destroyVFX;
        public AudioClip destroySFX;
    }

    public enum EnemyType
    {
        BaseEnemy,
        BossEnemy,
        VehicleEnemy,
        Helicoopter,
        Other,
    }

    public enum Type
    {
        Player,
        Enemy,
        Obstacle,
    }

    /// <summary>
    /// Uses Health rather than health, so a part counts as dead as soon as its root does.
    /// </summary>
    public bool dead
    {
        get
        {
            return Health <= 0;
        }
    }

    public float Health
    {
        get
        {
            if (!RootHealth)
            {
                return health;
            }
            else
            {
                return RootHealth.health;
            }
        }
        // Writes this object's own field only. The 10000 cap is looser than the 0..100 clamp that
        // Damage and AddHealth apply afterwards.
        set
        {
            health = Mathf.Clamp(value, 0, 10000);
        }
    }
    [Separator("Visual")]
    public ParticleSplashTyp metrialType;
    [Space]
    public TextMesh TxtMesh;
    /// <summary>
    /// Constant false, so Start hides TxtMesh and the text updates in Damage and Reset never run.
    /// </summary>
    private bool testingMode
    {
        get
        {
            return false;
        }
    }
    [Separator("Hit Sounds")]
    public AudioClip[] HitSounds;
    /// <summary>
    /// Displacement per frame, not per second, written in Update for enemies only.
    /// </summary>
    [HideInInspector]
    public Vector3 Velocity;
    [HideInInspector]
    public Transform tr;
    Vector3 lastPos;
    /// <summary>
    /// Copies the root's serialized kind and explosion settings before any Start runs, so
    /// components that read this part early see the root's values.
    /// </summary>
    void Awake()
    {
        if (RootHealth)
        {
            type = RootHealth.type;
            explodable = RootHealth.explodable;
            explosionRadius = RootHealth.explosionRadius;
        }

        collider = GetComponent<Collider>();
    }
    AudioSource audioSource;
    CoverPosController coverPosController;
    void Start()
    {
        // An object with no assigned original but with its own collider treats itself as the
        // intact visual.
        if (!originalObject && GetComponent<Collider>())
            originalObject = gameObject;
        //  First Value should be More than last(Health)
        if (destructionSteps.Length > 1 && destructionSteps[0].stepHealth > destructionSteps[1].stepHealth)
        {
            List<DestructionSteps> steps = new List<DestructionSteps>();
            foreach (DestructionSteps step in destructionSteps)
            {
                steps.Add(step);
            }
            steps.Reverse();
            destructionSteps = steps.ToArray();
        }
        // Length means no stage has been reached yet; DamageVisualStep lowers it.
        currentStep = destructionSteps.Length;
        audioSource = GetComponent<AudioSource>();
        // Here only roots get a new AudioSource, and only when there is a death sound or a
        // destruction stage to play; PlayHitSound adds one later if it is still missing.
        if (!audioSource)
        {
            if (!RootHealth)
            {
                if (deadSFX || currentStep > 0)
                {
                    audioSource = gameObject.AddComponent<AudioSource>();
                }
            }
        }
        // Run at full health to hide every stage mesh whose threshold is below the starting
        // health.
        DamageVisualStep();

        if (!testingMode)
        {
            if (TxtMesh)
                TxtMesh.gameObject.SetActive(false);
        }

        if (type != Type.Enemy)
        {
            if ((RootHealth && !RootHealth.GetComponent<PlayerManager>()) || (!RootHealth && !GetComponent<PlayerManager>()))
            {
                type = Type.Obstacle;
            }
        }
        //  Assign the type of enemy

        if (type == Type.Enemy)
        {
            // Works out the enemy subtype from the controller on this same object. A part without
            // one keeps the enum default until the copy from the root at the end of Start.
            if (GetComponent<EnemeyController>())
            {
                if (GetComponent<EnemeyController>().EnemyType == EnemeyController.Type.Base)
                {
                    enemyType = EnemyType.BaseEnemy;
                }
                else if (GetComponent<EnemeyController>().EnemyType == EnemeyController.Type.boss)
                {
                    enemyType = EnemyType.BossEnemy;
                }
            }
            else if (GetComponent<EnemyVehicleController>())
            {
                if (GetComponent<EnemyVehicleController>().mode == EnemyVehicleController.Mode.Car)
                {
                    enemyType = EnemyType.VehicleEnemy;
                }
                else if (GetComponent<EnemyVehicleController>().mode == EnemyVehicleController.Mode.Helicopter)
                {
                    enemyType = EnemyType.Helicoopter;
                }
            }
        }
        else if (type == Type.Obstacle)
        {
            enemyType = EnemyType.Other;

            if (audioSource)
            {
                // Picks a priority from 100 to 199, because the int overload of Random.Range
                // excludes 200. In Unity a larger number means a lower priority when voices must
                // be dropped.
                audioSource.priority = UnityEngine.Random.Range(100, 200);

            }
        }


        //  Generate ChildrenHealths

        tr = transform;


        if (type == Type.Enemy)
        {
            if (enemyType == EnemyType.BaseEnemy || enemyType == EnemyType.BossEnemy)
            {
                if (!RootHealth)
                {
                    // GetComponentsInChildren includes this root, which is set to null below.
                    // Parts with no collider, or whose name contains a capital L or R, are nulled
                    // and the array length stays the same.
                    ChildrenHealths = GetComponentsInChildren<HealthController>();
                    for (int i = 0; i < ChildrenHealths.Length; i++)
                    {
                        if (!ChildrenHealths[i].collider || ChildrenHealths[i].name.Contains("L") || ChildrenHealths[i].name.Contains("R"))
                            ChildrenHealths[i] = null;
                    }
                    // Slot 0 holds this root itself, so clearing it leaves only parts in the list.
                    ChildrenHealths[0] = null;
                }
            }
            else if (enemyType == EnemyType.VehicleEnemy || enemyType == EnemyType.Helicoopter)
            {

                // Vehicles and helicopters keep every child part that has a collider, whatever its
                // name, and also clear slot 0.
                ChildrenHealths = GetComponentsInChildren<HealthController>();
                for (int i = 0; i < ChildrenHealths.Length; i++)
                {
                    if (!ChildrenHealths[i].collider)
                        ChildrenHealths[i] = null;
                }
                ChildrenHealths[0] = null;
            }

            if (LevelManager.Instance)
                LevelManager.Instance.RegisterHealthTerget(ChildrenHealths);
        }
        else if (type == Type.Obstacle)
        {
            if (explodable)
            {
                // Explodable obstacles keep their own entry in slot 0, unlike the enemy branches.
                ChildrenHealths = GetComponentsInChildren<HealthController>();
                for (int i = 0; i < ChildrenHealths.Length; i++)
                {
                    if (!ChildrenHealths[i].collider)
                        ChildrenHealths[i] = null;
                }
                if (LevelManager.Instance)
                    LevelManager.Instance.RegisterHealthTerget(ChildrenHealths);
            }

        }
        //   Then Cnache Asign the Components Data 
        if (RootHealth)
        {
            type = RootHealth.type;
            enemyType = RootHealth.enemyType;
            explodable = RootHealth.explodable;
            explosionRadius = RootHealth.explosionRadius;
            Resistance = RootHealth.Resistance;
        }


    }


    void Update()
    {
        if (type == Type.Enemy)
        {
            // Not divided by Time.deltaTime. lastPos starts at zero, so on the first frame the
            // value equals the position.
            Velocity = tr.position - lastPos;
            lastPos = tr.position;
        }
    }
    public void Damage(float HitPower, bool playerGun = false, bool damageByExplosion = false)
    {
        // For parts this checks the root's health, so hits on a dead body are ignored completely,
        // hit callbacks included.
        if (dead) return;

        // Fires on the part that was struck, and again on the root when the hit is forwarded.
        if (hitDelegate != null)
            hitDelegate();

        if (RootHealth)
        {

            // An enemy's head part (its name contains Head) hit by the player's gun takes 1.5
            // times the damage. A successful headshot roll also drops the root to 0.01 so the
            // forwarded hit kills it: power 20 becomes 30, and 0.01 minus 30 clamps to 0.
            if (RootHealth.type == Type.Enemy & playerGun && CheckHeadHit())
            {
                HitPower *= 1.5f;
                if (CheckHeadShot())
                {
                    RootHealth.Health = 0.01f;
                    RootHealth.HeadShot = true;

                    LevelManager.Instance.statistics.Headshot++;
                    if (PlayerManager.Instance.PlayerStateCurrent == PlayerManager.PlayerState.InSooting)
                    {
                        if (PlayerManager.Instance.currentGun.type == GunController.Type.HandGun)
                            LevelManager.Instance.statistics.HeadshotHandGun++;
                        else
                            LevelManager.Instance.statistics.HeadshotMachineGun++;
                    }
                }
            }

            // Parts hold no damage of their own; the possibly boosted power goes to the root,
            // which runs the death, HUD and visual logic.
            RootHealth.Damage(HitPower, playerGun, damageByExplosion);
            return;
        }


        if (type == Type.Enemy)
        {
            GetComponent<EnemeyController>()?.ReceiveBullet();
        }

        // Example: HitPower 30 with Resistance 2 removes 15, taking 100 to 85. Resistance 0 is
        // treated as 0.01, which multiplies the hit by 100.
        float damage = HitPower / Mathf.Clamp(Resistance, 0.01f, 100000);
        Health -= damage;
        Health = Mathf.Clamp(Health, 0, 100);

        if (Health <= 0)
        {
            if (deathDelegate != null)
            {
                // Passes true only when an enemy dies from an explosion.
                deathDelegate(type == Type.Enemy && damageByExplosion);

            }
            destroyed = true;
            if (explodable)
            {
                FXManager.Instance.Explosion(transform.position, explosionPower, explosionRadius, FXManager.ExplosionType.Normal);
            }

            if (type == Type.Enemy)
            {
                // The kill is credited to grenades first; otherwise it goes to the gun type, but
                // only while the player is in the shooting state.
                if (PlayerManager.Instance.GreandeKillingState)
                {
                    LevelManager.Instance.statistics.GrenadeKill++;
                }
                else if (PlayerManager.Instance.PlayerStateCurrent == PlayerManager.PlayerState.InSooting)
                {
                    if (PlayerManager.Instance.currentGun.type == GunController.Type.HandGun)
                        LevelManager.Instance.statistics.HandGunKill++;
                    else if (PlayerManager.Instance.currentGun.type == GunController.Type.MachineGun)
                        LevelManager.Instance.statistics.MachineGunKill++;
                }

            }
            else if (!RootHealth && type == Type.Obstacle)
            {
                // Obstacles count toward statistics only when they are more than 10 units from the
                // player.
                if (Vector3.Distance(transform.position, PlayerManager.Instance.transform.position) > 10)
                {
                    LevelManager.Instance.statistics.DestroyedObstacles++;
                }
            }
            if (type == Type.Player)
            {
                AnalyticsManager.Instance.EventMissionFailType(AnalyticsManager.Fail.Death);
            }
        }

        // Enemies update the target health bar on every hit, including the killing one. The
        // obstacle case depends on testingMode, which is always false.
        if (type == Type.Enemy || (type == Type.Obstacle && testingMode))
        {
            HUD.instance.targetHealthbar.ShowBaseEnemytHealth(this);
            if (testingMode && TxtMesh)
            {
                TxtMesh.text = ((int)((RootHealth) ? RootHealth.Health : Health)).ToString();

            }
        }
        else if (type == Type.Player)
        {
            HUD.instance.Healthbar(Health);
            // Shows the low-health tutorial only in chapters with index below 3, below 30 health,
            // and while HUD.instance.healthCount is above zero.
            if (DatabaseManager.Instance.Chapters.currentChapterIndex < 3 && Health < 30 && HUD.instance.healthCount > 0)
            {
                TutorialManager.Instance.CheckTutorialSenario("HudHealth", false);
            }
        }

        // Runs after the health change so stages and death effects reflect the new value.
        DamageVisualStep();
        PlayHitSound();
    }

    /// <summary>
    /// Adds the amount and clamps to 0..100, so a negative amount subtracts but stops at zero.
    /// Unlike Damage it ignores Resistance and runs no death handling.
    /// </summary>
    public void AddHealth(float addCount)
    {
        Health = Health + addCount;
        Health = Mathf.Clamp(Health, 0, 100);
        if (type == Type.Player)
        {
            HUD.instance.Healthbar(Health);
        }

    }

    /// <summary>
    /// Restores 100 health and refreshes the health bar when this is the player.
    /// </summary>
    public void Reset()
    {
        Health = 100;
        if (type == Type.Player)
        {
            HUD.instance.Healthbar(Health);
        }


        if (testingMode && TxtMesh)
        {
            TxtMesh.text = Health.ToString();
            TxtMesh.color = Color.green;
        }
    }

    /// <summary>
    /// Health as a fraction of 100, so 85 gives 0.85; parts report their root's value.
    /// </summary>
    public float GetDestroyStepPercent()
    {
        if (RootHealth)
        {
            return RootHealth.Health / 100;
        }
        else
        {
            return Health / 100;
        }
    }

    bool CheckHeadHit()
    {
        // Case-sensitive name match, so parts named Head or HeadBone both qualify.
        return name.Contains("Head");
    }

    /// <summary>
    /// On success it also plays the headshot sound and shows the HUD headshot marker, so calling it
    /// has visible effects.
    /// </summary>
    bool CheckHeadShot()
    {
        if (canHeadshot && PlayerManager.Instance.HeadshotChance(transform.position) && PlayerManager.Instance.PlayerStateCurrent == PlayerManager.PlayerState.InSooting)

        {
            PlayerManager.Instance.HeadshotSFX();
            HUD.instance.HeadshotShow(true);
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Walks the stages below currentStep in ascending threshold order and picks the first whose
    /// stepHealth is at or above health. With thresholds 10,40,70 and health 35, stage 0 is hidden
    /// and stage 1 shown; at health 5, stage 0 is shown and stage 1 hidden. A jump from 100 to 5
    /// goes straight to stage 0 and skips the other stages' effects.
    /// </summary>
    void DamageVisualStep()
    {

        if (destructionSteps.Length > 0)
        {
            // The bound shrinks when a stage is picked, which ends the loop right after it.
            for (int i = 0; i < currentStep; i++)
            {
                if (Health <= destructionSteps[i].stepHealth)
                {
                    if (currentStep > i)
                    {
                        currentStep = i;
                        if (destructionSteps[i].stepMesh)
                        {
                            destructionSteps[i].stepMesh.SetActive(true);
                            if (destructionSteps[i].stepMesh.GetComponent<Animation>())
                            {
                                destructionSteps[i].stepMesh.GetComponent<Animation>().Play();
                            }
                        }
                        if (destructionSteps[i].destroyVFX)
                        {
                            Instantiate(destructionSteps[i].destroyVFX, transform.position, transform.rotation);
                        }

                        if (destructionSteps[i].destroySFX && audioSource && AudioManager.Instance.SetMajorPlaying())
                        {
                            audioSource.PlayOneShot(destructionSteps[i].destroySFX);
                        }
                        // Hides the mesh of the next, less damaged stage unless it is the original
                        // object.
                        if (i < destructionSteps.Length - 1 && destructionSteps[i + 1].stepMesh != null && destructionSteps[i + 1].stepMesh != originalObject)
                        {
                            destructionSteps[i + 1].stepMesh.SetActive(false);
                        }
                        // When the original is this object it is not deactivated, because that
                        // would also disable this component; its collider and renderer are
                        // switched off instead.
                        if (originalObject && destructionSteps[i].stepMesh != originalObject)
                        {
                            if (originalObject != gameObject)
                            {

                                originalObject.SetActive(false);

                            }
                            else
                            {
                                originalObject.GetComponentInChildren<Collider>().enabled = false;
                                originalObject.GetComponentInChildren<MeshRenderer>().enabled = false;
                            }
                        }

                        // Looked up only while no CoverPosController is cached, so the first stage
                        // reached sets the enclosing cover to type index 1.
                        if (coverPosController == null)
                        {
                            coverPosController = GetComponentInParent<CoverPosController>();
                            if (coverPosController)
                            {
                                coverPosController.coverTypeIndex = 1;

                            }
                        }

                        // Shakes only within 2 units of the player; Resistance 1 gives a strength
                        // of 0.02.
                        if (Vector3.Distance(transform.position, PlayerManager.Instance.transform.position) < 2)
                        {
                            CameraController.Instance.CameraShake(Resistance * 2 / 100);
                        }
                    }
                }
                else
                {


                    // Stages whose threshold is below the current health stay hidden, unless the
                    // stage mesh is the original object.
                    if (destructionSteps[i].stepMesh != null && destructionSteps[i].stepMesh != originalObject)
                    {
                        destructionSteps[i].stepMesh.SetActive(false);

                    }
                }

            }
        }


        // Runs on any call made at zero health; Damage's early return for dead targets keeps these
        // effects from repeating.
        if (Health <= 0)
        {
            if (originalObject && destroyOriginalByDead)
            {
                if (originalObject != gameObject)
                {
                    originalObject.SetActive(false);
                }
                else
                {
                    originalObject.GetComponentInChildren<Collider>().enabled = false;
                    originalObject.GetComponentInChildren<MeshRenderer>().enabled = false;
                }
            }

            if (deadSFX)
            {
                if (type == Type.Enemy)
                {
                    // Enemy death sounds fade with distance from the player; other kinds play at
                    // the source's current volume.
                    audioSource.volume = VolumeDistance();
                }
                audioSource.PlayOneShot(deadSFX);
            }
            if (deadAnimate)
            {
                deadAnimate.Play(animateState);
            }
        }
    }

    float VolumeDistance()
    {
        // Linear fall-off; beyond 1 / EnemyDeathDistanceVolumeFactor units the result goes below
        // zero.
        return 1 - Vector3.Distance(PlayerManager.Instance.transform.position, transform.position) * EnemyDeathDistanceVolumeFactor;
    }

    void PlayHitSound()
    {
        if (HitSounds.Length == 0) return;

        // Adds a source on first use and routes it to the first mixer group matching Human for
        // players and enemies, or Fx for obstacles.
        if (audioSource == null)
        {
            audioSource = gameObject.AddComponent<AudioSource>();
            if (type == Type.Enemy || type == Type.Player)
            {
                audioSource.outputAudioMixerGroup = AudioManager.Instance.audioMixer.FindMatchingGroups("Human")[0];

            }
            if (type == Type.Obstacle)
            {
                audioSource.outputAudioMixerGroup = AudioManager.Instance.audioMixer.FindMatchingGroups("Fx")[0];
            }
        }
        // Random pitch between 0.9 and 1.2 and a random clip; the int Range excludes
        // HitSounds.Length, so every index can be picked.
        audioSource.pitch = UnityEngine.Random.Range(0.9f, 1.2f);
        audioSource.volume = VolumeDistance();
        audioSource.PlayOneShot(HitSounds[UnityEngine.Random.Range(0, HitSounds.Length)]);

    }
}
