/*
 * Drives the booted game through its sound and visual helpers and checks the state that results: a
 * mixer snapshot for each screen, the two-slot music crossfade, pooled effect sources, and menu
 * and in-game effects such as the scrolling about text, the banner touch, the blur, camera zoom
 * and shake, the IK hand-over and saved toggles. Each test starts with World.Boot and moves time
 * on with Host.Run or World.RunUntil, so every assertion reads the state after simulated seconds.
 * The three static helpers read shared singletons: the mixer's current snapshot name, the sound
 * manager's pool for one effect, and the first clip an animator is playing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Jobs 16 and 17: sound, and the visual helpers of the menu and the game.
public class HelpersTests
{
    /// <summary>
    /// Path prefix of the level pieces that the zoom, explosion, crash and whale tests look up and
    /// hit by name.
    /// </summary>
    const string Pieces = "Level/LevelObjects/";

    static string Snapshot() { return SoundManager.Instance.masterMixer.currentSnapshot.name; }
    /// <summary>
    /// Finds the pool by effect name and returns null if no pool has that name, so a later
    /// .aSources call on it would throw.
    /// </summary>
    static SoundManager.PooledAudioSources Pool(string sfx) { return SoundManager.Instance.pooledAudioSources.Find(p => p.name == sfx); }
    /// <summary>
    /// Returns null when layer 0 has no clip yet, so World.RunUntil can poll it before the animator
    /// starts instead of throwing on an empty array.
    /// </summary>
    static string State(string path)
    {
        var clips = World.Get<Animator>(path).GetCurrentAnimatorClipInfo(0);
        return clips.Length > 0 ? clips[0].clip.name : null;
    }

    #region 16. Sound
    [Fact]
    public void MenuMusicAndClicksPlayAndEachScreenTakesItsMixerSnapshot()
    {
        SceneToScene.lastMenuAnimationName = null;  // a fresh program
        World.Boot();
        var music = SoundManager.Instance.songSlots[0];
        Assert.True(music.isPlaying);
        Assert.Equal("Menu Theme", music.clip.name);
        // The snapshot is MusicLowpass during the intro and Default once 5 s have run, which is
        // the same wait MenuTests.Menu uses.
        Assert.Equal("MusicLowpass", Snapshot());
        Host.Run(5f);
        Assert.Equal("Default", Snapshot());
        World.Tap("MainCanvas", "Menu", "Play");
        // Tapping Play plays the first pooled source of the "UI Click" effect, and Back plays the
        // "UI Click Back" pool, so each button has its own pool.
        Assert.True(Pool("UI Click").aSources[0].isPlaying);
        World.TapMenu("UserCreated");
        Assert.Equal("MusicLowpass2", Snapshot());
        World.Tap("MainCanvas", "Menu", "Back");
        Assert.True(Pool("UI Click Back").aSources[0].isPlaying);
        Assert.Equal("Default", Snapshot());

        World.TapMenu("Levels"); World.TapMenu("Easy");
        World.Tap("MainCanvas/EasyPanel/List", "LevelsList", "PlayLevel", "1");
        // Starting a level switches to SoundOff while the scene loads, and Default returns one
        // second after the Game scene becomes active; quitting to the menu repeats the same
        // pattern.
        Assert.Equal("SoundOff", Snapshot());
        World.RunUntil(() => SceneManager.GetActiveScene().name == "Game");
        Host.Run(1f);
        Assert.Equal("Default", Snapshot());
        World.Tap("GameController", "InGameController", "Quit");
        Assert.Equal("SoundOff", Snapshot());
        World.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu");
        Host.Run(1f);
        Assert.Equal("Default", Snapshot());
        // Slot 0 still plays after the round trip, so the menu music was not stopped by the scene
        // changes.
        Assert.True(SoundManager.Instance.songSlots[0].isPlaying);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void NearATracksEndTheOtherMusicSlotFadesInAndTheNextSwitchBringsTheOtherTrack()
    {
        World.Boot();
        var sound = SoundManager.Instance;
        var slots = sound.songSlots;
        sound.SetSongTime(117.5f);  // the 120 s track's last 2 s start the 2 s blend
        Host.Run(0.6f);
        // At 117.5 + 0.6 = 118.1 s the blend has begun, so slot 1 is now the current slot and has
        // started playing.
        Assert.Equal(1, sound.currentSongSlot);
        Assert.True(slots[1].isPlaying);
        Host.Run(0.9f);
        // At 117.5 + 1.5 = 119 s the 2 s blend is halfway through, so slot 1 should be near 0.5,
        // and the next line requires the two volumes to add up to 1 at three decimals.
        Assert.InRange(slots[1].volume, 0.3f, 0.7f);
        Assert.Equal(1f, slots[0].volume + slots[1].volume, 3);
        // A further 1.5 s brings the total to 3 s, which is past the blend, so slot 0 is silent
        // and stopped and slot 1 is at full volume.
        Host.Run(1.5f);
        Assert.Equal(new[] { 0f, 1f }, new[] { slots[0].volume, slots[1].volume });
        Assert.False(slots[0].isPlaying);

        string track = slots[1].clip.name;
        // Setting slot 1 to 118.5 s puts it inside its last 2 s at once, so 0.1 s later the
        // current slot returns to 0 with a different track loaded.
        sound.SetSongTime(118.5f);
        Host.Run(0.1f);
        Assert.Equal(0, sound.currentSongSlot);
        Assert.True(slots[0].isPlaying);
        Assert.NotEqual(track, slots[0].clip.name);

        sound.music.RemoveAt(1);  // a single track: the next picks repeat it, without hanging
        // The two picks run on a background thread joined with a 2000 ms limit, so a pick that
        // loops forever fails the test instead of blocking it, and the background flag lets the
        // process end anyway.
        var picks = new System.Threading.Thread(() => { sound.PlayMusic(); sound.PlayMusic(); }) { IsBackground = true };
        picks.Start();
        Assert.True(picks.Join(2000));
    }

    [Fact]
    public void AnEffectPlayedWhileItsSourcesAreBusyGetsAnotherPooledSourceUpToFive()
    {
        World.Boot();
        var sound = SoundManager.Instance;
        // Six plays in one frame: each play finds every existing source still busy and adds one,
        // until the pool reaches its cap of five.
        for (int i = 0; i < 6; i++)
            sound.PlaySfx("UI Purchase");
        var pool = Pool("UI Purchase");
        Assert.Equal(5, pool.aSources.Count);
        Assert.All(pool.aSources, source => Assert.True(source.isPlaying && source.transform.parent == sound.transform && source.clip.name == "UI Purchase" && source.outputAudioMixerGroup == sound.sfxMixerGroup));
        Host.Run(0.1f);  // a source that has played 0.05 s may be taken again
        // All five sources are still playing, but each has run past the reuse time, so this
        // seventh play takes one of them and does not add a sixth.
        sound.PlaySfx("UI Purchase");
        Assert.Equal(5, pool.aSources.Count);
        Assert.Empty(Host.Errors);
    }
    #endregion

    #region 17. Visual helpers
    [Fact]
    public void TheIntroTheMenuAndARunShowTheirVisualHelpers()
    {
        SceneToScene.lastMenuAnimationName = null;
        World.Boot();
        var logo = World.Get<Logo>("Logo");
        var intro = World.Get<Animator>("Logo");
        // The logo animator's speed drops to 0 while the intro is held and goes back to 1 once the
        // menu's ShowIn clip starts.
        World.RunUntil(() => intro.speed == 0f);  // held by LogoDelay for Menu's SetDelay
        Assert.True(logo.overloadASource.isPlaying);
        World.RunUntil(() => State("MainCanvas") == "MainMenu ShowIn");
        Assert.Equal(1f, intro.speed);

        var about = World.Get<RectTransform>("MainCanvas/AboutPanel/Mask/AboutText");
        float x = about.localPosition.x;
        Host.Run(0.5f);
        // 0.5 s at 20 units a second is 10 units to the left, and the range allows one unit either
        // way.
        Assert.InRange(about.localPosition.x, x - 11f, x - 9f);  // 20 units a second, a copy following
        Assert.Equal(1, about.childCount);

        World.TapMenu("Settings");
        World.Get<Toggle>("MainCanvas/SettingsPanel/MusicToggle").isOn = true;
        Assert.True(Host.Find("MainCanvas/SettingsPanel/MusicToggle/OnIcon").activeSelf);
        Assert.False(Host.Find("MainCanvas/SettingsPanel/MusicToggle/OffIcon").activeSelf);

        var touch = World.Get<MeshWave>("Banner").touchObject;
        // A tap at screen point (640, 360) moves the banner's touch object to world z of about
        // 9.95; one second later it has moved back into the 0.1 to 0.9 local range.
        Program.Run("tap 640 360");
        Assert.Equal(9.95f, touch.position.z, 2);
        Host.Run(1f);
        Assert.InRange(touch.localPosition.z, 0.1f, 0.9f);  // easing back behind the banner

        Time.timeScale = 0f;  // game time stopped: the blur still fades in over real seconds
        SetupRT.Instance.BlurOut(2f);
        Host.Run(1f);
        // A 2 s fade checked after 1 s of real time with timeScale 0 should reach an alpha near
        // 0.5; timeScale is set back to 1 so later steps run normally.
        Assert.InRange(World.Get<RawImage>("MainCanvas/BlurImage").color.a, 0.4f, 0.6f);
        Time.timeScale = 1f;

        var game = World.PlayLevel("EasyPanel");
        var line = World.Get<RectTransform>("InGameCanvas/InGame/Tutorials/Easy1/Line");
        // The tutorial line starts at (640, 330) and its width is the distance to (1160, 90),
        // which is the square root of 520² + 240², about 572.7.
        Assert.Equal(new Vector2(640f, 330f), (Vector2)line.position);
        Assert.Equal(Vector2.Distance(new Vector2(640f, 330f), new Vector2(1160f, 90f)), line.sizeDelta.x, 2);
        var lamp = World.Get<Renderer>("Level/Finish/Flag/Lamp").sharedMaterial;
        Color before = lamp.color;
        Host.Run(0.2f);
        // The finish lamp's shared material changes colour within 0.2 s, so the lamp is animated
        // over time rather than set once.
        Assert.NotEqual(before, lamp.color);

        World.Get<Button>("InGameCanvas/InGame/Tutorials/Easy1/ContinueButton").onClick.Invoke();
        game.Accelerate();
        float cameraZ = Camera.main.transform.position.z, bikeZ = game.frame.position.z;
        game.frame.GetComponent<Rigidbody>().velocity = new Vector3(0f, 0f, 5f);  // as the physics would move it
        Host.Run(1f);
        float ridden = game.frame.position.z - bikeZ;
        // The camera's z has moved by exactly the distance the bike rode, checked to whole units.
        Assert.Equal(cameraZ + ridden, Camera.main.transform.position.z, 0);
        float progress = World.Get<RectTransform>("InGameCanvas/InGame/InGamePanel/VisualTrack/Path/Bike").anchoredPosition.x;
        // Track progress is the ridden share of the start-to-finish distance times 400: for
        // example 5 units ridden out of 100 gives 20.
        Assert.Equal(ridden / (game.finish.transform.position.z - bikeZ) * 400f, progress, 0);
        game.checkpoints.Add(null);
        VisualTrack.Instance.SetupTrack();  // a null entry is skipped, as when the range is widened
        // After SetupTrack every IK end must sit on its target to three decimals.
        foreach (var ik in game.frame.GetComponentsInChildren<IK>())
            Assert.Equal(0f, Vector3.Distance(ik.End.position, ik.EndIK.position), 3);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AZoomAreaZoomsTheCameraOverItsTimeAndARetryResetsIt()
    {
        World.Boot();
        World.PlayLevel("HardPanel");
        World.Tap("GameController", "InGameController", "Accelerate");
        Program.Run("stay " + Pieces + "CameraZoomArea Level/Bikes/Bike0/Frame");
        var zoom = World.Get<CameraZoomArea>(Pieces + "CameraZoomArea").zoomSettings;
        Host.Run(zoom.time / 2f);
        // The assertion passes only when the area's FOV is above the default 60, because the FOV
        // is checked to lie between the two halfway through the zoom time.
        Assert.InRange(Camera.main.fieldOfView, 60f, zoom.FOV);
        Host.Run(zoom.time);
        Assert.Equal(zoom.FOV, Camera.main.fieldOfView);
        Assert.Equal(zoom.camDistance, CameraFollow.Instance.cameraDistance);
        World.Tap("GameController", "InGameController", "Retry");
        // Retry puts the camera back to the default FOV of 60 and the default follow distance of
        // 10.
        Assert.Equal(60f, Camera.main.fieldOfView);
        Assert.Equal(10f, CameraFollow.Instance.cameraDistance);
    }

    [Fact]
    public void AnExplosionNearTheRiderShakesTheCameraAroundItsFollowPositionAndLeavesNoOffset()
    {
        World.Boot();
        World.PlayLevel("HardPanel");
        World.Tap("GameController", "InGameController", "Accelerate");
        Host.Run(0.5f);
        var camera = Camera.main.transform;
        // Reads CameraFollow's private neutralPos by reflection, because the shake is checked
        // against that position rather than against a fixed point.
        var follow = typeof(CameraFollow).GetField("neutralPos", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        // The explosive is placed one unit in front of the rider's pelvis so the hit falls within
        // its reach.
        Host.Find(Pieces + "Explosive").transform.position = InGameController.Instance.pelvis.position + Vector3.forward;
        Program.Run("hit " + Pieces + "Explosive Level/Bikes/Bike0/Frame 20");
        Host.Step();
        // The lower bound of 0.0001 requires a real displacement in the first step after the hit,
        // not only a bound on its size.
        Assert.InRange(Vector3.Distance(camera.position, (Vector3)follow.GetValue(CameraFollow.Instance)), 0.0001f, 0.4f);  // (5 - 1) * 0.1
        Host.Run(0.4f);
        // After 0.4 s the shake has ended and the camera is exactly at the neutral position, so no
        // offset remains.
        Assert.Equal((Vector3)follow.GetValue(CameraFollow.Instance), camera.position);
    }

    [Fact]
    public void ACrashHandsTheLimbsFromTheIkToTheJointDrivesAndARespawnHandsThemBack()
    {
        World.Boot();
        var game = World.PlayLevel("HardPanel");
        World.Tap("GameController", "InGameController", "Accelerate");
        Host.Run(0.5f);
        Program.Run("hit Level/Bikes/Bike0/Frame/Character " + Pieces + "LongBlock 10");
        Host.Run(0.1f);
        // The crash turns off every IK component, including those on inactive children, and hands
        // the limbs to joint drives with limited X motion and a non-identity target.
        foreach (var ik in game.currentBike.GetComponentsInChildren<IK>(true))
            Assert.False(ik.enabled);
        foreach (var limb in game.currentBike.GetComponentsInChildren<ConfigurableJointIK>(true))
        {
            Assert.True(limb.enabled);
            var joint = limb.root.GetComponent<ConfigurableJoint>();
            Assert.Equal(ConfigurableJointMotion.Limited, joint.angularXMotion);
            Assert.NotEqual(Quaternion.identity, joint.targetRotation);
        }
        Host.Run(1.1f);
        // After 1.1 s the Accelerate tap starts the respawn; 0.1 s later every IK is on again with
        // its end on its target, and each joint's X motion is Free again.
        World.Tap("GameController", "InGameController", "Accelerate");
        Host.Run(0.1f);
        foreach (var ik in game.currentBike.GetComponentsInChildren<IK>(true))
            Assert.True(ik.enabled && Vector3.Distance(ik.End.position, ik.EndIK.position) < 0.001f);
        foreach (var limb in game.currentBike.GetComponentsInChildren<ConfigurableJointIK>(true))
            Assert.Equal(ConfigurableJointMotion.Free, limb.root.GetComponent<ConfigurableJoint>().angularXMotion);
    }

    [Fact]
    public void AWhaleStartsOneOfItsJumpsAtARandomFrame()
    {
        World.Boot();
        World.PlayLevel("HardPanel");
        var whale = World.Get<Animator>(Pieces + "KillerWhale");
        // Offset must be inside 0 to 1 and not exactly 0, so a whale that left it unset would
        // fail.
        Assert.InRange(whale.GetFloat("Offset"), 0f, 1f);
        Assert.NotEqual(0f, whale.GetFloat("Offset"));
    }

    [Fact]
    public void ASettingsToggleShowsItsSavedStateAtTheNextStart()
    {
        // A new folder starts with no saved prefs, and booting into it a second time reloads
        // whatever the first run saved.
        var dir = World.NewFolder();
        World.Boot(dir);
        Assert.True(Host.Find("MainCanvas/SettingsPanel/HandToggle/OnIcon").activeSelf);
        Assert.False(Host.Find("MainCanvas/SettingsPanel/HandToggle/OffIcon").activeSelf);
        World.Get<Toggle>("MainCanvas/SettingsPanel/HandToggle").isOn = false;
        // Turning the hand toggle off stores LeftOrRight as 1; after the reboot both the toggle
        // and its icons show that saved value.
        Assert.Equal(1, PlayerPrefs.GetInt("LeftOrRight"));
        World.Boot(dir);
        Assert.False(World.Get<Toggle>("MainCanvas/SettingsPanel/HandToggle").isOn);
        Assert.True(Host.Find("MainCanvas/SettingsPanel/HandToggle/OffIcon").activeSelf);
        Assert.False(Host.Find("MainCanvas/SettingsPanel/HandToggle/OnIcon").activeSelf);
    }
    #endregion
}
