/*
 * Fires the player's weapon along a screen ray from the HUD gun pointer, manages its magazine and
 * reserve rounds, and plays its audio and particle effects. Update advances the time since the
 * last shot; Shooting checks it against ShootingSpeedRate, deals damage through the
 * HealthController of whatever the ray hits, and records shot statistics per weapon type.
 */
using UnityEngine;

public class GunController : MonoBehaviour
{
  public enum Type
  {
    HandGun,
    MachineGun,
    RocketLauncher,
    Rifle
  }

  public Type type;
  public bool StartShooting;

  [Separator("Audio SFX")]
  public AudioClip[] FireSFX;
  public AudioClip ReloadSFX;
  AudioSource AudioSc;

  [Separator("Visual VFX")]
  public Transform firePoint;
  public ParticleSystem trailParticle;
  public ParticleSystem fireParticle;
  public ParticleSystem bulletParticle;

  [Separator("HUD")]
  public Sprite Pointer;

  public int MagazineSize;
  public int CurrentBullets;
  public int AllBullets;
  public float MaxZoom;
  public float Power = 10;
  public float ShootingSpeedRate = 0.5f;
  public float ReloadSpeed = 5;

  public float Accuracy;
  public float SensitivityWeight = 1f;

  private LayerMask mask;
  private float WiteForNextShoot;
  private bool fireRateLag;

  private LevelManager levelManager;


  private ParticleSystem.Particle[] m_Particles;
  private Vector3 CenterFire;
  private HealthController TargetHealth;
  private LODGroup lodGroup;
  /// <summary>
  /// A rocket launcher's trail particles get a collision component carrying the gun's power;
  /// SetRocketLuncherPower later replaces that value.
  /// </summary>
  private void Awake()
  {
    if (type == Type.RocketLauncher)
    {
      trailParticle.gameObject.AddComponent<RocketParticleCollision>().explosionPower = Power;
    }
  }
  private void Start()
  {
    // The screen point the ray uses is read once here, so the pointer's position at startup
    // decides the aim.
    CenterFire = HUD.instance.GunPointer.transform.position;
    AudioSc = GetComponent<AudioSource>();

    if (!AudioSc)
      AudioSc = gameObject.AddComponent<AudioSource>();

    if (trailParticle && firePoint)
      trailParticle.transform.position = firePoint.position;


    levelManager = LevelManager.Instance;

    if (fireParticle && !fireParticle.transform.parent)
    {
      fireParticle = Instantiate(fireParticle, firePoint);
    }

    if (bulletParticle && !bulletParticle.transform.parent)
    {
      bulletParticle = Instantiate(bulletParticle, transform);
      bulletParticle.transform.localRotation = Quaternion.identity;
      bulletParticle.transform.localPosition += Vector3.forward * 0.15f;

    }


    lodGroup = GetComponent<LODGroup>();
    // LOD level 1 is forced when the game has already started at the moment this gun starts.
    if (lodGroup && GameManager.instance.GameIsStart)
      lodGroup.ForceLOD(1);

    // Only layers in this mask can stop the shot ray.
    mask = GameManager.instance.gameLayarAndTags.GunLayerWork;
  }



  private void Update()
  {
    WiteForNextShoot += Time.deltaTime;
  }

  public void HUDTargetUpdate()
  {
    HUD.instance.SetGunPointer(Pointer);
  }

