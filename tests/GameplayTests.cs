/*
 * Gameplay tests that play the game through text commands given to Run ("tap Class.Method args",
 * "click Name", "axis x y", "wait N"). They wait with Until for a condition, then check the level,
 * the player and the saved data through their singletons and the rendered Screen text. Play is the
 * usual start: it writes saved PlayerPrefs, restarts, runs the case's setUp, then goes from a map
 * page through the armory into the level. A case that edits loaded prefabs or data does it in
 * setUp, which runs after Restart and before the level starts.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class GameplayTests : SceneTest
{
    /// <summary>
    /// Fire and StopFire pass true and false to PlayerManager.Shoot, so shooting goes on through
    /// every wait between them. Ok taps the popup's confirm button.
    /// </summary>
    const string Ok = "tap PopUpController.Ok", Fire = "tap PlayerManager.Shoot true", StopFire = "tap PlayerManager.Shoot false";

    /// <summary>
    /// Expression-bodied, so each read gives the current instance, even after Restart or a new
    /// level replaces it.
    /// </summary>
    static LevelManager Level => LevelManager.Instance;
    static PlayerManager Player => PlayerManager.Instance;
    static DatabaseManager Data => DatabaseManager.Instance;

    /// <summary>
    /// Screen is read once. Each part only has to appear somewhere in it, in any order.
    /// </summary>
    static void Shows(params string[] parts)
    {
        string screen = Screen;
        foreach (string part in parts)
            Assert.Contains(part, screen);
    }

    /// <summary>
    /// An instance field, so each fact starts with the no-op. It runs after Restart, so its changes
    /// to freshly loaded data or cached prefabs are in place when the level is built.
    /// </summary>
    System.Action setUp = () => { }; // what a case sets in the loaded data before its level starts

    // A returning player (a new one gets the tutorial first) opens the map of a mode and plays its level.
    void Play(string map = "tap UIManager.OpenPageMapMisson", params (string key, int value)[] saved)
    {
        // The keys are written before Restart so that the restarted game reads them as a returning
        // player's progress.
        foreach (var (key, value) in saved)
            PlayerPrefs.SetInt(key, value);
        Restart();
        setUp();
        // The closing wait lets the level's start finish;
        // ALevelStartsAtTheFirstCoverWithTheChosenGear sees Player.StartGame only after such a
        // wait.
        Run(map, "tap UIManager.OpenPageArmory", "tap UIManager.BtnStartGame", "wait 2");
    }

    // Level 1 of the first chapter, shot clear from its first cover: its enemies step out in the sights.
    void WinFirstLevel()
    {
        Play();
        Run(Fire);
        // Until's false is asserted, so a level that never ends fails here rather than in a later
        // step.
        Assert.True(Until(() => Level.endGame, 40));
        // Shooting is stopped first; the wait and the two Ok taps lead to the end-of-level screen
        // whose BtnNextLevel and BtnReGame later cases click.
        Run(StopFire, "wait 8", Ok, Ok);
    }

    [Fact]
    public void ALevelStartsAtTheFirstCoverWithTheChosenGear()
    {
        Restart();
        Data.perk.item[3].Power = 50; // a magazine perk below a double
        // The perk is changed before it is chosen; Answer true confirms the choice, and the HUD's
        // bullet count and the Uzi's MagazineSize of 15 then reflect it.
        Run("tap UIManager.OpenPerkPage", "tap Menu_Perk.BtnSelectPerk 3", "tap PopUpController.Answer true",
            "tap UIManager.OpenPageMapMisson", "tap Menu_Map.SelectLevel 0", "tap UIManager.OpenPageArmory", "tap UIManager.BtnStartGame");
        Shows("page: HUD", "HUD/TxtAllBullets: 240", "HUD/TxtTimer: 02:30", "HUD/levelTitle: Docks");
        Assert.Equal("C1_L1(Clone)", Level.name);
        // The player stands exactly on the level's PlayerCover1 point, not merely near it.
        Assert.Equal(Level.transform.Find("PlayerCover1").position, Player.transform.position);
        Assert.Equal("Soldier(Clone)", Player.controller.CharacterObject.name);
        Assert.Equal(("Colt(Clone)", "Uzi(Clone)"), (Player.Gun.name, Player.MachineGun.name));
        Assert.Equal(15, Player.MachineGun.MagazineSize);
        Run("wait 2");
        Assert.True(Player.StartGame && CameraController.Instance.gameObject.activeSelf);
        // A prefix check: after the wait the timer has dropped from 02:30 into the 02:2x range, so
        // the countdown has begun.
        Shows("HUD/TxtTimer: 02:2");
    }

    [Fact]
    public void ShotsInTheSightsHurtKillAndAreCounted()
    {
        Play();
        // The handgun is taken first, since HandGunKill is counted afterwards; the short vertical
        // axis nudge for 0.3 s moves the aim while firing goes on, and Headshot must reach 1.
        Run("tap PlayerManager.ChangeGun", "wait 1", Fire, "wait 1.5", "axis 0 0.085", "wait 0.3", "axis 0 0", "wait 3");
        Assert.Contains(Level.Enemies.enemies, e => e.gameObject.activeSelf && e.GetComponent<HealthController>().Health < 100);
        Run("wait 10");
        Assert.True(Level.statistics.HandGunKill >= 1 && Level.Enemies.AllDeadEnemiesCounter >= 1);
        Assert.True(Level.statistics.Headshot >= 1);
        // The Colt holds 64 bullets in all at the start (see the check after ChangeGun below), so
        // any smaller count means it fired.
        Assert.True(Player.Gun.AllBullets < 64);
        Shows("HUD/TxtAllBullets: " + Player.Gun.AllBullets);
    }

    [Fact]
    public void ReloadRefillsTheMagazineTheOtherGunIsTakenAndCoversChange()
    {
        Play();
        Run(Fire, "wait 1", StopFire);
        GunController uzi = Player.currentGun;
        int all = uzi.AllBullets;
        Assert.True(uzi.CurrentBullets < uzi.MagazineSize);
        Run("tap PlayerManager.Reload");
        // While reloading the shoot button is not interactable, so the Fire and StopFire taps that
        // follow must spend nothing.
        Assert.False(HUD.instance.ShootBtn.interactable);
        Run(Fire, StopFire);
        // After the reload the magazine is full and AllBullets still equals the value read before
        // Reload.
        Assert.Equal((uzi.MagazineSize, all), (uzi.CurrentBullets, uzi.AllBullets));

        Run("tap PlayerManager.ChangeGun", "wait 1");
        Assert.Same(Player.Gun, Player.currentGun);
        Shows("HUD/TxtAllBullets: 64");
        Run("tap PlayerManager.CoverInOut", "wait 1");
        Assert.Equal(PlayerManager.PlayerState.InCover, Player.PlayerStateCurrent);
        CoverPosController first = Player.coverCurrent;
        // With false the player keeps the first cover; with true, after the wait, the player moves
        // to that cover's RightCoverPos and stands on its position.
        Run("tap PlayerManager.ChangeCover false");
        Assert.Same(first, Player.coverCurrent);
        Run("tap PlayerManager.ChangeCover true", "wait 2");
        Assert.Same(first.RightCoverPos, Player.coverCurrent);
        Assert.Equal(first.RightCoverPos.transform.position, Player.transform.position);
    }

    [Fact]
    public void AGrenadeHurtsWhereItLandsAndAKitHeals()
    {
        Play();
        // Grenade aimed with an upward axis for half a second, then dropped; it must kill two,
        // leave two in stock, disable the button and remove the count from the HUD.
        Run("wait 2", "tap PlayerManager.GrenadePreapare", "axis 0 0.3", "wait 0.5", "axis 0 0", "tap PlayerManager.GrenadeDrop", "wait 2");
        Assert.Equal(2, Level.statistics.GrenadeKill);
        Assert.Equal(2, Data.powerUp.items[0].Repository);
        Assert.False(HUD.instance.GrenadeBtn.interactable);
        Assert.DoesNotContain("HUD/GrenadeCount", Screen);

        Assert.True(Until(() => Player.health.Health < 100, 30));
        float hurt = Player.health.Health;
        // Called directly rather than through Run, so no frame passes and no enemy shot lands
        // before the check below.
        Assert.True(Player.UseHealthKit()); // the kit's button, read before the enemies' next shots
        // Healing is capped: with Health 70 and a kit power of 50, the expected value is
        // Mathf.Min(100, 120) = 100.
        Assert.Equal(Mathf.Min(100, hurt + Data.powerUp.healthKitPower), Player.health.Health);
        Assert.Equal(2, Data.powerUp.items[1].Repository);

        int bullets = Player.currentGun.AllBullets;
        // A cancelled grenade is not spent (the stock stays 2), and firing right after it works
        // and shows the gun pointer.
        Run("wait 2", "tap PlayerManager.GrenadePreapare", "tap PlayerManager.GrenadeCancel", Fire, "wait 0.5");
        Assert.True(Player.currentGun.AllBullets < bullets && HUD.instance.GunPointer.activeSelf);
        Assert.Equal(2, Data.powerUp.items[0].Repository);
    }

    [Fact]
    public void EnemiesTakeCoverShootAndThrowGrenades()
    {
        WinFirstLevel();
        Run("click BtnNextLevel");
        EnemeyController boss = Level.Enemies.enemies.First(e => e.EnemyType == EnemeyController.Type.boss);
        // The boss must first reach its cover, then step out to that cover's ShootingPoint, within
        // half a unit each time.
        Assert.True(Until(() => Vector3.Distance(boss.transform.position, boss.CoverPos.transform.position) < 0.5f, 10));
        Assert.True(Until(() => boss.OutCover && Vector3.Distance(boss.transform.position, boss.CoverPos.ShootingPoint.position) < 0.5f, 10));
        Assert.True(Until(() => Player.health.Health < 100, 10));
        Assert.True(Until(() => HUD.instance.grenadEnemyIcon.activeSelf, 20));
        Assert.True(Until(() => Player.health.Health <= 50, 10));
        Assert.True(Until(() => Player.health.Health < 30, 20));
        Animator alarm = HUD.instance.HealthKitBtn.GetComponentInChildren<Animator>();
        // Below 30 health the slider shows the player's health out of 100, and the kit button's
        // Animator has last entered "Alarm"; after the kit it has gone back to "Blank".
        Assert.Equal((Player.health.Health, 100f, "Alarm"), (HUD.instance.HealthSlider.value, HUD.instance.HealthSlider.maxValue, alarm.LastState()));
        Run("tap PlayerManager.UseHealthKit");
        Assert.Equal((Player.health.Health, "Blank"), (HUD.instance.HealthSlider.value, alarm.LastState()));
    }

    [Fact]
    public void AnEnemysShotFromTheSideShowsItsPointer()
    {
        Play();
        Run("axis 1 0", "wait 0.5", "axis 0 0"); // the view turned right: Docks' enemies fire from its left
        HUD.EnemyShootDirection.Pointer left = HUD.instance.enemyShootDirection.Left;
        Assert.True(Until(() => left.Showing, 30));
        // The left pointer's z rotation must lie between 30 and 70 degrees.
        Assert.InRange(left.root.localEulerAngles.z, 30, 70);
        Assert.True(left.ImageHit.GetComponent<Animator>().GetBool("Restart") || left.ImageMiss.GetComponent<Animator>().GetBool("Restart"));
    }

    [Fact]
    public void TheCarInLighthouseShootsThePlayer()
    {
        // Resources caches each loaded prefab, so this edit of the cached C1_L3 changes the car
        // that the level start then uses.
        setUp = () => Resources.Load<GameObject>("Levels/C1_L3").GetComponentInChildren<EnemyVehicleController>(true).MinMaxShootingTime = new Vector2(); // its AI level gives its bursts
        // The first two levels' star keys are saved, so the mission map opens the third level,
        // Lighthouse.
        Play("tap UIManager.OpenPageMapMisson", ("C1_L1_Star", 111), ("C1_L2_Star", 11));
        Shows("HUD/levelTitle: Lighthouse");
        EnemyVehicleController car = Level.Enemies.specialEnemies.Single();
        Assert.True(Until(() => car.TargetHealth == Player.health, 30));
        Assert.True(Player.health.Health < 100);
    }

    [Fact]
    public void AnEndlessEnemyLeftAtLevelZeroTakesTheWavesLevelForBothItsGuns()
    {
        EnemeyController prefab = null;
        setUp = () =>
        {
            prefab = Resources.Load<GameObject>("Levels/C1_Endless").GetComponentInChildren<EnemeyController>(true);
            // AILevel is not public, so reflection writes the 0 that the wave's AI level must then
            // replace.
            typeof(EnemeyController).GetField("AILevel", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(prefab, 0);
            prefab.SecondaryGun = new EnemeyController.Gun { GunPrefabs = new[] { Resources.Load<GameObject>("Guns/AK47") } };
        };
        Play("tap UIManager.OpenPageMapEndLess", ("C1_L1_Star", 111), ("C1_L2_Star", 11));
        EnemeyController enemy = Level.Enemies.enemies.Single(e => e.name == prefab.name);
        // Worked out with level 2, the expected rates are 2 − 2/6.5 ≈ 1.69 for the Colt and 0.5 −
        // 2/25 = 0.42 for the AK47.
        Assert.Equal((2 - 2 / 6.5f, 0.5f - 2 / 25f), (enemy.MainGun.ShootRate, enemy.SecondaryGun.ShootRate)); // wave 1's AI level 2: its Colt, its AK47
    }

    [Fact]
    public void AllEnemiesDeadWinsAndIsSavedDeathLoses()
    {
        WinFirstLevel();
        Shows("PopUpStatistics/Root/Header: Mission complete!", "Stars/Star3/Desc: Headshots: 1", "RewardCoin/Result: 400",
            "BtnNextLevel/Text: Next level", "HUD/MissionQuests/Star1/Checked: Done");
        Assert.DoesNotContain("Star2/Checked", Screen);
        Assert.Equal(new[] { 1, 1, 0 }, Level.statistics.Stars);
        Restart();
        // The 400 reward is added to the 500 coins a new profile has here (see the wave case's
        // 1000 after a 500 reward), giving 900; the two stars are the 1 + 1 of Stars.
        Shows("Menu_Header/TxtCoin: 900", "Menu_Header/TxtStar: 2");
        Run("tap UIManager.OpenPageMapMisson");
        Shows("Menu_Map/textLevelDescriptions: Warehouse");

        Run("tap UIManager.OpenPageArmory", "tap UIManager.BtnStartGame");
        // Nothing is fired in Warehouse, so the enemies must kill the player; a lost level pays 0
        // and offers no next level.
        Assert.True(Until(() => Player.Dead, 60));
        Run("wait 8");
        Shows("PopUpStatistics/Root/Header: Mission failed", "RewardCoin/Result: 0");
        Assert.DoesNotContain("BtnNextLevel", Screen);
    }

    [Fact]
    public void TheTutorialsWinCongratulatesOnce()
    {
        // No Play and no Restart, so the game stays a new player's and the tutorial level,
        // Training, is what starts.
        Run("tap UIManager.OpenPageMapMisson", "tap UIManager.OpenPageArmory", "tap UIManager.BtnStartGame", "wait 2", Fire);
        Assert.True(Until(() => Level.endGame, 40));
        Run(StopFire, "wait 4");
        Shows("HUD/levelTitle: Training", "popup: Well done, you are ready!");
        Run(Ok, "wait 8", Ok, Ok, "wait 1", "click BtnReGame", "wait 2", Fire);
        Assert.True(Until(() => Level.endGame, 40));
        Run(StopFire, "wait 4");
        // The replay through BtnReGame wins again, but the congratulation popup does not come
        // back.
        Assert.DoesNotContain("Well done", Screen);
    }

    [Fact]
    public void AWaveEndsWithItsPopupAndTheNextOneComes()
    {
        Play("tap UIManager.OpenPageMapEndLess", ("C1_L1_Star", 111), ("C1_L2_Star", 11));
        Run(Fire);
        Assert.True(Until(() => PopUpController.isOpen, 40));
        Run(StopFire);
        Shows("popup: Wave 1 is done! The next wave has 4 enemies. Reward: 500 coins");
        // 500 coins at the start plus the wave's 500 reward.
        Assert.Equal(1000, Data.CurrencyProfile.Coin.Value);
        Run(Ok, "wait 5");
        // WaveIndex counts from 0, so 1 is the second wave.
        Assert.Equal(1, Level.WaveIndex);
        Assert.Contains(Level.Enemies.enemies, e => e.gameObject.activeSelf && !e.dead);
        Shows("HUD/TxtTimer: 01:2");
    }

    [Fact]
    public void PauseStopsTimeResumesAndLeavesToTheMenu()
    {
        Play();
        Run("tap InputManager.BtnPauseGame");
        Shows("popup: Paused. Back to the menu?");
        float left = Level.remainTime;
        Run("wait 3");
        // While paused the remaining time does not move at all; after Answer false it runs again.
        Assert.Equal(left, Level.remainTime);
        Run("tap PopUpController.Answer false", "wait 1");
        Assert.True(Level.remainTime < left);
        Run("tap InputManager.BtnPauseGame", "tap PopUpController.Answer true");
        Shows("page: Menu_Main");
        // Leaving to the menu destroys the level, which Unity's object test then sees as false,
        // and sets timeScale back to 1.
        Assert.False(Level);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void ARepeatedWinKeepsItsStarsAndPaysATenth()
    {
        WinFirstLevel();
        Run("click BtnReGame", "wait 2", Fire);
        Assert.True(Until(() => Level.endGame, 40));
        Assert.Equal(new[] { 2, 2, 0 }, Level.statistics.Stars);
        Assert.Equal(30, Level.statistics.RewardCoin);
        // 930 is the 900 kept from the first win plus this run's 30.
        Assert.Equal(930, Data.CurrencyProfile.Coin.Value);
    }

    [Fact]
    public void TheBestWaveIsKept()
    {
        Play("tap UIManager.OpenPageMapZombie", ("C1_L1_Star", 1));
        Run(Fire);
        Assert.True(Until(() => PopUpController.isOpen, 40));
        Run(Ok);
        Assert.True(Until(() => Level.endGame, 90));
        Run("wait 8");
        Shows("PopUpStatistics/Root/Header: Mission failed", "WaveNum/Result: 2");
        // The first run ends at wave 2 and stores 1 under KEYZombie0; the later run ends at wave 1
        // and leaves that 1 in place, both before and after Restart.
        Assert.Equal(1, PlayerPrefs.GetInt("KEYZombie0"));
        Run("click BtnReGame");
        Assert.True(Until(() => Level.endGame, 60));
        Run("wait 8");
        Shows("WaveNum/Result: 1");
        Restart();
        Assert.Equal(1, PlayerPrefs.GetInt("KEYZombie0"));
    }
}
