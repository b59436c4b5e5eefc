/*
 * Plays pooled splash particles with sound, queues explosions and hands them one at a time to two
 * damage controllers, and runs artillery barrages and enemy grenade countdowns as coroutines.
 * Callers reach it through the static Instance set in Awake, and Start needs a Projector somewhere
 * under the grenade transform. Explosion appends to a shared list that ExplosionDamageProcess
 * drains, spawning the matching explosion particle and camera shake for each entry. ArtillaryArea
 * and EnemyDroppingGrenade both end by calling Explosion. Boolean flags keep at most one drain
 * loop, one barrage and one enemy grenade running at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FXManager : MonoBehaviour
{

    /// <summary>
    /// Assigned in Awake with no check for an existing value, so when two managers exist the later
    /// Awake wins.
    /// </summary>
    private static FXManager instance;// --> access any public values via this
    /// <summary>
    /// Pending explosions in arrival order: Explosion appends and ExplosionDamageProcess works on
    /// index 0 until it is removed.
    /// </summary>
    private List<ExplosionDamage> explosionDamage = new List<ExplosionDamage>();


    [Separator("Splash Particle")]
    public PartiVFXStruct particlesDefaultStr;
    public PartiVFXStruct particlesHumanStr;
    public PartiVFXStruct particlesCementStr;
    public PartiVFXStruct particlesMetalStr;
    public PartiVFXStruct particlesExploSmallStr;
    public PartiVFXStruct particlesExploMediumStr;
    public PartiVFXStruct particlesExploBigStr;
    public PartiVFXStruct particlesExploGrenadeStr;
    public PartiVFXStruct particlesExploArtillaryStr;
    /// <summary>
    /// Per-type pools filled lazily by CreateSplashParticle; an entry counts as free when its
    /// GameObject is inactive.
    /// </summary>
    private List<ParticleSystem> particlesDefault = new List<ParticleSystem>();
    private List<ParticleSystem> particlesHuman = new List<ParticleSystem>();
    private List<ParticleSystem> particlesCement = new List<ParticleSystem>();
    private List<ParticleSystem> particlesMetal = new List<ParticleSystem>();
    private List<ParticleSystem> particlesExploSmall = new List<ParticleSystem>();
    private List<ParticleSystem> particlesExploMedium = new List<ParticleSystem>();
    private List<ParticleSystem> particlesExploBig = new List<ParticleSystem>();
    private List<ParticleSystem> particlesExploGrenade = new List<ParticleSystem>();
    private List<ParticleSystem> particlesExploArtillary = new List<ParticleSystem>();

    [Separator("Explosion Damage")]
    public CollisionDamageController explosionObject1;
    public CollisionDamageController explosionObject2;

    /// <summary>
    /// Set for the whole life of the drain coroutine, so Explosion never starts a second one.
    /// </summary>
    private bool explodingIsInProcess = false;


    [Separator("Grenade Projector")]
    public Transform grenade;

    public Transform enemyGrenade;
    /// <summary>
    /// Set when an enemy grenade is scheduled and cleared on both of its exit paths, so only one
    /// enemy grenade is pending at a time.
    /// </summary>
    private bool GrenadeEnemyReservation = false;
    public AudioClip[] enemyGrenadeSFX;
    public int enemyGrenadePower = 50;
    /// <summary>
    /// Seconds until the enemy grenade goes off, counted in 0.4-second steps.
    /// </summary>
    public float EnemyDroppingGrenadeDelay = 4;

    /// <summary>
    /// Accumulates inside EnemyDroppingGrenade and is reset to 0 on both of its exit paths.
    /// </summary>
    private float timerEnemyDropping = 0;

    private Transform grenadeProjectorTr;
    private Projector grenadeProjector;


    [Separator("Artillary")]
    public GameObject artillaryMissle;
    /// <summary>
    /// Stays true for the whole barrage, including its 2-second lead-in and 2-second cleanup.
    /// </summary>
    private bool artillaryState;


    [Separator("Audio Sources")]
    [SerializeField]
    private AudioSource audioSource1;
    [SerializeField]
    private AudioSource audioSource2;
    [SerializeField]
    private AudioSource audioSource3;




    // Use this// to trigger other scripts>
    public static FXManager Instance
    {
        get
        {
            return instance;
        }

    }

    /// <summary>
    /// Null until Start has found the projector.
    /// </summary>
    public Transform grenadePrTransform { get { return grenadeProjectorTr; } }

    // Use this for initialization>>--> get component and access>
    void Awake()
    {
        instance = this;
    }
    void Start()
    {
        // If the grenade has no Projector in its hierarchy this returns null and the next line
        // throws.
        grenadeProjector = grenade.GetComponentInChildren<Projector>();
        grenadeProjectorTr = grenadeProjector.transform;
        // Both markers start hidden; GrenadePos and EnemyDropGrenade show them.
        GrenadePlayerOff();
        GrenadeEnemyOff();
    }

    // Update is called once per frame
    void Update()
    {
    }



    /// <summary>
    /// spawn on fly vfxes --> blood --- cement---metal
    /// </summary>
    public void SpawnSplashParticle(ParticleSplashTyp type, Vector3 pos, float power = 0.0f)
    {
        //instantiate takes a lot of time-->> uses recycling boject take from list

        PartiVFXStruct parti = GetParticle(type);
        //feptches list of available instansces which can be enabled-->>
        parti.particle.transform.position = pos;
       
        // A positive power is truncated to a particle count (7.8 emits 7); zero or negative power
        // falls back to the template's emission rate.
        parti.particle.Emit(power > 0 ? (int)power : parti.defaultEmit);
        parti.particle.gameObject.SetActive(true);


        // Activating the parent does not change a child's own active flag, so each child is
        // switched on explicitly.
        if (parti.particle.transform.childCount > 0)
        {
            foreach (Transform item in parti.particle.transform)
            {
                item.gameObject.SetActive(true);
            }
        }

        // The three sources are tried in order and the first idle one plays. Volume comes from
        // settings, and cement subtracts a random amount up to 0.5, so a setting of 0.8 gives 0.3
        // to 0.8. Pitch varies from 0.9 to 1.2, and the integer Random.Range excludes its maximum,
        // so any clip can be picked. An empty audios array makes the index throw.
        if (!audioSource1.isPlaying)
        {
            audioSource1.volume = DatabaseManager.Instance.settings.FXSoundVolume;
            audioSource1.volume -= type == ParticleSplashTyp.Cement ? (Random.value / 2.0f) : 0.0f;
            audioSource1.pitch = Random.Range(0.9f, 1.2f);
            audioSource1.PlayOneShot(parti.audios[Random.Range(0, parti.audios.Length)]);
        }

        else if (!audioSource2.isPlaying)
        {
            audioSource2.volume = DatabaseManager.Instance.settings.FXSoundVolume;
            audioSource2.volume -= type == ParticleSplashTyp.Cement ? (Random.value / 2.0f) : 0.0f;
            audioSource2.pitch = Random.Range(0.9f, 1.2f);
            audioSource2.PlayOneShot(parti.audios[Random.Range(0, parti.audios.Length)]);
        }
        else if (!audioSource3.isPlaying)
        {
            audioSource3.volume = DatabaseManager.Instance.settings.FXSoundVolume;
            audioSource3.volume -= type == ParticleSplashTyp.Cement ? (Random.value / 2.0f) : 0.0f;
            audioSource3.pitch = Random.Range(0.9f, 1.2f);
            audioSource3.PlayOneShot(parti.audios[Random.Range(0, parti.audios.Length)]);
        }
        else
        {
            // With all three sources busy, only types whose enum name contains "Exp" still play;
            // they are layered onto source 3 without the cement reduction. Other splashes stay
            // silent.
            if (type.ToString().Contains("Exp"))
            {
                 audioSource3.volume = DatabaseManager.Instance.settings.FXSoundVolume;
                audioSource3.pitch = Random.Range(0.9f, 1.2f);
                audioSource3.PlayOneShot(parti.audios[Random.Range(0, parti.audios.Length)]);
            }
        }
    }

    /// <summary>
    /// Explotion vector--->>
    /// </summary>
    /// <param name="pos"></param>
    public void Explosion(Vector3 pos, float power, float radius, ExplosionType type = ExplosionType.Normal)
    {
        // Power and radius reach a damage controller through Init once this entry reaches the
        // front of the queue.
        explosionDamage.Add(new ExplosionDamage() { expPos = pos, expRadius = radius, expPower = power, explosionType = type });

        if (!explodingIsInProcess)
            StartCoroutine(ExplosionDamageProcess());
    }

    /// <summary>
    /// Grenade position change
    /// </summary>
    public void GrenadePos(Vector3 pos)
    {
        // Re-shows the marker after GrenadePlayerOff has hidden it.
        if (!grenade.gameObject.activeSelf)
            grenade.gameObject.SetActive(true);

        grenade.position = pos;
    }

    /// <summary>
    /// grenade projector off-->>
    /// </summary>
    public void GrenadePlayerOff()
    {
        grenade.gameObject.SetActive(false);
    }
    public void GrenadeEnemyOff()
    {
        enemyGrenade.gameObject.SetActive(false);
    }

    /// <summary>
    /// Artillary use
    /// </summary>
    public void Artillary()
    {
        // A call during a running barrage is ignored and not counted in the statistics.
        if (!artillaryState)
        {
            StartCoroutine(ArtillaryArea());
            LevelManager.Instance.statistics.UseXArtillary++;
        }
    }

    /// <summary>
    /// Enemy Grenade
    /// </summary>
    public void EnemyDropGrenade(HealthController EnemyHealth)
    {
        // While a grenade is pending, further requests are dropped; callers can check
        // EnemeyCanUseGrenade first.
        if (GrenadeEnemyReservation)
            return;

        GrenadeEnemyReservation = true;
        StartCoroutine(EnemyDroppingGrenade(EnemyHealth));
    }

    public bool EnemeyCanUseGrenade
    {
        get { return !GrenadeEnemyReservation; }
    }


    /// <summary>
    /// Pooled particle by splash type
    /// </summary>
    private PartiVFXStruct GetParticle(ParticleSplashTyp type)
    {
        switch (type)
        {
            case ParticleSplashTyp.Human:
                return CreateSplashParticle(particlesHuman, particlesHumanStr);

            case ParticleSplashTyp.Cement:
                return CreateSplashParticle(particlesCement, particlesCementStr);

            case ParticleSplashTyp.Metal:
                return CreateSplashParticle(particlesMetal, particlesMetalStr);

            case ParticleSplashTyp.ExplosionSmall:
                return CreateSplashParticle(particlesExploSmall, particlesExploSmallStr);

            case ParticleSplashTyp.ExplosionMidum:
                return CreateSplashParticle(particlesExploMedium, particlesExploMediumStr);

            case ParticleSplashTyp.ExplosionBig:
                return CreateSplashParticle(particlesExploBig, particlesExploBigStr);

            case ParticleSplashTyp.ExplosionGrenade:
                return CreateSplashParticle(particlesExploGrenade, particlesExploGrenadeStr);

            case ParticleSplashTyp.ExplosionArtillary:
                return CreateSplashParticle(particlesExploArtillary, particlesExploArtillaryStr);

            default:
                // Any splash type not listed above uses the default pool.
                return CreateSplashParticle(particlesDefault, particlesDefaultStr);
        }
    }

    /// <summary>
    /// Returns the first inactive pooled instance. If none is free, it clones the template under
    /// this manager and adds the clone to the pool. The result is a new struct whose defaultEmit is
    /// the template's emission rate truncated to an int.
    /// </summary>
    private PartiVFXStruct CreateSplashParticle(List<ParticleSystem> list, PartiVFXStruct parti)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (!list[i].gameObject.activeSelf)
            {
                return new PartiVFXStruct() { particle = list[i], audios = parti.audios, defaultEmit = (int)parti.particle.emissionRate };
            }
        }


        var splashObject = Instantiate(parti.particle.gameObject, this.transform);
        var splashParticleSystem = splashObject.GetComponent<ParticleSystem>();

        // parti is a by-value copy, so this value reaches only the struct returned below.
        parti.defaultEmit = (int)parti.particle.emissionRate;
        list.Add(splashParticleSystem);

        return new PartiVFXStruct() { particle = splashParticleSystem, audios = parti.audios, defaultEmit = parti.defaultEmit };
    }



    /// <summary>
    /// Explosion Orginization///////////////////--> explode process-->
    /// </summary>
    private IEnumerator ExplosionDamageProcess()
    {

        explodingIsInProcess = true;

        while (explosionDamage.Count > 0)
        {
            // Proceeds only when at least one controller is free; otherwise the loop waits one
            // frame and checks again.
            if (!explosionObject1.exploding || !explosionObject2.exploding)
            {
                // Normal explosions are sized by power: above 100 big, above 10 up to 100 medium,
                // otherwise small, so power 50 gives medium.
                if (explosionDamage[0].explosionType == ExplosionType.Normal)
                {
                    if (explosionDamage[0].expPower > 100.0f)
                        SpawnSplashParticle(ParticleSplashTyp.ExplosionBig, explosionDamage[0].expPos);
                    else if (explosionDamage[0].expPower > 10)
                        SpawnSplashParticle(ParticleSplashTyp.ExplosionMidum, explosionDamage[0].expPos);
                    else
                        SpawnSplashParticle(ParticleSplashTyp.ExplosionSmall, explosionDamage[0].expPos);
                }
                else if (explosionDamage[0].explosionType == ExplosionType.Grenade)
                    SpawnSplashParticle(ParticleSplashTyp.ExplosionGrenade, explosionDamage[0].expPos);
                else
                    SpawnSplashParticle(ParticleSplashTyp.ExplosionArtillary, explosionDamage[0].expPos);

                // Shake strength is power divided by the distance to the player, divided by 100:
                // power 200 at 10 units gives 0.2.
                CameraController.Instance.CameraShake(explosionDamage[0].expPower / Vector3.Distance(explosionDamage[0].expPos, PlayerManager.Instance.transform.position) / 100.0f);

                // Prefers controller 1; the check above guarantees controller 2 is free whenever
                // controller 1 is busy.
                if (!explosionObject1.exploding)
                    explosionObject1.Init(explosionDamage[0]);
                else
                    explosionObject2.Init(explosionDamage[0]);

                // Waits until a controller is free again before removing the entry, so it stays at
                // index 0 while later Explosion calls append behind it.
                yield return new WaitWhile(() => explosionObject1.exploding && explosionObject2.exploding);

                explosionDamage.Remove(explosionDamage[0]);
            }

            yield return null;
        }

        // Cleared only once the queue is empty; a later Explosion call starts a fresh coroutine.
        explodingIsInProcess = false;
    }



    /// <summary>
    /// About Atillary
    /// </summary>
    private IEnumerator ArtillaryArea()
    {
        artillaryState = true;
        // Six seconds of firing after a 2-second lead-in; the player position is captured once,
        // but the forward direction is read for every missile.
        float timer = 6.0f;
        float betweenTimer = 0.0f;
        int Rndx, Rndz;

        Transform playerTr = PlayerManager.Instance.transform;
        Vector3 playerPos = playerTr.position;
        bool missleGenerate = true;
        Vector3 missleCurrentPos = Vector3.zero;
        List<GameObject> missleObjects = new List<GameObject>();

        betweenTimer = Random.Range(0.2f, 0.3f);

        HUD.instance.ArtillarySetActive(false);
        yield return new WaitForSeconds(2.0f);

        while (timer > 0.0f && !GameManager.instance.GameIsEnd)
        {
            timer -= Time.deltaTime;
            betweenTimer -= Time.deltaTime;


            // Each cycle spawns one missile once betweenTimer falls below 0.1. When it drops below
            // 0, the blast fires at that missile's position and the timer restarts at 0.2 to 0.4,
            // so each missile lands about 0.1 s after it spawns.
            if (betweenTimer < 0.1f & missleGenerate == true)
            {
                // Integer offsets from -15 to 14 on x and z around a point 20 units ahead of the
                // captured position.
                Rndx = Random.Range(-15, 15);
                Rndz = Random.Range(-15, 15);



                missleCurrentPos = playerPos + playerTr.forward * 20.0f
                    +
                    new Vector3(Rndx, 0, Rndz);

                // Points within 10 units are retried next frame; with forward (0,0,1) and offset
                // (-3,-12) the point is (-3,0,8), about 8.5 away, so it is rejected.
                if (Vector3.Distance(playerPos, missleCurrentPos) < 10.0f)
                {
                    yield return new WaitForEndOfFrame();
                    continue;
                }

                // Snaps the point to the ground below.
                missleCurrentPos = MissleCollisonPoint(missleCurrentPos);

                missleObjects.Add(Instantiate(artillaryMissle, transform));
                missleObjects[missleObjects.Count - 1].transform.position = missleCurrentPos;

                missleGenerate = false;
            }

            if (betweenTimer < 0.0f)
            {
                betweenTimer = Random.Range(0.2f, 0.4f);
                missleGenerate = true;
                Explosion(missleCurrentPos, 200.0f, Random.Range(4.0f, 6.0f), ExplosionType.Artillary);
            }

            yield return new WaitForEndOfFrame();
        }

        yield return new WaitForSeconds(2.0f);

        // Missiles are kept until 2 seconds after firing ends, then destroyed together.
        for (int i = missleObjects.Count - 1; i >= 0; i--)
            Destroy(missleObjects[i]);

        missleObjects.Clear();

        artillaryState = false;
        HUD.instance.ArtillarySetActive(true);
    }
    private Vector3 MissleCollisonPoint(Vector3 vect)
    {
        RaycastHit hit;
        Vector3 retVect = vect;

        // The direction's length does not limit the ray, so it reaches the first collider below
        // the start point at any depth; with no hit the point stays unchanged.
        if (Physics.Raycast(retVect + Vector3.up * 20, Vector3.down * 50, out hit))
            retVect = hit.point;

        return retVect;
    }


    /// <summary>
    /// About enemy Throw grenade
    /// </summary>
    private IEnumerator EnemyDroppingGrenade(HealthController enemyhealth)
    {
        // The marker is placed at the player's position, and the warning plays on source 1 whether
        // or not it is busy.
        enemyGrenade.gameObject.SetActive(true);
        //////---------> grenade defination on transform--->>
        enemyGrenade.position = PlayerManager.Instance.transform.position;

        audioSource1.volume = DatabaseManager.Instance.settings.FXSoundVolume;
        audioSource1.PlayOneShot(enemyGrenadeSFX[Random.RandomRange(0, enemyGrenadeSFX.Length)]);

        do
        {
            // Read on every step, so changing the delay during a countdown takes effect.
            float TimeExplo = EnemyDroppingGrenadeDelay;
            yield return new WaitForSeconds(0.4f);
            timerEnemyDropping += 0.4f;
            // If the thrower dies before half the delay (2 s with the default of 4), the marker is
            // hidden and, 2 seconds later, the grenade explodes at the dead enemy's position with
            // radius 10, with no direct damage to the player.
            if (enemyhealth.dead && timerEnemyDropping < TimeExplo / 2.0f)
            {
                enemyGrenade.gameObject.SetActive(false);
                yield return new WaitForSeconds(2.0f);
                Explosion(enemyhealth.transform.position, enemyGrenadePower, 10.0f, ExplosionType.Grenade);
                timerEnemyDropping = 0;
                GrenadeEnemyReservation = false;
                yield break;
            }
        } while (timerEnemyDropping <= EnemyDroppingGrenadeDelay);

        float currentDistance = Vector3.Distance(PlayerManager.Instance.transform.position, enemyGrenade.position);

        // Direct damage only within 5 units: power × (10 − distance) / 10, so the default 50 at 2
        // units deals 40 and at 4.9 units deals 25.5.
        if (currentDistance < 5.0f)
            PlayerManager.Instance.health.Damage(enemyGrenadePower * (10.0f - currentDistance) / 10.0f);

        Explosion(enemyGrenade.position, enemyGrenadePower, 5.0f, ExplosionType.Grenade);
        enemyGrenade.gameObject.SetActive(false);
        timerEnemyDropping = 0;
        GrenadeEnemyReservation = false;

    }




    [System.Serializable]
    public struct PartiVFXStruct
    {
        public ParticleSystem particle;
        public AudioClip[] audios;
        /// <summary>
        /// Hidden because CreateSplashParticle fills it from the template's emission rate.
        /// </summary>
        [HideInInspector]
        public int defaultEmit;
    }
    [System.Serializable]
    public struct ExplosionDamage
    {
        public Vector3 expPos;
        public float expPower;
        public float expRadius;
        public ExplosionType explosionType;
    }

    public enum ExplosionType
    {
        Normal, Grenade, Artillary
    }

}