  /// <summary>
  /// Returns false only when the magazine is empty; a shot held back by the fire rate still returns
  /// true.
  /// </summary>
  public bool Shooting()
  {
    if (CurrentBullets > 0)
    {


      if (WiteForNextShoot > ShootingSpeedRate)
      {

        ShootingSound();
        ParticleBulletCartridge();
        ParticleFire();

        if (type == Type.HandGun)
          levelManager.statistics.HandgunShooting++;
        else if (type == Type.MachineGun)
          levelManager.statistics.MachinegunShooting++;

        RaycastHit hit;
        // The ray runs up to 200 units from the camera through the pointer's screen point, so
        // aiming follows the camera rather than the gun's muzzle.
        if (Physics.Raycast(CameraController.Instance.camera.ScreenPointToRay(CenterFire), out hit, 200, mask))
        {
          TargetHealth = hit.collider.gameObject.GetComponent<HealthController>();
          // Colliders without health fall back to their parent's HealthController, which covers
          // health set on a parent object.
          if (!TargetHealth && hit.collider.transform.parent)
          {
            TargetHealth = hit.collider.transform.parent.GetComponent<HealthController>();
          }
          if (TargetHealth != null)
          {
            TargetHealth.Damage(Power, true);

            if (TargetHealth.type == HealthController.Type.Enemy)
            {
              if (type == Type.HandGun)
                levelManager.statistics.HandgunCorrectShooting++;
              else if (type == Type.MachineGun)
                levelManager.statistics.MachinegunCorrectShooting++;
            }
          }
          // On a hit, two trail particles are emitted toward the hit point; on a miss, one is
          // emitted after setting the trail's local rotation to 90 degrees on x.
          VisualShootingTrail(hit.point);
          trailParticle.transform.LookAt(hit.point, Vector3.up);
          trailParticle.Emit(1);

          if (TargetHealth)
          {
            HitSplashFX(TargetHealth, hit.point);
          }
          else
          {
            HitSplashFX(hit.collider.tag, hit.point);
          }
        }
        else
        {
          trailParticle.transform.localEulerAngles = new Vector3(90,0,0);
          trailParticle.Emit(1);
        }

        fireRateLag = false;
        WiteForNextShoot = 0;
        CurrentBullets--;
        // AllBullets counts the loaded rounds as well, so it goes down together with the magazine.
        AllBullets--;

        // Slower guns shake less: a rate of 0.5 gives 0.25, and rates of 1 or more give no shake.
        CameraController.Instance.CameraGunShake(Mathf.Clamp01(1 - ShootingSpeedRate) / 2);

        return true;
      }
      else if (WiteForNextShoot >= (1 / 6f))
      {
        fireRateLag = true;
      }
    }
    else
    {
      CameraController.Instance.CameraGunShake(0);
      return false;
    }

    return true;

  }

  public void Reloading()
  {
    if (AllBullets <= 0)
      return;

    // The magazine takes at most the remaining total: with 7 rounds left and a magazine size of 12
    // it holds 7.
    if (AllBullets >= MagazineSize)
    {
      CurrentBullets = MagazineSize;
    }
    else
    {
      CurrentBullets = AllBullets;
    }
  }

  public void ReloadPlaySFX()
  {
    if (AllBullets > 0)
      AudioSc.PlayOneShot(ReloadSFX);
  }

  public bool CanRelod()
  {
    if (AllBullets <= 0)
      return false;

    return true;
  }

  public bool FullAmmo()
  {
    return CurrentBullets == MagazineSize;
  }
  public bool FireRateLag
  {
    get { return fireRateLag; }
  }

  public void VisualShootingTrail(Vector3 target)
  {
    trailParticle.transform.LookAt(target, Vector3.up);
    trailParticle.Emit(1);
  }

  public void ShootingSound()
  {
    AudioSc.pitch = Random.Range(0.9f, 1.2f);
    AudioSc.PlayOneShot(FireSFX[Random.Range(0, FireSFX.Length)]);
  }

  public void ParticleFire()
  {
    if (fireParticle)
    {
      fireParticle.Emit(10);
    }
  }

  public void ParticleBulletCartridge()
  {
    if (bulletParticle)
    {
      bulletParticle.Emit(type == Type.HandGun ? 1 : Random.Range(1, 3));
    }
  }

  public void HitSplashFX(HealthController healtHit, Vector3 pos)
  {
    FXManager.Instance.SpawnSplashParticle(healtHit.metrialType, pos);
  }

  public void HitSplashFX(string tagHit, Vector3 pos)
  {
    // The tag is matched by substring, with Metal checked before Cement; any other tag gets the
    // default splash.
    if (tagHit.Contains("Metal"))
    {
      FXManager.Instance.SpawnSplashParticle(ParticleSplashTyp.Metal, pos);
    }
    else if (tagHit.Contains("Cement"))
    {
      FXManager.Instance.SpawnSplashParticle(ParticleSplashTyp.Cement, pos);
    }
    else
    {
      FXManager.Instance.SpawnSplashParticle(ParticleSplashTyp.Default, pos);
    }
  }


  public void SetRocketLuncherPower(float value)
  {
    // Values of zero or below and non-rocket guns leave the power unchanged.
    if (type == Type.RocketLauncher && value > 0)
    {
      trailParticle.gameObject.GetComponent<RocketParticleCollision>().explosionPower = value;

    }
  }
}
