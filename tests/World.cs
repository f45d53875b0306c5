// Test helpers: a level server stand-in for the whole run, and a fresh start of the game as example/ starts it.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class World
{
    static World()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        Environment.SetEnvironmentVariable("LEVEL_SERVER_PORT", port.ToString());
        Environment.SetEnvironmentVariable("LEVEL_SERVER_DATA", NewFolder());
        Environment.SetEnvironmentVariable("LEVEL_SERVER_URL", "http://127.0.0.1:" + port + "/");
        new Thread(() => LevelServer.Program.Main()) { IsBackground = true }.Start();
        Thread.Sleep(300);
    }

    public static string NewFolder()
    {
        var dir = Path.Combine(Path.GetTempPath(), "bikegame-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    // A fresh start of the program: new player data unless a folder from an earlier start is given.
    public static void Start(string dataDir = null, int scene = 0)
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir ?? NewFolder());
        Host.Reset();
        Scenes.Register();
        SceneManager.LoadScene(scene);
        Host.Step();
    }

    // Boots and waits until the player is logged in and the main menu runs.
    public static void Boot(string dataDir = null)
    {
        Start(dataDir);
        RunUntil(() => LevelFileManager.Instance != null && !string.IsNullOrEmpty(LevelFileManager.Instance.dataRecieved.d.sid));
        Host.Run(1f);
    }

    // Steps frames until the condition holds (network answers arrive in real time).
    public static void RunUntil(Func<bool> condition, float seconds = 10f)
    {
        var end = DateTime.UtcNow.AddSeconds(seconds);
        while (!condition())
        {
            Assert.True(DateTime.UtcNow < end, "timed out");
            Host.Step();
            Thread.Sleep(2);
        }
    }

    // A tap on a control: the handler its onClick would call, on the component at that object path.
    public static object Tap(string path, string component, string method, params string[] args)
    {
        return Program.Call(Host.Find(path), component, method, args);
    }

    public static T Get<T>(string path) { return Host.Find(path).GetComponent<T>(); }

    // A tap on a main menu control (its Menu handler), then the screen's animation.
    public static void TapMenu(string method, params string[] args)
    {
        Tap("MainCanvas", "Menu", method, args);
        Host.Run(0.5f);
    }

    // A tap on a level of a list, then the Game scene until it runs.
    public static InGameController PlayLevel(string panel, int level = 1)
    {
        Tap("MainCanvas/" + panel + "/List", "LevelsList", "PlayLevel", level + "");
        RunUntil(() => SceneManager.GetActiveScene().name == "Game");
        Host.Run(1f);
        return InGameController.Instance;
    }

    // Quit from a level, back to the main menu.
    public static void ToMenu()
    {
        Tap("GameController", "InGameController", "Quit");
        RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu");
        Host.Run(1f);
    }

    // Accelerates for that long, then the bike reaches the finish.
    public static void Ride(float seconds)
    {
        InGameController.Instance.Accelerate();
        Host.Run(seconds);
        Program.Run("stay Level/Finish Level/Bikes/Bike0/Frame");
        Host.Run(0.5f);
    }
}
