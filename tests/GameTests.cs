/*
 * Plays levels in the Game scene as a player would, and checks the results through the HUD, the
 * rigidbodies and PlayerPrefs. A level is reached either from a menu list (FromMenu) or by setting
 * SceneToScene's static fields and loading Game directly (Play). Controls go to InGameController
 * handlers through World.Tap, or to the hardware keys through Host.Key, and HUD buttons are
 * clicked directly. Collisions and triggers are fed as typed command lines (hit, hold, leave,
 * stay, enter, exit, focus) whose numbers are a speed or a duration. Several tests depend on the
 * order of calls: a tutorial must be continued or disabled before the controls respond, and a
 * crash respawns only on a control pressed more than a second later.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Jobs 7-10: playing a built-in level, checkpoints and crashes, the finish and its objectives, the level pieces.
public class GameTests
{
    /// <summary>
    /// HUD paths are relative to the InGame panel. Frame is the bike body that the trigger and hit
    /// command lines name.
    /// </summary>
    const string HUD = "InGameCanvas/InGame/", Pieces = "Level/LevelObjects/", Frame = "Level/Bikes/Bike0/Frame";

    // A level of the list, played from the menu as its element's button does.
    static InGameController FromMenu(string panel)
    {
        World.Boot();
        return World.PlayLevel(panel);
    }

    // A built-in level ("Easy/easy2-F"), as the menu hands it on through SceneToScene.
    static InGameController Play(string file)
    {
        World.Boot();
        // Example: "Easy/easy2-F" loads Resources "Levels/Easy/easy2-F" under the level name
        // "easy2-F", the part after the first slash.
        SceneToScene.fileNameToLoad = "Levels/" + file;
        SceneToScene.levelName = file.Substring(file.IndexOf('/') + 1);
        SceneToScene.loadFromResources = true;
        SceneManager.LoadScene("Game");
        // One second lets the loaded scene build the level before the test reads it.
        Host.Run(1f);
        return InGameController.Instance;
    }

    static void Press(string handler, params string[] args) { World.Tap("GameController", "InGameController", handler, args); }
    static void Click(string path) { World.Get<Button>(HUD + path).onClick.Invoke(); }
    static void Line(string line) { Program.Run(line); }
    static bool Shown(string path) { return Host.Find(HUD + path).activeInHierarchy; }
    static string Text(string path) { return World.Get<Text>(HUD + path).text; }
    /// <summary>
    /// The name of the clip playing on layer 0 of the InGame animator, for example "InGame
    /// Finished" or "InGame Pause".
    /// </summary>
    static string State() { return World.Get<Animator>("InGameCanvas/InGame").GetCurrentAnimatorClipInfo(0)[0].clip.name; }
    static Rigidbody Body(string path) { return World.Get<Rigidbody>(path); }
    // Gravity toggles from now on: Freeze and Unfreeze each fire one, so they must alternate.
    static System.Func<int> Toggles() { int n = 0; EventManager.StartListening("ToggleGravity", () => n++); return () => n; }

    static void Key(KeyCode key, bool down)
    {
        Host.Key(key, down);
        // One step lets the game read the key state in a frame.
        Host.Step();
    }

    // The rider's body hits the track hard (ragdoll), then a bone of the fallen rider hits it.
    static void Crash()
    {
        // A speed of 10 is above the 6 that throws the rider off in the hit theory below; 4 is not
        // enough.
        Line("hit " + Frame + "/Character " + Pieces + "LongBlock 10");
        Line("hit Level/Bikes/Bike0/Character/Armature/Pelvis " + Pieces + "LongBlock 10");
    }

    #region 7. Play a level
    [Fact]
    public void ALevelFromTheMenuIsBuiltFromItsFileAndControlsStartTheTimerDriveTheBikePauseRetryAndQuit()
    {
        var game = FromMenu("EasyPanel");
        // The first Easy level holds seven LongBlocks and one checkpoint, and its finish is at z
        // 24.
        Assert.Equal(7, Level.Instance.levelGameObjects.FindAll(p => p.name == "LongBlock").Count);
        Assert.Equal(new Vector3(0f, 0f, 24f), Host.Find("Level/Finish").transform.position);
        Assert.Single(game.checkpoints);
        // The tutorial blocks the controls until it is continued (see the tutorial test below), so
        // it is closed first. The timer still shows zero until a control is used.
        Click("Tutorials/Easy1/ContinueButton");
        Host.Run(0.5f);
        Assert.Equal("00:00:00", Text("InGamePanel/Timer"));

        Key(KeyCode.W, true);
        Host.Run(0.5f);
        Assert.NotEqual("00:00:00", Text("InGamePanel/Timer"));
        // Holding W gives a motor torque of 1 and spins the back wheel forward. Releasing W sets
        // the accelerate value back to 0.
        Assert.Equal(1f, game.bikeMotor.torque);
        Assert.True(Body("Level/Bikes/Bike0/BackWheel").angularVelocity.x > 0f);
        Key(KeyCode.W, false);
        Assert.Equal(0, game.AccelValue);
        Press("LeanForward");
        Host.Run(0.2f);
        Assert.True(Body(Frame).angularVelocity.x > 0f);
        // ButtonUp with index 2 releases the lean forward control.
        Press("ButtonUp", "2");
        Assert.Equal(0, game.LeanForwardValue);

        Click("InGamePanel/PauseButton");
        // While paused, the timer stands still for half a second.
        float time = Timer.Instance.time;
        Host.Run(0.5f);
        Assert.True(Shown("PausePanel"));
        Assert.Equal(time, Timer.Instance.time);
        var toggles = Toggles();
        Click("PausePanel/RetryButton");
        Assert.Equal(0, toggles());  // already frozen by the pause
        Assert.False(Shown("PausePanel"));
        // Retry hides the pause panel and sets the timer back to zero.
        Assert.Equal("00:00:00", Text("InGamePanel/Timer"));
        Click("PausePanel/QuitButton");
        World.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu");
        Assert.Empty(Host.Errors);
    }

    [Theory]
    [InlineData("Escape")]
    [InlineData("focus")]
    public void PauseByEscapeOrFocusLossAndContinueByEscape(string how)
    {
        var game = Play("Easy/easy2-F");
        void Pause() { if (how == "Escape") { Key(KeyCode.Escape, true); Key(KeyCode.Escape, false); } else Line("focus off"); }
        var toggles = Toggles();
        Pause();  // before the first press, still frozen from the start
        // A pause and a continue before the first control fire no gravity toggle, since the bike
        // is still frozen from the start.
        Key(KeyCode.Escape, true); Key(KeyCode.Escape, false);
        Assert.Equal(0, toggles());
        Press("Accelerate");
        Pause();
        Host.Run(0.5f);
        // Once Accelerate has unfrozen the bike, either kind of pause both pauses and freezes it.
        // The pause panel lists the level's objectives.
        Assert.True(game.paused && game.freezed);
        Assert.Equal("Reach the finish", Text("ObjectivesPanel/Objective1"));
        Key(KeyCode.Escape, true); Key(KeyCode.Escape, false);
        Assert.False(game.paused);
        Assert.False(Shown("PausePanel"));
    }

    [Fact]
    public void RetryFromTheResultsLetsEscapePauseAgain()
    {
        var game = Play("Easy/easy2-F");
        World.Ride(0f);
        // On the results panel Escape does not pause: the state stays Finished. After a retry from
        // there, Escape pauses again.
        Key(KeyCode.Escape, true); Key(KeyCode.Escape, false);
        Assert.Equal("InGame Finished", State());
        Click("FinishedPanel/RetryButton");
        Key(KeyCode.Escape, true); Key(KeyCode.Escape, false);
        Assert.Equal("InGame Pause", State());
    }
    #endregion

    #region 8. Checkpoints, stars, crashes
    [Fact]
    public void ACheckpointIsTheRespawnPointAStarCountsThereAndACrashRespawnsThereOnAPressAfterASecond()
    {
        var game = FromMenu("EasyPanel");
        Click("Tutorials/Easy1/ContinueButton");
        Press("Accelerate");
        // A star alone does not add to the count; it is counted when the next checkpoint is
        // reached.
        Line("stay " + Pieces + "Star " + Frame);
        Assert.Equal(0, game.collectedStars);
        Line("stay " + Pieces + "Checkpoint " + Frame);
        Assert.Equal(1, game.collectedStars);
        Click("Tutorials/Easy2/ContinueButton");
        Press("Accelerate");
        Host.Run(0.5f);
        int retries = game.retries;

        Crash();
        Host.Step();
        // The crash leaves the rider dead in ragdoll and shows the crash panel with its message.
        Assert.True(game.dead && game.ragdoll.ragdoll);
        Assert.True(Shown("CrashedPanel"));
        Assert.Equal("Broken bones! Tap a control to go back to the last checkpoint.", Text("CrashedPanel/Message"));
        // Once more than a second has passed, a control press respawns the bike at the checkpoint.
        // The rider leaves ragdoll with a non-kinematic body, retries grows by one, and the star
        // counted at the checkpoint is kept.
        Host.Run(1.1f);
        Press("Brake");
        Assert.False(game.dead || game.ragdoll.ragdoll);
        Assert.False(game.ragdoll.characterRigidbody.isKinematic);
        Assert.Equal(Host.Find(Pieces + "Checkpoint").transform.position, game.currentBike.position);
        Assert.Equal(retries + 1, game.retries);
        Assert.Equal(1, game.collectedStars);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AStarPickedUpComesBackOnARespawnBeforeACheckpointAndStaysOnceCounted()
    {
        var game = Play("Easy/easy2-F");
        var star = World.Get<Renderer>(Pieces + "Star");
        Press("Accelerate");
        Line("stay " + Pieces + "Star " + Frame);
        // A picked-up star's renderer is hidden. A respawn before any checkpoint shows it again
        // and leaves the count at 0.
        Assert.False(star.enabled);
        Crash();
        Host.Run(1.1f);
        Press("Accelerate");
        Assert.True(star.enabled);
        Assert.Equal(0, game.collectedStars);

        Press("Accelerate");
        Line("stay " + Pieces + "Star " + Frame);
        Line("stay " + Pieces + "Checkpoint " + Frame);
        Crash();
        Host.Run(1.1f);
        Press("Accelerate");
        // Picked up and then counted at a checkpoint, the star stays hidden and counted through
        // the next respawn.
        Assert.False(star.enabled);
        Assert.Equal(1, game.collectedStars);
    }

    [Theory]
    [InlineData(4f, 0f, false)]
    [InlineData(6f, 0.9f, true)]
    [InlineData(6f, 1.1f, false)]
    public void OnlyAHitOverTheRagdollForceThrowsTheRiderOffAndAPressRespawnsOnlyAfterASecond(float speed, float wait, bool dead)
    {
        // Speed 4 does not throw the rider off. At 6 the rider is thrown; a press 0.9 s later
        // finds the rider still dead, while a press after 1.1 s respawns, so dead is false again.
        var game = Play("Easy/easy2-F");
        Press("Accelerate");
        Line("hit " + Frame + "/Character " + Pieces + "LongBlock " + speed);
        Host.Run(wait);
        Press("LeanBack");
        Assert.Equal(dead, game.dead);
        Assert.Equal(dead, game.ragdoll.ragdoll);
    }

    [Fact]
    public void AContactHeldOverASecondThrowsTheRiderOffAndALeftOneCountsAgain()
    {
        var game = Play("Easy/easy2-F");
        Press("Accelerate");
        // 0.8 s of contact, then leaving it, resets the count; another 0.8 s is still under a
        // second. Holding 0.3 s more makes 1.1 s in one contact, which throws the rider off.
        Line("hold " + Frame + "/Character " + Pieces + "LongBlock 0.8");
        Line("leave " + Frame + "/Character " + Pieces + "LongBlock");
        Line("hold " + Frame + "/Character " + Pieces + "LongBlock 0.8");
        Assert.False(game.ragdoll.ragdoll);
        Line("hold " + Frame + "/Character " + Pieces + "LongBlock 0.3");
        Assert.True(game.dead && game.ragdoll.ragdoll);
    }
    #endregion

    #region 9. Finish and objectives
    [Fact]
    public void AtTheFinishEachObjectiveMetGivesASavedStarAndTheNextLevelIsBoughtAndLoaded()
    {
        var game = FromMenu("EasyPanel");
        Click("Tutorials/Easy1/ContinueButton");
        Press("Accelerate");
        Line("stay " + Pieces + "Star " + Frame);
        Line("stay " + Pieces + "Checkpoint " + Frame);
        Click("Tutorials/Easy2/ContinueButton");
        World.Ride(0f);

        Assert.Equal("InGame Finished", State());
        // All three objectives are met on this ride, each adding a star: 3 shown and easy1Star1..3
        // saved as 1.
        Assert.Equal(new[] { "Reach the finish", "Collect all stars 1/1", "Beat the time 01:00:00" },
            new[] { Text("ObjectivesPanel/Objective1"), Text("ObjectivesPanel/Objective2"), Text("ObjectivesPanel/Objective3") });
        Assert.Equal("3", Text("StarsScore/StarsText"));
        for (int i = 1; i <= 3; i++)
            Assert.Equal(1, PlayerPrefs.GetInt("easy1Star" + i));
        // The next level is still locked, and its unlock price of 1 star is shown.
        Assert.False(game.nextButton.enabled);
        Assert.Equal("1", Text("FinishedPanel/BuyUnlock/UnlockText"));

        // Buying spends one star (3 to 2) and enables the Next button, which loads easy2-F.
        Click("FinishedPanel/BuyUnlock");
        Assert.Equal("2", Text("StarsScore/StarsText"));
        Assert.True(game.nextButton.enabled);
        Click("FinishedPanel/NextButton");
        World.RunUntil(() => InGameController.Instance != game && InGameController.Instance != null);
        Host.Run(1f);
        Assert.Equal("easy2-F", Text("InGamePanel/LevelName"));
        // The Easy1 tutorial is not shown on the second level.
        Assert.False(Shown("Tutorials/Easy1"));
        Assert.Empty(Host.Errors);
    }

    [Theory]
    [InlineData("Easy/easy1-D", "no star", "easy1", "101")]
    [InlineData("Easy/easy2-F", "crash", "easy2", "101")]
    [InlineData("Hard/hard1-D", "slow", "hard1", "101")]
    public void EachObjectiveTypeScoresOnlyWhenMet(string file, string miss, string level, string stars)
    {
        var game = Play(file);
        // The tutorial is disabled so that it cannot block the controls.
        game.GetComponent<Tutorial>().enabled = false;
        Press("Accelerate");
        if (miss != "no star")
            Line("stay " + Pieces + "Star " + Frame);
        Line("stay " + Pieces + "Checkpoint " + Frame);
        if (miss == "crash") { Crash(); Host.Run(1.1f); Press("Accelerate"); Press("Accelerate"); }
        // Thirty-one seconds of play in 0.1 s steps before the finish is reached.
        if (miss == "slow") Host.Run(31f, 0.1f);
        Line("stay Level/Finish " + Frame);
        // Every case misses exactly its level's second objective, so the three stored stars read
        // 1, 0, 1.
        Assert.Equal(stars, PlayerPrefs.GetInt(level + "Star1") + "" + PlayerPrefs.GetInt(level + "Star2") + PlayerPrefs.GetInt(level + "Star3"));
    }

    [Fact]
    public void AnObjectiveMetBeforeGivesNoStarAgain()
    {
        Play("Easy/easy1-D").GetComponent<Tutorial>().enabled = false;
        World.Ride(0f);
        // The first ride, without the star, meets two objectives. The retry with the star adds
        // only the newly met objective, giving 3 rather than 5.
        Assert.Equal("2", Text("StarsScore/StarsText"));
        Click("FinishedPanel/RetryButton");
        Press("Accelerate");
        Line("stay " + Pieces + "Star " + Frame);
        Line("stay " + Pieces + "Checkpoint " + Frame);
        World.Ride(0f);
        Assert.Equal("3", Text("StarsScore/StarsText"));
        for (int i = 1; i <= 3; i++)
            Assert.Equal("Star ShowUp", World.Get<Animator>(HUD + "FinishedPanel/Stars/Star" + i).GetCurrentAnimatorClipInfo(0)[0].clip.name);
        SceneManager.LoadScene("Game");
        Host.Run(1f);
        // After a reload, the star earned before shows at once, and a repeat ride leaves the total
        // at 3.
        Assert.Equal("Star ShowUp", World.Get<Animator>(HUD + "FinishedPanel/Stars/Star2").GetCurrentAnimatorClipInfo(0)[0].clip.name);
        World.Ride(0f);
        Assert.Equal("3", Text("StarsScore/StarsText"));
    }

    [Theory]
    [InlineData("BuyUnlock", 1, 1, "0")]
    [InlineData("BuyUnlock", 0, 0, "0")]
    [InlineData("AdsUnlock", 0, 1, "0")]
    public void TheNextLevelOpensForItsStarsOrAVideo(string button, int stars, int unlocked, string left)
    {
        var game = Play("Easy/easy1-D");
        // With one star, BuyUnlock spends it and saves easy2Lock as 1; with none, nothing opens.
        // AdsUnlock opens the level with no stars. Each case ends with 0 stars.
        StarsScore.Instance.IncreaseStars(stars);
        Click("FinishedPanel/" + button);
        Host.Run(0.5f);
        Assert.Equal(unlocked, PlayerPrefs.GetInt("easy2Lock"));
        Assert.Equal(unlocked == 1, game.nextButton.enabled);
        Assert.Equal(left, Text("StarsScore/StarsText"));
    }

    [Fact]
    public void TheFirstLevelOfADifficultyShowsItsTutorialUntilContinued()
    {
        var game = Play("Medium/medium1-A");
        Assert.True(Shown("Tutorials/Medium1"));
        Assert.Equal("Pass the checkpoints: after a crash you start again from the last one.", Text("Tutorials/Medium1/Text"));
        // While the first level's tutorial shows, the hardware buttons are blocked; Continue hides
        // it and releases them.
        Assert.True(game.blockHWButtons);
        Click("Tutorials/Medium1/ContinueButton");
        Assert.False(Shown("Tutorials/Medium1"));
        Assert.False(game.blockHWButtons);
    }
    #endregion

    #region 10. Level pieces
    [Fact]
    public void ThePiecesOfTheHardLevelBreakPushThrowZoomAndComeBackOnRetry()
    {
        var game = FromMenu("HardPanel");
        Click("Tutorials/Hard1/ContinueButton");
        Press("Accelerate");
        Press("ButtonUp", "0");
        Host.Step();
        Assert.Equal("Glass", World.Get<Renderer>(Pieces + "Glass").sharedMaterial.name);
        // A hit at 7 only cracks the glass; a hit at 12 breaks it within a second. A hit at 1
        // cracks the TimeGlass, which is still there after 1 s and gone 0.6 s later.
        Line("hit " + Pieces + "Glass " + Frame + " 7");
        Assert.Equal("GlassCracked", World.Get<Renderer>(Pieces + "Glass").sharedMaterial.name);
        Line("hit " + Pieces + "Glass " + Frame + " 12");
        Line("hit " + Pieces + "TimeGlass " + Frame + " 1");
        Host.Run(1f);
        Assert.False(Host.Find(Pieces + "Glass").activeSelf);
        Assert.True(Host.Find(Pieces + "TimeGlass").activeSelf);
        Host.Run(0.6f);
        Assert.False(Host.Find(Pieces + "TimeGlass").activeSelf);

        // The boost disappears once used and pushes the frame's forward speed above 9.9.
        Line("stay " + Pieces + "Boost " + Frame);
        Assert.False(Host.Find(Pieces + "Boost").activeSelf);
        Assert.True(Body(Frame).velocity.z > 9.9f);
        // Inside the wind area the frame is pushed up. After it leaves, its upward speed stays the
        // same.
        Line("enter " + Pieces + "WindArea " + Frame);
        Host.Run(0.5f);
        Assert.True(Body(Frame).velocity.y > 5f);
        Line("exit " + Pieces + "WindArea " + Frame);
        float pushed = Body(Frame).velocity.y;
        Host.Run(0.5f);
        Assert.Equal(pushed, Body(Frame).velocity.y);
        // The zoom area sets the field of view to 75, and the retry below brings it back to 60.
        // JumpOff throws the rider off.
        Line("stay " + Pieces + "CameraZoomArea " + Frame);
        Host.Run(1.5f);
        Assert.Equal(75f, Camera.main.fieldOfView);
        Line("stay " + Pieces + "JumpOff " + Frame);
        Assert.True(game.ragdoll.ragdoll);

        World.Get<CameraZoomArea>(Pieces + "CameraZoomArea").signMesh = null;  // a zoom area with its trigger mesh only
        Click("InGamePanel/PauseButton");
        Click("PausePanel/RetryButton");
        Host.Run(0.1f);
        // The retry restores the broken and used pieces, the uncracked glass material and the
        // rider.
        Assert.True(Host.Find(Pieces + "Glass").activeSelf && Host.Find(Pieces + "TimeGlass").activeSelf && Host.Find(Pieces + "Boost").activeSelf);
        Assert.Equal("Glass", World.Get<Renderer>(Pieces + "Glass").sharedMaterial.name);
        Assert.False(game.ragdoll.ragdoll);
        Assert.Equal(60f, Camera.main.fieldOfView);
        Assert.Empty(Host.Errors);
    }

    [Theory]
    [InlineData(7f, false)]
    [InlineData(9f, true)]
    public void AnExplosiveGoesOffOnAHardHitThrowingTheRiderAndIsBackOnRetry(float speed, bool explodes)
    {
        var game = Play("Hard/hard1-D");
        Press("Accelerate");
        // At 7 the explosive holds. At 9 it goes off: it drops below -50, its model hides and the
        // rider is thrown. Retry puts it back at (0, 0.5, 4) with the model shown.
        Line("hit " + Pieces + "Explosive " + Frame + " " + speed);
        Host.Run(0.1f);
        Assert.Equal(explodes, Host.Find(Pieces + "Explosive").transform.position.y < -50f);
        Assert.Equal(explodes, game.ragdoll.ragdoll);
        Assert.Equal(explodes, !World.Get<Renderer>(Pieces + "Explosive/Model").enabled);
        Press("Retry");
        Assert.Equal(new Vector3(0f, 0.5f, 4f), Host.Find(Pieces + "Explosive").transform.position);
        Assert.True(World.Get<Renderer>(Pieces + "Explosive/Model").enabled);
    }

    [Fact]
    public void ATimeGlassCountdownWaitsWhilePaused()
    {
        Play("Hard/hard1-D");
        Press("Accelerate");
        Host.Step();
        Line("hit " + Pieces + "TimeGlass " + Frame + " 1");
        Assert.Equal("TimeGlassCracked", World.Get<Renderer>(Pieces + "TimeGlass").sharedMaterial.name);
        // One second counts toward the countdown; the two paused seconds do not. After 0.6 s more
        // of play, the glass breaks.
        Host.Run(1f);
        Press("Pause");
        Host.Run(2f);
        Assert.True(Host.Find(Pieces + "TimeGlass").activeSelf);
        Press("Continue");
        Press("Accelerate");
        Host.Run(0.6f);
        Assert.False(Host.Find(Pieces + "TimeGlass").activeSelf);
    }

    [Fact]
    public void AnchorsFollowTheirBodiesWhaleSplashesStarTurnsAxesStayFrozenYTurnsAndPiecesSnap()
    {
        var game = Play("Hard/hard1-D");
        var ball = Host.Find(Pieces + "BouncyBall/Ball").transform;
        // After the ball moves, the joint's connected anchor follows it once play starts; the
        // hinge's anchor sits at its platform.
        ball.position += Vector3.forward;
        Press("Accelerate");
        Assert.Equal(ball.position, World.Get<ConfigurableJoint>(Pieces + "BouncyBall/Ball").connectedAnchor);
        Assert.Equal(Host.Find(Pieces + "HingePlatform/Platform").transform.position, World.Get<HingeJoint>(Pieces + "HingePlatform/Platform").connectedAnchor);

        var star = Host.Find(Pieces + "Star").transform;
        float angle = star.eulerAngles.y;
        var crate = Body(Pieces + "Crate");
        // The crate is set moving sideways and turning, yet it ends near x 0, past z 32, and close
        // to its starting heading. Its x movement and its turn about y stay frozen.
        crate.velocity = new Vector3(3f, 0f, 1f);
        crate.angularVelocity = new Vector3(0f, 2f, 0f);
        Host.Run(3f);
        Assert.True(World.Get<ParticleSystem>(Pieces + "KillerWhale/SplashParticles").isPlaying);
        Assert.True(World.Get<ParticleSystem>(Pieces + "KillerWhale/BigSplashParticles").isPlaying);
        Assert.NotEqual(angle, star.eulerAngles.y, 1);
        Assert.True(Mathf.Abs(crate.position.x) < 0.1f && crate.position.z > 32f);
        Assert.True(Mathf.Abs(Mathf.DeltaAngle(0f, crate.rotation.eulerAngles.y)) < 5f);

        var block = Host.Find(Pieces + "Block").GetComponent<LevelObjectSettings>();
        // The block's Turn child starts at 90 degrees; SwitchYRotation brings it to 180 within 0.6
        // s.
        Assert.Equal(90f, block.transform.Find("Turn").localEulerAngles.y, 2);
        block.SwitchYRotation();
        Host.Run(0.6f);
        Assert.Equal(180f, block.transform.Find("Turn").localEulerAngles.y, 0);

        // From z 7.2, enabling snap moves the block to z 7 after one step.
        block.transform.position = new Vector3(0f, -0.25f, 7.2f);
        block.EnableSnap();
        Host.Step();
        Assert.Equal(7f, block.transform.position.z, 3);
        Assert.Empty(Host.Errors);
    }
    #endregion
}
