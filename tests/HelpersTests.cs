using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Xunit.Abstractions;

public class HelpersTests
{
    readonly ITestOutputHelper o;
    public HelpersTests(ITestOutputHelper o) { this.o = o; }

    [Fact]
    public void Explore()
    {
        World.Boot();
        Host.Run(5f);
        World.Tap("MainCanvas/EasyPanel/List", "LevelsList", "PlayLevel", "1");
        World.RunUntil(() => SceneManager.GetActiveScene().name == "Game");
        Host.Run(1f);
        var game = InGameController.Instance;
        var bike = game.frame;
        foreach (var k in bike.root.GetComponentsInChildren<IK>()) o.WriteLine($"IK {k.name} en {k.enabled} end {k.End.position} target {k.EndIK.position} d {Vector3.Distance(k.End.position, k.EndIK.position)} mid {k.Mid.position} hint {k.MidIK.position}");
        foreach (var k in bike.root.GetComponentsInChildren<ConfigurableJointIK>()) o.WriteLine($"CIK {k.name} en {k.enabled}");
        foreach (var e in Host.Errors) o.WriteLine("ERR " + e);
    }
}
