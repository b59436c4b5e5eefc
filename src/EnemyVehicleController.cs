/*
 * Drives an enemy car or helicopter along a waypoint path, then aims its gun at the player and
 * fires in timed bursts until it dies. Start resolves the player, applies AILevel overrides to the
 * combat settings, rolls the phase durations once, and puts a steering pivot above each wheel.
 * Every frame Update runs the intro speed, car movement, helicopter movement, gun aiming and
 * firing, phase timing and wheel animation in that order. The intro speed step ends the intro on
 * the last waypoint and sets the first aiming phase, which starts the fire cycle. Update does
 * nothing but stop the engine audio once the health reports death.
 */
using UnityEngine;
public class EnemyVehicleController : MonoBehaviour
{
  public enum Mode
  {
    Car,
    Helicopter
  };

  public enum State
  {
    Move,
    Aming,
    Shooting,
    Colling
  };

  public enum ShootHitedType
  {
    Player,
    Cover,
    Fail
  };

  public Mode mode;
  /// <summary>
  /// Current fire phase; it stays Move until IntroSpeedController reaches the last waypoint, and
  /// TimeShooting then cycles Aming, Shooting, Colling.
  /// </summary>
  State state;

  private bool IntroMoving = true;

  [HideInInspector]
  public Transform[] MovePath;

  [HideInInspector]
  public HealthController TargetHealth;
  public Transform MachinGunTransform;

  [Range(0, 1)]
  public float ShotAccuracy = 0.5f;
  public float ShootRate = 0.1f;
  public float ShootPower = 10f;

  [Separator("AI And Shoot Setting")]
  public int AILevel;
  [Space]
  public Vector2 MinMaxShootingTime;
  public Vector2 MinMaxCollingTime;
  public Vector2 MinMaxStartAming;

  /// <summary>
  /// Phase durations in seconds, each rolled once in Start, so every cycle of one vehicle reuses
  /// the same values.
  /// </summary>
  float ShootTime;
  float CollingTime;
  float AmingTime;


  [Separator("Speed & Aiming ")]
  public float IntroSpeedMove = 1f;
  /// <summary>
  /// Multiplier on CurrentMoveSpeed and the turn speed in degrees per second for the car; both are
  /// eased each frame in IntroMoveCarMod.
  /// </summary>
  float carLerpMoveSpeed;
  float CarLerpRotateSpeed;
  public float MaxDisOfPath = 10;
  [Space]
  public float SpeedAiming = 10f;
  public float SpeedHeliRotate = 2;
  public float SpeedHeliMove = 10f;

  [Separator("Helicopter")]
  public Transform RotorTop;
  public Transform RotorBack;
  public float RotorSpeed = 200f;
  public float Suspension = 25f;
  public float Ferequency = 1f;
  public float HelicopterDisOfPlayer = 25f;
  /// <summary>
  /// Taken from the last waypoint's world y in Start and added to the player's position as the
  /// hover height after the intro.
  /// </summary>
  float Helicopterheight = 10f;
  float heliBankLerp;
  Vector3 positionTarget;
  Vector3 offsetTrailTarget;
  Vector3 heliPosIntroTarget;
  Quaternion heliRotIntroTarget;

  [Separator("Visual Effect Shooting")]
  public Transform firePoint;
  public ParticleSystem trailParticle;
  public ParticleSystem fireParticle;
  public ParticleSystem bulletParticle;

  [Separator("Audio SFX")]
  public AudioClip[] FireSFX;
  public AudioClip ReloadSFX;
  public AudioSource AudioSc;
  public AudioSource AudioScMoving;

  [Separator("Car Wheels")]
  [SerializeField] Transform[] Wheels;
  /// <summary>
  /// Pivots created in Start, one per wheel, so steering yaw sits on the pivot while spin stays on
  /// the wheel itself.
  /// </summary>
  Transform[] WheelsCtrl;

  CoverPosController PlayerCover;
  PlayerManager playerManager;
  HealthController health;
  int CurrentPath;
  Transform PlayerTr;
  Transform PlayerHeadTarget;
  float CurrentMoveSpeed;
  float TimerShooting;
  float TimerShootRate;

