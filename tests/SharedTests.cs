/*
 * Drives the game end to end against the level server that World starts, through the user levels
 * screen. Shared uploads 21 levels from the editor once per run and keeps their common prefix in a
 * static field. Browser always calls Shared before its own boot, so the editor session never cuts
 * into a browsing session. Tests that pass one data folder to two Browser calls check what
 * survives a restart through player.dat. Search, Count, Download and Play all assume the user
 * levels screen is already open.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class SharedTests
{
    const string List = "MainCanvas/UserCreatedPanel/List";
    const string Rows = List + "/Viewport/Content/";
    /// <summary>
    /// Stays null until Shared first runs, then holds the prefix of all 21 uploaded level names for
    /// every test in the run.
    /// </summary>
    static string word;

    // 21 levels shared once per run through the editor's own upload, named by one word and their number.
    static string Shared()
    {
        if (word != null) return word;
        World.Boot();
        World.Tap("MainCanvas", "Menu", "AddLevel");
        World.RunUntil(() => SceneManager.GetActiveScene().name == "Editor" && Level.Instance != null);
        // Six hex characters from a new Guid, so the prefix is "w" followed by them and a search
        // for it finds only this run's uploads.
        word = "w" + Guid.NewGuid().ToString("N").Substring(0, 6);
        for (int i = 1; i <= 21; i++)
        {
            // Clearing the flag first makes the wait below see only this upload's confirmation;
            // otherwise every upload after the first would pass at once on the earlier text.
            LevelEditor.Instance.levelUploadedText.enabled = false;
            Level.Instance.SetLevelName(word + i);
            Level.Instance.UploadLevel();
            World.RunUntil(() => LevelEditor.Instance.levelUploadedText.enabled);
        }
        return word;
    }

    // A start up to the main menu after its intro, then its user levels screen.
    static UserLevelsList Browser(string dir = null)
    {
        Shared();
        SceneToScene.lastMenuAnimationName = null;  // a fresh program
        World.Boot(dir);
        Host.Run(5f);
        World.TapMenu("UserCreated");
        var browser = World.Get<UserLevelsList>(List);
        World.RunUntil(() => browser.newPageLoaded);  // the server's answer comes in real time
        return browser;
    }

    static void Search(string text)
    {
        World.Get<InputField>("MainCanvas/UserCreatedPanel/SearchField").text = text;
        World.TapMenu("Search", "MainCanvas/UserCreatedPanel/SearchField");
        // Waits until the search list has entries, so a search with no results fails by timeout
        // after ten seconds.
        World.RunUntil(() => World.Get<UserLevelsList>(List).listSearch.Count > 0);
    }

    static string Text(string path) { return World.Get<Text>(Rows + path).text; }
    static string Count() { return Text("LoadingElement(Clone)/CountText"); }

    static void Download(string level)
    {
        Search(level);
        // Downloads row 0 of the results, so the searched name must put the wanted level first;
        // the wait ends when that row shows its play button.
        World.TapMenu("DownloadUserLevel", Rows + "0");
        World.RunUntil(() => Host.Find(Rows + "0/PlayButton").activeSelf);
    }

    static InGameController Play(int row)
    {
        // The favourite list holds downloaded levels, newest first as the download test asserts,
        // so row 0 is the latest download.
        World.TapMenu("OrderFavourite");
        World.Tap("MainCanvas", "Menu", "PlayUserLevel", Rows + row);
        World.RunUntil(() => SceneManager.GetActiveScene().name == "Game");
        Host.Run(1f);
        return InGameController.Instance;
    }

    [Fact]
    public void ASharedLevelIsListedDownloadedKeptPlayedRatedAndShowsItsBestTime()
    {
        var dir = World.NewFolder();
        Browser(dir);
        Assert.Equal(Shared() + "21", Text("0/NameText"));
        Assert.False(World.Get<Text>(Rows + "0/BestScore").enabled);
        // The count text shows the total in the server's last answer, not just the rows loaded so
        // far.
        Assert.Equal(LevelFileManager.Instance.dataRecieved.d.count + "", Count());
        World.TapMenu("OrderTop");
        World.RunUntil(() => World.Get<UserLevelsList>(List).topPageLoaded);
        Assert.Equal(LevelFileManager.Instance.dataRecieved.d.count + "", Count());
        Download(Shared() + "7");

        Browser(dir);
        var game = Play(0);
        Assert.Equal(Shared() + "7", game.levelNameText.text);
        World.Ride(1.5f);
        Assert.True(Host.Find("InGameCanvas/InGame/RatePanel").activeSelf);
        World.Get<Button>("InGameCanvas/InGame/RatePanel/RateButtons/Rate4").onClick.Invoke();
        World.RunUntil(() => game.rateStatus.enabled);
        // After a vote, every rate button is still enabled and the rate tip is hidden.
        Assert.All(game.rateButtons, button => Assert.True(button.enabled));
        Assert.False(game.rateTip.enabled);
        string best = World.Get<Text>("InGameCanvas/InGame/InGamePanel/Timer").text;

        World.ToMenu();
        World.TapMenu("OrderFavourite");
        // The list's best time is the timer text read at the finish.
        Assert.Equal(best, Text("0/BestScore"));
        Assert.True(World.Get<Text>(Rows + "0/BestScore").enabled);
        Search(Shared() + "7");
        // A single vote of 4 gives an average shown as "4.0" and a vote count of "(1)".
        Assert.Equal("4.0", Text("0/RatingText"));
        Assert.Equal("(1)", Text("0/VotesCountText"));
        Assert.Empty(Host.Errors);
    }

    // Pages of 20 from the server: scrolling to the end asks for the next page while the server has one.
    [Theory]
    [InlineData("OrderTop")]
    [InlineData("Search")]
    public void ScrollingToTheEndOfAListLoadsItsNextPageUntilTheLast(string order)
    {
        var browser = Browser();
        if (order == "Search") Search(Shared()); else World.TapMenu(order);
        var list = browser.GetCurrentList(browser.currentList);
        World.RunUntil(() => list.Count > 0);
        int count = LevelFileManager.Instance.dataRecieved.d.count;
        // The first page has at most 20 rows. With 21 search results the list holds 20 and the
        // count text says 21.
        Assert.Equal(Math.Min(20, count), list.Count);
        Assert.Equal(count + "", Count());
        if (order == "Search") Assert.Equal(21, count);

        string scroll = "call \"" + List + "/Scrollbar Vertical\" Scrollbar set_value ";  // as typed at the start
        Program.Run(scroll + "0");
        // Trace with 21 results: 20 rows become min(40, 21) = 21. Moving back to 0 then asks
        // nothing more, so the check below sees min(60, 21) = 21.
        World.RunUntil(() => list.Count == Math.Min(40, count));
        Program.Run(scroll + "1");
        Program.Run(scroll + "0");
        var wait = DateTime.UtcNow.AddSeconds(0.5);
        World.RunUntil(() => DateTime.UtcNow > wait);  // time for an answer to come
        Assert.Equal(Math.Min(60, count), list.Count);  // nothing more once the last page is in
        // Rows are numbered from 1, so row index 20 of 21 shows "21.".
        Assert.Equal(list.Count + ".", Text(list.Count - 1 + "/NumberText"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void DownloadsAreKeptInPlayerDatNewestFirstAndShowAsPlayableInTheServerLists()
    {
        var dir = World.NewFolder();
        Browser(dir);
        Download(Shared() + "3");
        Search(Shared() + "4");
        World.Tap("MainCanvas", "Menu", "DownloadUserLevel", Rows + "0");
        // A bare Tap with no animation wait switches lists while the download is still running, so
        // the test checks that the download still arrives.
        World.TapMenu("OrderFavourite");  // another list before the download ends
        World.RunUntil(() => World.Get<UserLevelsList>(List).listFavourite.Count == 2);
        Assert.Equal(Shared() + "4", Text("0/NameText"));
        var saved = (LevelFileManager.d)BinarySaver.Load(System.IO.Path.Combine(dir, "player.dat"));
        Assert.Equal(new[] { Shared() + "4", Shared() + "3" }, saved.loadedUserLevels.ConvertAll(f => f.level_name));

        Browser(dir);
        Search(Shared() + "3");
        Assert.True(Host.Find(Rows + "0/PlayButton").activeSelf);
        Assert.False(Host.Find(Rows + "0/DownloadButton").activeSelf);
        World.TapMenu("OrderFavourite");
        Assert.Equal(Shared() + "4", Text("0/NameText"));
        Assert.Equal(Shared() + "3", Text("1/NameText"));
        // On the favourite list the count text is the number of kept levels.
        Assert.Equal("2", Count());
    }

    [Theory]
    [InlineData(2.5f, 1f)]
    [InlineData(1f, 2.5f)]
    public void OnlyABetterTimeReplacesTheKeptBestTime(float first, float second)
    {
        var dir = World.NewFolder();
        Browser(dir);
        Download(Shared() + "5");
        var game = Play(0);
        World.Ride(first);
        // Retry restarts the same level without leaving the Game scene.
        World.Tap("GameController", "InGameController", "Retry");
        Host.Run(0.5f);
        World.Ride(second);

        var saved = (LevelFileManager.d)BinarySaver.Load(System.IO.Path.Combine(dir, "player.dat"));
        // Both data rows must keep the roughly one-second ride. When it came first, the slower
        // second run must not replace it, and when it came second, it must replace the slower one.
        Assert.InRange(saved.loadedUserLevels[0].bestTime, 0.9f, 1.4f);
        Assert.Empty(Host.Errors);
    }
}
