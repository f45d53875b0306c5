using UnityEngine;
using Xunit;

public class BootTests
{
    [Fact]
    public void FirstStartRegistersAndTheNextStartLogsInWithPlayerDat()
    {
        var dir = World.NewFolder();
        World.Boot(dir);
        var first = LevelFileManager.Instance.dataRecieved.d;
        Assert.True(System.IO.File.Exists(System.IO.Path.Combine(dir, "player.dat")));
        Assert.True(Host.Find("MainCanvas").activeInHierarchy);
        string uid = first.uid + "", pass = first.pass;

        World.Boot(dir);
        Assert.Equal(uid, LevelFileManager.Instance.dataRecieved.d.uid + "");
        Assert.Equal(pass, LevelFileManager.Instance.dataRecieved.d.pass);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void FirstStartPlaysTheIntroIntoTheMenuAndALevelReturnsToItsList()
    {
        SceneToScene.lastMenuAnimationName = null;  // a fresh program
        World.Boot();
        Assert.Equal("Logo Intro", MenuTests.State("Logo"));
        Assert.False(Menu.Instance.camAnimator.enabled);
        Host.Run(5f);
        Assert.Equal("MainMenu ShowIn", MenuTests.State("MainCanvas"));
        Assert.Equal("StarsScore ShowUp", MenuTests.State("MainCanvas/StarsScore"));

        World.TapMenu("Play"); World.TapMenu("Levels"); World.TapMenu("Medium");
        World.PlayLevel("MediumPanel");
        World.ToMenu();
        Assert.Equal("LogoOff", MenuTests.State("Logo"));
        Assert.Equal("MainMenu Medium F", MenuTests.State("MainCanvas"));
        Assert.Equal(Menu.MenuState.Medium, Menu.Instance.menuState);
        Assert.Empty(Host.Errors);
    }
}
