/*
 * Drives the end-of-level results popup. ShowStatisticsResult sets the win or lose header and
 * music, turns Root on, and starts a coroutine that reveals the star goals and then each statistic
 * panel one at a time, with fixed delays and a sound per step. Values come from
 * LevelManager.Instance.statistics and from the current chapter and level in DatabaseManager.
 * After the reward panels, the coroutine waits for PraiseManager and any open popup before it
 * enables the navigation buttons. Every button handler ends in Hide, which runs Reset to switch
 * everything off so the next call starts blank.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PopUpStatistics : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it holds the most recently awakened instance; other scripts open the
    /// popup through it.
    /// </summary>
    public static PopUpStatistics Instance;

    /// <summary>
    /// Seconds waited before each star slot appears with its grey placeholder.
    /// </summary>
    [Separator("Times")]
    [SerializeField]
    private float DelayTimeStars = 0.2f;

    /// <summary>
    /// Seconds between a star appearing grey and getting its final colour.
    /// </summary>
    [SerializeField]
    private float DelayTimeFinalColorStars = 0.2f;

    /// <summary>
    /// Gap before each statistic or reward panel, and again before the navigation buttons appear.
    /// </summary>
    [SerializeField]
    private float DelayTimeShowStatistics = 0.4f;

    /// <summary>
    /// Icon sprite for a statistic that passes its check (a non-zero count, or an accuracy of 50 or
    /// more); FailItem is used otherwise.
    /// </summary>
    public Sprite SuccsItem;

    public Sprite FailItem;

    public GameObject Root;

    public GameObject StarsRoot;
    public StarState[] starStates;

    public MoreStatistic HeadShot;

    public MoreStatistic Correctly;
    public MoreStatistic ObjectDestroy;
    public MoreStatistic PistolTargets;
    public MoreStatistic MachinGunTargets;
    public MoreStatistic GrenadeKill;
    public MoreStatistic WaveNum;
    public MoreStatistic RewardCoin;
    public MoreStatistic RewardStar;

    public Text HeaderTitle;

    public Button BtnMainMenu;
    public Button BtnReGame;
    public Button BtnNextLevel;

    /// <summary>
    /// The win colour also tints the header on a win and the icons of passing statistics; the lose
    /// colour does the same for losses and failing statistics.
    /// </summary>
    [Separator("Colors")]
    public Color BtnWinColor;

    public Color BtnLoseColor;

    /// <summary>
    /// Header text chosen by SetWinSetting; LoseText is used on a loss.
    /// </summary>
    [SerializeField][Separator("Massegs")]
    private string WinText;

    [SerializeField]
    private string LoseText;

    /// <summary>
    /// Loop index of the star reveal, kept as a field rather than a local.
    /// </summary>
    private int CurrentStar;
    /// <summary>
    /// Consecutive win and loss counts: each result increments one and zeroes the other. Reset does
    /// not clear them, so they carry over between popups and select the tutorial hints after a
    /// loss.
    /// </summary>
    private int comboWin, comboFail;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        // Hides every panel and button and Root before the listeners are wired, so the popup
        // starts closed.
        Reset();
        BtnMainMenu.onClick.AddListener(BtnShowMainMenu);
        BtnReGame.onClick.AddListener(BtnSetReGame);
        BtnNextLevel.onClick.AddListener(BtnNext);
    }

    public void BtnShowMainMenu()
    {
        // Game state is reset before the menu is shown, and the popup hides last.
        GameManager.instance.Reset();
        UIManager.Instance.BackToMenu();
        Hide();
    }

    public void BtnShowMapMenu()
    {
        GameManager.instance.Reset();
        UIManager.Instance.BackToMenu();
        UIManager.Instance.BackToMenuMap();
        Hide();
    }

    public void BtnSetReGame()
    {
        AudioManager.Instance.SFX.PlayStartGameButtom();
        GameManager.instance.ReGameLevel();
        Hide();
    }

    /// <summary>
    /// Mission mode hides the popup before starting the next level; wave mode advances the wave
    /// first and hides afterwards.
    /// </summary>
    public void BtnNext()
    {
        //Level Character
        if (GameManager.instance.gameMod == GameManager.GameMod.Mission)
        {
            Hide();
            GameManager.instance.StartNextLevel();
        }
        else //WaveLevel
        {
            LevelManager.Instance.NextWave();
            Hide();
        }
    }

    public void ShowStatisticsResult(bool winGame, bool missionMode)
    {
        SetWinSetting(winGame);
        Root.gameObject.SetActive(true);
        // Reset does not deactivate the two reward panels, so they are switched off here and only
        // revealed at the end of the coroutine.
        RewardCoin.RootPannel.SetActive(false);
        RewardStar.RootPannel.SetActive(false);

        StartCoroutine(ShowStatistics(winGame, missionMode));
    }

    private void SetWinSetting(bool win)
    {
        if (win)
        {
            HeaderTitle.text = WinText; HeaderTitle.color = BtnWinColor;
            AudioManager.Instance.ChangeMusic(AudioManager.Instance.Music.winState);
        }
        else
        {
            HeaderTitle.text = LoseText; HeaderTitle.color = BtnLoseColor;
            AudioManager.Instance.ChangeMusic(AudioManager.Instance.Music.failState);
        }
    }

    private IEnumerator ShowStatistics(bool win, bool missionMode)
    {
        // Waits one frame before anything is revealed.
        yield return null;


        if (win)
        {
            comboWin++;
            comboFail = 0;
        }
        else
        {
            comboFail++;
            comboWin = 0;
        }


        //ShowStarsState
        var SelectedChapterIndex = DatabaseManager.Instance.Chapters.currentChapterIndex;
        var SelectedLevelIndex = DatabaseManager.Instance.Chapters.currentLevelIndex;
        DatabaseManager.Chapter.Item.LevelItems.Star currentStars = DatabaseManager.Instance.Chapters.Items[SelectedChapterIndex].Levels[SelectedLevelIndex].Stars;

        for (CurrentStar = 0; CurrentStar < currentStars.targets.Length; CurrentStar++)
        {
            // Outside mission mode the loop hides StarsRoot and exits on its first pass. If
            // targets is empty, the body never runs and StarsRoot keeps whatever state it already
            // had.
            if (!missionMode)
            {
                StarsRoot.SetActive(false);
                break;
            }

            StarsRoot.SetActive(true);

            yield return new WaitForSeconds(DelayTimeStars);
            // The icon's parent is the whole star slot; Reset deactivates it again.
            starStates[CurrentStar].StarIcon.transform.parent.gameObject.SetActive(true);
            starStates[CurrentStar].StarDesc.text = currentStars.targets[CurrentStar].GetDescription;
            starStates[CurrentStar].StarIcon.color = Color.gray;
            AudioManager.Instance.SFX.PlayStatisticItemShow();

            yield return new WaitForSeconds(DelayTimeFinalColorStars);
            //Set Color
            if (LevelManager.Instance.statistics.Stars.Length > 0 && LevelManager.Instance.statistics.Stars[CurrentStar] == 1)
            {
                starStates[CurrentStar].StarIcon.color = Color.yellow;
                AudioManager.Instance.SFX.PlayStatisticsSuccsStar();
            }
            else if (LevelManager.Instance.statistics.Stars.Length > 0 && LevelManager.Instance.statistics.Stars[CurrentStar] == 2)
            {
                starStates[CurrentStar].StarIcon.color = Color.yellow * .6f;
                AudioManager.Instance.SFX.PlayStatisticsSuccsStar();
            }
            else
            {
                starStates[CurrentStar].StarIcon.color = Color.red;
                AudioManager.Instance.SFX.PlayStatisticsFaileStar();
            }
        }


        // Wave mode adds a panel with the wave number; WaveIndex is zero-based, so an index of 2
        // shows "3".
        if(!missionMode)
            {
            yield return new WaitForSeconds(DelayTimeShowStatistics);
            WaveNum.RootPannel.SetActive(true);
            WaveNum.TxtShowResult.text = (LevelManager.Instance.WaveIndex + 1).ToString();
            AudioManager.Instance.SFX.PlayStatisticItemShow();
        }
        
        yield return new WaitForSeconds(DelayTimeShowStatistics);
        HeadShot.RootPannel.SetActive(true);
        float headShotCount = LevelManager.Instance.statistics.Headshot;
        HeadShot.TxtShowResult.text = headShotCount.ToString();

        // Each count panel below follows the same rule: zero gets the fail sprite and lose colour,
        // and any other value gets the success pair.
        if (headShotCount == 0)
        {
            HeadShot.Icon.sprite = FailItem;
            HeadShot.Icon.color = BtnLoseColor;
        }
        else
        {
            HeadShot.Icon.sprite = SuccsItem;
            HeadShot.Icon.color = BtnWinColor;
        }
        AudioManager.Instance.SFX.PlayStatisticItemShow();

        yield return new WaitForSeconds(DelayTimeShowStatistics);
        Correctly.RootPannel.SetActive(true);
        // The value is multiplied by 100 and floored, so 0.756 shows 75. Anything under 50 counts
        // as a failure.
        float CorrectShooting = Mathf.FloorToInt(100 * LevelManager.Instance.statistics.CorrectShooting);
        Correctly.TxtShowResult.text = CorrectShooting.ToString();

        if (CorrectShooting < 50)
        {
            Correctly.Icon.sprite = FailItem;
            Correctly.Icon.color = BtnLoseColor;
        }
        else
        {
            Correctly.Icon.sprite = SuccsItem;
            Correctly.Icon.color = BtnWinColor;
        }
        AudioManager.Instance.SFX.PlayStatisticItemShow();

        yield return new WaitForSeconds(DelayTimeShowStatistics);
        ObjectDestroy.RootPannel.SetActive(true);
        float ObjectDestroyCount = LevelManager.Instance.statistics.DestroyedObstacles;
        ObjectDestroy.TxtShowResult.text = ObjectDestroyCount.ToString();

        if (ObjectDestroyCount == 0)
        {
            ObjectDestroy.Icon.sprite = FailItem;
            ObjectDestroy.Icon.color = BtnLoseColor;
        }
        else
        {
            ObjectDestroy.Icon.sprite = SuccsItem;
            ObjectDestroy.Icon.color = BtnWinColor;
        }
        AudioManager.Instance.SFX.PlayStatisticItemShow();

        yield return new WaitForSeconds(DelayTimeShowStatistics);
        PistolTargets.RootPannel.SetActive(true);

        float handgunKillCount = LevelManager.Instance.statistics.HandGunKill;
        PistolTargets.TxtShowResult.text = handgunKillCount.ToString();

        if (handgunKillCount == 0)
        {
            PistolTargets.Icon.sprite = FailItem;
            PistolTargets.Icon.color = BtnLoseColor;
        }
        else
        {
            PistolTargets.Icon.sprite = SuccsItem;
            PistolTargets.Icon.color = BtnWinColor;
        }
        AudioManager.Instance.SFX.PlayStatisticItemShow();

        yield return new WaitForSeconds(DelayTimeShowStatistics);
        MachinGunTargets.RootPannel.SetActive(true);
        float machineGunKillCount = LevelManager.Instance.statistics.MachineGunKill;
        MachinGunTargets.TxtShowResult.text = machineGunKillCount.ToString();

        if (machineGunKillCount == 0)
        {
            MachinGunTargets.Icon.sprite = FailItem;
            MachinGunTargets.Icon.color = BtnLoseColor;
        }
        else
        {
            MachinGunTargets.Icon.sprite = SuccsItem;
            MachinGunTargets.Icon.color = BtnWinColor;
        }
        AudioManager.Instance.SFX.PlayStatisticItemShow();

        yield return new WaitForSeconds(DelayTimeShowStatistics);
        GrenadeKill.RootPannel.SetActive(true);
        float grenadeKillCount = LevelManager.Instance.statistics.GrenadeKill;
        GrenadeKill.TxtShowResult.text = grenadeKillCount.ToString();

        if (grenadeKillCount == 0)
        {
            GrenadeKill.Icon.sprite = FailItem;
            GrenadeKill.Icon.color = BtnLoseColor;
        }
        else
        {
            GrenadeKill.Icon.sprite = SuccsItem;
            GrenadeKill.Icon.color = BtnWinColor;
        }
        AudioManager.Instance.SFX.PlayStatisticItemShow();

        yield return new WaitForSeconds(DelayTimeShowStatistics);
        RewardCoin.RootPannel.SetActive(true);

        // Reward panels have no pass or fail icon. The coin amount goes through
        // StringHelpers.MoneyFormat.
        RewardCoin.TxtShowResult.text = StringHelpers.MoneyFormat(LevelManager.Instance.statistics.RewardCoin);
        AudioManager.Instance.SFX.PlayRewardShow();

        yield return new WaitForSeconds(DelayTimeShowStatistics);
        RewardStar.RootPannel.SetActive(true);
        // Shows the profile's total StarsScore, not the stars earned on this level.
        RewardStar.TxtShowResult.text = DatabaseManager.Instance.CurrencyProfile.StarsScore.ToString();
        AudioManager.Instance.SFX.PlayRewardShow();

        PraiseManager.Instance.CheckPraise();

        // Blocks the reveal until the praise sequence started by CheckPraise reports it is no
        // longer working.
        yield return new WaitWhile(() => PraiseManager.InWork);

        var isShowRateUs = PlayerPrefs.HasKey(RateUSKey);
        // The rate prompt is offered only if the key was never stored, more than 360 seconds have
        // passed since startup, a coin flip succeeds, and the round was won. RateUs stores the key
        // when it runs, which stops later prompts.
        if (!isShowRateUs && Time.realtimeSinceStartup > 360 && Random.value > 0.5f && win)
        {
            UIHelper.Instance.ShowPopUpShowPopUpRateUS(RateUs);
        }

        // Waits while any popup, such as the rate prompt, is still showing.
        yield return new WaitWhile(() => PopUpController.show);
        yield return new WaitForSeconds(DelayTimeShowStatistics);

        //MainBtnsActivities
        if (!missionMode)
        {
            BtnMainMenu.gameObject.SetActive(true);
            BtnNextLevel.gameObject.SetActive(false);

            BtnReGame.gameObject.SetActive(true);
        }
        else
        {
            BtnMainMenu.gameObject.SetActive(true);

            BtnReGame.gameObject.SetActive(true);

            if (win)
            {
                var currentChapter = DatabaseManager.Instance.Chapters.Items[DatabaseManager.Instance.Chapters.currentChapterIndex];
                // Next is shown on a win whether or not another level exists. With 5 levels, index
                // 3 gives 4 < 5, so Next appears directly; index 4 fails the test, so the
                // end-of-chapter popup opens first and Next is still enabled.
                if (DatabaseManager.Instance.Chapters.currentLevelIndex + 1 < currentChapter.Levels.Length)
                {                  
                    BtnNextLevel.gameObject.SetActive(true);
                }
                else
                {
                    UIHelper.Instance.ShowPopUpEndChapter(() => { });
                    BtnNextLevel.gameObject.SetActive(true);                 
                }              
            }
            else
            {
                BtnNextLevel.gameObject.SetActive(false);
            }
            // Hints fire only after losses: two losses in a row trigger the gun-upgrade hint, and
            // three or more pick one of two other hints at random. A single loss triggers none.
            if (comboFail == 2)
            {
                TutorialManager.Instance.CheckTutorialSenario("Hint_Upgrade_Gun_Fail");
            }
            else if (comboFail >= 3)
            {
                if (Random.value > 0.5f)
                {
                    TutorialManager.Instance.CheckTutorialSenario("Hint_Upgrade_Perk_Fail");
                }
                else
                {
                    TutorialManager.Instance.CheckTutorialSenario("Hint_Buy_Character_Fail");
                }
            }
        }
    }

    /// <summary>
    /// Returns the popup to its closed state: buttons and statistic panels off, coin text cleared,
    /// star slots hidden and greyed, Root off.
    /// </summary>
    private void Reset()
    {
        BtnMainMenu.gameObject.SetActive(false);
        BtnReGame.gameObject.SetActive(false);
        BtnNextLevel.gameObject.SetActive(false);

        HeadShot.RootPannel.SetActive(false);
        Correctly.RootPannel.SetActive(false);
        PistolTargets.RootPannel.SetActive(false);
        MachinGunTargets.RootPannel.SetActive(false);
        GrenadeKill.RootPannel.SetActive(false);
        WaveNum.RootPannel.SetActive(false);
        ObjectDestroy.RootPannel.SetActive(false);

        RewardCoin.TxtShowResult.text = string.Empty;

        foreach (StarState state in starStates)
        {
            state.StarIcon.transform.parent.gameObject.SetActive(false);
            state.StarIcon.color = Color.gray;
        }

        Root.gameObject.SetActive(false);
    }

    private void Hide()
    {
        Reset();
    }

    /// <summary>
    /// PlayerPrefs key whose mere presence means the rate prompt has been used.
    /// </summary>
    private const string RateUSKey = "RateUSKey";
    private void RateUs()
    {
        // The key is saved before the store page opens, so the prompt is not offered again even if
        // opening fails.
        PlayerPrefs.SetInt(RateUSKey, 1);
        if (IAPManager.Instance.store == IAPManager.Store.GooglePlay)
        {
            Application.OpenURL("https://play.google.com/store/apps/details?id=" + Application.identifier);
        }
        else if (IAPManager.Instance.store == IAPManager.Store.Myket)
        {
            Application.OpenURL("myket://comment?id=" + Application.identifier);
        }
        else
        {
            // Any other store value builds an Android intent by hand through the JNI wrappers,
            // targets a fixed package, and starts it from the current Unity activity.
            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
            AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
            AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");

            intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_EDIT"));
            intentObject.Call<AndroidJavaObject>("setData", uriClass.CallStatic<AndroidJavaObject>("parse", "bazaar://details?id=" + Application.identifier));
            intentObject.Call<AndroidJavaObject>("setPackage", "com.farsitel.bazaar");
            AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            unity.GetStatic<AndroidJavaObject>("currentActivity").Call("startActivity", intentObject);

        }
    }

    /// <summary>
    /// One result row: its panel is toggled, its text shows the value, and its icon is swapped
    /// between the success and fail sprites.
    /// </summary>
    [System.Serializable]
    public struct MoreStatistic
    {
        public GameObject RootPannel;
        public Text TxtShowResult;
        public Image Icon;
    }

    /// <summary>
    /// One star slot; StarIcon's parent object is what gets shown or hidden. Name is not read here.
    /// </summary>
    [System.Serializable]
    public struct StarState
    {
        public string Name;
        public Image StarIcon;
        public Text StarDesc;
    }
}
