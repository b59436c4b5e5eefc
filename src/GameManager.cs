/*
 * Persistent singleton that holds the game-state flags and drives the level lifecycle. Start
 * caches the other managers and disables input and camera. Init spawns the current mode's level,
 * initialises the player and enables them again. Reset tears the level down and reruns Start, so
 * Init must follow. Restart and next-level chain these steps, and next-level also advances the
 * chapter indices first.
 */
using UnityEngine;

public class GameManager : MonoBehaviour
{
    #region Defination
    public GameMod gameMod;
    public static GameManager instance;
    public GameLayarAndTags gameLayarAndTags;

    private HUD hud;
    private PlayerManager playerManager;
    private LevelManager levelManager;
    private InputManager inputManager;
    private DatabaseManager databaseManager;
    private CameraController cameraController;


    [HideInInspector]
    public bool GameIsStart;
    [HideInInspector]
    public bool GameIsEnd;

    [HideInInspector]
    public int ABtestEnemyMaxActiveInScene;
    [HideInInspector]
    public int ABtestMaxEnemyInShoting;
    [HideInInspector]
    public float ABtestEnemyPauseTimeFactor = 1.0f;
    [HideInInspector]
    public int ABtestEnemyCountExtra;

    #endregion
    private void Awake()
    {
        // The first instance survives scene loads; later copies destroy their own GameObject.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else
            Destroy(this.gameObject);

        Application.targetFrameRate = 60;
    }
    private void Start()
    {
         //Not On Awake...

        databaseManager = DatabaseManager.Instance;
        inputManager = InputManager.instance;
        cameraController = CameraController.Instance;
        inputManager.gameObject.SetActive(false);
        cameraController.gameObject.SetActive(false);

        playerManager = PlayerManager.Instance;
        hud = HUD.instance;

        GameIsStart = false;

        Menu_Setting.Instance.SetQuality(databaseManager.settings.QualityIndex);
        // Start also runs from Reset, so in test mode every reset with fewer than 10000 coins adds
        // another 2000.
        if (DatabaseManager.Instance.settings.testMode && databaseManager.CurrencyProfile.Coin.Value < 10000)
            databaseManager.CurrencyProfile.Coin.AddValue(2000);
    }
    private void Update()
    {

    }

    /// <summary>
    /// Initilization Start Events
    /// </summary>
    public void Init()
    {
        if (gameMod == GameMod.Mission)
            Instantiate(databaseManager.Chapters.GetItem).SetActive(true);
        else if (gameMod == GameMod.EndLess)
            Instantiate(databaseManager.Chapters.GetEndLessItem).SetActive(true);
        else if (gameMod == GameMod.Zombie)
            Instantiate(databaseManager.Chapters.GetZombieItem).SetActive(true);

        // Read only after the new level is spawned, since Reset and StartNextLevel destroy the
        // previous level object.
        levelManager = LevelManager.Instance;

        playerManager.Init();

        inputManager.gameObject.SetActive(true);
        cameraController.gameObject.SetActive(true);

        GameIsStart = true;
        GameIsEnd = false;

    }
    /// <summary>
    ///  End game processes
    /// </summary>
    public void EndGame()
    {
        GameIsStart = false;
        GameIsEnd = true;
    }


    /// <summary>
    /// Deactive all events
    /// </summary>
    public void Reset()
    {
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;

        Destroy(levelManager.gameObject);
        playerManager.Clear();
        // Rerunning Start disables input and camera again and clears GameIsStart.
        Start();
    }

    /// <summary>
    /// Call this method before, mid and final of game
    /// </summary>
    public void SetPauseGame(bool value)
    {
        if (value)
        {
            UIHelper.Instance.ShowPopUpPauseGame();
            // A time scale of 0 also stalls the coroutines' WaitForSeconds; unpausing does not
            // hide the popup.
            Time.timeScale = 0.0f;
        }
        else
            Time.timeScale = 1.0f;
    }


    /// <summary>
    /// Button Controller
    /// </summary>
    public void PauseBackToMainMenu()//--back to the main menu
    {
        levelManager.SkipLevel();
        Reset();
        UIManager.Instance.BackToMenu();
    }

    /// <summary>
    /// Button Restart Scene--restart the level--
    /// </summary>
    public void ReGameLevel()//--> re- gamelevel>>>
    {
        Reset();
        Init();
        UIManager.Instance.ShowHud();
    }
    /// <summary>
    /// Button Load next level
    /// </summary>
    public void StartNextLevel()
    {
        //destroy current level--->>
        Destroy(levelManager.gameObject);

        // At a chapter's last level, move to the next chapter with index -1 so the increment gives
        // 0. On the last chapter the index is decremented, so the increment replays the final
        // level: with 3 levels, index 2 becomes 1 and then 2 again.
        if (databaseManager.Chapters.currentLevelIndex >= databaseManager.Chapters.Items[databaseManager.Chapters.currentChapterIndex].Levels.Length - 1)
        {
            if (databaseManager.Chapters.currentChapterIndex < databaseManager.Chapters.Items.Length - 1)
            {
                databaseManager.Chapters.currentChapterIndex++;
                databaseManager.Chapters.currentLevelIndex = -1;
            }
            else
                databaseManager.Chapters.currentLevelIndex--;
        }

        databaseManager.Chapters.currentLevelIndex++;

        databaseManager.Chapters.SelectLevel(databaseManager.Chapters.currentLevelIndex);

        UIManager.Instance.ShowHud();

        Init();
    }

    [System.Serializable]
    public struct GameLayarAndTags
    {
        public LayerMask GunLayerWork;
    }
    public enum GameMod { Mission, EndLess, Zombie }
}
