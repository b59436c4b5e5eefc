/*
 * Runs one level: mission, zombie waves, or endless waves. Start prepares the clock, HUD, player
 * position, camera limits and music. StartLevel then waits out the intro cutscene before switching
 * fighting on. Each frame while fighting, SpawnEnemies activates pooled enemies up to the active
 * cap and Clock counts down. Once the dead counter reaches enemiesTarget, mission mode wins, and
 * the other modes end the wave and begin the next after its popup closes. Enemy scripts report
 * deaths, boss and vehicle removal, and shooting slots through the public methods. Win scores star
 * targets and pays rewards. ShowResult copies the run's statistics to the database before the
 * result popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelManager : MonoBehaviour
{
    #region Defination
    /// <summary>
    /// Set in Awake. Enemies and other scripts reach the level through this field.
    /// </summary>
    public static LevelManager Instance;

    /// <summary>
    /// A won tutorial level sets the database's tutorialDone and shows a congratulations popup
    /// before the result popup.
    /// </summary>
    [Separator("Level")]
    public bool TutorialMode;
    /// <summary>
    /// Passed to the HUD in Start to turn the power-up buttons on or off.
    /// </summary>
    public bool PowerUpAllowGrenade = true;
    [SerializeField] CoverPosController firstCover;
    /// <summary>
    /// remainTime is reset to this many seconds at Start and at every new wave. The default 180
    /// shows as "03:00".
    /// </summary>
    [SerializeField] float levelTime = 180;
    /// <summary>
    /// When remainTime first drops to this many seconds or fewer, the HUD warning fires once per
    /// wave.
    /// </summary>
    [SerializeField] float alterTime = 10;
    [SerializeField] Transform cameraLimitRight, cameraLimitLeft, cameraLimitTop, cameraLimitDown;

    [Separator("Enemies")]
    public EnemiesInfo Enemies = new EnemiesInfo();
    /// <summary>
    /// Used by the modes other than mission. An index past the end reuses the last wave, as GetWave
    /// does.
    /// </summary>
    public Wave[] waveEndLess = new Wave[0];
    public Wave[] waveZombie = new Wave[0];

    /// <summary>
    /// Per-run counters that other scripts raise, since the fields are public. Win reads them for
    /// stars, and ShowResult copies them into the saved statistics.
    /// </summary>
    [System.NonSerialized] public Statistics statistics = new Statistics();
    [System.NonSerialized] public List<HealthController> allHealthsList = new List<HealthController>();
    [System.NonSerialized] public float remainTime;
    [System.NonSerialized] public bool endGame;
    /// <summary>
    /// Zero-based. Wave numbers shown in popups and saved are WaveIndex + 1.
    /// </summary>
    [System.NonSerialized] public int WaveIndex;
    [System.NonSerialized] public bool enemyTalkingDialogue;

    const float ShowResultDelay = 3;

    PlayerManager playerManager;
    HUD hud;
    bool fighting, alterTimeShown;
    /// <summary>
    /// enemiesTarget is the number of deaths that ends the level or wave. enemiesToSpawn is the
    /// number of pooled enemies still to bring in. activeEnemies is the number alive now, counted
    /// against maxActiveEnemies.
    /// </summary>
    int enemiesTarget, enemiesToSpawn, activeEnemies;
    float dialogueEndTime;
    /// <summary>
    /// Enemies currently allowed to shoot, capped at maxEnemiesInShooting by
    /// CheckGeneralEnemyCanShoot.
    /// </summary>
    List<EnemeyController> enemiesInShooting = new List<EnemeyController>();
    /// <summary>
    /// Enemies that died and may be reused. SpawnEnemies restarts the AI of those it brings back.
    /// </summary>
    List<EnemeyController> deadEnemies = new List<EnemeyController>();

    bool MissionMode { get { return GameManager.instance.gameMod == GameManager.GameMod.Mission; } }
    bool ZombieMode { get { return GameManager.instance.gameMod == GameManager.GameMod.Zombie; } }
    Wave CurrentWave { get { return GetWave(WaveIndex); } }
    #endregion

    private void Awake()
    {
        Instance = this;
        // Everything starts hidden. Enemies appear through SpawnEnemies, and vehicles only once
        // StartLevel runs.
        foreach (EnemeyController enemy in Enemies.enemies) enemy.gameObject.SetActive(false);
        foreach (EnemyVehicleController vehicle in Enemies.specialEnemies) vehicle.gameObject.SetActive(false);
    }

    void Start()
    {
        playerManager = PlayerManager.Instance;
        hud = HUD.instance;

        remainTime = levelTime;
        // The full time shows during the intro, before Clock starts counting.
        hud.ShowTime(TimeText);
        hud.ActivatePowerUpButtons(PowerUpAllowGrenade);

        playerManager.SetFristPlayerPos(firstCover);
        hud.ControllBtnLeftRight(firstCover);
        CameraController.Instance.SetLimitationPoints(cameraLimitRight, cameraLimitLeft, cameraLimitTop, cameraLimitDown);
        // Mission mode plays the general mission music, zombie mode the zombie music, and any
        // other mode the time-trial track.
        AudioManager.Instance.ChangeMusic(MissionMode ? AudioManager.Instance.Music.GetMissionGeneral : ZombieMode ? AudioManager.Instance.Music.GetZombie : AudioManager.Instance.Music.TimeTrial);

        StartCoroutine(StartLevel());
    }

    void Update()
    {
        // The dialogue flag clears on its own once its time passes, even when fighting is off.
        if (enemyTalkingDialogue && Time.time > dialogueEndTime) enemyTalkingDialogue = false;

        // Nothing spawns or counts before StartLevel, while an end-wave popup is open, or after
        // the level ends.
        if (!fighting || endGame) return;

        SpawnEnemies();
        Clock();

        // endGame is checked again because Clock may have called Lose this frame.
        // AllDeadEnemiesCounter is public and is only reset in this class, never raised here.
        if (!endGame && Enemies.AllDeadEnemiesCounter >= enemiesTarget)
        {
            if (MissionMode) Win();
            else EndWave();
        }
    }

    #region Start And Clock
    IEnumerator StartLevel()
    {
        playerManager.CutscenePlayIntro();
        CutsceneManager intro = CutsceneManager.Instance;
        // The instance is captured once, so the wait ends when that cutscene object is destroyed,
        // since Unity's check treats it as null. If no cutscene exists, there is nothing to wait
        // for.
        yield return new WaitWhile(() => intro);

        playerManager.GameStart(true);

        enemiesToSpawn = MissionMode ? Enemies.enemiesCount : CurrentWave.enemiesCount;
        // Vehicles count toward the target, so 8 enemies and 2 vehicles need 10 deaths. NextWave
        // later sets the target without vehicles.
        enemiesTarget = enemiesToSpawn + Enemies.specialEnemies.Count;
        foreach (EnemyVehicleController vehicle in Enemies.specialEnemies) vehicle.gameObject.SetActive(true);
        fighting = true;
    }

    void Clock()
    {
        // Uses scaled frame time, so a zero time scale stops the clock.
        remainTime -= Time.deltaTime;
        if (!alterTimeShown && remainTime <= alterTime)
        {
            alterTimeShown = true;
            hud.AlterTimeEnd(remainTime);
        }
        if (remainTime <= 0)
        {
            // Clamped to 0 so TimeText never shows a negative time. Lose sets endGame, so the win
            // check in Update is skipped.
            remainTime = 0;
            hud.EndTime();
            Lose();
        }
        hud.ShowTime(TimeText);
    }

    /// <summary>
    /// Whole seconds as minutes and seconds: 125.7 becomes 125 and shows "02:05".
    /// </summary>
    string TimeText { get { return string.Format("{0:00}:{1:00}", (int)remainTime / 60, (int)remainTime % 60); } }
    #endregion

    #region Enemies
    void SpawnEnemies()
    {
        foreach (EnemeyController enemy in Enemies.enemies)
        {
            // A return rather than a continue, so once the spawn budget or the active cap is used
            // up, no more enemies are checked this frame.
            if (enemiesToSpawn <= 0 || activeEnemies >= Enemies.maxActiveEnemies) return;
            // Already active enemies are skipped, and so are enemies whose cover is not ready
            // (lastKilledSpent false). They are retried next frame.
            if (enemy.gameObject.activeSelf || !enemy.CoverPos.lastKilledSpent) continue;

            // Each spawn picks a random entrance path of the enemy's cover and places the enemy at
            // the path's first point.
            enemy.enemyPaths = enemy.CoverPos.GetRandomEntrancePath.pathPoints;
            enemy.transform.position = enemy.enemyPaths[0].position;
            enemy.TargetHealth = playerManager.health;
            if (!MissionMode)
            {
                // Non-mission modes apply the current wave's AI level and zombie speed on every
                // spawn, so reused enemies take on the new wave's values.
                enemy.LevelDifficaultyAI = CurrentWave.AILevel;
                enemy.ZombieMoveSpeed = CurrentWave.zombieSpeed;
            }
            enemy.gameObject.SetActive(true);
            // Remove is true only for an enemy that died earlier, so only reused enemies get
            // ActiveAI. First spawns skip it.
            if (deadEnemies.Remove(enemy)) enemy.ActiveAI();
            enemy.SetEnemyPath();

            enemiesToSpawn--;
            activeEnemies++;
        }
    }

    public void RegisterHealthTerget(HealthController[] healths)
    {
        // A null array is ignored.
        if (healths != null) allHealthsList.AddRange(healths);
    }

    public void BaseEnemyDeadInfos(GameObject enemy)
    {
        deadEnemies.Add(enemy.GetComponent<EnemeyController>());
        // Frees a slot under maxActiveEnemies for the next SpawnEnemies pass.
        activeEnemies--;
    }

    public void RemoveBossEnemyFromList(GameObject enemy)
    {
        // A boss leaves the pool for good, so it never respawns, and its slot is freed.
        Enemies.enemies.Remove(enemy.GetComponent<EnemeyController>());
        activeEnemies--;
    }

    public void RemoveFromSpecialList(GameObject enemy)
    {
        // Vehicles are not counted in activeEnemies. Removing one only stops
        // CheckGrenadeSnapToHeli from seeing it.
        Enemies.specialEnemies.Remove(enemy.GetComponent<EnemyVehicleController>());
    }

    public bool CheckGeneralEnemyCanShoot(EnemeyController enemy)
    {
        // An enemy that already holds a slot keeps it until RemoveFromEnemyShotingList. With a cap
        // of 2, a third enemy gets false until one of them leaves.
        if (enemiesInShooting.Contains(enemy)) return true;
        if (enemiesInShooting.Count >= Enemies.maxEnemiesInShooting) return false;
        enemiesInShooting.Add(enemy);
        return true;
    }

    public void RemoveFromEnemyShotingList(EnemeyController enemy)
    {
        enemiesInShooting.Remove(enemy);
    }

    public void GetDialogueState(float time)
    {
        enemyTalkingDialogue = true;
        // Each call sets the end to now plus time, so a later call can shorten as well as extend
        // the dialogue.
        dialogueEndTime = Time.time + time;
    }

    public void ZombiesIsTrigger(bool value)
    {
        // false is ignored. true ends the level as a loss.
        if (value) Lose();
    }

    public Vector3 CheckGrenadeSnapToHeli(Vector3 target)
    {
        foreach (EnemyVehicleController vehicle in Enemies.specialEnemies)
        {
            Vector3 heli = vehicle.transform.position;
            // Distance is measured on the x and z plane, ignoring height. The first helicopter
            // within grenadeRadius gets the grenade aimed at its position.
            if (vehicle.mode == EnemyVehicleController.Mode.Helicopter && Vector2.Distance(new Vector2(heli.x, heli.z), new Vector2(target.x, target.z)) < DatabaseManager.Instance.powerUp.grenadeRadius)
                return heli;
        }
        return target;
    }
    #endregion

    #region End Game
    void Win()
    {
        // Win is reached only from Update after its endGame check, so it runs once.
        endGame = true;
        GameManager.instance.EndGame();

        DatabaseManager database = DatabaseManager.Instance;
        if (TutorialMode) database.tutorialDone = true;
        DatabaseManager.Chapter chapters = database.Chapters;
        DatabaseManager.Chapter.Item.LevelItems.Star stars = chapters.CurrentLevel.Stars;
        // Read before Reward and Save run.
        bool firstTime = !chapters.CurrentLevel.Done;

        // Stars get 2 for a target met in an earlier run, 1 for one met now, and 0 otherwise. With
        // three targets where the first was met before and the third is met now, the result is
        // {2,0,1}.
        statistics.Stars = new int[stars.targets.Length];
        for (int i = 0; i < stars.targets.Length; i++)
        {
            if (stars.targets[i].done)
                statistics.Stars[i] = 2;
            else if (StarTargetDone(stars.targets[i]))
            {
                stars.SetTargetDone(i);
                // HUD quests are indexed one below the targets, so target 0 has no quest entry.
                if (i > 0) hud.missionQuests.Done(i - 1);
                statistics.Stars[i] = 1;
            }
        }
        // The reward is computed from firstTime before Reward applies it, so the result popup
        // shows what was paid.
        statistics.RewardCoin = chapters.GetNewRewardCount(firstTime);
        chapters.Reward(firstTime);
        chapters.Save();

        playerManager.EndGameWin();
        playerManager.CutscenePlayWin();
        StartCoroutine(ShowResult(true));
    }

    bool StarTargetDone(DatabaseManager.Chapter.Item.LevelItems.Star.Target target)
    {
        DatabaseManager database = DatabaseManager.Instance;
        // The threshold that most cases compare against. The KillAll and DoNotUse cases that check
        // counts ignore it.
        int value = target.starTarget;
        switch (target.starType)
        {
            case DatabaseManager.Chapter.StarTarget.Done: return true;
            case DatabaseManager.Chapter.StarTarget.TimeRemain: return remainTime >= value;
            case DatabaseManager.Chapter.StarTarget.Health: return playerManager.health.Health >= value;
            case DatabaseManager.Chapter.StarTarget.Headshot: return statistics.Headshot >= value;
            case DatabaseManager.Chapter.StarTarget.HandGunKill: return statistics.HandGunKill >= value;
            case DatabaseManager.Chapter.StarTarget.MachineGunKill: return statistics.MachineGunKill >= value;
            case DatabaseManager.Chapter.StarTarget.GrenadeKill: return statistics.GrenadeKill >= value;
            case DatabaseManager.Chapter.StarTarget.DestroyObstacle: return statistics.DestroyedObstacles >= value;
            // Compares against enemiesTarget, which in a mission includes the vehicles.
            case DatabaseManager.Chapter.StarTarget.KillAllByHandgun: return statistics.HandGunKill >= enemiesTarget;
            case DatabaseManager.Chapter.StarTarget.KillAllByMachinegun: return statistics.MachineGunKill >= enemiesTarget;
            case DatabaseManager.Chapter.StarTarget.HeadshotWithHandgun: return statistics.HeadshotHandGun >= value;
            case DatabaseManager.Chapter.StarTarget.HeadshotWithMachinegun: return statistics.HeadshotMachineGun >= value;
            // CorrectShooting is a 0 to 1 ratio, scaled here to a percentage. 45 hits from 60
            // shots gives 0.75, so 75, which meets a value of 70.
            case DatabaseManager.Chapter.StarTarget.AccuracyShooting: return statistics.CorrectShooting * 100 >= value;
            case DatabaseManager.Chapter.StarTarget.UseXGrenade: return statistics.UseXGrenade >= value;
            case DatabaseManager.Chapter.StarTarget.UseXArtillary: return statistics.UseXArtillary >= value;
            case DatabaseManager.Chapter.StarTarget.DoNotUseMachinegun: return statistics.MachinegunShooting == 0;
            case DatabaseManager.Chapter.StarTarget.DoNotUseSpecialPerk: return !database.perk.UsedSpecialPerk(value);
            case DatabaseManager.Chapter.StarTarget.DoNotUseGreanade: return statistics.UseXGrenade == 0;
            case DatabaseManager.Chapter.StarTarget.DoNotUseArtillary: return statistics.UseXArtillary == 0;
            case DatabaseManager.Chapter.StarTarget.UseSpecificHandgun: return database.HandGunsProfile.Index == value;
            case DatabaseManager.Chapter.StarTarget.UseSpecificMachinegun: return database.MachinGunsProfile.Index == value;
            case DatabaseManager.Chapter.StarTarget.UseSpecificPerk: return database.perk.UsedSpecialPerk(value);
            case DatabaseManager.Chapter.StarTarget.UseSpecificCharacter: return database.CharactersProfile.Index == value;
            // The +1 counts this run, so two earlier finishes meet a target of 3.
            case DatabaseManager.Chapter.StarTarget.FinishedLevelForXTime: return database.Chapters.CurrentLevel.FinishedRound + 1 >= value;
            // A star type not listed here is never met.
            default: return false;
        }
    }

    void Lose()
    {
        // Clock, PlayerDead and ZombiesIsTrigger can all call Lose, and this guard lets only the
        // first one through.
        if (endGame) return;
        endGame = true;
        GameManager.instance.EndGame();
        playerManager.EndGameLose();
        StartCoroutine(ShowResult(false));
    }

    public void PlayerDead()
    {
        Lose();
    }

    public void SkipLevel()
    {
        // Ends the level without statistics, rewards or a result popup.
        endGame = true;
        GameManager.instance.EndGame();
        playerManager.GameStart(false);
    }

    IEnumerator ShowResult(bool win)
    {
        // Stops the alarm that the end-time warning may have started.
        if (AudioManager.Instance.SFX.AlarmEndTimeIsPlaying) AudioManager.Instance.SFX.AlarmEndTime.Stop();
        DatabaseManager.Statistics record = DatabaseManager.Instance.statistics;
        // The statistics are stored and saved before the delay, so they are kept whatever happens
        // during the wait.
        record.SetVariables("HandGunKill", statistics.HandGunKill);
        record.SetVariables("MachineGunKill", statistics.MachineGunKill);
        record.SetVariables("GrenadeKill", statistics.GrenadeKill);
        record.SetVariables("DestroyedObstacles", statistics.DestroyedObstacles);
        record.SetVariables("MachinegunShooting", statistics.MachinegunShooting);
        record.SetVariables("MachinegunCorrectShooting", statistics.MachinegunCorrectShooting);
        record.SetVariables("HandgunShooting", statistics.HandgunShooting);
        record.SetVariables("HandgunCorrectShooting", statistics.HandgunCorrectShooting);
        record.SetVariables("Headshot", statistics.Headshot);
        record.SetVariables("HeadshotHandGun", statistics.HeadshotHandGun);
        record.SetVariables("HeadshotMachineGun", statistics.HeadshotMachineGun);
        record.SetVariables("UseXGrenade", statistics.UseXGrenade);
        record.SetVariables("UseXArtillary", statistics.UseXArtillary);
        record.Save();

        // ShowResultDelay is counted in scaled seconds, 3 here.
        yield return new WaitForSeconds(ShowResultDelay);
        if (win && TutorialMode)
        {
            UIHelper.Instance.ShowPopTutorialCongrats();
            // The result popup waits until the tutorial popup is closed.
            yield return new WaitWhile(() => PopUpController.show);
        }
        PopUpStatistics.Instance.ShowStatisticsResult(win, MissionMode);
    }
    #endregion

    #region Waves
    Wave GetWave(int index)
    {
        Wave[] waves = ZombieMode ? waveZombie : waveEndLess;
        // The index is clamped to the last wave, so with 3 waves index 5 gives waves[2]. The
        // mode's array needs at least one wave.
        return waves[Mathf.Min(index, waves.Length - 1)];
    }

    void EndWave()
    {
        // Stops spawning and the clock until NextWave runs after the popup.
        fighting = false;
        DatabaseManager.Chapter chapters = DatabaseManager.Instance.Chapters;
        int reward = ZombieMode ? chapters.CurrentChapter.zombie.reward : chapters.CurrentChapter.endLess.reward;
        // The reward is added to both the run's total and the player's coins. The saved wave
        // number is the count of waves now finished.
        statistics.RewardCoin += reward;
        DatabaseManager.Instance.CurrencyProfile.Coin.AddValue(reward);
        if (ZombieMode) chapters.SaveZomvieWave(WaveIndex + 1);
        else chapters.SaveWave(WaveIndex + 1);

        // The popup shows the next wave's enemy count, which GetWave clamps the same way.
        UIHelper.Instance.ShowPopUpEndWave(WaveIndex + 1, GetWave(WaveIndex + 1).enemiesCount, reward);
        StartCoroutine(WaitEndWavePopUp());
    }

    IEnumerator WaitEndWavePopUp()
    {
        yield return new WaitWhile(() => PopUpController.show);
        NextWave();
    }

    public void NextWave()
    {
        WaveIndex++;
        Enemies.AllDeadEnemiesCounter = 0;
        // Later waves count only pooled enemies, not vehicles, with the dead counter reset to
        // zero.
        enemiesTarget = enemiesToSpawn = CurrentWave.enemiesCount;
        // Each wave gets the full time and a new end-time warning.
        remainTime = levelTime;
        alterTimeShown = false;
        hud.EndLessStartAgain();
        fighting = true;
    }
    #endregion

    [System.Serializable]
    public class EnemiesInfo
    {
        public List<EnemeyController> enemies = new List<EnemeyController>();
        public List<EnemyVehicleController> specialEnemies = new List<EnemyVehicleController>();
        public int enemiesCount;
        public int maxActiveEnemies = 3;
        public int maxEnemiesInShooting = 2;
        /// <summary>
        /// Not serialized, so every level starts at 0.
        /// </summary>
        [System.NonSerialized] public int AllDeadEnemiesCounter;
    }

    [System.Serializable]
    public struct Wave
    {
        public int enemiesCount;
        public int AILevel;
        public float zombieSpeed;
    }

    public class Statistics
    {
        public int[] Stars = new int[0];
        public int Headshot, HeadshotHandGun, HeadshotMachineGun;
        public int HandGunKill, MachineGunKill, GrenadeKill, DestroyedObstacles;
        public int HandgunShooting, MachinegunShooting, HandgunCorrectShooting, MachinegunCorrectShooting;
        public int UseXGrenade, UseXArtillary;
        public int RewardCoin;

        public float CorrectShooting
        {
            get
            {
                int shooting = HandgunShooting + MachinegunShooting;
                // Hits divided by shots across both guns, and 0 when there are no shots, so no
                // division by zero happens.
                return shooting == 0 ? 0 : (float)(HandgunCorrectShooting + MachinegunCorrectShooting) / shooting;
            }
        }
    }
}