  Transform tr;


  private void Start()
  {
    state = State.Move;
    playerManager = PlayerManager.Instance;
    PlayerTr = playerManager.transform;
    PlayerHeadTarget = playerManager.controller.HeadBone;
    health = GetComponent<HealthController>();
    health.type = HealthController.Type.Enemy;
    health.deathDelegate += SetDead;
    CollingTime = Random.Range(MinMaxCollingTime.x, MinMaxCollingTime.y);
    AmingTime = Random.Range(MinMaxStartAming.x, MinMaxStartAming.y);

    // Particle assets with no parent are instanced under firePoint; ones already placed in the
    // scene are used as they are.
    if (fireParticle && !fireParticle.transform.parent)
    {
      fireParticle = Instantiate(fireParticle, firePoint);
    }

    if (trailParticle && !trailParticle.transform.parent)
    {
      trailParticle = Instantiate(trailParticle, firePoint);
    }

    if (bulletParticle && !bulletParticle.transform.parent)
    {
      bulletParticle = Instantiate(bulletParticle, firePoint);
      bulletParticle.transform.localRotation = Quaternion.identity;

    }

    // With an empty path the default height of 10 is kept.
    if (MovePath.Length != 0)
    {
      Helicopterheight = MovePath[MovePath.Length - 1].position.y;
    }
    tr = transform;

    heliRotIntroTarget = tr.rotation;
    heliPosIntroTarget = tr.position;

    AudioSc = GetComponent<AudioSource>();

    WheelsCtrl = new Transform[Wheels.Length];

    // Each pivot takes the wheel's pose and parent, and the wheel becomes its child, so rotations
    // on the pivot turn the wheel about the same point.
    for (int i = 0; i < Wheels.Length; i++)
    {
      WheelsCtrl[i] = new GameObject(Wheels[i].name + "_Ctrl").transform;
      WheelsCtrl[i].transform.SetPositionAndRotation(Wheels[i].position,Wheels[i].rotation);
      WheelsCtrl[i].SetParent(Wheels[i].parent);
      Wheels[i].SetParent(WheelsCtrl[i]);
      WheelsCtrl[i].localEulerAngles = Vector3.zero;
      Wheels[i].localEulerAngles = Vector3.zero;
    }

    // AILevel overrides the inspector values. For AILevel 5 on a car: accuracy 0.5, Resistance 35
    // if it was 0, aiming 20 degrees per second, a shot every 0.233 s, power 10, and bursts of 5
    // to 7 s. On a helicopter: aiming 1.5, a shot every 0.085 s, power 8, and bursts of 3 to 5 s.
    if (AILevel > 0)
    {
      ShotAccuracy = (AILevel / 10f);

      if (health.Resistance == 0)
        health.Resistance = 10 + AILevel * 5;

      if (mode == Mode.Car)
      {
        SpeedAiming = 10 + (AILevel * 2);
        ShootRate = 0.4f - (AILevel / 30f);
        ShootPower = 5 + AILevel;
        MinMaxShootingTime = new Vector2(4, 6) + Vector2.one * (AILevel / 10f) * 2;
      }
      else if (mode == Mode.Helicopter)
      {
        SpeedAiming = 1 + (AILevel / 10f);
        ShootRate = 0.11f - (AILevel / 200f);
        ShootPower = 3 + (AILevel);
        MinMaxShootingTime = new Vector2(2, 4) + Vector2.one * (AILevel / 10f) * 2;
      }

    }
    ShootTime = Random.Range(MinMaxShootingTime.x, MinMaxShootingTime.y);

    // The car's multiplier starts at the intro speed and its turn speed at 1 degree per second;
    // IntroMoveCarMod eases both from here.
    carLerpMoveSpeed = IntroSpeedMove;
    CarLerpRotateSpeed = 1f;
  }


