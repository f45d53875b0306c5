// The start's scene list, as Unity's build settings hold it: each scene's builder registered with the host.
using UnityEngine;

public static class Scenes
{
    public static void Register()
    {
        Prefabs.Build();
        Host.RegisterScene(0, "Boot", BootScene.Build);
        Host.RegisterScene(1, "MainMenu", MainMenuScene.Build);
        Host.RegisterScene(2, "Game", GameScene.Build);
        Host.RegisterScene(3, "Editor", EditorScene.Build);
    }
}
