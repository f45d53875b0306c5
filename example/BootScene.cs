// Stands in for Unity's saved scene 0 "Boot": the persistent LevelFileManager (it loads the main menu itself).
using System;
using UnityEngine.Audio;
using B = Build;

public static class BootScene
{
    // The project's audio mixers: assets that every scene's SoundManager shares, made anew at each boot.
    public static AudioMixer masterMixer;
    public static AudioMixer engineMixer;

    public static void Build()
    {
        MakeMixers();
        var manager = B.Go("LevelFileManager", null, typeof(LevelFileManager)).GetComponent<LevelFileManager>();
        string url = Environment.GetEnvironmentVariable("LEVEL_SERVER_URL");
        if (string.IsNullOrEmpty(url)) url = "http://127.0.0.1:8642/";
        manager.url = url.EndsWith("/") ? url : url + "/";
    }

    public static void MakeMixers()
    {
        masterMixer = new AudioMixer("Master", "Default", "SoundOff", "MusicLowpass", "MusicLowpass2");
        masterMixer.SetFloat("musicVol", 0f);
        masterMixer.SetFloat("sfxVol", 0f);
        engineMixer = new AudioMixer("Engine");
        engineMixer.SetFloat("EngineVol", 0f);
    }
}