  private void Update()
  {
    if (health.dead)
    {
      AudioScMoving.Stop();
      return;
    }
    IntroSpeedController();
    IntroMoveCarMod();
    MoveHelicopterMod();
    MachinGun();
    TimeShooting();
    WheelRoatating();
  }

  private Vector3 GetPlayerTargetPoint
  {
    get
    {
      // The helicopter aims a third of the way from the player's root up to the head bone: with
      // the root at y 0 and the head at 1.8 it aims at 0.6. The car aims at the head.
      return mode == Mode.Helicopter ? new Vector3(PlayerTr.position.x, (PlayerHeadTarget.position.y + PlayerTr.position.y * 2) / 3, PlayerTr.position.z) : PlayerHeadTarget.position;
    }
  }

  void IntroSpeedController()
  {
    // Does nothing once the intro is over or the path index has run past the end, including for an
    // empty path.
    if (IntroMoving == false || CurrentPath >= MovePath.Length)
      return;

    float dis = Vector3.Distance(transform.position, MovePath[CurrentPath].position);

    // The intro ends when the vehicle comes within 0.1 units of the final waypoint for a car or 5
    // units for a helicopter; only then does the state leave Move.
    if (dis < (mode == Mode.Car ? 0.1f : 5f) && CurrentPath >= MovePath.Length - 1)
    {
      IntroMoving = false;
      state = State.Aming;
      if (mode == Mode.Car)
      {
        CurrentMoveSpeed = 0;
        AudioScMoving.Stop();
        TutorialManager.Instance.CheckTutorialSenario("Hint_Vehicle", false);
      }
    }
    else if (dis < MaxDisOfPath)
    {
      if (CurrentPath >= MovePath.Length - 1)
      {
        // Near the final waypoint the speed eases toward 0.1, and the ease factor rises from 0 at
        // MaxDisOfPath to 1 at the waypoint, so the vehicle slows harder as it closes in.
        CurrentMoveSpeed = Mathf.Lerp(CurrentMoveSpeed, mode == Mode.Car ? 0.1f : 0.1f, Mathf.Pow((MaxDisOfPath - dis) / MaxDisOfPath, .75f) * Time.deltaTime);
      }
      else
      {
        // Any waypoint before the last counts as passed once it is within MaxDisOfPath. On
        // reaching the last one the radius doubles, so the slowdown starts twice as far out.
        CurrentPath++;
        if (CurrentPath == (MovePath.Length - 1))
          MaxDisOfPath *= 2;
      }
    }
    else
    {
      // Outside the radius the vehicle moves at full intro speed.
      CurrentMoveSpeed = IntroSpeedMove;
    }
  }

  void IntroMoveCarMod()
  {
    if (mode != Mode.Car || IntroMoving == false)
      return;

    Vector3 posTarget = MovePath[CurrentPath].position - tr.position;
    float angle = Vector3.Angle(transform.forward, posTarget);
    float maxAngle = 45;
    // Sharper turns give a lower speed multiplier: 45/5 gives 9, 45/15 gives 3, and 0 degrees
    // gives infinity, which clamps to 9. The turn speed target is the remaining angle capped at
    // 100, so larger errors turn faster.
    float lerpSpeedMove = Mathf.Clamp(maxAngle / angle, 3, 9) * IntroSpeedMove;
    angle = Mathf.Clamp(angle, 0, 100f);

    carLerpMoveSpeed = Mathf.Lerp(carLerpMoveSpeed, lerpSpeedMove, Time.deltaTime * 2);
    CarLerpRotateSpeed = Mathf.Lerp(CarLerpRotateSpeed, angle, Time.deltaTime * 2);


    // Movement is along the car's own forward axis, so the path is followed only by turning toward
    // the waypoint.
    tr.Translate((Vector3.forward * CurrentMoveSpeed * Time.deltaTime * carLerpMoveSpeed));
    Quaternion targetRot = Quaternion.LookRotation(posTarget, Vector3.up);
    tr.rotation = Quaternion.RotateTowards(transform.rotation, targetRot, Time.deltaTime * CarLerpRotateSpeed);

  }

