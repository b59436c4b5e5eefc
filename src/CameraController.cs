/*
 * Drives a third-person camera rig each frame: it follows the player, turns from input, zooms the
 * field of view for shooting, and pulls the aim toward targets. Update runs CameraStatesControl,
 * then CamZoom. CameraStatesControl adds input to the yaw and pitch, places the rig behind
 * LookTarget, and eases its position and rotation. It then calls SnapTargetForward, which either
 * raycasts near the screen centre or hands off to GetAutoTargetPoint. The snap fields are shared
 * by both aim paths, and snapFacotrManual and snapFacotrAuto blend the look point toward
 * snapLookPos. PlayerManager.Instance must already be set when Start runs.
 */
using UnityEngine;
using System.Collections.Generic;
using SleekRender;

public class CameraController : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so the last rig to wake becomes the one Instance returns.
    /// </summary>
    private static CameraController instance;
    public static CameraController Instance
    {
        get
        {
            return instance;
        }
    }
    public CameraFilterPack_TV_Vintage PostFxVintage;
    public SleekRenderPostProcess PostFxBloom;
    /// <summary>
    /// Holds the bloom settings read in Start; SetBloomFX(null) puts them back.
    /// </summary>
    SleekRenderSettings defaultBloom;
    /// <summary>
    /// Follow and Cutscene each have their own branch in CameraStatesControl. All other values
    /// share the input-driven branch, where only Looking and Shooting change the camera distance.
    /// </summary>
    public enum CameState :int
    {
        Follow = 0,
        Shooting = 1,
        Cutscene = 2,
        BulletTime = 3,
        SpecialAct = 4,
        Looking = 5,
    }
    public CameState state;

    public Camera camera;

    [Separator("Targets")]
    public Transform LookTarget;
    public Transform SpineTarget;

    /// <summary>
    /// Created in Start as a child of the rig. SpineTarget is detached and lerped toward it, so the
    /// spine follows the rig with a lag.
    /// </summary>
    Transform virtualSpineTarget;
    /// <summary>
    /// LookAt on this helper gives the rotation the rig eases toward each frame.
    /// </summary>
    Transform virtualLookTarget;

    #region snap
    /// <summary>
    /// snapLookPos is the world point the aim is pulled toward. preSnapLookPos is a point 25 units
    /// ahead, taken when the auto target changes, and is where the auto blend starts.
    /// </summary>
    Vector3 snapLookPos;
    Vector3 preSnapLookPos;
    /// <summary>
    /// Both factors are clamped to 0..1 where they are used. A snapFacotrAuto of -1 rising at 2 per
    /// second stays at zero weight for 0.5 s and reaches full weight 0.5 s later.
    /// </summary>
    float snapFacotrManual;
    float snapFacotrAuto;
    HealthController snapHealth;
    HealthController snapHealthRecent;
    public bool AutoTargetMode;
    bool snapStateLocal;
    bool snapVehicle;

    bool snapMode;
    /// <summary>
    /// A manual snap holds from lastSnapTime for SnapCurrentTime seconds; new manual snaps wait
    /// until that window has passed.
    /// </summary>
    float lastSnapTime;
    float SnapCurrentTime;

    bool FoundAutoTarget;

    /// <summary>
    /// In auto mode it only delegates. Otherwise it casts a ray through a screen point pushed from
    /// the centre in the input direction, with random jitter that grows with input. An enemy hit
    /// sets snapLookPos and starts a hold window; a miss clears the snap.
    /// </summary>
    void SnapTargetForward()
    {
        Ray ray;
        RaycastHit hit;

        float x;
        float y;

        if (AutoTargetMode)
        {
            GetAutoTargetPoint();
            return;
        }
        else
        {
            if (Time.time < lastSnapTime + SnapCurrentTime) return;
        }

        #region random

        float randomX;
        float randomY;

        // The jitter weight is larger on the main input axis. With horizontal 1 and vertical 0,
        // randomX is scaled by 1 and randomY by 0.5.
        randomX = UnityEngine.Random.RandomRange(-1f, 1f)*Mathf.Clamp01(Mathf.Abs(horizontal) + Mathf.Abs(vertical / 2));
        randomY = UnityEngine.Random.RandomRange(-1f, 1f)*Mathf.Clamp01(Mathf.Abs(horizontal / 2) + Mathf.Abs(vertical));

        // Example: width 1920, SnapThreshold 50, horizontal 1, randomX 0 gives x = 960 + 50 =
        // 1010. The jitter can shift it by up to 1920 / 50 = 38.4 px either way.
        x = Mathf.Clamp(Screen.width / 2 + (horizontal * SnapThreshold) + (Screen.width / SnapThreshold) * randomX, 0, Screen.width);
        y = Mathf.Clamp(Screen.height / 2 + (vertical * SnapThreshold) + (Screen.height / SnapThreshold) * randomY, 0, Screen.height);

        #endregion
        ray = camera.ScreenPointToRay(new Vector2(x, y));

        if (!aimOnTarget || Time.time > lastSnapTime + SnapCurrentTime)
        {
            // Reach scales with the current gun's Accuracy, 100 units per unit of accuracy.
            if (Physics.Raycast(ray, out hit, 100 * player.currentGun.Accuracy))
            {
                snapHealth = hit.collider.GetComponent<HealthController>();
                // Only live enemies that are not explodable start a manual snap.
                if (snapHealth && !snapHealth.dead && snapHealth.type == HealthController.Type.Enemy && !snapHealth.explodable)
                {
                    #region velocity
                    Vector3 crossRight = Vector3.Cross(Vector3.Normalize(snapHealth.tr.position - playerTransform.position), Vector3.up);
                    float velocityAlong = snapHealth.Velocity.magnitude * Mathf.Cos(Vector3.Angle(crossRight, snapHealth.Velocity));

                    // Faster targets get a shorter hold. With SnapMinTime 0.3 and velocityAlong
                    // 0.04, the hold is 0.3 − 0.2 = 0.1 s; at 0.06 or above it drops to 0.
                    SnapCurrentTime = Mathf.Clamp01(SnapMinTime - Mathf.Abs(velocityAlong) * 5);

                    snapHealthRecent = snapHealth;

                    // A first hit opens the hold window and enters snapMode. While already on
                    // target, only the aim point is updated.
                    if (!aimOnTarget)
                    {
                        snapLookPos = (hit.collider.transform.position + hit.point * 2) / 3;
                        snapLookPos = hit.point;
                        lastSnapTime = Time.time;
                        snapMode = true;
                    }
                    else
                    {
                        snapLookPos = hit.point;
                    }

                    aimOnTarget = true;
                    // When the window has run out, snapMode is dropped so snapFacotrManual decays
                    // at 2 per second.
                    if (Time.time > lastSnapTime + SnapCurrentTime)
                        snapMode = false;

                    
                    #endregion

                    // A target whose root health is explodable gets a weak 0.1 pull and a 0.05 s
                    // hold.
                    snapVehicle = snapHealth.explodable || (snapHealth.RootHealth && snapHealth.RootHealth.explodable);

                    if (snapVehicle)
                    {
                        snapFacotrManual = 0.1f;
                        SnapCurrentTime = 0.05f;
                    }

                    return;
                }
                else
                {
                    aimOnTarget = false;
                    snapMode = false;
                }
            }
            else
            {
                aimOnTarget = false;
                snapMode = false;
            }
            return;
        }
    }

    [SerializeField]
    float AutoSnapThresholdPercent = 100;

    /// <summary>
    /// Runs two passes over LevelManager's health list. The first picks the visible enemy with the
    /// smallest angle from the rig's forward, keeping the current target if it is reached. The
    /// second finds the nearest visible weak explosive ("Other") to that enemy, which replaces the
    /// enemy if the enemy is within its blast radius. The result sets snapLookPos, the blend
    /// factors and the HUD colours.
    /// </summary>
    void GetAutoTargetPoint()
    {
        List<HealthController> allHealths = LevelManager.Instance.allHealthsList;

        HealthController cloasetEnemy = null;
        // Starts at 180 degrees so the first candidate in view always qualifies.
        float EnemyAngle = 180;
        float AngleDistance = 0;

        float cloasetAngle = 180;

        HealthController cloasetBomb = null;
        // Explosives 180 units or more from the chosen enemy are never picked.
        float closestBombDistance = 180;

        float BombDistance;

        FoundAutoTarget = false;

        // Uses the snapMode left by the previous frame, so the blend only rises while a lock is
        // held.
        if (snapMode)
            snapFacotrAuto = Mathf.MoveTowards(snapFacotrAuto, 1f, Time.deltaTime * 2);

        if (AutoAimingState)
        {
            for (int i = 0; i < allHealths.Count; i++)
            {
                if (allHealths[i] && allHealths[i].isActiveAndEnabled && !allHealths[i].dead && allHealths[i].enemyType != HealthController.EnemyType.Other)
                {
                    Vector3 EnemyDirection = allHealths[i].collider.bounds.center - tr.position;

                    AngleDistance = Vector3.Angle(tr.forward, EnemyDirection);

                    if (AngleDistance < cloasetAngle)
                        cloasetAngle = AngleDistance;

                    if (AngleDistance < EnemyAngle)
                    {
                        Vector3 screenPos = camera.WorldToScreenPoint(allHealths[i].tr.position, Camera.MonoOrStereoscopicEye.Mono);

                        float screenX = Screen.width * (100 - AutoSnapThresholdPercent) / 200;
                        float screenY = Screen.height * (100 - AutoSnapThresholdPercent) / 200;

                        if (screenPos.x > screenX && screenPos.x < (Screen.width - screenX) && screenPos.y > screenY && screenPos.y < (Screen.height - screenY))
                        {
                            RaycastHit hit;
                            // Line of sight: a ray hitting another collider first skips this
                            // enemy. A ray that hits nothing still lets the enemy through to the
                            // assignment below.
                            if (Physics.Raycast(tr.position, EnemyDirection, out hit, EnemyDirection.magnitude))
                            {
                                if (hit.collider != allHealths[i].collider) continue;
                                // If the current target is still the closest by angle when the
                                // scan reaches it, it is locked and the scan stops. This keeps the
                                // aim from hopping between enemies.
                                if (snapHealthRecent && !snapHealthRecent.dead && allHealths[i] == snapHealthRecent)
                                {
                                    cloasetEnemy = allHealths[i];
                                    EnemyAngle = AngleDistance;
                                    FoundAutoTarget = true;
                                    break;
                                }
                            }

                            cloasetEnemy = allHealths[i];
                            EnemyAngle = AngleDistance;
                            FoundAutoTarget = true;
                        }
                    }
                }
            }
        }



        // The explosive pass runs only when an enemy was found, so cloasetEnemy is set for the
        // distance test.
        if (FoundAutoTarget)
            for (int i = 0; i < allHealths.Count; i++)
            {
                if (allHealths[i] && allHealths[i].isActiveAndEnabled && !allHealths[i].dead && allHealths[i].explodable && allHealths[i].Resistance <= 0.5f && allHealths[i].enemyType == HealthController.EnemyType.Other)
                {
                    Vector3 BombDirecrion = allHealths[i].collider.bounds.center - tr.position;
                    RaycastHit hit;
                    if (Physics.Raycast(tr.position, BombDirecrion, out hit, BombDirecrion.magnitude))
                    {
                        if (hit.collider != allHealths[i].collider) continue;
                    }

                    BombDistance = Vector3.Distance(cloasetEnemy.tr.position, allHealths[i].tr.position);
                    if (BombDistance < closestBombDistance)
                    {
                        cloasetBomb = allHealths[i];
                        closestBombDistance = BombDistance;
                        FoundAutoTarget = true;
                    }
                }
            }

        // BaseEnemy targets are never swapped for an explosive.
        if (cloasetBomb && cloasetEnemy.enemyType != HealthController.EnemyType.BaseEnemy && Vector3.Distance(cloasetEnemy.tr.position, cloasetBomb.tr.position) < cloasetBomb.explosionRadius)
        {
            cloasetEnemy = cloasetBomb;
        }

        if (FoundAutoTarget)
        {
            // Helicopters and vehicles count as on target within 10 degrees, other enemies within
            // 2. Being on target lifts the auto blend to at least 0.8.
            if (EnemyAngle < (cloasetEnemy.enemyType == HealthController.EnemyType.Helicoopter || cloasetEnemy.enemyType == HealthController.EnemyType.VehicleEnemy ? 10 : 2))
            {
                aimOnTarget = true;
                snapFacotrAuto = Mathf.Max(snapFacotrAuto, 0.8f);
            }
            else
            {
                HUD.instance.ChangeAimColorToFoundAutotTarget(true);
            }
        }
        else
        {
            HUD.instance.ChangeAimColorToFoundAutotTarget(false);
        }

        if (FoundAutoTarget)
        {
            snapMode = true;


            // On a target change, the blend restarts from a point 25 units ahead. If the old
            // target died, -1 adds a 0.5 s pause before the turn starts.
            if (snapHealthRecent != cloasetEnemy)
            {
                preSnapLookPos = tr.position + tr.forward * 25;

                if (snapHealthRecent && snapHealthRecent.dead)
                {
                    snapFacotrAuto = -1;
                }
                else
                {
                    snapFacotrAuto = 0;
                }
                snapHealthRecent = cloasetEnemy;
            }
            else if (!snapHealthRecent)
            {
                snapHealthRecent = cloasetEnemy;
            }
            // Aims at the collider's bounds centre rather than the transform pivot.
            snapLookPos = snapHealthRecent.collider.bounds.center;
            snapFacotrManual = 0.5f;
        }
        else
        {
            // With no target, all snap state is cleared and the blend is parked at -1.
            preSnapLookPos = tr.position + tr.forward * 25;
            snapMode = false;
            snapHealthRecent = null;
            snapFacotrAuto = -1;
            aimOnTarget = false;
        }
    }

    /// <summary>
    /// Scales turning speed with zoom. With CamZoomShoot (10, 40), an FOV of 40 gives 2 and an FOV
    /// of 10 gives 1.25, so turning is slower when zoomed in.
    /// </summary>
    float aimigZoomSensitivity
    {
        get
        {
            return 1 + ((camera.fieldOfView / (CamZoomShoot.y)));
        }
    }

    float sensitivitySettnigs
    {
        get
        {
            return DatabaseManager.Instance.settings.Sensitivity;
            
        }
    }

    bool AutoAimingState
    {
        get
        {
            // Auto aim applies only while the player is in the shooting state.
            return AutoTargetMode && player.PlayerStateCurrent == PlayerManager.PlayerState.InSooting;
        }
    }

    bool aimOnTarget
    {
        get
        {
            return snapStateLocal;
        }
        // Every assignment also updates the HUD aim colour, even when the value is unchanged.
        set
        {
            snapStateLocal = value;
            HUD.instance.ChangeAimColorToTarget(value);
        }
    }

    #endregion

    #region Settings

    [Separator("Camera Distace")]
    public float DistanceLooking = 4;
    public float DistanceShooting = 1;
    public float DistanceDead = 10;

    [Separator("Camera Speed")]
    public float AimigSpeed = 20;
    public float MoveSpeed = 10;
    public float MoveSpeedDead = 10;
    public float ZoomSpeed = 4;
    public float weightSensitivity = 1;

    [SerializeField]
    float SnapThreshold = 50;

    /// <summary>
    /// Upper bound of the manual snap hold time in SnapTargetForward.
    /// </summary>
    float SnapMinTime = 0.3f;

    [Separator("Other")]
    public Vector3 OffsetLook = Vector3.zero;
    /// <summary>
    /// Used when either horizontal limit transform is missing; the vertical pair is used the same
    /// way.
    /// </summary>
    public Vector2 LimitedHorizontal = new Vector2(-360, 360);
    public Vector2 LimitedVertical = new Vector2(-80, 80);

    public Transform LimitedHorizontalRight;
    public Transform LimitedHorizontalLeft;
    /// <summary>
    /// x is the shooting FOV and y the normal FOV. They must differ, since their difference is a
    /// divisor in the zoom factors.
    /// </summary>
    public Vector2 CamZoomShoot = new Vector2(10f, 40f);

    public Transform LimitedVerticalTop;
    public Transform LimitedVerticalDown;

    [HideInInspector]
    public Camera cutsceneCamera;

    #region Cutscene
    [Separator("CutSceneSpeed")]
    public float speedDistanceCutscene = 20;
    public float SpeedCutscene = 40;

    /// <summary>
    /// Set to 0 while a cutscene pins the rig, then rises back to AimigSpeed at AimigSpeed per
    /// second. Follow speed therefore recovers over one second.
    /// </summary>
    float moveLerpSpeed = 1;

    #endregion


    #endregion

    InputManager input;
    /// <summary>
    /// In Follow, stored yaw and pitch decay toward zero at 80 degrees per second.
    /// </summary>
    const float speedZeroJoyInput = 80;

    Transform tr;

    Transform CurrentCamPos;

    float CurrentZoom;

    #region Inputs

    float rotateHorizontal;
    float rotateVertical;

    float horizontal;
    float vertical;

    #endregion

    float distanceToTarget;

    Transform playerTransform;
    PlayerManager player;

    bool cutscenePlaying;

    Animator cameraAnimator;
    const string cameraShake = "CameraShake";
    const string GunShake = "GunShake"; 
    void Awake()
    {
        instance = this;
        tr = transform;
    }

    /// <summary>
    /// SpineTarget is unparented after its virtual twin takes its pose, so it can be lerped freely
    /// in world space. The look helper shares LookTarget's parent.
    /// </summary>
    void Start()
    {
        if (!camera)
            camera = GetComponentInChildren<Camera>();

        cameraAnimator = camera.GetComponent<Animator>();

        input = InputManager.instance;

        virtualSpineTarget = new GameObject("virtualSpineTarget").transform;
        virtualSpineTarget.SetParent(transform);
        virtualSpineTarget.SetPositionAndRotation(SpineTarget.position, SpineTarget.rotation);
        SpineTarget.SetParent(null);

        virtualLookTarget = new GameObject("virtualLookTarget").transform;
        virtualLookTarget.SetParent(LookTarget.parent);
        virtualLookTarget.SetPositionAndRotation(LookTarget.position, LookTarget.rotation);


        player = PlayerManager.Instance;
        playerTransform = player.transform;

        CurrentCamPos = playerTransform;
        LookTarget.position = CurrentCamPos.position;

        defaultBloom = PostFxBloom.settings;

        // Both shake layers start at zero weight.
        CameraShake(0f);
        CameraGunShake(0f);
    }

    void Update()
    {
        CameraStatesControl();
        CamZoom();

        // Layer 2 is the gun-shake layer. It is switched off as soon as the player leaves the
        // shooting state.
        if(cameraAnimator.GetLayerWeight(2)> 0 && player.PlayerStateCurrent != PlayerManager.PlayerState.InSooting)
            CameraGunShake(0f);
    }

    /// <summary>
    /// A null position keeps the current anchor and changes only the state.
    /// </summary>
    public void setCamState(CameraController.CameState  CamNewState, Transform CamNewPos)
    {
        if (CamNewPos != null)
        {
            CurrentCamPos = CamNewPos;
        }
        state = CamNewState;
    }

    /// <summary>
    /// Chooses one of three shake variants, restarts the state on layer 1 and sets the layer weight
    /// to power; 0 turns the shake off.
    /// </summary>
    public void CameraShake(float power)
    {
        cameraAnimator.SetInteger(cameraShake, Random.Range(0, 3));
        cameraAnimator.Play(cameraShake, 1);
        cameraAnimator.SetLayerWeight(1, power);
    }
    /// <summary>
    /// Unlike CameraShake, this does not restart the animation; it only sets the variant and the
    /// weight on layer 2.
    /// </summary>
    public void CameraGunShake(float power)
    {
        cameraAnimator.SetInteger(GunShake, Random.Range(0,3));
        cameraAnimator.SetLayerWeight(2, power);
    }

    /// <summary>
    /// Updates yaw, pitch and distance for the current state, then either pins the rig to the
    /// cutscene anchor or eases it behind LookTarget. It updates snapFacotrManual and finally runs
    /// the snap raycast, whose result is used next frame.
    /// </summary>
    void CameraStatesControl()
    {
        if (state == CameraController.CameState.Follow)
        {
            rotateHorizontal = Mathf.MoveTowards(rotateHorizontal, 0, Time.deltaTime * speedZeroJoyInput);
            rotateVertical = Mathf.MoveTowards(rotateVertical, 0, Time.deltaTime * speedZeroJoyInput);

            rotateHorizontal = Mathf.Clamp(rotateHorizontal, GetLimitedHorizontal.x, GetLimitedHorizontal.y);
            rotateVertical = Mathf.Clamp(rotateVertical, GetLimitedVertical.x, GetLimitedVertical.y);

            distanceToTarget = DistanceLooking;

            cutscenePlaying = false;
        }
        else if (state == CameraController.CameState.Cutscene)
        {
            cutscenePlaying = true;
        }
        else
        {
            cutscenePlaying = false;

            GetInputs();

            // Manual input drives rotation unless auto aim is active and has a target.
            if(!AutoTargetMode || !FoundAutoTarget || !AutoAimingState)
            {
                // Multiplying by Time.deltaTime × 60 gives a per-frame step matched to 60 fps. The
                // (1 − snap factor) term damps input while snapping and ignores it completely at
                // factor 1.
                rotateHorizontal += horizontal * weightSensitivity * aimigZoomSensitivity * sensitivitySettnigs * (Time.deltaTime * 60) * (1 - Mathf.Clamp01(snapFacotrManual));
                rotateVertical += vertical * weightSensitivity * aimigZoomSensitivity * sensitivitySettnigs * (Time.deltaTime * 60) * (1 - Mathf.Clamp01(snapFacotrManual));
            }
            else
            {
                // Auto aim turns the rig half of the remaining signed angle toward LookTarget each
                // frame.
                float signedHorizontal = Vector3.SignedAngle(tr.forward, LookTarget.position -tr.position, Vector3.up);
                float signedVertical = Vector3.SignedAngle(tr.forward, LookTarget.position -tr.position, Vector3.right);
                rotateHorizontal -=  signedHorizontal / 2;
                rotateVertical +=  signedVertical / 2;
            }

            if (rotateHorizontal > 180)
            {
                rotateHorizontal = 360 - rotateHorizontal;
            }
            rotateHorizontal = Mathf.Clamp(rotateHorizontal, GetLimitedHorizontal.x, GetLimitedHorizontal.y);
            rotateVertical = Mathf.Clamp(rotateVertical, GetLimitedVertical.x, GetLimitedVertical.y);

            // Looking switches to DistanceLooking only after the shooting zoom lag has expired.
            // Shooting uses DistanceShooting, and other states keep the previous distance.
            if (state == CameraController.CameState.Looking && zoomBackAllow)
            {
                distanceToTarget = DistanceLooking;
            }
            else
            if (state == CameraController.CameState.Shooting)
            {
                distanceToTarget = DistanceShooting;

            }
        }

        if (cutscenePlaying)
        {
            if (CurrentCamPos)
            {
                // An anchor at exactly the world origin counts as not yet placed. The frame is
                // skipped, including the snap update.
                if (CurrentCamPos.position == Vector3.zero) return;
                tr.SetPositionAndRotation(CurrentCamPos.position, CurrentCamPos.rotation);
                moveLerpSpeed = 0;
                virtualLookTarget.SetPositionAndRotation(tr.position, tr.rotation);
            }
        }
        else
        {
            #region Move & Rotate
            // Offset straight back along local −Z by the distance, then rotated by pitch and yaw.
            Vector3 posTarget = new Vector3(0.0f, 0.0f, -distanceToTarget);

            Quaternion rotationAngle = Quaternion.Euler(-rotateVertical, rotateHorizontal, 0);
            // CameraFactor grows with the square of yaw relative to the right limit. For example,
            // 180 against a limit of 360 gives 0.25.
            float CameraFactor = Mathf.Clamp01(Mathf.Pow(rotateHorizontal / GetLimitedHorizontal.y, 2));
            float CameraFactorZoom = 1 - (camera.fieldOfView - CamZoomShoot.x) / (CamZoomShoot.y - CamZoomShoot.x);

            // The side offset runs from −0.25 (CameraFactor 0) to +0.25 (CameraFactor 1). The
            // backward offset is scaled by CameraFactorZoom, which is 0 at the normal FOV and 1 at
            // the shooting FOV.
            Vector3 posTargetRight = CurrentCamPos.position + transform.right * ((CameraFactor / 2 - 0.25f)) - transform.forward * (CameraFactor * 2 + 0.25f) * CameraFactorZoom;
            LookTarget.position = Vector3.Lerp(LookTarget.position, posTargetRight, Time.deltaTime * 10);
            Vector3 CamearPosFinal = LookTarget.position + rotationAngle * posTarget;

            // Keeps the camera at least 0.1 above the player's height.
            if (CamearPosFinal.y < playerTransform.position.y + 0.1f)
            {
                CamearPosFinal = new Vector3(CamearPosFinal.x, playerTransform.position.y + 0.1f, CamearPosFinal.z);
            }

            moveLerpSpeed = Mathf.MoveTowards(moveLerpSpeed, AimigSpeed, Time.deltaTime * AimigSpeed);
            // After the zoom lag ends, zoomBackShootSpeed ramps the follow from 0 up to 2 over one
            // second.
            tr.position = Vector3.Lerp(transform.position, CamearPosFinal, Time.deltaTime * MoveSpeed * (moveLerpSpeed / AimigSpeed) * zoomBackShootSpeed);

            virtualLookTarget.position = tr.position;

            if (AutoTargetMode && snapMode)
            {
                // Auto mode blends from preSnapLookPos to snapLookPos by the clamped auto factor.
                virtualLookTarget.LookAt(snapLookPos * Mathf.Clamp01(snapFacotrAuto) + preSnapLookPos * (1 - Mathf.Clamp01(snapFacotrAuto)));
            }
            else
            {
                virtualLookTarget.LookAt(LookTarget.position * (1 - Mathf.Clamp01(snapFacotrManual)) + snapLookPos * Mathf.Clamp01(snapFacotrManual));
            }

            // During a manual lock, rotation speed follows the stick, so with no input the rig
            // holds on the target.
            float rotateSlowInputValue = (aimOnTarget && !AutoTargetMode) ? Mathf.Clamp01(Mathf.Abs(horizontal) + Mathf.Abs(vertical)) : 1;

            tr.rotation = Quaternion.Lerp(transform.rotation, virtualLookTarget.rotation, Time.deltaTime * moveLerpSpeed * rotateSlowInputValue);

            SpineTarget.position = Vector3.Lerp(SpineTarget.position, virtualSpineTarget.position, Time.deltaTime * moveLerpSpeed);
            #endregion
        }

        // The manual pull rises at 10 per second and falls at 2 per second.
        if (snapMode)
        {
            snapFacotrManual = Mathf.MoveTowards(snapFacotrManual, 1f, Time.deltaTime * 10);
        }
        else
        {
            snapFacotrManual = Mathf.MoveTowards(snapFacotrManual, 0f, Time.deltaTime * 2);
        }

        SnapTargetForward();
    }

    /// <summary>
    /// Converts the angles to the right and left markers into yaw limits around the player's
    /// heading. Example: player yaw 350 becomes −10; a right marker 30° away gives a y limit of 20.
    /// </summary>
    Vector2 GetLimitedHorizontal
    {
        get
        {
            if (!LimitedHorizontalRight || !LimitedHorizontalLeft) return LimitedHorizontal;
            Vector2 lh;
            lh.y = Vector3.Angle(playerTransform.forward, LimitedHorizontalRight.position - playerTransform.position);
            lh.x = -Vector3.Angle(playerTransform.forward, LimitedHorizontalLeft.position - playerTransform.position);

            float playerRotateY = playerTransform.eulerAngles.y < 180 ? playerTransform.eulerAngles.y : -(360 - playerTransform.eulerAngles.y);
            lh.x += playerRotateY;
            lh.y += playerRotateY;

            return lh;
        }
    }

    /// <summary>
    /// Unsigned angles to the bottom and top markers. The bottom one is negated, and there is no
    /// heading shift.
    /// </summary>
    Vector2 GetLimitedVertical
    {
        get
        {
            if (!LimitedVerticalTop || !LimitedVerticalDown) return LimitedVertical;
            Vector2 lv;
            lv.x = -Vector3.Angle(playerTransform.forward, LimitedVerticalDown.position - playerTransform.position);
            lv.y = Vector3.Angle(playerTransform.forward, LimitedVerticalTop.position - playerTransform.position);
            return lv;
        }
    }

    /// <summary>
    /// Passing null for either transform of a pair makes that axis fall back to the fixed limits.
    /// </summary>
    public void SetLimitationPoints(Transform r,Transform l,Transform t,Transform d)
    {
        LimitedHorizontalRight = r;
        LimitedHorizontalLeft = l;
        LimitedVerticalTop = t;
        LimitedVerticalDown = d;
    }

    /// <summary>
    /// Reset to 0.4 on each Shooting frame and counted down otherwise. Zooming back out waits until
    /// it goes negative.
    /// </summary>
    float zoomShootingLag = 0;
    const float zoomShootingLagTime = 0.4f;

    void CamZoom()
    {
        zoomShootingLag -= Time.deltaTime;

        if (state == CameState.Cutscene)
        {
            zoomShootingLag = 0;
            if (cutsceneCamera)
            {
                   // During cutscenes the FOV is copied from cutsceneCamera.
                   camera.fieldOfView = cutsceneCamera.fieldOfView;
            }
        }
        else if (state == CameState.Shooting)
        {
            zoomShootingLag = zoomShootingLagTime;
            // Zooms in at ZoomSpeed and back out at half that rate.
            CurrentZoom = Mathf.Lerp(camera.fieldOfView, CamZoomShoot.x, Time.deltaTime * ZoomSpeed);
            camera.fieldOfView = CurrentZoom;
        }
        else
        if (zoomBackAllow)
        {
            CurrentZoom = Mathf.Lerp(camera.fieldOfView, CamZoomShoot.y, Time.deltaTime * ZoomSpeed / 2);
            camera.fieldOfView = CurrentZoom;
        }

        // Sends 1 at the shooting FOV and 0 at the normal FOV to the HUD pointer.
        HUD.instance.FocusGunPointer(1- Mathf.Clamp01((CurrentZoom - CamZoomShoot.x) / (CamZoomShoot.y - CamZoomShoot.x)));
    }

    bool zoomBackAllow
    {
        get
        {
            return zoomShootingLag < 0;
        }
    }

    float zoomBackShootSpeed
    {
        get
        {
            if (zoomShootingLag > -1 && zoomShootingLag < 0)
            {
                return -zoomShootingLag * 2;
            }
            return 1;
        }
    }


    void GetInputs()
    {
        if (cutscenePlaying)
        {
            horizontal = vertical =  0;
            return;
        }

        horizontal = input.Horizontal;
        vertical = input.Vertical;
        
    }

    public void QualityFXVintage(bool Value)
    {
        PostFxVintage.enabled = Value; 
    }

    public void QualityFXVBloom(bool Value)
    {
        PostFxBloom.enabled = Value;
    }

    /// <summary>
    /// A null argument restores the settings captured in Start.
    /// </summary>
    public void SetBloomFX(SleekRenderSettings bloom)
    {
        if (bloom != null)
        {
            PostFxBloom.settings = bloom;
        }
        else
        {
            PostFxBloom.settings = defaultBloom;
        }
    }
}
