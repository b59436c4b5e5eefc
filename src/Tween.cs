/*
 * Runs simple animations of Unity values as coroutines that all live on one helper component,
 * which is created on first use. Each public static method starts a private IEnumerator on that
 * helper and returns the Coroutine, so a caller can stop it through StopTween or StopAllTween.
 * Duration-based tweens add scaled or unscaled delta time to a timer and finish once
 * timer/duration reaches 1. Speed-based tweens step by moveSpeed per second until the value
 * reaches the target, or comes close enough to it. Most of them write the exact target at the end
 * and then invoke an optional end callback, and some also report each frame's value. Two static
 * handles limit the "_Blend" tween and the float callback tween to one running instance each;
 * other tweens on the same property can overlap, and each one writes every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// All state is static. The component instance exists only to own coroutines, so destroying its
/// GameObject ends every running tween.
/// </summary>
public class Tween : MonoBehaviour {

    /// <summary>
    /// Cached helper. Unity's bool test on it is false both before creation and after the object
    /// has been destroyed.
    /// </summary>
    private static Tween m_instance;
    private static Tween Instance {
        get {
            // Because a destroyed helper tests false, the next call after its destruction (for
            // example when its scene is unloaded) builds a new TweenHelper instead of using a dead
            // one.
            if (!m_instance) {
                InitInstance();
            }
            return m_instance;
        }
    }
    private static void InitInstance() {
        // Creates a fresh GameObject and attaches this component. Every StartCoroutine and
        // StopCoroutine call in the class goes through this instance.
        m_instance = new GameObject("TweenHelper").AddComponent<Tween>();

    }

    public static float stepLerp=0;

    /// <summary>
    /// Handle of the only "_Blend" tween allowed at a time. BlendMaterilaColorLerpTo sets it, and
    /// the coroutine clears it when it finishes.
    /// </summary>
    private static Coroutine blendCoroutine;
    /// <summary>
    /// Slot for the single float LerpTo tween. Starting a new one stops whatever is stored here.
    /// </summary>
    public static Coroutine lerpProcces;

    /// <summary>
    /// Stops every tween on the helper, including the two tracked in static handles. Those handles
    /// keep their old values afterwards.
    /// </summary>
    public static void StopAllTween() {
        Instance.StopAllCoroutines();
    }
    /// <summary>
    /// Write-only. Assigning a Coroutine returned by any method here stops it on the helper, and
    /// assigning null does nothing.
    /// </summary>
    public static Coroutine StopTween {
        set {
            if (value != null) {
                Instance.StopCoroutine(value);
                value = null;
            }
        }
    }
    #region Position
    /// <summary>
    /// Speed-based move. lerp true gives an ease-out that closes a moveSpeed*delta fraction of the
    /// remaining gap each frame, while false moves at a constant moveSpeed units per second.
    /// worldSpace chooses position or localPosition. With scaledTime false, unscaledDeltaTime is
    /// used, so the tween keeps running while Time.timeScale is 0; a scaled tween makes no progress
    /// then.
    /// </summary>
    public static Coroutine MoveTo(Transform tr, Vector3 target,float moveSpeed = 2f, bool lerp = true, bool worldSpace = true,bool scaledTime=true,UnityAction EndAction = null) {
        if(lerp) {
            if(worldSpace) return Instance.StartCoroutine(Instance.MoveToLerp(tr, target, moveSpeed, scaledTime, EndAction));
            else return Instance.StartCoroutine(Instance.MoveToLerpLocal(tr,target,moveSpeed,scaledTime,EndAction));
        }
        else {
            if(worldSpace) return Instance.StartCoroutine(Instance.MoveTowards(tr, target, moveSpeed, scaledTime, EndAction));
            else return Instance.StartCoroutine(Instance.MoveTowardsLocal(tr,target, moveSpeed,scaledTime, EndAction));
        }
       
    }

    /// <summary>
    /// Duration-based move. UpdateAction receives the elapsed seconds and the newly written
    /// position after each frame's step.
    /// </summary>
    public static Coroutine MoveToLerp(Transform tr, Vector3 target, float duration  =2f,bool worldSpace = true ,bool scaledTime = true,UnityAction EndAction = null, UnityAction<float,Vector3> UpdateAction= null) {
        if(worldSpace) return Instance.StartCoroutine(Instance.MoveToLerpTime(tr,target,duration,scaledTime,EndAction,UpdateAction));
        else return Instance.StartCoroutine(Instance.MoveToLerpLocalTime(tr, target, duration, scaledTime, EndAction, UpdateAction));
    }

    /// <summary>
    /// Each frame lerps from the current position, not from a stored start, by t = timer/duration.
    /// Example with duration 2 and 0.5 s frames: it covers 25% of the gap, then 50% of what
    /// remains, then 75%, and at t = 1 Lerp lands on the target. Motion therefore eases out but
    /// still ends after about duration seconds.
    /// </summary>
    IEnumerator MoveToLerpTime(Transform tr, Vector3 target, float duration,bool scaledTime,UnityAction EndAction, UnityAction<float,Vector3> UpdateAction) {
        float timer = 0f;
        // The do-while runs at least one frame even when tr already sits at the target.
        do {
            timer += scaledTime?Time.deltaTime:Time.unscaledDeltaTime;
            tr.position = Vector3.Lerp(tr.position, target, timer / duration);
            if(UpdateAction!=null) {
                UpdateAction.Invoke(timer,tr.position);
            }
            yield return null;
        }
        while ((timer / duration) < 1f);
     
        // Writes the exact target so that the result does not depend on frame timing.
        tr.position = target;

        if(EndAction!= null) {
            EndAction.Invoke();
        }
    }

    /// <summary>
    /// Same scheme as MoveToLerpTime, but on localPosition, so target is relative to the parent.
    /// </summary>
    IEnumerator MoveToLerpLocalTime(Transform tr, Vector3 target, float duration, bool scaledTime,UnityAction EndAction,UnityAction<float,Vector3> UpdateAction) {
        float timer = 0f;
        do {
            timer += scaledTime ? Time.deltaTime : Time.unscaledDeltaTime;
            tr.localPosition = Vector3.Lerp(tr.localPosition, target, timer / duration);
            if(UpdateAction!=null) {
                UpdateAction.Invoke(timer,tr.localPosition);
            }
            yield return null;
        }
        while ((timer / duration) < 1f);
        tr.localPosition = target;

        if(EndAction!=null) {
            EndAction.Invoke();
        }
    }

    /// <summary>
    /// Ease-out with no fixed duration. t = moveSpeed*delta, for example 2 * 0.02 = 0.04, so each
    /// frame covers 4% of the remaining distance and the gap shrinks geometrically. The loop ends
    /// once the gap is under 0.01 units, and then snaps to the target. If moveSpeed*delta is 1 or
    /// more, the target is reached in one frame because Lerp clamps t.
    /// </summary>
    IEnumerator MoveToLerp(Transform tr,Vector3 target,float moveSpeed,bool scaledTime,UnityAction EndAction=null) {
        do {
          
            tr.position = Vector3.Lerp(tr.position, target, moveSpeed * (scaledTime ? Time.deltaTime : Time.unscaledDeltaTime));
            yield return null;
        }
        while (Vector3.Distance(tr.position,target)>=0.01f);
        tr.position = target;

        if(EndAction!=null) {
            EndAction.Invoke();
        }
    }

    IEnumerator MoveToLerpLocal(Transform tr, Vector3 target, float moveSpeed,bool scaledTime, UnityAction EndAction = null) {
        do {
            tr.localPosition = Vector3.Lerp(tr.localPosition, target, moveSpeed * (scaledTime ? Time.deltaTime : Time.unscaledDeltaTime));
            yield return null;
        }
        while(Vector3.Distance(tr.localPosition,target)>=0.01f);
        tr.localPosition = target;

        if(EndAction!=null) {
            EndAction.Invoke();
        }
    }

    /// <summary>
    /// Constant speed of at most moveSpeed units per second. Vector3.MoveTowards returns the target
    /// exactly once the remaining distance fits within one step, so the exact-zero test ends the
    /// loop without a snap. A moveSpeed of 0 never arrives, and the coroutine runs until it is
    /// stopped.
    /// </summary>
    IEnumerator MoveTowards(Transform tr,Vector3 target,float moveSpeed, bool scaledTime, UnityAction EndAction = null) {
        do {

            tr.position = Vector3.MoveTowards(tr.position, target, moveSpeed * (scaledTime ? Time.deltaTime : Time.unscaledDeltaTime));
            yield return null;

        } while (Vector3.Distance(tr.position,target)!=0);

        if(EndAction!=null) {
            EndAction.Invoke();
        }
    }

    /// <summary>
    /// Unlike the world-space variant, this stops once within 0.01 units and never assigns target.
    /// localPosition can therefore be left up to 0.01 short.
    /// </summary>
    IEnumerator MoveTowardsLocal(Transform tr,Vector3 target, float moveSpeed, bool scaledTime, UnityAction EndAction = null) {
        do {
          
            tr.localPosition = Vector3.MoveTowards(tr.localPosition,target,moveSpeed* (scaledTime ? Time.deltaTime : Time.unscaledDeltaTime));
            yield return null;

        } while (Vector3.Distance(tr.localPosition,target)>=0.01f);

        if(EndAction!=null) {
            EndAction.Invoke();
        }
    }

    #endregion

    #region Rotating
    /// <summary>
    /// Quaternion target. In lerp mode moveSpeed is a per-second fraction of the remaining angle;
    /// in towards mode it is degrees per second. These rotations take no callbacks.
    /// </summary>
    public static Coroutine RotateTo(Transform tr, Quaternion target, float moveSpeed = 2f, bool lerp = true, bool worldSpace = true,bool scaledTime = true) {
        if(lerp) {
            if(worldSpace) return Instance.StartCoroutine(Instance.RotateToLerp(tr, target,moveSpeed, scaledTime));
            else return Instance.StartCoroutine(Instance.RotateToLerpLocal(tr, target, moveSpeed, scaledTime));
        }
        else {
            if(worldSpace) return Instance.StartCoroutine(Instance.RotateTowards(tr, target,moveSpeed, scaledTime));
            else return Instance.StartCoroutine(Instance.RotateTowardsLocal(tr, target,moveSpeed, scaledTime));
        }
     
    }

    /// <summary>
    /// Quaternion.Lerp from the current rotation each frame gives an ease-out. It ends below 0.01
    /// degrees of difference and then snaps.
    /// </summary>
    IEnumerator RotateToLerp(Transform tr,Quaternion target,float moveSpeed,bool scaledTime) {
        do {
    
            tr.rotation = Quaternion.Lerp(tr.rotation,target,moveSpeed*(scaledTime?Time.deltaTime:Time.unscaledDeltaTime));
            yield return null;
        }
        while(Quaternion.Angle(tr.rotation,target)>=0.01f);
        tr.rotation = target;
    }

    IEnumerator RotateToLerpLocal(Transform tr, Quaternion target, float moveSpeed,bool scaledTime) {
        do {
            tr.localRotation = Quaternion.Lerp(tr.localRotation, target, moveSpeed * (scaledTime ? Time.deltaTime : Time.unscaledDeltaTime));
            yield return null;
        }
        while (Quaternion.Angle(tr.localRotation, target) >= 0.01f);
        tr.localRotation = target;
    }

    /// <summary>
    /// Quaternion.RotateTowards turns by at most moveSpeed*delta degrees and returns the target
    /// exactly once it is within that step, which is why the loop can test for an angle of exactly
    /// 0.
    /// </summary>
    IEnumerator RotateTowards(Transform tr,Quaternion target,float moveSpeed,bool scaledTime) {
        do {
         
            tr.rotation = Quaternion.RotateTowards(tr.rotation,target,moveSpeed * (scaledTime ? Time.deltaTime : Time.unscaledDeltaTime));
            yield return null;

        } while(Quaternion.Angle(tr.rotation,target)!=0);
    }

    IEnumerator RotateTowardsLocal(Transform tr, Quaternion target, float moveSpeed,bool scaledTime) {
        do {

            tr.localRotation = Quaternion.RotateTowards(tr.localRotation, target, moveSpeed * (scaledTime ? Time.deltaTime : Time.unscaledDeltaTime));
            yield return null;

        } while (Quaternion.Angle(tr.localRotation, target) != 0);
    }

    /// <summary>
    /// Euler-angle target in degrees. It is converted with Quaternion.Euler inside each coroutine,
    /// and mode selection works as in the quaternion overload.
    /// </summary>
    public static Coroutine RotateTo(Transform tr, Vector3 target, float moveSpeed = 2f, bool lerp = true, bool worldSpace = true, bool scaledTime = true) {
        if(lerp) {
            if(worldSpace) return Instance.StartCoroutine(Instance.RotateToLerp(tr, target, moveSpeed,scaledTime));
            else return Instance.StartCoroutine(Instance.RotateToLerpLocal(tr, target, moveSpeed, scaledTime));
        }
        else {
            if(worldSpace) return Instance.StartCoroutine(Instance.RotateTowards(tr, target, moveSpeed, scaledTime));
            else return Instance.StartCoroutine(Instance.RotateTowardsLocal(tr, target, moveSpeed, scaledTime));
        }
       
    }

    /// <summary>
    /// The interpolation works on quaternions, so it takes the shortest turn. The final eulerAngles
    /// write produces the same orientation as Quaternion.Euler(target).
    /// </summary>
    IEnumerator RotateToLerp(Transform tr, Vector3 target, float moveSpeed, bool scaledTime) {
        do {

            tr.rotation = Quaternion.Lerp(tr.rotation, Quaternion.Euler(target), moveSpeed * (scaledTime ? Time.deltaTime : Time.unscaledDeltaTime));
            yield return null;
        }
        while (Quaternion.Angle(tr.rotation, Quaternion.Euler(target)) >= 0.01f);
        tr.eulerAngles = target;
    }

    /// <summary>
    /// Local-space counterpart, ending with localEulerAngles = target.
    /// </summary>
    IEnumerator RotateToLerpLocal(Transform tr, Vector3 target, float moveSpeed, bool scaledTime) {
        do {
            tr.localRotation = Quaternion.Lerp(tr.localRotation, Quaternion.Euler(target), moveSpeed * (scaledTime ? Time.deltaTime : Time.unscaledDeltaTime));
            yield return null;
        }
        while (Quaternion.Angle(tr.localRotation, Quaternion.Euler(target)) >= 0.01f);
        tr.localEulerAngles = target;
    }

    /// <summary>
    /// Constant angular speed toward Quaternion.Euler(target), which is recomputed every frame.
    /// </summary>
    IEnumerator RotateTowards(Transform tr, Vector3 target, float moveSpeed, bool scaledTime) {
        do {

            tr.rotation = Quaternion.RotateTowards(tr.rotation, Quaternion.Euler(target),moveSpeed * (scaledTime ? Time.deltaTime : Time.unscaledDeltaTime));
            yield return null;

        } while (Quaternion.Angle(tr.rotation, Quaternion.Euler(target)) != 0);
    }

    IEnumerator RotateTowardsLocal(Transform tr, Vector3 target, float moveSpeed, bool scaledTime) {
        do {

            tr.localRotation = Quaternion.RotateTowards(tr.localRotation, Quaternion.Euler(target), moveSpeed * (scaledTime ? Time.deltaTime : Time.unscaledDeltaTime));
            yield return null;

        } while (Quaternion.Angle(tr.localRotation, Quaternion.Euler(target)) != 0);
    }
    
    #endregion

    #region Scaling
    /// <summary>
    /// Duration-based scale tween on localScale. UpdateAction receives the scale after each frame.
    /// </summary>
    public static Coroutine ScaleToLerp(Transform tr, Vector3 target, float duration = 2f, bool scaledTime = true, UnityAction EndAction = null, UnityAction<Vector3> UpdateAction = null) {
        return Instance.StartCoroutine(Instance.ScaleToLerpCoroutine(tr, target, duration, scaledTime, EndAction, UpdateAction));
    }

    /// <summary>
    /// Linear, because it always lerps from the captured start. Example: duration 2 and timer 0.5
    /// give t = 0.25, so scaling (1,1,1) to (3,3,3) writes (1.5,1.5,1.5).
    /// </summary>
    IEnumerator ScaleToLerpCoroutine(Transform tr, Vector3 target, float duration, bool scaledTime, UnityAction EndAction, UnityAction<Vector3> UpdateAction) {
        Vector3 start = tr.localScale;
        float timer = 0f;
        do {
            timer += scaledTime ? Time.deltaTime : Time.unscaledDeltaTime;
            tr.localScale = Vector3.Lerp(start, target, timer / duration);

            if(UpdateAction != null) {
                UpdateAction.Invoke(tr.localScale);
            }
            yield return null;
        }
        while ((timer / duration) < 1f);
     

        tr.localScale = target;
        if(EndAction!=null) {
            EndAction.Invoke();
        }
    }

    /// <summary>
    /// Constant rate, moving the scale vector by moveSpeed units of length per second.
    /// </summary>
    public static Coroutine ScaleTowards(Transform tr, Vector3 target, float moveSpeed = 2f, bool scaledTime = true, UnityAction EndAction = null, UnityAction<Vector3> UpdateAction = null) {
        return Instance.StartCoroutine(Instance.ScaleTowardsCoroutine(tr, target, moveSpeed, scaledTime, EndAction, UpdateAction));
    }

    /// <summary>
    /// UpdateAction runs after each step. The exact-zero exit works because MoveTowards returns the
    /// target once it is in reach.
    /// </summary>
    IEnumerator ScaleTowardsCoroutine(Transform tr, Vector3 target, float moveSpeed, bool scaledTime, UnityAction EndAction, UnityAction<Vector3> UpdateAction) {
        do {
          
            tr.localScale = Vector3.MoveTowards(tr.localScale, target, moveSpeed * (scaledTime ? Time.deltaTime : Time.unscaledDeltaTime));
            if(UpdateAction != null) {
                UpdateAction.Invoke(tr.localScale);
            }
            yield return null;

        } while (Vector3.Distance(tr.localScale, target) != 0);

        if(EndAction != null) {
            EndAction.Invoke();
        }
    }
    #endregion

    #region MaterialColor
    /// <summary>
    /// Tweens the color of a UI Image. The Text overload below behaves the same way.
    /// </summary>
    public static Coroutine LerpTo(Image img, Color target,  float duration, bool scaledTime = true) {
        return Instance.StartCoroutine(Instance.LerpToCoroutine(img,target,duration,scaledTime));
    }

    /// <summary>
    /// Linear in all four channels from the color captured at start. Changes other code makes to
    /// img.color during the tween are overwritten each frame.
    /// </summary>
    IEnumerator LerpToCoroutine(Image img, Color target,float duration, bool scaledTime) {
        float timer = 0f;
        Color start = img.color;
        do {
            timer += scaledTime ? Time.deltaTime : Time.unscaledDeltaTime;
            img.color = Color.Lerp(start,target,timer/duration);
            yield return null;
        }
        while ((timer / duration) < 1f);
        img.color = target;
    }

    public static Coroutine LerpTo(Text txt, Color target, float duration, bool scaledTime = true) {
        return Instance.StartCoroutine(Instance.LerpToCoroutine(txt, target, duration, scaledTime));
    }

    IEnumerator LerpToCoroutine(Text txt, Color target, float duration, bool scaledTime) {
        float timer = 0f;
        Color start = txt.color;
        do {
            timer += scaledTime ? Time.deltaTime : Time.unscaledDeltaTime;
            txt.color = Color.Lerp(start, target, timer / duration);
            yield return null;
        }
        while ((timer / duration) < 1f);
        txt.color = target;
    }
    #endregion
    #region ChangeAlpha
    /// <summary>
    /// Fades only alpha, over duration seconds, and then invokes endAction.
    /// </summary>
    public static Coroutine ChangeAlpha(Image img, float target, float duration=2, bool scaledTime = true,UnityAction endAction = null) {
        return Instance.StartCoroutine(Instance.ChangeAlphaLerp(img,target,duration,scaledTime,endAction));
    }

    /// <summary>
    /// RGB is taken once at start, so RGB set by other code during the fade is replaced by the
    /// captured values. Alpha moves linearly from its start value.
    /// </summary>
    IEnumerator ChangeAlphaLerp(Image img,float target,float duration,bool scaledTime,UnityAction endAction) {
      
        Color c = img.color;
        float a = c.a;
        float timer = 0;
        do {

            timer += scaledTime ? Time.deltaTime : Time.unscaledDeltaTime;
            c.a = Mathf.Lerp(a, target, timer / duration);
            img.color = c;
            yield return null;
        }
        while ((timer / duration) < 1f);
        c.a=target;
        img.color = c;

        if(endAction!=null) {
            endAction.Invoke();
        }
    }

    public static Coroutine ChangeAlpha(Text txt, float target, float duration=2, bool scaledTime=true) {
        return Instance.StartCoroutine(Instance.ChangeAlphaLerp(txt, target,duration,scaledTime));
    }

    /// <summary>
    /// Text variant with no callback. It ends on closeness rather than on time: for 0 to 1 over 2 s
    /// the loop exits once alpha reaches 0.99, at about 1.98 s, and then snaps.
    /// </summary>
    IEnumerator ChangeAlphaLerp(Text txt,float target,float duration,bool scaledTime) {
        Color c = txt.color;
        float a = c.a;
        float timer = 0;
        do {

            timer += scaledTime ?Time.deltaTime:Time.unscaledDeltaTime;
            c.a = Mathf.Lerp(a, target, timer / duration);
            txt.color = c;
            yield return null;
        }
        while (Mathf.Abs(c.a - target) >= 0.01f);
        c.a = target;
        txt.color = c;
    }

    public static Coroutine ChangeAlpha(CanvasGroup canvasGroup, float target, float duration=2, bool scaledTime=true, UnityAction endAction = null) {
        return Instance.StartCoroutine(Instance.ChangeAlphaLerp(canvasGroup, target,duration,scaledTime,endAction));
    }

    /// <summary>
    /// Lerps from the alpha written in the last frame, so progress compounds. Example for 0 to 1
    /// with duration 1 and 0.1 s frames: 0.1, then 0.28, then 0.496. It exits within 0.01 of the
    /// target, and at the latest when t reaches 1 and Lerp returns the target.
    /// </summary>
    IEnumerator ChangeAlphaLerp(CanvasGroup canvasGroup, float target,float duration,bool scaledTime,UnityAction endAction) {
        float a = canvasGroup.alpha;
        float timer = 0;
        do {
            timer += scaledTime?Time.deltaTime:Time.unscaledDeltaTime;
            a = Mathf.Lerp(a,target,timer/duration);
            canvasGroup.alpha = a;
            yield return null;
        }
        while (Mathf.Abs(a - target) >= 0.01f);
        canvasGroup.alpha = target;


        if(endAction!=null) {
            endAction.Invoke();
        }
    }
    #endregion
    #region FillAmount
    /// <summary>
    /// Linear fill over duration seconds, starting from the current fillAmount.
    /// </summary>
    public static Coroutine FillAmountLerp(Image img, float target, float duration=2, bool scaledTime = true, UnityAction EndAction = null) {
        return Instance.StartCoroutine(Instance.FillAmountLerpCoroutine(img,target,duration,scaledTime,EndAction));
    }

    IEnumerator FillAmountLerpCoroutine(Image img, float target, float duration,bool scaledTime, UnityAction EndAction) {
        float amount = img.fillAmount;
       
        float timer = 0;
        do {
            timer += scaledTime ?Time.deltaTime:Time.unscaledDeltaTime;
            img.fillAmount =Mathf.Lerp(amount,target,timer/duration);
            yield return null;
        }
        while ((timer / duration) < 1f);
        img.fillAmount = target;

        if(EndAction!=null) {
            EndAction.Invoke();
        }
    }

    public static Coroutine FillAmountMoveTowards(Image img, float target, float moveSpeed=2, bool scaledTime = true, UnityAction action = null) {
        return Instance.StartCoroutine(Instance.FillAmountMoveTowardsCoroutine(img, target,moveSpeed, scaledTime, action));
    }

    /// <summary>
    /// Moves fillAmount by moveSpeed per second. Mathf.MoveTowards returns the target exactly,
    /// which ends the exact-zero loop.
    /// </summary>
    IEnumerator FillAmountMoveTowardsCoroutine(Image img, float target, float moveSpeed,bool scaledTime, UnityAction action) {
        do {
            img.fillAmount = Mathf.MoveTowards(img.fillAmount,target,moveSpeed*(scaledTime?Time.deltaTime:Time.unscaledDeltaTime));
            yield return null;
        }
        while (Mathf.Abs(img.fillAmount - target) != 0);
        img.fillAmount = target;

        if(action!=null) {
            action.Invoke();
        }
    }
    #endregion
    #region SliderValue
    public static Coroutine SliderValueMoveTowards(Slider slider, float target, float moveSpeed=2, bool scaledTime = true, UnityAction action = null) {
        return Instance.StartCoroutine(Instance.SliderValueMoveTowardsCoroutine(slider, target, moveSpeed,scaledTime, action));
    }

    /// <summary>
    /// The target must lie inside the slider's range, because Slider clamps assigned values.
    /// Outside that range slider.value never equals target, and the loop keeps running.
    /// </summary>
    IEnumerator SliderValueMoveTowardsCoroutine(Slider slider, float target, float moveSpeed,bool scaledTime, UnityAction action) {
        do {
            slider.value = Mathf.MoveTowards(slider.value, target,moveSpeed*(scaledTime?Time.deltaTime:Time.unscaledDeltaTime));
            yield return null;
        }
        while (Mathf.Abs(slider.value - target) != 0);
        slider.value = target;

        if(action != null) {
            action.Invoke();
        }
    }

    /// <summary>
    /// Linear slider tween over duration seconds, with no callback.
    /// </summary>
    public static Coroutine SliderValueLerp(Slider slider, float target, float duration=2, bool scaledTime = true) {
        return Instance.StartCoroutine(Instance.SliderValueLerpCoroutine(slider,target, duration, scaledTime));
    }

    /// <summary>
    /// Interpolates from the value captured at start, so later outside changes are overwritten.
    /// </summary>
    IEnumerator SliderValueLerpCoroutine(Slider slider, float target, float duration, bool scaledTime) {
        float amount = slider.value;

        float timer = 0;
        do {
            timer += scaledTime ? Time.deltaTime : Time.unscaledDeltaTime;
            slider.value = Mathf.Lerp(amount, target, timer / duration);
            yield return null;
        }
        while ((timer / duration) < 1f);
        slider.value = target;
    }
    #endregion
    #region FOV
    /// <summary>
    /// Changes the camera's fieldOfView by moveSpeed degrees per second and invokes the callback on
    /// arrival.
    /// </summary>
    public static Coroutine FOVMoveTowards(Camera cam, float target,float moveSpeed = 2, bool scaledTime = true,UnityAction action = null) {
        return Instance.StartCoroutine(Instance.FOVMoveTowardsCoroutine(cam,target,moveSpeed,scaledTime,action));
    }

    IEnumerator FOVMoveTowardsCoroutine(Camera cam, float target, float moveSpeed, bool scaledTime, UnityAction action) {
        do {
            cam.fieldOfView = Mathf.MoveTowards(cam.fieldOfView,target,moveSpeed*(scaledTime?Time.deltaTime:Time.unscaledDeltaTime));
            yield return null;
        }
        while (Mathf.Abs(cam.fieldOfView - target) != 0);
        cam.fieldOfView = target;

        if(action != null) {
            action.Invoke();
        }
    }

    public static Coroutine FOVLerp(Camera cam,float target, float duration=2, bool scaledTime = true) {
        return Instance.StartCoroutine(Instance.FOVLerpCoroutine(cam,target,duration,scaledTime));
    }

    /// <summary>
    /// Linear from the captured field of view. It exits within 0.01 degrees of the target, slightly
    /// before duration elapses, and then snaps.
    /// </summary>
    IEnumerator FOVLerpCoroutine(Camera cam, float target,float duration,bool scaledTime) {
        float amount = cam.fieldOfView;
        float timer = 0;
        do {
            timer += scaledTime?Time.deltaTime:Time.unscaledDeltaTime;
            cam.fieldOfView = Mathf.Lerp(amount, target, timer / duration);
            yield return null;
        }
        while (Mathf.Abs(cam.fieldOfView - target) >= 0.01f);
        cam.fieldOfView = target;
    }
    #endregion

    /// <summary>
    /// The timeScale parameter plays the role scaledTime plays elsewhere.
    /// </summary>
    public static Coroutine LerpVolume(AudioSource AS, float volumeTarget, float duration, bool timeScale = true, UnityAction endAction = null, UnityAction<float> updateAction = null) {
        return Instance.StartCoroutine(Instance.LerpVolumeCoroutine(AS, volumeTarget,duration,timeScale, endAction,updateAction));
    }

    /// <summary>
    /// SetFloat starts from the current volume each frame with a clamped step, so this eases out
    /// like MoveToLerpTime. updateAction receives the volume after each write.
    /// </summary>
    IEnumerator LerpVolumeCoroutine(AudioSource AS, float volumeTarget, float duration, bool timeScale,UnityAction endAction, UnityAction<float> updateAction) {
        float timer = 0;
        do {

            timer += timeScale ? Time.deltaTime : Time.unscaledDeltaTime;
            AS.volume = SetFloat(AS.volume, volumeTarget, timer / duration);
            if(updateAction!=null) {
                updateAction(AS.volume);
            }
            yield return null;
        }
        while ((timer / duration) < 1f);
        AS.volume = volumeTarget;

        if(endAction!=null) {
            endAction.Invoke();
        }
    }

    /// <summary>
    /// Color tween that drives a callback instead of a component, so the caller decides where the
    /// color goes.
    /// </summary>
    public static Coroutine LerpTo(UnityAction<Color> update,Color start, Color target, float duration, bool scaledTime = true) {
        return Instance.StartCoroutine(Instance.LerpToCoroutine(update, start,target, duration, scaledTime));
    }

    /// <summary>
    /// Linear from the given start, followed by a final call with the exact target. With a null
    /// update it only waits out the duration.
    /// </summary>
    IEnumerator LerpToCoroutine(UnityAction<Color> update, Color start, Color target, float duration, bool scaledTime) {
        float timer = 0f;
        Color last = start;
        do {
            timer += scaledTime ? Time.deltaTime : Time.unscaledDeltaTime;
            last = Color.Lerp(start, target, timer / duration);
            if(update!=null) {
                update(last);
            }


            yield return null;
        }
        while ((timer / duration) < 1f);
        if(update != null) {
            update(target);
        }

    }

    /// <summary>
    /// Only one "_Blend" tween exists at a time across all materials. A new call stops the previous
    /// one, even when that one was on a different material.
    /// </summary>
    public static Coroutine BlendMaterilaColorLerpTo(Material material, float target, float duration, bool scaledTime = true) {
        if(blendCoroutine != null) {
            // The running tween must be stopped before the new one starts; otherwise both would
            // write "_Blend" every frame.
            Instance.StopCoroutine(blendCoroutine);
            blendCoroutine = null;
        }

        blendCoroutine= Instance.StartCoroutine(Instance.MaterialLerpToCoroutine(material,target,duration,scaledTime));
        return blendCoroutine;
    }

    /// <summary>
    /// Linear in time from the starting "_Blend" value, but it ends on closeness with a 0.1
    /// threshold. Example: 0 to 1 over 2 s exits once the value passes 0.9, at about 1.8 s, and
    /// then snaps to 1.
    /// </summary>
    IEnumerator MaterialLerpToCoroutine(Material material, float target, float duration, bool scaledTime) {
        float timer = 0f;
        float start = material.GetFloat("_Blend");
        do {
            timer += scaledTime ? Time.deltaTime : Time.unscaledDeltaTime;
            material.SetFloat("_Blend", SetFloat(start, target, timer / duration));
            yield return null;
        }
        while (Mathf.Abs(target - material.GetFloat("_Blend")) > 0.1f);
        material.SetFloat("_Blend", target);
        // Clears the shared slot so that the next call does not try to stop a finished coroutine.
        blendCoroutine = null;
    }

    /// <summary>
    /// Float callback tween with a single slot. Starting one stops the previous one stored in
    /// lerpProcces.
    /// </summary>
    public static Coroutine LerpTo(UnityAction<float> update,float start, float target, float duration,bool scaledTime = true) {
        if(lerpProcces!=null) {
            Instance.StopCoroutine(lerpProcces);
            lerpProcces = null;
        }
        lerpProcces = Instance.StartCoroutine(Instance.LerpToCoroutine(update, start, target, duration, scaledTime));
        return lerpProcces;
     }

    /// <summary>
    /// SetFloat clamps the step, so values stay between start and target. The final callback
    /// receives the exact target.
    /// </summary>
    IEnumerator LerpToCoroutine(UnityAction<float> update, float start, float target, float duration, bool scaledTime) {
        float timer = 0f;
        float curr = start;
        do {
            timer += scaledTime ? Time.deltaTime : Time.unscaledDeltaTime;
            curr = SetFloat(start,target,timer/duration);
            if(update!=null) {
                update(curr);
            }
            yield return null;
        }
        while ((timer / duration) < 1f);
        if(update != null) {
            // The slot is cleared before the final callback, so a LerpTo started from inside
            // update finds an empty slot instead of stopping this coroutine.
            lerpProcces = null;
            update(target);
        }
    }

    /// <summary>
    /// Duration-based rotation that interpolates Euler angles directly rather than quaternions.
    /// </summary>
    public static Coroutine RotateToLerp(Transform tr, Vector3 target, float duration=2f, bool worldSpace = true, bool scaledTime = true) {
        if(worldSpace) {
            return Instance.StartCoroutine(Instance.RotateToLerpCoroutine(tr, target,duration, scaledTime));
        }
        else {
            return Instance.StartCoroutine(Instance.RotateToLerpLocalCoroutine(tr, target, duration, scaledTime));
        }
    
    }

    /// <summary>
    /// Each Euler component is lerped separately, with no wrap-around. eulerAngles reads back in
    /// the range 0..360, so going from y 350 to 10 turns 340 degrees through 180 instead of 20. The
    /// timer advances after the write, so the first frame applies t = 0.
    /// </summary>
    IEnumerator RotateToLerpCoroutine(Transform tr, Vector3 target, float duration, bool scaledTime) {
        Vector3 start = tr.eulerAngles;
        float timer = 0f;
        do {
            tr.eulerAngles = Vector3.Lerp(start, target, timer / duration);
            timer += scaledTime ? Time.deltaTime : Time.unscaledDeltaTime;
            yield return null;
        }
        while ((timer / duration) < 1f);
        tr.eulerAngles = target;
    }

    /// <summary>
    /// Local-space counterpart with the same component-wise interpolation.
    /// </summary>
    IEnumerator RotateToLerpLocalCoroutine(Transform tr, Vector3 target, float duration, bool scaledTime) {
        Vector3 start = tr.localEulerAngles;

        float timer = 0f;
        do {
            tr.localEulerAngles = Vector3.Lerp(start, target, timer / duration);
            timer += scaledTime?Time.deltaTime:Time.unscaledDeltaTime;
            yield return null;
        }
        while ((timer/duration)<1f);
        tr.localEulerAngles = target;
    }

    /// <summary>
    /// Tweens the material's "_Tint" color over duration seconds.
    /// </summary>
    public static Coroutine MaterilaLerpTo(Material material, Color target, float duration, bool scaledTime = true) {
        return Instance.StartCoroutine(Instance.MaterialLerpToCoroutine(material, target, duration, scaledTime));
    }

    /// <summary>
    /// Interpolates through SetMiddleColor from the captured "_Tint", then writes the exact target
    /// after the loop.
    /// </summary>
    IEnumerator MaterialLerpToCoroutine(Material material, Color target, float duration, bool scaledTime) {
        float timer = 0f;
        Color start = material.GetColor("_Tint");
        do {
            timer += scaledTime ? Time.deltaTime : Time.unscaledDeltaTime;
            material.SetColor("_Tint", SetMiddleColor(start, target, timer / duration));
            yield return null;
        }
        while ((timer / duration) < 1f);

        material.SetColor("_Tint", target);
    }

    /// <summary>
    /// Acts as a delay: it invokes EndAction once, after duration seconds of scaled or unscaled
    /// time.
    /// </summary>
    public static Coroutine LerpToEndAction(UnityAction EndAction, float duration, bool scaledTime = true) {
        return Instance.StartCoroutine(Instance.LerpToEndActionCoroutine(EndAction, duration, scaledTime));
    }

    IEnumerator LerpToEndActionCoroutine(UnityAction EndAction, float duration, bool scaledTime) {
        float timer = 0f;
        do {
            timer += scaledTime ? Time.deltaTime : Time.unscaledDeltaTime;
            yield return null;
        }
        while ((timer / duration) < 1f);
        EndAction();
    }

    /// <summary>
    /// Unclamped linear blend per channel. Step 0.5 between (0,0,0,1) and (1,1,1,1) gives
    /// (0.5,0.5,0.5,1). A step above 1 extrapolates past Target, and the caller writes the exact
    /// target after its loop.
    /// </summary>
    Color SetMiddleColor(Color start, Color Target, float step) {
        return new Color((Target.r - start.r) * step + start.r,
            (Target.g - start.g) * step + start.g,
            (Target.b - start.b) * step + start.b,
            (Target.a - start.a) * step + start.a);
    }

    /// <summary>
    /// Linear blend with the step clamped to 0..1. For start 2 and target 6, a step of 0.25 gives 3
    /// and a step of 1.5 gives 6.
    /// </summary>
    float SetFloat(float start, float target, float step) {
        return (target - start) * Mathf.Clamp01(step) + start;
    }
}