  void MoveHelicopterMod()
  {
    if (mode != Mode.Helicopter)
      return;

    Vector3 forward = Vector3.zero;
    RotorTop.Rotate(Vector3.up * Time.deltaTime * RotorSpeed);
    RotorBack.Rotate(Vector3.left * Time.deltaTime * RotorSpeed);
    if (IntroMoving)
    {
      // Before the last waypoint the helicopter faces the next waypoint; after that it faces a
      // point 2 units above the player.
      if (CurrentPath < MovePath.Length - 1)
      {
        forward = MovePath[Mathf.Clamp(CurrentPath, 0, MovePath.Length - 1)].position - tr.position;
      }
      else
      {
        forward = playerManager.transform.position - tr.position + Vector3.up * 2;
      }

      float signAngele = Vector3.SignedAngle(transform.forward, forward, transform.up);
      // The turn speed scales with the heading error: 50 degrees turns five times faster than
      // SpeedHeliRotate, and the factor stays between 1 and 10.
      float heliRotate = Mathf.Clamp((Mathf.Abs(signAngele) / 10), 1, 10);

      heliRotIntroTarget = Quaternion.LookRotation(forward, Vector3.up);
      tr.rotation = Quaternion.RotateTowards(tr.rotation, heliRotIntroTarget, Time.deltaTime * (SpeedHeliRotate * heliRotate));
      // The point the helicopter flies toward is eased toward the waypoint instead of jumping, so
      // waypoint switches bend the flight path smoothly.
      heliPosIntroTarget = Vector3.Lerp(heliPosIntroTarget, MovePath[CurrentPath].position, Time.deltaTime * SpeedHeliMove);
      forward = (heliPosIntroTarget - tr.position).normalized;
      tr.Translate(forward * CurrentMoveSpeed * Time.deltaTime, Space.World);

      Vector3 targetEular = tr.eulerAngles;
      heliBankLerp = Mathf.Lerp(heliBankLerp, -signAngele, Time.deltaTime * (SpeedHeliRotate) / 10);
      // The bank eases toward the opposite of the heading error; negative values are written as
      // 360 plus the value to keep the euler angle positive.
      targetEular.z = (heliBankLerp > 0) ? heliBankLerp : 360 + heliBankLerp;
      // Nose pitch grows with the excess distance: with HelicopterDisOfPlayer 25, the pitch is 0
      // degrees within 25 units and 30 degrees at 50 units or more.
      targetEular.x = 30 * (Mathf.Clamp01((Vector3.Distance(transform.position, PlayerTr.position) - HelicopterDisOfPlayer) / HelicopterDisOfPlayer));
      tr.eulerAngles = targetEular;
    }
    else
    {
      // After the intro the helicopter hovers ahead of the player and sways on sine curves whose
      // width and speed grow with AILevel, for example 1.5 times at level 5.
      float aiLevelFactor = (1 + AILevel / 10f);
      // The hover target is frozen while the player changes cover, so the helicopter holds its
      // position during the move.
      if (playerManager.CoverInChanging == false)
        positionTarget = PlayerTr.position + PlayerTr.forward * HelicopterDisOfPlayer + Vector3.up * Helicopterheight + new Vector3(Suspension * aiLevelFactor * Mathf.Sin(Time.time * Ferequency * aiLevelFactor), (Suspension / 10) * Mathf.Cos(Time.time * Ferequency * aiLevelFactor + Suspension * 17), (Suspension / 4) * Mathf.Sin(Time.time * Ferequency * aiLevelFactor * 0.5f));

      tr.position = Vector3.Lerp(transform.position, positionTarget, SpeedHeliMove * Time.deltaTime);

      forward = (PlayerTr.position - tr.position);
      heliRotIntroTarget = Quaternion.LookRotation(forward, Vector3.up);
      tr.rotation = Quaternion.RotateTowards(transform.rotation, heliRotIntroTarget, Time.deltaTime * SpeedHeliRotate);
      AudioScMoving.pitch = 1 + (Mathf.Sin(Time.time) / 5);
    }
  }

