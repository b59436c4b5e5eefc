/*
 * Covers in-level and engine-facing behaviour: tutorial hints, unlock popups, cutscenes and camera
 * state, music and sound sources, the menu backdrop, tweens, explosion damage, small scene
 * behaviours and the sample gun shop. Level tests follow the menu path to start a level, then
 * shoot, take cover or wait, and read the managers' singletons. Object tests place objects with
 * SceneHelper.Add, call SceneHelper.Load, and then move time with Frames so that components run
 * without commands.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class OtherTests : SceneTest
{
    const string Ok = "tap PopUpController.Ok", Fire = "tap PlayerManager.Shoot true", StopFire = "tap PlayerManager.Shoot false";
    /// <summary>
    /// The menu path that starts the first level: open the map, open the armory, then start.
    /// </summary>
    static readonly string[] StartLevel = { "tap UIManager.OpenPageMapMisson", "tap UIManager.OpenPageArmory", "tap UIManager.BtnStartGame" };

    [Fact]
    public void ATutorialHintShowsOnAPageAndClosesOnItsButton()
    {
        Run("tap UIManager.OpenPerkPage");
        Assert.Contains("Hint/Text: Buy a vest: it keeps you alive in cover.", Screen);
        Run("click Hint/Close");
        // Closing the first perk hint shows the second one, and closing that leaves no hint.
        Assert.Contains("Hint/Text: Buy the double magazine: more bullets before each reload.", Screen);
        Run("click Hint/Close");
        Assert.DoesNotContain("Hint/Text", Screen);
    }

    [Fact]
    public void AHintShowsFromItsNthCallForItsRepetitionsAndToNewUsersOnlyWhereMarked()
    {
        // The power-up page is opened four times, going back to the main menu in between. The hint
        // must appear on the second and third openings only.
        bool[] shown = new bool[4];
        for (int i = 0; i < shown.Length; i++)
        {
            Run("tap UIManager.OpenPowerupPage");
            // The assignment records whether the hint showed, and a shown hint is closed so the
            // next round starts clear.
            if (shown[i] = Screen.Contains("Hint/Text: Take power-ups"))
                Run("click Hint/Close");
            Run("tap UIManager.OpenPageMainMenu");
        }
        Assert.Equal(new[] { false, true, true, false }, shown);
        Restart();
        // After a restart the perk page shows no hint.
        Run("tap UIManager.OpenPerkPage");
        Assert.DoesNotContain("Hint/Text", Screen);
    }

    [Fact]
    public void ItemsTheNewStarsUnlockAreAnnouncedOneEach()
    {
        Restart();
        Run(StartLevel);
        // Firing for 30 seconds ends the first level. Each item unlocked by the new stars gets its
        // own popup, one after another.
        Run("wait 2", Fire, "wait 30", StopFire);
        Assert.Contains("popup: New Hand gun unlocked: Deagle", Screen);
        Run(Ok);
        Assert.Contains("popup: New Perks unlocked: Medium Vest", Screen);
        Run(Ok);
        Assert.DoesNotContain("popup:", Screen);
        // Replaying the same level earns nothing new, so no popup follows.
        Run("click BtnReGame", "wait 2", Fire, "wait 30", StopFire);
        Assert.DoesNotContain("popup:", Screen);
    }

    // Waits for the level's end and returns the scene that then holds the camera.
    static CutsceneManager EndScene()
    {
        // Waits at most 800 × 0.25 = 200 seconds for the level to end, then requires the
        // cutscene's own camera to be the controller's cutscene camera.
        for (int i = 0; i < 800 && !LevelManager.Instance.endGame; i++)
            Run("wait 0.25");
        Assert.Same(CutsceneManager.Instance.GetComponentInChildren<Camera>(true), CameraController.Instance.cutsceneCamera);
        Assert.Equal(CameraController.CameState.Cutscene, CameraController.Instance.state);
        return CutsceneManager.Instance;
    }

    [Fact]
    public void IntroAndWinScenesTakeTheCameraAndEnd()
    {
        Restart();
        Run(StartLevel);
        Assert.Equal(CutsceneManager.Type.Intro, CutsceneManager.Instance.cutsceneType);
        Assert.Same(CutsceneManager.Instance.GetComponentInChildren<Camera>(true), CameraController.Instance.cutsceneCamera);
        Run("wait 1");
        // The Unity object test is false once the intro cutscene has been destroyed, and control
        // goes back to the looking camera.
        Assert.False(CutsceneManager.Instance);
        Assert.Equal(CameraController.CameState.Looking, CameraController.Instance.state);
        Run(Fire);
        Assert.Equal(CutsceneManager.Type.Win, EndScene().cutsceneType);
        Run("wait 3");
        Assert.False(CutsceneManager.Instance);
    }

    [Fact]
    public void TimeOutPlaysTheFailSceneAndDeathTheDeadOneWhichStays()
    {
        // With this star value, level 0 can be chosen again. Staying in cover until the time is up
        // ends it with the fail scene.
        PlayerPrefs.SetInt("C1_L1_Star", 11);
        Restart();
        Run("tap UIManager.OpenPageMapMisson", "tap Menu_Map.SelectLevel 0", "tap UIManager.OpenPageArmory", "tap UIManager.BtnStartGame");
        Run("wait 1", "tap PlayerManager.CoverInOut");
        Assert.Equal(CutsceneManager.Type.Fail, EndScene().cutsceneType);
        Run("click BtnMainMenu");
        // The next start via the main path ends with the player's death. That scene is still
        // present after 3 seconds, parented under the level.
        Run(StartLevel);
        Assert.Equal(CutsceneManager.Type.Dead, EndScene().cutsceneType);
        Run("wait 3");
        Assert.Same(LevelManager.Instance.transform, CutsceneManager.Instance.transform.parent);
    }

    /// <summary>
    /// Names of the music clips playing on music sources, joined by commas with duplicates removed.
    /// </summary>
    static string Music => string.Join(",", AudioManager.Instance.GetComponentsInChildren<AudioSource>().Where(a => a.name == "AS_Music" && a.isPlaying).Select(a => a.clip.name).Distinct());

    [Fact]
    public void MusicFollowsTheMenuTheLevelItsEndAndTheMixerTheSettings()
    {
        Run("tap UIManager.OpenSettingPage", "slide sliderMusic 0.5", "tap UIManager.BackPage");
        // Exactly one child source is not a music source.
        Assert.Single(AudioManager.Instance.GetComponentsInChildren<AudioSource>(), a => a.name != "AS_Music");
        Restart();
        // After the restart, the saved music slider of 0.5 must set the mixer's music level to
        // −15.
        Assert.True(AudioManager.Instance.audioMixer.GetFloat("MusicVol", out float volume) && volume == -15);
        Assert.Equal("Music_MainMenu", Music);
        Run(StartLevel);
        Run("wait 3");
        Assert.Equal("Music_Mission", Music);
        Run(Fire, "wait 30", StopFire);
        Assert.Equal("Music_Win", Music);
        // The two Ok taps close the unlock popups that follow the win, before going back to the
        // main menu.
        Run(Ok, Ok, "click BtnMainMenu", "wait 3");
        Assert.Equal("Music_MainMenu", Music);
        Run("tap UIManager.OpenPageMapMisson", "tap Menu_Map.SelectLevel 0", "tap UIManager.OpenPageArmory", "tap UIManager.BtnStartGame", "wait 1", "tap PlayerManager.CoverInOut");
        // Waits up to 150 polls for five seconds or less to remain. The end-time alarm must be
        // playing then and must stop once the fail music takes over.
        Assert.True(Until(() => LevelManager.Instance.remainTime <= 5, 150));
        Assert.True(AudioManager.Instance.SFX.AlarmEndTimeIsPlaying);
        Run("wait 12");
        Assert.False(AudioManager.Instance.SFX.AlarmEndTimeIsPlaying);
        Assert.Equal("Music_Fail", Music);
    }

    /// <summary>
    /// Single throws unless exactly one music source is playing.
    /// </summary>
    static AudioSource MusicSource => AudioManager.Instance.GetComponentsInChildren<AudioSource>().Single(a => a.name == "AS_Music" && a.isPlaying);

    [Fact]
    public void MusicKeepsItsOwnVolumeIsDuckedAndPlaysOnAfterTheOtherSoundsStop()
    {
        AudioManager audio = AudioManager.Instance;
        audio.SFX.PlayAlarmEndTime();
        audio.VolumeSFX = 0.8f;
        audio.VolumeMusic = 0.5f;
        // Stopping all loops ends the alarm but keeps the music at its own volume of 0.5, not the
        // effects volume of 0.8.
        audio.StopAllLoop(true);
        Assert.False(audio.SFX.AlarmEndTimeIsPlaying);
        Assert.Equal(0.5f, MusicSource.volume);
        audio.ChangeVolumeMusic(false);
        // Ducking scales the music to a quarter: 0.5 × 0.25 = 0.125.
        Assert.Equal(0.125f, MusicSource.volume);
        audio.StopAllSound();
        audio.ChangeMusic(audio.Music.winState);
        Run("wait 3");
        Assert.Equal("Music_Win", Music);
        // A change of track after stopping all sounds keeps the ducked 0.125.
        Assert.Equal(0.125f, MusicSource.volume);
    }

    [Fact]
    public void ALoopGetsASourceWhenNoneIsIdleAndAnEffectAfterALoudLoopPlaysAtTheEffectsVolume()
    {
        AudioManager audio = AudioManager.Instance;
        // A loop is taken at half volume, and the end-time loop must still get a source.
        AudioSource loop = audio.PlayLoop(audio.SFX.AlarmEndTime.audioClip, 0.5f);
        audio.SFX.EndTime.PlayLoop(true);
        Assert.True(audio.SFX.EndTime.isPLaying);
        audio.StopLoop(loop);
        // After the loud loop stops, a click effect plays at full volume and does not keep the
        // loop's 0.5.
        Assert.Equal(1, audio.Play(audio.SFX.click[0].audioClip).volume);
    }

    [Fact]
    public void TheMainMenusPlaceIsMadeWithTheCharacterAndItsCamerasCut()
    {
        // Exactly one menu location may exist, and its player spawn holds a character with a gun.
        MenuLocationController location = Object.FindObjectsOfType<MenuLocationController>().Single();
        Assert.NotNull(location.transform.Find("PlayerSpawn").GetComponentInChildren<GunController>());
        var seen = new HashSet<string>();
        // Eight samples taken 0.25 seconds apart cover two seconds, in which both cameras take
        // turns.
        for (int i = 0; i < 8; i++, Run("wait 0.25"))
            seen.Add(ActiveCamera(location));
        Assert.Equal(new[] { "Camera1", "Camera2" }, seen.OrderBy(c => c));
        // None of the backdrop's listeners may be enabled.
        Assert.DoesNotContain(location.GetComponentsInChildren<AudioListener>(true), l => l.enabled);
        Run("tap UIManager.OpenSettingPage");
        Assert.False(location.gameObject.activeInHierarchy);
        Run("tap UIManager.BackPage");
        Assert.True(location.gameObject.activeInHierarchy);
    }

    /// <summary>
    /// Single requires that exactly one camera of the location is active at a time.
    /// </summary>
    static string ActiveCamera(MenuLocationController location) => location.GetComponentsInChildren<Camera>().Single().name;

    [Fact]
    public void TweensReachTheirTargetsOverTheirTime()
    {
        GameObject thing = SceneHelper.Add("Thing", typeof(Image), typeof(Slider), typeof(AudioSource));
        SceneHelper.Load();
        // All of these tweens last one second. The blend lasts 0.01 seconds, and the three
        // rotations differ only in their duration and flags.
        Tween.MoveToLerp(thing.transform, new Vector3(1, 2, 3), 1);
        Tween.ChangeAlpha(thing.GetComponent<Image>(), 0, 1);
        Tween.SliderValueLerp(thing.GetComponent<Slider>(), 0.8f, 1);
        Tween.LerpVolume(thing.GetComponent<AudioSource>(), 0.3f, 1);
        Transform[] turned = { new GameObject().transform, new GameObject().transform, new GameObject().transform };
        Tween.RotateTo(turned[0], new Vector3(0, -30, 0), 10);
        Tween.RotateTo(turned[1], new Vector3(0, -30, 0), 90, false);
        Tween.RotateTo(turned[2], new Vector3(0, -30, 0), 90, false, false);
        Material blend = new Material("Blend");
        Tween.BlendMaterilaColorLerpTo(blend, 1, 0.01f);
        Frames.Run(0.5f);
        // Halfway through, the slider has to be between its start and 0.8, in the range 0.3 to
        // 0.5.
        Assert.InRange(thing.GetComponent<Slider>().value, 0.3f, 0.5f);
        // A total of 1.05 seconds passes the one-second end, so every value must sit exactly on
        // its target.
        Frames.Run(0.55f);
        Assert.Equal(new Vector3(1, 2, 3), thing.transform.position);
        Assert.Equal(0, thing.GetComponent<Image>().color.a);
        Assert.Equal(0.8f, thing.GetComponent<Slider>().value);
        Assert.Equal(0.3f, thing.GetComponent<AudioSource>().volume);
        Assert.All(turned, t => Assert.Equal(0, Quaternion.Angle(t.rotation, Quaternion.Euler(0, -30, 0))));
        Assert.Equal(1, blend.GetFloat("_Blend"));
    }

    [Fact]
    public void AnExplosionHurtsWhatItsGrowingSphereReachesLessFartherOut()
    {
        // Three barrels stand 1, 3.5 and 8 units from the blast point at x = 30.
        HealthController[] targets = new[] { 31f, 33.5f, 38f }.Select(x =>
        {
            GameObject target = SceneHelper.Add("Barrel", typeof(BoxCollider), typeof(HealthController));
            target.transform.position = new Vector3(x, 0, 0);
            return target.GetComponent<HealthController>();
        }).ToArray();
        SceneHelper.Load();
        FXManager.Instance.Explosion(new Vector3(30, 0, 0), 80, 5);
        Frames.Run(1);
        // The nearest barrel must lose more health than the middle one, and the far one keeps its
        // full 100. The explosion object must have finished after one second.
        Assert.InRange(targets[0].Health, 20, 30);
        Assert.InRange(targets[1].Health, 40, 60);
        Assert.Equal(100, targets[2].Health);
        Assert.False(FXManager.Instance.explosionObject1.exploding);
    }

    [Fact]
    public void SmallBehavioursPlacedInASceneDoWhatTheySay()
    {
        PlayerPrefs.SetInt("C1_L1_Star", 111);
        PlayerPrefs.SetInt("C1_L2_Star", 11);
        Restart();
        // The ball starts outside the trigger.
        GameObject trigger = SceneHelper.Add("Trigger", typeof(BoxCollider), typeof(TestTrigger));
        trigger.GetComponent<BoxCollider>().isTrigger = true;
        trigger.transform.position = new Vector3(20, 0, 0);
        GameObject ball = SceneHelper.Add("Ball", typeof(SphereCollider));
        ball.transform.position = new Vector3(25, 0, 0);
        GameObject canvas = SceneHelper.Add("Canvas", typeof(testbutt));
        SceneHelper.Load();
        Frames.Step();
        // Flushes the logs from loading, so the later check sees only the enter and the button
        // click.
        MainScene.Logs();
        ball.transform.position = trigger.transform.position;
        Frames.Step();
        // The canvas behaviour spawns a button clone whose text is set. Invoking its click adds
        // the button log after the trigger's enter.
        Assert.Equal("new buttonA", canvas.transform.Find("buttonA(Clone)").GetComponentInChildren<Text>().text);
        canvas.transform.Find("buttonA(Clone)").GetComponent<Button>().onClick.Invoke();
        Assert.Equal("Enter\nbtnA\n", MainScene.Logs());

        Run(StartLevel);
        Run("wait 3");
        Transform character = PlayerManager.Instance.controller.CharacterObject.transform, car = LevelManager.Instance.transform.Find("Car");
        // In the level, the character's right-hand IK goal must sit on its RightHandPos marker,
        // and the car's turret must share the car's material instance.
        Assert.Equal(character.Find("RightHandPos").position, character.GetComponent<Animator>().GetIKPosition(AvatarIKGoal.RightHand));
        Assert.Same(car.GetComponent<MeshRenderer>().material, car.Find("Turret").GetComponent<MeshRenderer>().material);
    }

    [Fact]
    public void TheSampleGunShopSelectsTheProfilesGunAloneAndLocksTheLockedOnes()
    {
        // Buys hand gun 1 first, so the hand gun profile selects a gun other than the first.
        Run("tap UIManager.OpenPageSecGunShop", "tap Menu_GunShop.BtnNextGun", "tap Menu_GunShop.BtnBuyGun", "tap PopUpController.Answer true");
        GameObject item = SceneHelper.Add("Item", typeof(RectTransform), typeof(Animator), typeof(Sample_ItemInGunShop)), list = SceneHelper.Add("List", typeof(RectTransform));
        SceneHelper.Load();
        var shop = new Sample_GunShop.ShopItemsDataClass();
        // The shop's prefab and parent fields are private, so reflection sets them before Init.
        foreach (var (field, value) in new (string, object)[] { ("itemPrefab", item), ("itemParent", list.transform) })
            typeof(Sample_GunShop.ShopItemsDataClass).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(shop, value);
        shop.Init();
        shop.Set(DatabaseManager.Instance.MachinGunsProfile);
        // For machine guns, the first item is shown and the next two are hidden buy items. Only
        // the third item is locked.
        Assert.Equal(new[] { "Show", "HideBuy", "HideBuy" }, shop.Items.Take(3).Select(i => i.GetComponent<Animator>().LastState()));
        Assert.Equal(new[] { false, false, true }, shop.Items.Take(3).Select(i => i.transform.Find("lockRoot").gameObject.activeSelf));
        shop.Set(DatabaseManager.Instance.HandGunsProfile);
        // Clicking the first hand gun item shows it alone and hides the second.
        Run("click Item(Clone)0/btn");
        Assert.Equal(new[] { "Show", "Hide" }, shop.Items.Take(2).Select(i => i.GetComponent<Animator>().LastState()));
    }
}
