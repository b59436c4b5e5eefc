/*
 * Runs tutorial hints chosen by title. CheckTutorialSenario starts RunSenario for the first
 * scenario whose title matches and whose CheckAllow passes. RunSenario waits out delays and
 * cutscenes, drops the hint if the UI page has changed, then fills one shared overlay with text,
 * arrow, icon and mask. The overlay is placed on a target button or at a fixed point. The showing
 * flag lets only one hint appear at a time; the overlay button, the target button or the timer
 * clears it. Per-title counters saved in PlayerPrefs decide which calls really show.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Audio;

public class TutorialManager : MonoBehaviour
{

    static TutorialManager instance;
    public TutorialSenario[] tutorialSenario;
    [Space(10)]
    [SerializeField] GameObject root;
    [SerializeField] RectTransform mask;
    [SerializeField] Text text;
    [SerializeField] Image iconImage;
    [SerializeField] GameObject arrow;
    [SerializeField] Button button;
    [SerializeField] AudioClip sfx;

	bool showing;
    RectTransform rootTransform;
    AudioSource audioSource;

    public static TutorialManager Instance{get{return instance;}}

    public void CheckTutorialSenario(string senarioTitle, bool forceRun = false)
    {
        for (int x = 0; x < tutorialSenario.Length; x++)
        {
            // CheckAllow runs on the array element itself, so its counter update stays in the
            // array. Only the first matching title is tried.
            if (string.Equals(senarioTitle, tutorialSenario[x].title) && tutorialSenario[x].CheckAllow())
            {
                // This writes into the array element, so later runs of the same scenario also
                // start with no delay.
                if(forceRun)
                    tutorialSenario[x].delayToShow = 0;

                StartCoroutine(RunSenario(tutorialSenario[x]));
                break;
            }
        }
    }

    IEnumerator RunSenario(TutorialSenario currentSenario)
    {
        // The page is captured before the delay, so the hint is dropped if the player navigates
        // away meanwhile.
        var currentPage = UIManager.Instance.CurrentPage;
        yield return new WaitForSeconds(currentSenario.delayToShow);
        // When a cutscene exists, the delay is waited a second time, and then the hint waits until
        // no cutscene remains.
        if(CutsceneManager.Instance)
        yield return new WaitForSeconds(currentSenario.delayToShow);
        yield return new WaitWhile(()=>CutsceneManager.Instance);
        if(UIManager.Instance.CurrentPage != currentPage)
        yield break;
        if(currentSenario.buttonTarget)
        {
            // Hints that point at a button only run inside a level that has not ended.
            if(!LevelManager.Instance || LevelManager.Instance.endGame)
            {
                yield break;
            }
        }
        // Waits for any other hint to close, then claims the overlay.
        yield return new WaitWhile(()=>showing);
        showing = true;
        root.SetActive(true);
        var timeStamp = Time.unscaledTime;
        // A zero duration pushes the deadline far ahead, so only a click closes the hint. A
        // duration of 5 closes it after 5 unscaled seconds or on a click.
        if(currentSenario.showDuration==0)
        timeStamp = 1000000;
        UIHelper.Instance.LanguageSetFont(text,false);
        text.text = DatabaseManager.Instance.settings.language == DatabaseManager.Settings.Language.Persian ? currentSenario.messagePersian : currentSenario.messageEnglish;
        arrow.SetActive(currentSenario.showGuideArrow);
        var scale = Vector3.one;
        // When rightOrLeftArrow is false, the arrow is mirrored horizontally. When upOrDownArrow
        // is true, it is mirrored vertically and the icon is turned 180 degrees.
        if(!currentSenario.rightOrLeftArrow)scale.x = -1;
        if(currentSenario.upOrDownArrow)scale.y = -1;
        arrow.transform.localScale = scale;
        iconImage.transform.localEulerAngles = new Vector3(0,0,currentSenario.upOrDownArrow ? 180 : 0);
        mask.gameObject.SetActive(currentSenario.maskShow);
        if(currentSenario.buttonTarget)
        {
            rootTransform.position = currentSenario.buttonTarget.GetComponent<RectTransform>().position;
        }
        else
        {
            rootTransform.localPosition = new Vector3(currentSenario.tagetTuchPoint.x, currentSenario.tagetTuchPoint.y,0);

        }
        // Places the text at the negated root offset: a root at (100, -50) puts the text at (-100,
        // 50).
        text.transform.localPosition = -rootTransform.localPosition;
        iconImage.gameObject.SetActive(currentSenario.image);
        
        if(currentSenario.image)
        iconImage.sprite = currentSenario.image;
        if(currentSenario.buttonTarget)
        {
            // Clicking the target button closes the hint, and the overlay button is hidden so the
            // player has to press the target. The listener is removed again at the end of
            // RunSenario.
            currentSenario.buttonTarget.onClick.AddListener(CloseSenario);
            
            button.gameObject.SetActive(false);
        }
        else
        {
            button.gameObject.SetActive(true);
        }

        audioSource.outputAudioMixerGroup = AudioManager.Instance.audioMixer.FindMatchingGroups("Fx")[0];
        audioSource.PlayOneShot(sfx);

        // The game is paused only after the overlay has been drawn for a frame.
        yield return new WaitForEndOfFrame();
        if(currentSenario.pauseGame)
        {
            TimeManager.Pause();
        }
        // Ends when a click clears showing or the duration passes in unscaled time, which keeps
        // running while paused.
        yield return new WaitWhile(()=>showing && Time.unscaledTime < timeStamp + currentSenario.showDuration);
        root.SetActive(false);
        showing = false;
        if(currentSenario.pauseGame)
        {
            TimeManager.Resume();
        }

        if(currentSenario.buttonTarget)
        {
            currentSenario.buttonTarget.onClick.RemoveListener(CloseSenario);
        }
    }

    void Awake()
    {
        instance = this;
    }
    void Start()
    {
        button.onClick.AddListener(CloseSenario);
        // RunSenario uses rootTransform and audioSource, so hints can only run after this Start
        // has executed.
        rootTransform = root.GetComponent<RectTransform>();
        root.SetActive(false);
        audioSource = gameObject.AddComponent<AudioSource>();
    }
    void CloseSenario()
    {
        showing = false;
    }

    /// <summary>
    /// Deletes the saved counter of every scenario title, so all hints count from zero again.
    /// </summary>
    [ContextMenu("Clrear Data")]
    public void ClrearData()
    {
        for (int x = 0; x < tutorialSenario.Length; x++)
        {
            PlayerPrefs.DeleteKey(tutorialSenario[x].title);
        }
    }

    [System.Serializable]
    public struct TutorialSenario
    {
        public string title;
        public int nthCallNeededToShow;
        public int repetitionTimesShow;
        public bool newUserOnly;
        [Multiline]
        public string messagePersian;
        [Multiline]
        public string messageEnglish;
        public Sprite image;
        public bool pauseGame;
        public Button buttonTarget;
        public bool showGuideArrow;
        public bool rightOrLeftArrow;
        public bool upOrDownArrow;
        public Vector2 tagetTuchPoint;
        public bool maskShow;
        public int showDuration;
        public int delayToShow;

        /// <summary>
        /// In-memory call counter. Zero means it has not been loaded from PlayerPrefs yet.
        /// </summary>
        int nthTryToSow;

        /// <summary>
        /// New-user-only scenarios refuse returning players before anything is counted. Every other
        /// call raises the saved count, even when it returns false. The hint shows while the count
        /// is in [nthCallNeededToShow, nthCallNeededToShow + repetitionTimesShow). With 3 and 2,
        /// calls 3 and 4 show, and calls 1, 2 and 5 onward do not. A needed count of 0 is treated
        /// as 1, and a repetition of 0 never shows.
        /// </summary>
        public bool CheckAllow()
        {
            if(newUserOnly)
            {
                if(!DatabaseManager.Instance.newUser)
                return false;
            }
            if (nthTryToSow == 0)
            {
                nthTryToSow = PlayerPrefs.GetInt(title, 0);
            }
            nthTryToSow++;
            PlayerPrefs.SetInt(title, nthTryToSow);
            if (nthCallNeededToShow == 0)
            {
                nthCallNeededToShow = 1;
            }
            if (nthTryToSow >= nthCallNeededToShow && nthTryToSow < nthCallNeededToShow + repetitionTimesShow)
            {
                return true;
            }
            return false;
        }
    }
}