  void MachinGun()
  {
    // Once the game has ended the gun neither turns nor fires.
    if (GameManager.instance.GameIsEnd)
      return;

    Vector3 offset = Vector3.zero;
    if (mode == Mode.Helicopter)
    {
      // Against a player out of cover, the helicopter's aim direction is lowered by one unit.
      offset = playerManager.PlayerStateCurrent == PlayerManager.PlayerState.OutCover ? Vector3.down : Vector3.zero;
    }

    // The gun turns toward the player in every phase, including Move, but bullets leave only in
    // Shooting.
    Quaternion targetRot = Quaternion.LookRotation((GetPlayerTargetPoint - firePoint.position) + offset, Vector3.up);
    MachinGunTransform.rotation = Quaternion.RotateTowards(MachinGunTransform.rotation, targetRot, Time.deltaTime * SpeedAiming);

    if (state != State.Shooting)
      return;

    TimerShootRate += Time.deltaTime;
    if (TimerShootRate < ShootRate)
      return;

    // Resetting to zero drops any leftover time, so the real interval is ShootRate rounded up to
    // whole frames.
    TimerShootRate = 0;

    Shoot();
  }

  void TimeShooting()
  {
    // Move is left only by IntroSpeedController, so no timing runs during the intro.
    if (state == State.Move)
      return;

    TimerShooting += Time.deltaTime;

    if (state == State.Aming)
    {
      if (TimerShooting < AmingTime)
        return;

      // Each transition resets the shared timer, so the next check in the same frame normally
      // returns and at most one phase change happens per frame.
      state = State.Shooting;
      TimerShooting = 0;
    }

    if (state == State.Shooting)
    {
      if (TimerShooting < ShootTime)
        return;

      state = State.Colling;
      TimerShooting = 0;
    }

    if (state == State.Colling)
    {
      if (TimerShooting < CollingTime)
        return;

      state = State.Aming;
      TimerShooting = 0;
    }
  }

  void Shoot()
  {
    bool ShootSomthing = false;
    bool ShootTargetDead = false;
    RaycastHit hit;

    firePoint.localEulerAngles = Vector3.zero;
    // The spread shrinks with accuracy. At ShotAccuracy 0.5 the pitch varies by ±0.75 degrees and
    // the yaw from -1.25 to +0.75; at 1 there is no spread.
    firePoint.localEulerAngles += Random.RandomRange(-1.5f, 1.5f) * (1f - ShotAccuracy) * Vector3.right;
    firePoint.localEulerAngles += Random.RandomRange(-2.5f, 1.5f) * (1f - ShotAccuracy) * Vector3.up;

    Vector3 forward = firePoint.forward;
    float angleToPlayer = Vector3.Angle(forward, GetPlayerTargetPoint - firePoint.position);

    // Cleared for each shot, so the public field only holds the target of the latest shot.
    TargetHealth = null;

    if (Physics.Raycast(firePoint.position, forward, out hit, 100))
    {
      ShootSomthing = true;
      TargetHealth = hit.collider.GetComponent<HealthController>();
      // Any non-player object with health on the ray takes double power; the player is handled by
      // the angle test below instead of the ray.
      if (TargetHealth && TargetHealth.type != HealthController.Type.Player)
      {
        HitSplashFX(TargetHealth, hit.point);
        TargetHealth.Damage(ShootPower * 2, false);
      }
    }

    // The player can be hit only if the ray hit nothing or stopped beyond the player's target
    // point, so nearer cover blocks the shot.
    if (!ShootSomthing || Vector3.Distance(hit.point, firePoint.position) > Vector3.Distance(GetPlayerTargetPoint, firePoint.position))
    {
      // A player out of cover is hit with half the chance, because the accuracy is halved.
      float BasicShotPlayerAccuracy = playerManager.PlayerStateCurrent == PlayerManager.PlayerState.OutCover ? ShotAccuracy / 2f : ShotAccuracy;
      // Only shots that leave within 3 degrees of the player's target point get the hit roll.
      if (angleToPlayer < 3)
      {
        ShootTargetDead = true;
        if (Random.value < BasicShotPlayerAccuracy)
        {
          ShootSomthing = true;

          TargetHealth = playerManager.health;
          // The hit effect is placed up to 0.5 units sideways and vertically around the target
          // point.
          Vector3 Offset = PlayerTr.right * Random.Range(-0.5f, 0.5f) + Vector3.up * Random.Range(-0.5f, 0.5f);
          HitSplashFX(TargetHealth, GetPlayerTargetPoint + Offset);
          TargetHealth.Damage(ShootPower, false);
        }
      }
    }
    if (ShootTargetDead && ShootSomthing == false)
    {
      // A near miss turns firePoint 2 degrees left or right. It stays until the next Shoot resets
      // firePoint, so the effects emitted below in this call come from the turned firePoint.
      firePoint.localEulerAngles += Random.value > 0.5f ? Vector3.up * 2 : Vector3.down * 2;
    }


    ParticleFire();
    ParticleBulletCartridge();
    ShootingSound(true);
    VisualShootingTrail();
  }


