/*
 * Shows one modal popup in three modes: a yes/no question with separate callbacks, a yes/no
 * question reporting a bool, and an information box with an OK button and an optional action to
 * run on closing. Static Show overloads forward to the instance's ApplyShow, which sets text,
 * icon, header, size, background and blur texture and plays the Show animation. Answer, Ok and
 * Action are the button handlers; they play Hide and start TurnOff, which deactivates the popup
 * half a second later. Callbacks wait in fields until a button is pressed, so a new Show replaces
 * those of the previous popup.
 */
using System.Collections;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Events;
using System;

public class PopUpController : MonoBehaviour
{
    private static PopUpController m_instance;

    [Separator("Ref")]
    [SerializeField] RectTransform rect;
    [SerializeField] Text Header;
    [SerializeField] Text txt;
    [SerializeField] Image icon;
    [SerializeField] Image imageIcon;
    [SerializeField] Sprite defaultIcon;
    [SerializeField] Animator animator;
    [SerializeField] RectTransform popupRoot;

    [SerializeField] private StaticBluredScreen BlurScreen;
    [SerializeField] Image BcakgroundImage;

    [SerializeField] GameObject answerRoot;
    [SerializeField] RectTransform yesAnswerRect;
    [SerializeField] RectTransform noAnswerRect;
    [SerializeField] GameObject okRoot;

    [SerializeField] float HeaderAlignment;
    [SerializeField] float IconAlignment;

    /// <summary>
    /// x is the popup's local y position and y its height; mini is used without an image, max when
    /// an image is shown.
    /// </summary>
    Vector2 rectHeightMini = new Vector2(90, 380);
    Vector2 rectHeightMax = new Vector2(-30, 620);


    /// <summary>
    /// Captured in Awake and restored by AdjustAlignment on every show.
    /// </summary>
    Vector2 defaultYesButtonRight;
    Vector2 defaultNoButtonLeft;

    private RenderTexture BlurScreenTexture;

    UnityAction yesAnswer;
    UnityAction noAnswer;
    UnityAction action;
    /// <summary>
    /// When set, Answer calls it instead of yesAnswer or noAnswer.
    /// </summary>
    UnityAction<bool> AnswerEvent;

    private bool openState;
    private string headerDefault;

    /// <summary>
    /// TurnOff routine from the last close, stopped by the next ApplyShow.
    /// </summary>
    Coroutine coroutine;

    /// <summary>
    /// True from a Show call until Hide runs, while openState falls as soon as a button is pressed,
    /// so show stays true for the 0.5 s TurnOff wait.
    /// </summary>
    public static bool show;

    public static PopUpController Instance { get { return m_instance; } }

    protected void Awake()
    {
        m_instance = this;
        // Hides before caching defaults; Hide plays a sound, so AudioManager.Instance must already
        // exist when this Awake runs.
        Hide();
        headerDefault = Header.text;
        defaultYesButtonRight = yesAnswerRect.anchoredPosition;
        defaultNoButtonLeft = noAnswerRect.anchoredPosition;
    }

    public static bool isOpen { get { return m_instance.openState; } }

    #region Show();

    public static void Show(string str, UnityAction yesAnswer, UnityAction noAnswer,
        Sprite icon = null, Color? iconColor = null, string header = null)
    {
        // Unity's bool conversion of an Object is false when it is absent or destroyed, so Show
        // calls with no popup in the scene are ignored.
        if (m_instance == false)
        {
            return;
        }
        m_instance.ApplyShow(str, yesAnswer, noAnswer, icon, iconColor, header);
        show = true;
    }

    public static void Show(string str, UnityAction yesAnswer, UnityAction noAnswer,
        Vector2 pos = new Vector2(), bool backround = true,
        Sprite icon = null, Color? iconColor = null, string header = null)
    {
        if (m_instance == false)
        {
            return;
        }
        m_instance.ApplyShow(str, yesAnswer, noAnswer, icon, iconColor, header, pos, backround);
        show = true;
    }

    [Obsolete("This Func is Obsolete, use instead Show(MessageClass message, UnityAction<bool> AnswerEvent, Color? iconColor = null)")]
    public static void Show(string str, UnityAction<bool> AnswerEvent, Sprite icon = null, Color? iconColor = null, string header = null)
    {
        if (m_instance == false)
        {
            return;
        }
        m_instance.ApplyShow(str, AnswerEvent, icon, iconColor, header);
        show = true;
    }

    [Obsolete("This Func is Obsolete, use instead Show(MessageClass message, Color? iconColor = null)")]
    public static void Show(string str, Sprite icon = null, Color? iconColor = null, string header = null, Sprite image = null)
    {
        if (m_instance == false)
        {
            return;
        }
        m_instance.ApplyShow(str, icon, null, iconColor, header, image);
        show = true;
    }

