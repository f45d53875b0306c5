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
}
