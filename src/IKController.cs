/*
 * Points a humanoid Animator's head at a look target and pins both hands to given transforms
 * during the IK pass, at full weight for position and rotation. Any target left empty is skipped,
 * so animation alone drives that part. Unity calls OnAnimatorIK only for layers with IK Pass
 * enabled.
 */
using UnityEngine;

public class IKController : MonoBehaviour
{

    private Animator animator;
    [SerializeField]
    private Transform LookObj;
    [SerializeField]
    private Transform RightHandPos;
    [SerializeField]
    private Transform LeftHandPos;


    private void Start()
    {
        animator = GetComponent<Animator>();
    }

    private void OnAnimatorIK()
    {
        // Fetches the Animator here as well, in case the IK pass runs before Start has cached it.
        animator = animator == null ? GetComponent<Animator>() : animator;
        if (LookObj)
        {
            animator.SetLookAtWeight(1);
            animator.SetLookAtPosition(LookObj.transform.position);
        }

        if (RightHandPos)
        {
            animator.SetIKPositionWeight(AvatarIKGoal.RightHand, 1);
            animator.SetIKRotationWeight(AvatarIKGoal.RightHand, 1);

            animator.SetIKPosition(AvatarIKGoal.RightHand, RightHandPos.position);
            animator.SetIKRotation(AvatarIKGoal.RightHand, RightHandPos.rotation);
        }

        if (LeftHandPos)
        {
            animator.SetIKPositionWeight(AvatarIKGoal.LeftHand, 1);
            animator.SetIKRotationWeight(AvatarIKGoal.LeftHand, 1);

            animator.SetIKPosition(AvatarIKGoal.LeftHand, LeftHandPos.position);

            animator.SetIKRotation(AvatarIKGoal.LeftHand, LeftHandPos.rotation);
        }

    }
}