  void ParticleFire()
  {
    if (fireParticle)
    {
      // The flash count grows as the fire interval shrinks: ShootRate 0.1 emits 10 particles, and
      // 0.25 emits 4.
      fireParticle.Emit((int)(1 / ShootRate));
    }
  }

  void VisualShootingTrail()
  {
    trailParticle.Emit(1);
  }

  void HitSplashFX(HealthController healthHit, Vector3 pos)
  {
    FXManager.Instance.SpawnSplashParticle(healthHit.metrialType, pos);
  }

  private void ParticleBulletCartridge()
  {
    if (bulletParticle)
    {
      bulletParticle.Emit(Random.RandomRange(2, 4));
    }
  }

  void ShootingSound(bool pitch = false)
  {
    if (pitch)
    {
      // Each shot gets a pitch between 0.9 and 1.1 and a random clip from FireSFX.
      AudioSc.pitch = Random.Range(0.9f, 1.1f);
    }
    AudioSc.PlayOneShot(FireSFX[Random.Range(0, FireSFX.Length)]);
  }

  /// <summary>
  /// Registered on the health death delegate in Start; it updates the level's dead counter and
  /// special list, and Update stops acting once health reports death.
  /// </summary>
  private void SetDead(bool deadByExplosion = false)
  {
    LevelManager.Instance.Enemies.AllDeadEnemiesCounter++;
    LevelManager.Instance.RemoveFromSpecialList(this.gameObject);
  }

  void WheelRoatating()
  {
    if (mode != Mode.Car)
      return;

    Vector3 direction = (tr.position - lastPos);
    float distanse = direction.magnitude;
    // A car that has not moved this frame keeps its wheel angles.
    if (distanse == 0)
      return;

    // The yaw change since last frame is multiplied by 50 and then eased, so the steering reflects
    // how fast the car is turning.
    steerAngle = Vector3.SignedAngle(lastDirection, tr.forward, Vector3.up) * 50;
    steerLerpAngle = Mathf.Lerp(steerLerpAngle, steerAngle, Time.deltaTime * 3);


    for (int i = 0; i < Wheels.Length; i++)
    {
      Vector3 dir = Wheels[i].position - tr.position;
      float wheelAngle = Vector3.Angle(tr.forward,dir );
      // Only wheels ahead of the car's centre steer; all wheels spin.
      if (wheelAngle < 90)
      {
        Vector3 targetEular = WheelsCtrl[i].localEulerAngles;
        targetEular.y = steerLerpAngle;
        WheelsCtrl[i].localEulerAngles = targetEular;
      }
      // Each wheel spins 100 degrees per unit travelled.
      Wheels[i].RotateAround(Wheels[i].position, Wheels[i].right, distanse * 100);
    }
    lastPos = tr.position;
    lastDirection = tr.forward;
  }

  float steerAngle;
  float steerLerpAngle;
  Vector3 lastPos;
  Vector3 lastDirection;

  bool testingMode { get { return false; } }
}