    public static void Show(string str, Sprite icon, UnityAction AnswerEvent, Color? iconColor = null, string header = null)
    {
        if (m_instance == false)
        {
            return;
        }
        m_instance.ApplyShow(str, icon, AnswerEvent, iconColor, header);
        show = true;
    }

    public static void Show(MessageClass message, UnityAction yesAnswer, UnityAction noAnswer,
        Color? iconColor = null, string header = null)
    {
        if (m_instance == false)
        {
            return;
        }
        m_instance.ApplyShow(message.GetMessage, yesAnswer, noAnswer, message.icon, iconColor, header);
        show = true;
    }
    /// <summary>
    /// Static so Ok can reach it; each OK-mode ApplyShow overwrites it, with null when no action is
    /// given.
    /// </summary>
    static UnityAction actionAfterClose;
    public static void Show(MessageClass message, UnityAction actionAfterClose, Color? iconColor = null, string header = null)
    {
        if (!m_instance)
        {
            return;
        }
        m_instance.ApplyShow(message.GetMessage, message.icon, actionAfterClose, iconColor, header);
        show = true;
    }
    #endregion

    /// <summary>
    /// Deactivates the popup and plays the hide sound; called from Awake and at the end of TurnOff.
    /// </summary>
    public static void Hide()
    {
        if (m_instance == false)
        {
            return;
        }
        m_instance.animator.Play("Hide");
        m_instance.animator.gameObject.SetActive(false);
        AudioManager.Instance.SFX.PlayPopUpHide();
        show = false;
    }

