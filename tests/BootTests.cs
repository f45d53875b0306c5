/*
 * Tests of a program start, run against a level server. The first test starts in an empty folder
 * and opens the shared levels so that the first login completes. It then checks that player.dat
 * exists, that a second boot logs in with the same uid and pass, and that a start with no server
 * reachable reports one error and later reaches a session. The second test checks that a fresh
 * start plays the logo intro into the main menu, and that a finished level brings the player back
 * to its difficulty list.
 */
using UnityEngine;
using Xunit;

public class BootTests
{
    [Fact]
    public void FirstStartRegistersAndTheNextStartLogsInWithPlayerDat()
    {
        var dir = World.NewFolder();
        World.Start(dir);
        World.Tap("MainCanvas", "Menu", "UserCreated");  // the shared levels opened before the first login ends
        var browser = World.Get<UserLevelsList>("MainCanvas/UserCreatedPanel/List");
        World.RunUntil(() => browser.newPageLoaded);
        var first = LevelFileManager.Instance.dataRecieved.d;
        Assert.True(System.IO.File.Exists(System.IO.Path.Combine(dir, "player.dat")));
        Assert.True(Host.Find("MainCanvas").activeInHierarchy);
        // uid is compared as text (+ "") after the reboot, so the check holds whatever type the
        // field has.
        string uid = first.uid + "", pass = first.pass;

        World.Boot(dir);
        Assert.Equal(uid, LevelFileManager.Instance.dataRecieved.d.uid + "");
        Assert.Equal(pass, LevelFileManager.Instance.dataRecieved.d.pass);
        Assert.Empty(Host.Errors);

        string url = System.Environment.GetEnvironmentVariable("LEVEL_SERVER_URL");
        // The address is set before the start because the level manager picks it up there. It is
        // restored right after, so later tests see the real server.
        System.Environment.SetEnvironmentVariable("LEVEL_SERVER_URL", "http://127.0.0.1:1/");  // offline: nothing listens
        SceneToScene.lastMenuAnimationName = null;  // a fresh program
        World.Start(dir);
        System.Environment.SetEnvironmentVariable("LEVEL_SERVER_URL", url);
        World.RunUntil(() => Host.Errors.Count > 0);
        // After the first failed login, a hundred frames about 5 ms apart must add no second
        // error. The single error shows that the manager waits before it tries again.
        for (int i = 0; i < 100; i++) { Host.Step(); System.Threading.Thread.Sleep(5); }
        Assert.Single(Host.Errors);  // a pause before the next try
        // The environment variable is already restored, but the running manager still holds the
        // offline address, so its url is set back directly. The login then succeeds once a session
        // id arrives.
        LevelFileManager.Instance.url = url;
        World.RunUntil(() => !string.IsNullOrEmpty(LevelFileManager.Instance.dataRecieved.d.sid));
    }

    [Fact]
    public void FirstStartPlaysTheIntroIntoTheMenuAndALevelReturnsToItsList()
    {
        SceneToScene.lastMenuAnimationName = null;  // a fresh program
        World.Boot();
        Assert.Equal("Logo Intro", MenuTests.State("Logo"));
        // The camera animator stays off while the logo intro plays.
        Assert.False(Menu.Instance.camAnimator.enabled);
        Host.Run(5f);
        Assert.Equal("MainMenu ShowIn", MenuTests.State("MainCanvas"));
        Assert.Equal("StarsScore ShowUp", MenuTests.State("MainCanvas/StarsScore"));

        World.TapMenu("Play"); World.TapMenu("Levels"); World.TapMenu("Medium");
        World.PlayLevel("MediumPanel");
        // Back from the played level, the logo is switched off and the main menu opens on the
        // Medium list, not on the start screen.
        World.ToMenu();
        Assert.Equal("LogoOff", MenuTests.State("Logo"));
        Assert.Equal("MainMenu Medium F", MenuTests.State("MainCanvas"));
        Assert.Equal(Menu.MenuState.Medium, Menu.Instance.menuState);
        Assert.Empty(Host.Errors);
    }
}
