using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    const string Easy = "MainCanvas/EasyPanel/List/Viewport/Content/";

    // A start up to the main menu after its intro.
    internal static void Menu(string dir = null)
    {
        World.Boot(dir);
        Host.Run(5f);
    }

    internal static void Tap(string method, params string[] args)
    {
        World.Tap("MainCanvas", "Menu", method, args);
        Host.Run(0.5f);
    }

    internal static string State(string path) { return World.Get<Animator>(path).GetCurrentAnimatorClipInfo(0)[0].clip.name; }

    // A tap on a level of a list, then the Game scene until it runs.
    internal static InGameController Play(string panel, int level)
    {
        World.Tap("MainCanvas/" + panel + "/List", "LevelsList", "PlayLevel", level + "");
        World.RunUntil(() => SceneManager.GetActiveScene().name == "Game");
        Host.Run(1f);
        return InGameController.Instance;
    }

    static void Escape()
    {
        Host.Key(KeyCode.Escape, true);
        Host.Step();
        Host.Key(KeyCode.Escape, false);
        Host.Run(0.5f);
    }

    static void Shows(string animation, global::Menu.MenuState state)
    {
        Assert.Equal(animation, State("MainCanvas"));
        Assert.Equal(state, global::Menu.Instance.menuState);
    }

    static int Stars() { return int.Parse(World.Get<Text>("MainCanvas/StarsScore/StarsText").text); }

    [Fact]
    public void MenuScreensOpenAndGoBackByBackOrEscapeAndExitQuits()
    {
        Menu();
        Tap("Play"); Shows("MainMenu Play", global::Menu.MenuState.Play);
        Tap("Levels"); Shows("MainMenu Levels", global::Menu.MenuState.Levels);
        foreach (var difficulty in new[] { "Easy", "Medium", "Hard" })
        {
            Tap(difficulty); Shows("MainMenu " + difficulty, System.Enum.Parse<global::Menu.MenuState>(difficulty));
            Escape(); Shows("MainMenu " + difficulty + " Back", global::Menu.MenuState.Levels);
        }
        Escape(); Shows("MainMenu Levels Back", global::Menu.MenuState.Play);
        Tap("UserCreated"); Shows("MainMenu UserCreated", global::Menu.MenuState.UserCreated);
        Tap("Back"); Shows("MainMenu UserCreated Back", global::Menu.MenuState.Play);
        Tap("Back"); Shows("MainMenu Play Back", global::Menu.MenuState.Home);
        Tap("Editor"); Shows("MainMenu Editor", global::Menu.MenuState.Editor);
        Escape(); Shows("MainMenu Editor Back", global::Menu.MenuState.Home);
        Tap("Settings"); Tap("About"); Shows("MainMenu About", global::Menu.MenuState.About);
        Tap("Back"); Shows("MainMenu About Back", global::Menu.MenuState.Settings);
        Escape(); Shows("MainMenu Settings Back", global::Menu.MenuState.Home);
        Escape(); Shows("MainMenu Exit", global::Menu.MenuState.Exit);
        Tap("Back"); Shows("MainMenu Exit Back", global::Menu.MenuState.Home);
        Assert.False(Host.QuitRequested);
        Tap("Back"); Tap("Exit");
        Assert.True(Host.QuitRequested);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void BoughtAndSelectedBikeAndHelmetAreTheGamesOnes()
    {
        Menu();
        StarsScore.Instance.IncreaseStars(15);
        Tap("Play"); Tap("Customization"); Tap("NextItem");
        Assert.Equal("2/3", global::Menu.Instance.itemCounterText.text);
        Assert.Equal("10", global::Menu.Instance.selectCostText.text);
        Tap("ItemSelect");
        Assert.Equal(5, Stars());
        Assert.True(global::Menu.Instance.selectedText.activeSelf);
        Tap("CustomizationStateSwitch"); Tap("NextItem"); Tap("ItemSelect");
        Assert.Equal(0, Stars());
        Escape();
        Assert.True(Host.Find("Customization/Bikes/Bike1").activeSelf);
        Assert.True(Host.Find("Customization/Rider/Helmets/Helmet1").activeSelf);

        Tap("Levels"); Tap("Easy");
        var game = Play("EasyPanel", 1);
        Assert.Equal("Bike1", game.currentBike.name);
        Assert.True(game.currentBike.gameObject.activeInHierarchy);
        Assert.Equal("Helmet1", game.currentHelmet.name);
        Assert.True(game.currentHelmet.gameObject.activeInHierarchy);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void SettingsMuteMusicAndSfxAndLeftHandedControlsShowInTheGame()
    {
        Menu();
        Tap("Settings");
        World.Get<Toggle>("MainCanvas/SettingsPanel/MusicToggle").isOn = true;
        World.Get<Toggle>("MainCanvas/SettingsPanel/SFXToggle").isOn = true;
        World.Get<Toggle>("MainCanvas/SettingsPanel/HandToggle").isOn = false;
        BootScene.masterMixer.GetFloat("musicVol", out float music);
        BootScene.masterMixer.GetFloat("sfxVol", out float sfx);
        BootScene.engineMixer.GetFloat("EngineVol", out float engine);
        Assert.Equal(new[] { -80f, -80f, -80f }, new[] { music, sfx, engine });
        World.Get<Toggle>("MainCanvas/SettingsPanel/MusicToggle").isOn = false;
        BootScene.masterMixer.GetFloat("musicVol", out music);
        Assert.Equal(0f, music);
        Assert.Equal(1, PlayerPrefs.GetInt("LeftOrRight"));

        Escape(); Tap("Play"); Tap("Levels"); Tap("Easy");
        var game = Play("EasyPanel", 1);
        Assert.True(game.LeftHanded.activeInHierarchy);
        Assert.False(game.RightHanded.activeInHierarchy);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void RewardedVideoGivesThreeStarsKeptAtTheNextStartAndAddPanelAndBuyButtonOpenAndClose()
    {
        var dir = World.NewFolder();
        Menu(dir);
        Assert.Equal(0, Stars());
        Tap("AddPanel");
        Assert.Equal(StarsScore.PanelState.Opened, StarsScore.Instance.addPanelState);
        Tap("FreeStarsRewardedVideo");
        Assert.Equal(3, Stars());
        Tap("BuyButton");
        Assert.Equal("StarsScore BuyButton Show", State("MainCanvas/StarsScore"));
        Tap("BuyButton");
        Assert.Equal(StarsScore.PanelState.Closed, StarsScore.Instance.buyButtonState);
        Tap("AddPanel");
        Assert.Equal(StarsScore.PanelState.Closed, StarsScore.Instance.addPanelState);

        Menu(dir);
        Assert.Equal(3, Stars());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void LevelListsShowLevelsInOrderWithIconsLocksAndEarnedStarsAndAnOpenLevelPlays()
    {
        Menu();
        Assert.Equal("easy1-D", World.Get<Text>(Easy + "1/LevelName").text);
        Assert.Equal("easy2-F", World.Get<Text>(Easy + "2/LevelName").text);
        Assert.True(World.Get<Image>(Easy + "1/Desert").enabled);
        Assert.True(World.Get<Image>(Easy + "2/Forest").enabled);
        Assert.False(Host.Find(Easy + "1/Lock").activeSelf);
        Assert.True(Host.Find(Easy + "2/Lock").activeSelf);
        Assert.False(Host.Find("MainCanvas/HardPanel/List/Viewport/Content/1/Lock").activeSelf);

        Tap("Play"); Tap("Levels"); Tap("Easy");
        var game = Play("EasyPanel", 1);
        Assert.Equal("easy1-D", game.levelNameText.text);
        Assert.Equal("Levels/Easy/easy1-D", SceneToScene.fileNameToLoad);
        PlayerPrefs.SetInt("easy1Star2", 1);  // as the finish saves a met objective
        World.Tap("GameController", "InGameController", "Quit");
        World.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu");
        Host.Run(1f);
        Assert.Equal(Color.grey, World.Get<Image>(Easy + "1/Star1").color);
        Assert.Equal(Color.white, World.Get<Image>(Easy + "1/Star2").color);
        Assert.Empty(Host.Errors);
    }

    [Theory]
    [InlineData("PlayLevel", 0)]
    [InlineData("UnlockLevelWithAds", 1)]
    public void ALockedLevelIsBoughtWithAStarOrUnlockedByAVideoAndPlays(string handler, int starsLeft)
    {
        Menu();
        StarsScore.Instance.IncreaseStars(1);
        Tap("Play"); Tap("Levels"); Tap("Easy");
        World.Tap("MainCanvas/EasyPanel/List", "LevelsList", handler, "2");
        Host.Run(0.5f);
        Assert.Equal(starsLeft, Stars());
        Assert.Equal(1, PlayerPrefs.GetInt("easy2Lock"));
        Assert.False(Host.Find(Easy + "2/Lock").activeSelf);
        Assert.Equal("easy2-F", Play("EasyPanel", 2).levelNameText.text);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void LockKeysStartWithFreeItemsAndFirstLevelsOpenAndPurchasesSurviveTheNextStart()
    {
        var dir = World.NewFolder();
        Menu(dir);
        foreach (var key in new[] { "Bike0Lock", "Helmet0Lock", "easy1Lock", "medium1Lock", "hard1Lock" })
            Assert.Equal(1, PlayerPrefs.GetInt(key));
        foreach (var key in new[] { "Bike1Lock", "Bike2Lock", "Helmet1Lock", "Helmet2Lock", "easy2Lock" })
            Assert.Equal(0, PlayerPrefs.GetInt(key));
        StarsScore.Instance.IncreaseStars(10);
        Tap("Play"); Tap("Customization"); Tap("NextItem"); Tap("ItemSelect");

        Menu(dir);
        Assert.Equal(1, PlayerPrefs.GetInt("Bike1Lock"));
        Assert.True(Host.Find("Customization/Bikes/Bike1").activeSelf);
        Assert.False(Host.Find("Customization/Bikes/Bike0").activeSelf);
    }

    [Theory]
    [InlineData("bike", 9)]
    [InlineData("helmet", 4)]
    [InlineData("level", 0)]
    public void APurchaseWithTooFewStarsIsRefused(string what, int stars)
    {
        Menu();
        StarsScore.Instance.IncreaseStars(stars);
        Tap("Play");
        if (what == "level")
        {
            Tap("Levels"); Tap("Easy");
            World.Tap("MainCanvas/EasyPanel/List", "LevelsList", "PlayLevel", "2");
        }
        else
        {
            Tap("Customization");
            if (what == "helmet") Tap("CustomizationStateSwitch");
            Tap("NextItem"); Tap("ItemSelect");
        }
        Host.Run(1.5f);
        Assert.Equal(stars, Stars());
        Assert.Equal("StarsScore CantUpdateValue", State("MainCanvas/StarsScore"));
        Assert.Equal(0, PlayerPrefs.GetInt(what == "bike" ? "Bike1Lock" : what == "helmet" ? "Helmet1Lock" : "easy2Lock"));
        Assert.NotEqual("MainMenu Loading", State("MainCanvas"));
    }

    [Fact]
    public void ResetBringsStarsUnlocksAndItemsBackToTheStart()
    {
        Menu();
        StarsScore.Instance.IncreaseStars(12);
        Tap("Play"); Tap("Levels"); Tap("Easy");
        World.Tap("MainCanvas/EasyPanel/List", "LevelsList", "PlayLevel", "2");
        Escape(); Escape();
        Tap("Customization"); Tap("NextItem"); Tap("ItemSelect");
        Escape(); Escape();
        Tap("Settings"); Tap("Reset"); Tap("ResetYes");
        Host.Run(1f);
        Assert.Equal(0, Stars());
        Assert.Equal(0, PlayerPrefs.GetInt("easy2Lock"));
        Assert.True(Host.Find(Easy + "2/Lock").activeSelf);
        Assert.Equal(0, PlayerPrefs.GetInt("Bike1Lock"));
        Assert.Equal(0, PlayerPrefs.GetInt("CurrentBike"));
        Assert.True(Host.Find("Customization/Bikes/Bike0").activeSelf);
        Assert.False(Host.Find("Customization/Bikes/Bike1").activeSelf);
        Assert.Empty(Host.Errors);
    }
}
