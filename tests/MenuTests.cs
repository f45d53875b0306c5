/*
 * Walks the main menu through its screens, purchases, settings and level lists, and checks the
 * animator clip, Menu state, star count and PlayerPrefs keys that result. Most tests begin with
 * Menu, which boots and waits out the intro, then chain TapMenu calls in the order the screens
 * open, so each tap relies on the screen the previous tap showed. Tests that pass a folder from
 * World.NewFolder boot twice into it to check that stars, locks and selected items are read back
 * at the next start.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// Path prefix of the easy list's entries, whose children are named by level number.
    /// </summary>
    const string Easy = "MainCanvas/EasyPanel/List/Viewport/Content/";

    // A start up to the main menu after its intro.
    internal static void Menu(string dir = null)
    {
        World.Boot(dir);
        // Five seconds lets the intro finish before any tap.
        Host.Run(5f);
    }

    /// <summary>
    /// Indexes clip 0 directly, so it throws if the animator has no clip; call it only after a
    /// screen has settled.
    /// </summary>
    internal static string State(string path) { return World.Get<Animator>(path).GetCurrentAnimatorClipInfo(0)[0].clip.name; }

    static void Escape()
    {
        // The key is held for one step so a frame sees it pressed, then released, and 0.5 s lets
        // the back transition play.
        Host.Key(KeyCode.Escape, true);
        Host.Step();
        Host.Key(KeyCode.Escape, false);
        Host.Run(0.5f);
    }

    /// <summary>
    /// global:: is needed because inside this class the name Menu refers to the static Menu method,
    /// not to the Menu type.
    /// </summary>
    static void Shows(string animation, global::Menu.MenuState state)
    {
        Assert.Equal(animation, State("MainCanvas"));
        Assert.Equal(state, global::Menu.Instance.menuState);
    }

    /// <summary>
    /// Reads the star count from the on-screen text and throws if that text is not a whole number.
    /// </summary>
    static int Stars() { return int.Parse(World.Get<Text>("MainCanvas/StarsScore/StarsText").text); }

    [Fact]
    public void MenuScreensOpenAndGoBackByBackOrEscapeAndExitQuits()
    {
        Menu();
        World.TapMenu("Play"); Shows("MainMenu Play", global::Menu.MenuState.Play);
        World.TapMenu("Levels"); Shows("MainMenu Levels", global::Menu.MenuState.Levels);
        foreach (var difficulty in new[] { "Easy", "Medium", "Hard" })
        {
            // Enum.Parse needs each difficulty's MenuState member to have the same name as its
            // button.
            World.TapMenu(difficulty); Shows("MainMenu " + difficulty, System.Enum.Parse<global::Menu.MenuState>(difficulty));
            Escape(); Shows("MainMenu " + difficulty + " Back", global::Menu.MenuState.Levels);
        }
        // Backing out of Levels returns to Play, not Home, so back steps up one level at a time.
        Escape(); Shows("MainMenu Levels Back", global::Menu.MenuState.Play);
        World.TapMenu("UserCreated"); Shows("MainMenu UserCreated", global::Menu.MenuState.UserCreated);
        World.TapMenu("Back"); Shows("MainMenu UserCreated Back", global::Menu.MenuState.Play);
        World.TapMenu("Back"); Shows("MainMenu Play Back", global::Menu.MenuState.Home);
        World.TapMenu("Editor"); Shows("MainMenu Editor", global::Menu.MenuState.Editor);
        Escape(); Shows("MainMenu Editor Back", global::Menu.MenuState.Home);
        World.TapMenu("Settings"); World.TapMenu("About"); Shows("MainMenu About", global::Menu.MenuState.About);
        World.TapMenu("Back"); Shows("MainMenu About Back", global::Menu.MenuState.Settings);
        Escape(); Shows("MainMenu Settings Back", global::Menu.MenuState.Home);
        // Escape from Home opens the Exit screen rather than quitting, and only the Exit tap sets
        // QuitRequested.
        Escape(); Shows("MainMenu Exit", global::Menu.MenuState.Exit);
        World.TapMenu("Back"); Shows("MainMenu Exit Back", global::Menu.MenuState.Home);
        Assert.False(Host.QuitRequested);
        World.TapMenu("Back"); World.TapMenu("Exit");
        Assert.True(Host.QuitRequested);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void BoughtAndSelectedBikeAndHelmetAreTheGamesOnes()
    {
        Menu();
        // Starting from 15 stars, the second bike costs 10, which leaves 5, and the second helmet
        // then costs the remaining 5, which leaves 0.
        StarsScore.Instance.IncreaseStars(15);
        World.TapMenu("Play"); World.TapMenu("Customization"); World.TapMenu("NextItem");
        Assert.Equal("2/3", global::Menu.Instance.itemCounterText.text);
        Assert.Equal("10", global::Menu.Instance.selectCostText.text);
        World.TapMenu("ItemSelect");
        Assert.Equal(5, Stars());
        Assert.True(global::Menu.Instance.selectedText.activeSelf);
        // The state switch moves the customization screen from bikes to helmets, so the same
        // NextItem and ItemSelect taps then pick a helmet.
        World.TapMenu("CustomizationStateSwitch"); World.TapMenu("NextItem"); World.TapMenu("ItemSelect");
        Assert.Equal(0, Stars());
        Escape();
        Assert.True(Host.Find("Customization/Bikes/Bike1").activeSelf);
        Assert.True(Host.Find("Customization/Rider/Helmets/Helmet1").activeSelf);

        World.TapMenu("Levels"); World.TapMenu("Easy");
        var game = World.PlayLevel("EasyPanel", 1);
        // The game scene activates the bike and helmet chosen in the menu.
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
        World.TapMenu("Settings");
        World.Get<Toggle>("MainCanvas/SettingsPanel/MusicToggle").isOn = true;
        World.Get<Toggle>("MainCanvas/SettingsPanel/SFXToggle").isOn = true;
        World.Get<Toggle>("MainCanvas/SettingsPanel/HandToggle").isOn = false;
        BootScene.masterMixer.GetFloat("musicVol", out float music);
        BootScene.masterMixer.GetFloat("sfxVol", out float sfx);
        BootScene.engineMixer.GetFloat("EngineVol", out float engine);
        // A toggle that is on mutes its channel at -80 dB; the SFX toggle sets both the sfx and
        // engine volumes.
        Assert.Equal(new[] { -80f, -80f, -80f }, new[] { music, sfx, engine });
        World.Get<Toggle>("MainCanvas/SettingsPanel/MusicToggle").isOn = false;
        BootScene.masterMixer.GetFloat("musicVol", out music);
        // Turning the music toggle off again restores 0 dB.
        Assert.Equal(0f, music);
        Assert.Equal(1, PlayerPrefs.GetInt("LeftOrRight"));

        Escape(); World.TapMenu("Play"); World.TapMenu("Levels"); World.TapMenu("Easy");
        var game = World.PlayLevel("EasyPanel", 1);
        // With the hand toggle off, the game shows the left-handed controls and hides the
        // right-handed ones.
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
        // Each second tap on AddPanel or BuyButton closes what the first tap opened.
        World.TapMenu("AddPanel");
        Assert.Equal(StarsScore.PanelState.Opened, StarsScore.Instance.addPanelState);
        World.TapMenu("FreeStarsRewardedVideo");
        Assert.Equal(3, Stars());
        World.TapMenu("BuyButton");
        Assert.Equal("StarsScore BuyButton Show", State("MainCanvas/StarsScore"));
        World.TapMenu("BuyButton");
        Assert.Equal(StarsScore.PanelState.Closed, StarsScore.Instance.buyButtonState);
        World.TapMenu("AddPanel");
        Assert.Equal(StarsScore.PanelState.Closed, StarsScore.Instance.addPanelState);

        Menu(dir);
        // The three stars from the video are read back after a fresh boot into the same folder.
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
        // The first hard level is open from the start, just like the first easy level.
        Assert.False(Host.Find("MainCanvas/HardPanel/List/Viewport/Content/1/Lock").activeSelf);

        World.TapMenu("Play"); World.TapMenu("Levels"); World.TapMenu("Easy");
        var game = World.PlayLevel("EasyPanel", 1);
        Assert.Equal("easy1-D", game.levelNameText.text);
        Assert.Equal("Levels/Easy/easy1-D", SceneToScene.fileNameToLoad);
        PlayerPrefs.SetInt("easy1Star2", 1);  // as the finish saves a met objective
        World.ToMenu();
        // Grey marks an objective not met and white one that was met, read from the easy1StarN
        // keys when the menu comes back.
        Assert.Equal(Color.grey, World.Get<Image>(Easy + "1/Star1").color);
        Assert.Equal(Color.white, World.Get<Image>(Easy + "1/Star2").color);
        Assert.Empty(Host.Errors);
    }

    /// <summary>
    /// Buying the locked level through PlayLevel spends the one star, which leaves 0; the video
    /// unlock leaves the star, which leaves 1.
    /// </summary>
    [Theory]
    [InlineData("PlayLevel", 0)]
    [InlineData("UnlockLevelWithAds", 1)]
    public void ALockedLevelIsBoughtWithAStarOrUnlockedByAVideoAndPlays(string handler, int starsLeft)
    {
        Menu();
        StarsScore.Instance.IncreaseStars(1);
        World.TapMenu("Play"); World.TapMenu("Levels"); World.TapMenu("Easy");
        World.Tap("MainCanvas/EasyPanel/List", "LevelsList", handler, "2");
        Host.Run(0.5f);
        Assert.Equal(starsLeft, Stars());
        // A lock key of 1 means the level is open.
        Assert.Equal(1, PlayerPrefs.GetInt("easy2Lock"));
        Assert.False(Host.Find(Easy + "2/Lock").activeSelf);
        Assert.Equal(Color.white, World.Get<Image>(Easy + "2/Forest").color);
        Assert.Equal("easy2-F", World.PlayLevel("EasyPanel", 2).levelNameText.text);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void LockKeysStartWithFreeItemsAndFirstLevelsOpenAndPurchasesSurviveTheNextStart()
    {
        var dir = World.NewFolder();
        Menu(dir);
        // The free first items and first levels start with a lock value of 1, which means
        // unlocked; the others start at 0.
        foreach (var key in new[] { "Bike0Lock", "Helmet0Lock", "easy1Lock", "medium1Lock", "hard1Lock" })
            Assert.Equal(1, PlayerPrefs.GetInt(key));
        foreach (var key in new[] { "Bike1Lock", "Bike2Lock", "Helmet1Lock", "Helmet2Lock", "easy2Lock" })
            Assert.Equal(0, PlayerPrefs.GetInt(key));
        StarsScore.Instance.IncreaseStars(10);
        World.TapMenu("Play"); World.TapMenu("Customization"); World.TapMenu("NextItem"); World.TapMenu("ItemSelect");

        Menu(dir);
        Assert.Equal(1, PlayerPrefs.GetInt("Bike1Lock"));
        Assert.True(Host.Find("Customization/Bikes/Bike1").activeSelf);
        Assert.False(Host.Find("Customization/Bikes/Bike0").activeSelf);
    }

    [Theory]
    [InlineData("bike", 9)]
    [InlineData("level", 0)]
    public void APurchaseWithTooFewStarsIsRefused(string what, int stars)
    {
        Menu();
        StarsScore.Instance.IncreaseStars(stars);
        World.TapMenu("Play");
        if (what == "level")
        {
            World.TapMenu("Levels"); World.TapMenu("Easy");
            World.Tap("MainCanvas/EasyPanel/List", "LevelsList", "PlayLevel", "2");
        }
        else
        {
            World.TapMenu("Customization"); World.TapMenu("NextItem"); World.TapMenu("ItemSelect");
        }
        // 1.5 s lets the refusal animation play; no stars are spent, the lock key stays 0 and no
        // level starts loading.
        Host.Run(1.5f);
        Assert.Equal(stars, Stars());
        Assert.Equal("StarsScore CantUpdateValue", State("MainCanvas/StarsScore"));
        Assert.Equal(0, PlayerPrefs.GetInt(what == "bike" ? "Bike1Lock" : "easy2Lock"));
        Assert.NotEqual("MainMenu Loading", State("MainCanvas"));
    }

    [Fact]
    public void ResetBringsStarsUnlocksAndItemsBackToTheStart()
    {
        Menu();
        // 12 stars buy level 2 for 1 and the second bike for 10, which leaves 1 before the reset.
        StarsScore.Instance.IncreaseStars(12);
        World.TapMenu("Play"); World.TapMenu("Levels"); World.TapMenu("Easy");
        World.Tap("MainCanvas/EasyPanel/List", "LevelsList", "PlayLevel", "2");
        // Two escapes step back from the easy list to the Play screen, where Customization is
        // reached.
        Escape(); Escape();
        World.TapMenu("Customization"); World.TapMenu("NextItem"); World.TapMenu("ItemSelect");
        Escape(); Escape();
        World.TapMenu("Settings"); World.TapMenu("Reset"); World.TapMenu("ResetYes");
        Host.Run(1f);
        Assert.Equal(0, Stars());
        Assert.Equal(0, PlayerPrefs.GetInt("easy2Lock"));
        Assert.True(Host.Find(Easy + "2/Lock").activeSelf);
        Assert.Equal(0, PlayerPrefs.GetInt("Bike1Lock"));
        // The reset sets CurrentBike back to 0, so the first bike is shown again.
        Assert.Equal(0, PlayerPrefs.GetInt("CurrentBike"));
        Assert.True(Host.Find("Customization/Bikes/Bike0").activeSelf);
        Assert.False(Host.Find("Customization/Bikes/Bike1").activeSelf);

        StarsScore.Instance.IncreaseStars(1);  // bought again in the same visit: shown open at once
        World.Tap("MainCanvas/EasyPanel/List", "LevelsList", "PlayLevel", "2");
        Host.Run(0.5f);
        Assert.False(Host.Find(Easy + "2/Lock").activeSelf);
        Assert.Empty(Host.Errors);
    }
}
