/*
 * Drives an explosion damage trigger. Init moves it to the blast point at zero scale, Update grows
 * it by 20 units per second until its scale reaches expRadius, and End parks it 1000 units below
 * the origin. Any HealthController entering takes damage that falls as the sphere grows.
 */
using UnityEngine;

public class CollisionDamageController : MonoBehaviour {

    public FXManager.ExplosionDamage expProperties;
    public bool exploding;

    HealthController hittedObject;
    Transform tr;

    void Awake()
    {
        tr = transform;
    }

    void Start()
    {
        // Start calls End, so an Init issued before Start is undone.
        End();
    }

    void OnEnable()
    {
    }

    void Update () {
        if (exploding)
        {
            if (tr.localScale.y < expProperties.expRadius)
            {
                tr.localScale += Vector3.one * Time.deltaTime * 20;
            }
            else
            {
                End();
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        hittedObject = other.GetComponent<HealthController>();
        if (hittedObject)
        {
            expProperties.expRadius = Mathf.Clamp(expProperties.expRadius, 0.1f, 100f);
            // Damage falls with the square root of the remaining radius. Example: power 100,
            // radius 10, scale 2.5 gives 100 × √(7.5/10.1) ≈ 86.2.
            float finalDamage = expProperties.expPower * Mathf.Pow((Mathf.Clamp01((expProperties.expRadius - tr.localScale.x)/(expProperties.expRadius + 0.1f))),0.5f);
            hittedObject.Damage(finalDamage, false, true);
        }
    }

    public void Init(FXManager.ExplosionDamage expProp)
    {
        expProperties = expProp;
        tr.position = expProp.expPos;
        tr.localScale = Vector3.zero;
        exploding = true;
    }

    public void End()
    {
        exploding = false;
        tr.position = -Vector3.up * 1000;
        tr.localScale = Vector3.zero;
    }
}
