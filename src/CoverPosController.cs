/*
 * Holds one cover spot's data: entrance paths, shooting points, neighbouring covers and a
 * HealthController giving its strength. Start fills missing references: a HealthController is
 * found or added, and ShootingPoint falls back to right, then left, then the spot's own transform.
 * SelectBestCover compares neighbours by health and Used, and the animation methods play each clip
 * at most once.
 */
using UnityEngine;

public class CoverPosController : MonoBehaviour {

    [SerializeField]
    Path[] entrancePath;
    /// <summary>
    /// With no paths configured, returns a one-point path at this transform.
    /// </summary>
    public Path GetRandomEntrancePath
    {
        get
        {
            if (entrancePath.Length == 0)
                return new Path(transform);

            return entrancePath[UnityEngine.Random.Range(0, entrancePath.Length)];
        }

    }

    [HideInInspector]
    public bool Used;

    float lastkilledHereTime = -1000;

    [Space]
    public Transform ShootingPoint;
    public Transform ShootingPointRight;
    public Transform ShootingPointLeft;
    [Space(10)]
    public CoverPosController RightCoverPos;
    public CoverPosController LeftCoverPos;

    [Space]
    public float CoverBaseSafty = 0.5f;

    public float MinimumDamage = 40f;
    public int coverTypeIndex = 1;
    public bool destroyable = true;
    public HealthController healthController;

    [Separator("Animation")]
    public Animator animator;
    public string entranceAnimate;
    public string loopAnimate;
    public string endAnimate;

    [Separator("Editor Draw Path")]
    [SerializeField]
    bool ForceDraw = false;
    int drawLineIndex;

    bool entranceAnimDone;
    bool loopAnimDone;
    bool endAnimDone;

    /// <summary>
    /// True once more than 16 seconds have passed since SetKilledTime; the start value of −1000
    /// makes it true from the beginning.
    /// </summary>
    [HideInInspector]
    public bool lastKilledSpent
    {
        get
        {
            return Time.time > lastkilledHereTime + 16;
        }
    }

    void Start()
    {
        if (!healthController)
        {
            healthController = GetComponent<HealthController>();
        }

        // A HealthController added here marks the cover as not destroyable.
        if (!healthController)
        {
            healthController = gameObject.AddComponent<HealthController>();
            destroyable = false;
        }

        // Without an originalObject, the cover's health is set to 0, which means neighbouring
        // covers with any positive health beat it in SelectBestCover.
        if (!healthController.originalObject)
        {
            healthController.health = 0;
        }

        if (!ShootingPoint)
        {
            if (ShootingPointRight)
            {
                ShootingPoint = ShootingPointRight;
            }
            else
            if (ShootingPointLeft)
            {
                ShootingPoint = ShootingPointLeft;
            }
            else
                ShootingPoint = transform;
        }
    }

    /// <summary>
    /// The done flags are never reset, so each clip plays at most once per component.
    /// </summary>
    public void EntranceAnimate()
    {
        if (animator)
        {
            if (!entranceAnimDone)
            {
                animator.Play(entranceAnimate);
                entranceAnimDone = true;
            }
        }
    }

    public void LoopAnimate()
    {
        if (animator)
        {
            if (!loopAnimDone)
            {
                animator.Play(loopAnimate);
                loopAnimDone = true;
            }
        }
    }

    public void EndAnimate()
    {
        if (animator)
        {
            if (!endAnimDone)
            {
                animator.Play(endAnimate);
                endAnimDone = true;
            }
        }
    }

    /// <summary>
    /// With both neighbours present, prefers an unused one whose health is strictly higher than the
    /// other's. Otherwise it checks right, then left, against its own health, and returns null if
    /// none is better. Example: right 50 but used, left 30, own 20 gives left.
    /// </summary>
    public CoverPosController SelectBestCover()
    {
        if(RightCoverPos == null && LeftCoverPos == null)
        {
            return null;
        }

        if(RightCoverPos != null && LeftCoverPos != null)
        {
            if(!RightCoverPos.Used && RightCoverPos.healthController.health > LeftCoverPos.healthController.health)
            {
                return RightCoverPos;
            }
            else
            if (!LeftCoverPos.Used && LeftCoverPos.healthController.health > RightCoverPos.healthController.health)
            {
                return LeftCoverPos;
            }
        }

        if(RightCoverPos != null)
        {
            if (!RightCoverPos.Used && RightCoverPos.healthController.health > healthController.health)
            {
                return RightCoverPos;
            }
        }

        if (LeftCoverPos != null)
        {
            if (!LeftCoverPos.Used && LeftCoverPos.healthController.health > healthController.health)
            {
                return LeftCoverPos;
            }
        }

        return null;
    }

    public void SetKilledTime()
    {
        lastkilledHereTime = Time.time;
    }


    [System.Serializable]
    public struct Path
    {
        public Transform[] pathPoints;
        /// <summary>
        /// Wraps a single transform as a one-point path.
        /// </summary>
        public Path(Transform t)
        {
            pathPoints = new Transform[] { t };
        }
    }

    public void OnDrawGizmos()
    {
    }
}
