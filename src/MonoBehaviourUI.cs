/*
 * Base class for menu pages that animate in and out. Show plays a transition sound and the
 * Animator's "Show" state, then removes any pending deactivation. Hide plays "Hide" and schedules
 * the animator's GameObject to be switched off after animationDuration. The stored invokeId links
 * the two calls, so a page reopened within that delay stays visible.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class MonoBehaviourUI : MonoBehaviour
{
    //Animations
    public float animationDuration = 0.3f;

    string invokeId;
    [HideInInspector]
    public bool popupShow => PopUpController.Instance && PopUpController.show;

    public Animator animator;
    AudioSource audiosource;

    public bool show { get; private set; }
    public virtual void Show()
    {
        // Returning early here means a page that is already shown plays no second sound or
        // animation. Hide has no such guard.
        if (show)
            return;
        if(!audiosource)
        {
            // The AudioSource is added only on the first Show. It is routed to the first mixer
            // group that matches "Fx".
            audiosource = gameObject.AddComponent<AudioSource>();
            audiosource.outputAudioMixerGroup = AudioManager.Instance.audioMixer.FindMatchingGroups("Fx")[0];
        }
        AudioManager.Instance.SFX.PlayTransition();
        if (animator)
        {
            animator.gameObject.SetActive(true);
            animator.Play(UIHelper.ShowStateAnimation);
        }
        InvokeManager.Instance.Remove(invokeId);
        show = true;
    }
    public virtual void Hide()
    {
        if (animator)
        {
            animator.Play(UIHelper.HideStateAnimation);
        }
        invokeId = InvokeManager.Instance.Add(() =>
        {
            if (animator)
            {
                animator.gameObject.SetActive(false);
            }
        }, animationDuration, false);
        show = false;
    }
}
