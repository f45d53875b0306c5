/// <summary>
/// Values carried from one scene to the next: which level the Game or Editor scene loads, and
/// which menu screen the main menu returns to.
/// </summary>
public static class SceneToScene {

	// Resource path ("Levels/Easy/easy1-D") or saved file name without ".lvl" ("name-date...D",
	// "Download/name-date...D").
	public static string fileNameToLoad;
	public static string levelName;
	public static bool loadFromResources;

	// Server id and average vote (0..5) of a user level played from the browser.
	public static int levelID;
	public static float levelVote;

	public static string lastMenuAnimationName;
	public static Menu.MenuState menuState;
}
