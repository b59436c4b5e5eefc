/*
 * Builds the player's character and both guns from prefabs and drives the character's Animator
 * parameters. Init must run once the prefabs are assigned and before any other call, because it
 * creates the animator and guns that every other method uses. It instantiates the character under
 * this object, scans its bones for the gun point, head and spine, finds the top bone under the
 * character, mounts both guns at the gun point and selects the hand gun. The remaining methods
 * only set animator values, apart from the timed reload and the spine aim.
 */
using System.Collections;
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    #region Defination
    /// <summary>
    /// These are assigned from code rather than saved by Unity's serializer, and the three prefabs
    /// must be set before Init.
    /// </summary>
    [System.NonSerialized] public GameObject characterPrefab, gunPrefab, machinegunPrefab;
    [System.NonSerialized] public GameObject CharacterObject;
    [System.NonSerialized] public GunController handGun, machineGun;
    [System.NonSerialized] public Transform HeadBone, BipedRootObject, SpineLookTarget;
    /// <summary>
    /// Seconds that the Reload bool stays true after each ReloadAnims call.
    /// </summary>
    [System.NonSerialized] public float reloadDelay;

    /// <summary>
    /// Euler offset applied after LookAt, in the spine's own frame.
    /// </summary>
    [SerializeField] private Vector3 spineLookOffset;

    const string GunShootPlaceName = "Gun_Shoot_point";
    const string HeadName = "Head";
    const string SpineName = "Spine";

    Animator animator;
    Transform spine;
    Coroutine reloading;
    #endregion

    #region Animation Tag Name
    const string gunTypeTrigger = "GunType";
    const string CoverTrigger = "CoverType";
    const string ChangeCoverTrigger = "ChangeCover";
    const string ShootingTrigger = "Shoot";
    const string GrenadeTrigger = "Grenade";
    const string ReloadTrigger = "Reload";
    const string ReloadSpeed = "ReloadSpeed";
    const string ChangeCoverSpeed = "ChangeCoverSpeed";
    const string DeadTrigger = "Dead";
    const string CutsceneTrigger = "Cutscene";
    #endregion

    public void Init()
    {
        CharacterObject = Instantiate(characterPrefab, transform);
        animator = CharacterObject.GetComponent<Animator>();

        Transform gunPlace = null;
        HeadBone = spine = null;
        // GetComponentsInChildren includes the character root. The gun point takes the last exact
        // name match, because each match overwrites it. Head and spine take the first transform
        // whose name contains the text, so a bone such as "Spine1" found before "Spine2" wins.
        foreach (var item in CharacterObject.GetComponentsInChildren<Transform>())
        {
            if (item.name.Equals(GunShootPlaceName))
                gunPlace = item;
            if (!HeadBone && item.name.Contains(HeadName))
                HeadBone = item;
            if (!spine && item.name.Contains(SpineName))
                spine = item;
        }

        // Climbs from the head until the parent is the character root, which gives the top bone of
        // the skeleton. If the head is a direct child, it is its own root, and with no head found
        // the value stays null.
        BipedRootObject = HeadBone;
        while (BipedRootObject && BipedRootObject.parent != CharacterObject.transform)
            BipedRootObject = BipedRootObject.parent;

        // Both guns share the gun point, and zeroing the local rotation lines each gun up with it.
        handGun = Instantiate(gunPrefab, gunPlace).GetComponent<GunController>();
        handGun.transform.localEulerAngles = Vector3.zero;
        machineGun = Instantiate(machinegunPrefab, gunPlace).GetComponent<GunController>();
        machineGun.transform.localEulerAngles = Vector3.zero;

        // This call must come last, since it needs both guns and the animator.
        ChangeGun(0);
    }

    #region Animations
    public void Shooting(bool value)
    {
        animator.SetBool(ShootingTrigger, value);
    }

    public void CoverCurrentType(int value)
    {
        animator.SetInteger(CoverTrigger, value);
    }

    public void ChangeCoverPos(int value)
    {
        animator.SetInteger(ChangeCoverTrigger, value);
    }

    /// <summary>
    /// 0 shows only the hand gun and 1 only the machine gun. Any other value hides both but is
    /// still passed to GunType.
    /// </summary>
    public void ChangeGun(int value)
    {
        handGun.gameObject.SetActive(value == 0);
        machineGun.gameObject.SetActive(value == 1);
        animator.SetInteger(gunTypeTrigger, value);
    }

    public void Grenade(int value)
    {
        animator.SetInteger(GrenadeTrigger, value);
    }

    public void ReloadAnims()
    {
        // Stopping the earlier coroutine keeps its pending reset from cutting the new reload
        // short. For example, with a delay of 2, reloads at t=0 and t=1 end at t=3, not t=2.
        if (reloading != null) StopCoroutine(reloading);
        reloading = StartCoroutine(Reloading());
    }

    IEnumerator Reloading()
    {
        animator.SetBool(ReloadTrigger, true);
        // WaitForSeconds counts scaled time, so while TimeManager.Pause holds timeScale at 0, the
        // reload flag stays on.
        yield return new WaitForSeconds(reloadDelay);
        animator.SetBool(ReloadTrigger, false);
    }

    public void ReloadAnimationSpeed(float value)
    {
        animator.SetFloat(ReloadSpeed, value);
    }

    public void ChangeCoverAnimationSpeed(float value)
    {
        animator.SetFloat(ChangeCoverSpeed, value);
    }

    public void SpineController()
    {
        // Skipped when Init found no spine bone. SpineLookTarget must be assigned before this is
        // called.
        if (!spine) return;
        spine.LookAt(SpineLookTarget.position);
        // Right-multiplying applies the offset in the bone's local axes after it faces the target.
        spine.rotation *= Quaternion.Euler(spineLookOffset);
    }

    public void DeadControl(bool value)
    {
        animator.SetBool(DeadTrigger, value);
    }

    /// <summary>
    /// Cutscene values: 1 win, 2 fail and 3 zombie fail, while ResetAnimation puts back 0.
    /// </summary>
    public void CutsceneEndWin()
    {
        animator.SetInteger(CutsceneTrigger, 1);
    }

    public void CutsceneEndFail()
    {
        animator.SetInteger(CutsceneTrigger, 2);
    }

    public void CutsceneZombiesFail()
    {
        animator.SetInteger(CutsceneTrigger, 3);
    }

    /// <summary>
    /// Re-enables the animator and clears the cutscene, cover change, grenade and shooting values.
    /// GunType, CoverType, Reload, Dead and both speeds keep their values.
    /// </summary>
    public void ResetAnimation()
    {
        animator.enabled = true;
        animator.SetInteger(CutsceneTrigger, 0);
        animator.SetInteger(ChangeCoverTrigger, 0);
        animator.SetInteger(GrenadeTrigger, 0);
        animator.SetBool(ShootingTrigger, false);
    }
    #endregion
}