    void ApplyShow(string str, UnityAction yesAnswer, UnityAction noAnswer, Sprite icon = null, Color? iconColor = null, string header = null, Vector2 vectPos = new Vector2(), bool backShow = true)
    {
        SetHightState(true);
        AdjustAlignment();

        // A null or empty header falls back to the text captured in Awake.
        Header.text = string.IsNullOrEmpty(header) ? headerDefault : header;
        this.icon.sprite = icon ?? defaultIcon;
        this.icon.color = (iconColor ?? Color.white);
        txt.text = str;
        this.yesAnswer = yesAnswer;
        this.noAnswer = noAnswer;
        // Cleared so Answer uses the yes and no callbacks for this popup.
        AnswerEvent = null;
        animator.gameObject.SetActive(true);
        animator.Play("Show");
        openState = true;
        answerRoot.SetActive(true);
        okRoot.SetActive(false);

        Color BG = BcakgroundImage.color;
        // A background alpha of 0.9 dims the scene strongly; 0.3 leaves it mostly visible.
        if (backShow)
        {
            BG.a = .9f;
        }
        else if (backShow == false)
        {
            BG.a = .3f;
        }
        BcakgroundImage.color = BG;

        // Without a main camera the previous blur texture is reused.
        if (Camera.main)
        { BlurScreenTexture = Camera.main.targetTexture; }
        BlurScreen.texture = BlurScreenTexture;
        // vectPos is a fraction of half a 1920 by 1080 reference from the centre: (0.5, -1) places
        // the popup at (480, -540); the default zero centres it.
        popupRoot.localPosition = new Vector3(vectPos.x * 1920 / 2, vectPos.y * 1080 / 2, 0);
        vectPos = Vector3.zero;
        AudioManager.Instance.SFX.PlayPopUpShow();
        // A TurnOff still pending from the previous close would otherwise hide this new popup
        // within half a second.
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
        }
    }

    void ApplyShow(string str, UnityAction<bool> AnswerEvent, Sprite icon = null, Color? iconColor = null, string header = null)
    {
        SetHightState(true);
        AdjustAlignment();

        Header.text = string.IsNullOrEmpty(header) ? headerDefault : header;
        this.icon.sprite = icon ?? defaultIcon;
        this.icon.color = (iconColor ?? Color.white);
        txt.text = str;
        // Both callbacks are cleared so Answer reports through the bool event only.
        this.yesAnswer = null;
        this.noAnswer = null;
        this.AnswerEvent = AnswerEvent;
        animator.gameObject.SetActive(true);
        animator.Play("Show");
        openState = true;

        if (Camera.main)
        { BlurScreenTexture = Camera.main.targetTexture; }
        BlurScreen.texture = BlurScreenTexture;
        popupRoot.localPosition = Vector3.zero;
        Color BG = BcakgroundImage.color;
        BG.a = .9f;
        BcakgroundImage.color = BG;

        answerRoot.SetActive(true);
        okRoot.SetActive(false);
        AudioManager.Instance.SFX.PlayPopUpShow();
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
        }
    }

    void ApplyShow(string str, Sprite icon = null, UnityAction actionAfterClose = null, Color? iconColor = null, string header = null, Sprite image = null)
    {
        // Passing an image makes the popup tall and shows imageIcon; without one it stays mini.
        SetHightState(image == null);
        AdjustAlignment();

        imageIcon.sprite = image;

        Header.text = string.IsNullOrEmpty(header) ? headerDefault : header;
        this.icon.sprite = icon ?? defaultIcon;
        this.icon.color = (iconColor ?? Color.white);
        txt.text = str;
        animator.gameObject.SetActive(true);
        animator.Play("Show");
        openState = true;

        if (Camera.main)
        {
            BlurScreenTexture = Camera.main.targetTexture;
        }
        BlurScreen.texture = BlurScreenTexture;
        popupRoot.localPosition = Vector3.zero;
        Color BG = BcakgroundImage.color;
        BG.a = .9f;
        BcakgroundImage.color = BG;
        answerRoot.SetActive(false);
        okRoot.SetActive(true);
        AudioManager.Instance.SFX.PlayPopUpShow();
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
        }
        // Stored for Ok to run when the user closes the box.
        PopUpController.actionAfterClose = actionAfterClose;
    }

    public void Answer(bool yes)
    {
        animator.Play("Hide");
        openState = false;
        #region CoroutineManager
        // The callback runs after a 0.05 s delay through CoroutineManager; the bool event wins
        // over the separate callbacks, and the accept or reject sound plays even when no callback
        // is set.
        CoroutineManager.Instance.CallAction(
            () =>
            {
                if (yes)
                {
                    if (AnswerEvent != null)
                    {
                        AnswerEvent(true);
                    }
                    else if (yesAnswer != null)
                    {
                        yesAnswer();
                    }
                    AudioManager.Instance.SFX.PlayPopUpAccept();
                }
                else
                {
                    if (AnswerEvent != null)
                    {
                        AnswerEvent(false);
                    }
                    else if (noAnswer != null)
                    {
                        noAnswer();
                    }
                    AudioManager.Instance.SFX.PlayPopUpReject();
                }
            }, 0.05f);
        #endregion
        // Deactivates the popup 0.5 s later in real time.
        coroutine = StartCoroutine(TurnOff());
    }

    public void Ok()
    {
        animator.Play("Hide");
        openState = false;
        AudioManager.Instance.SFX.PlayClick();
        coroutine = StartCoroutine(TurnOff());

        // Runs immediately, unlike Answer's delayed callbacks, and stays stored until the next
        // OK-mode show replaces it.
        if (actionAfterClose != null)
        { actionAfterClose(); }
    }

    /// <summary>
    /// Same close path as Ok, but runs the instance's action field.
    /// </summary>
    public void Action()
    {
        animator.Play("Hide");
        openState = false;
        AudioManager.Instance.SFX.PlayClick();
        coroutine = StartCoroutine(TurnOff());
        if (action != null)
        {
            action();
        }
    }
    
    IEnumerator TurnOff()
    {
        // Real-time wait, so the popup still closes while the game is paused.
        yield return new WaitForSecondsRealtime(.5f);
        Hide();
    }

    private void AdjustAlignment()
    {
        yesAnswerRect.anchoredPosition = defaultYesButtonRight;
        noAnswerRect.anchoredPosition = defaultNoButtonLeft;
    }

    private void AlighnLeftElement(RectTransform t, bool left)
    {
        RectTransform rt = t;
        if (left)
        {
            rt.anchorMax = new Vector2(0, rt.anchorMax.y);
            rt.anchorMin = new Vector2(0, rt.anchorMin.y);
            rt.pivot = new Vector2(0, rt.pivot.y);
            rt.anchoredPosition = new Vector2(10, rt.anchoredPosition.y);
            t = rt;
        }
        else
        {
            rt.anchorMax = new Vector2(1, rt.anchorMax.y);
            rt.anchorMin = new Vector2(1, rt.anchorMin.y);
            rt.pivot = new Vector2(1, rt.pivot.y);
            rt.anchoredPosition = new Vector2(-10, rt.anchoredPosition.y);
            t = rt;
        }
    }

    /// <summary>
    /// Mini gives height 380 at local y 90 and hides imageIcon; otherwise height 620 at local y -30
    /// with imageIcon shown. Width and x position are kept.
    /// </summary>
    private void SetHightState(bool mini)
    {
        RectTransform rt = rect;
        rt.sizeDelta = new Vector2(rect.sizeDelta.x, mini ? rectHeightMini.y : rectHeightMax.y);
        rt.localPosition = new Vector3(rt.localPosition.x, mini ? rectHeightMini.x : rectHeightMax.x, 0);
        rect = rt;
        imageIcon.gameObject.SetActive(!mini);
    }
}
