using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class LevelsList : MonoBehaviour
{
    public int levelCost = 1; // value needed to unlock these levels

    int levelsCount; // number of levels in list
    public RectTransform elementPrefab; // element prefab to instantiate
    public RectTransform moreElementPrefab; // more prefab
    RectTransform content; // content objekt

    public LevelDifficulty levelDifficulty;

    // Lists for each element in level list
    List<Animator> levelButtonsAnimators = new List<Animator>();
    List<Transform> levelButtons = new List<Transform>();
    List<string> levelNames = new List<string>();

    // Gets list of levels and prepares
    public void PrepareLevelElements()
    {
        // Get content and destroy all levels
        content = (RectTransform)transform.Find("Viewport/Content");
        // GetComponentsInChildren goes through the whole tree, so only direct children of Content
        // are destroyed; DestroyImmediate is used so childCount is already lower when
        // AddLevelElement reads it.
        Transform[] children = (Transform[])content.GetComponentsInChildren<Transform>();
        foreach (Transform child in children)
        {
            if (child != null && child != content.transform && child.name != moreElementPrefab.name && child.parent == content.transform)
                DestroyImmediate(child.gameObject);
        }
        
        // Get all levels and add them in form of the prefabs
        List<string> allLevelNames = BinarySaver.GetTextResources(GetFolderPath()); // get all files from resources
        levelsCount = allLevelNames.Count;
        // Filled by level number and not by file order, so every file must parse to a distinct
        // number from 1 to the file count; any other number leaves a null entry or throws.
        List<string> sortedLevelNames = new List<string>(new string[allLevelNames.Count]);
        
        string levelDiff = string.Empty;
        if (levelDifficulty == LevelDifficulty.Easy)
            levelDiff = "easy";
        else if (levelDifficulty == LevelDifficulty.Medium)
            levelDiff = "medium";
        else if (levelDifficulty == LevelDifficulty.Hard)
            levelDiff = "hard";
        
        // crete sorted list
        foreach (string levelName in allLevelNames)
        {
            int nameIndex;
            // The last two characters are dropped and the difficulty word is removed, e.g.
            // "easy3D" gives "easy3" and then 3; if parsing fails nameIndex is 0 and the index -1
            // throws.
            string cleanName = levelName.Remove(levelName.Length - 2);
            int.TryParse(cleanName.Replace(levelDiff, string.Empty), out nameIndex);
            Debug.Log(nameIndex - 1);
            sortedLevelNames[nameIndex - 1] = levelName;
        }
        
        // For each level we add a new element to the list
        foreach (string levelName in sortedLevelNames)
            AddLevelElement(levelName);
    }

    // Add new level element at the end of the list
    public void AddLevelElement(string levelName)
    {
        // we get children after all elements are destroyed after creation of new file
        content = (RectTransform)transform.Find("Viewport/Content");
        // The count is read again from the hierarchy, so the "more" element already under Content
        // is not counted as a level.
        levelsCount = content.childCount - 1;

        // Instantiate new element and set it up
        Transform newElement = (Transform)Instantiate(elementPrefab, content.localPosition, elementPrefab.rotation);
        newElement.SetParent(content, false);
        newElement.gameObject.SetActive(true);

        newElement.localPosition = new Vector2(levelsCount * elementPrefab.rect.width, newElement.localPosition.y);
        // The element name is its 1-based number; SetUp parses it back with int.Parse to bind the
        // buttons.
        newElement.name = (levelsCount + 1) + string.Empty;
        
        newElement.Find("LevelNumber").GetComponent<Text>().text = (levelsCount + 1) + ".";
        newElement.Find("LevelName").GetComponent<Text>().text = levelName;
        newElement.Find("BuyUnlock/UnlockText").GetComponent<Text>().text = string.Empty + levelCost;

        levelsCount++; // increment levels count at the end
        content.offsetMax = new Vector2((levelsCount + 1) * elementPrefab.rect.width, content.offsetMax.y); // update content max offset

        // icon info
        string icon = levelName.Substring(levelName.Length - 1);
        switch (icon)
        {
            case "D":
                newElement.Find("Desert").GetComponent<Image>().enabled = true;
                break;
            case "F":
                newElement.Find("Forest").GetComponent<Image>().enabled = true;
                break;
            case "A":
                newElement.Find("Arctic").GetComponent<Image>().enabled = true;
                break;
        }

        // if more side element not instantited, then instatiate it
        if(!moreElementPrefab.gameObject.activeSelf)
        {
            moreElementPrefab.SetParent(content, false); // set as parent
            moreElementPrefab.gameObject.SetActive(true); // set active
        }

        // Keeps the "more" element after every level element whatever order the elements were
        // added in.
        moreElementPrefab.SetAsLastSibling(); // always set more element as last in list
    }

    // gets all level element objects and sets them all up
    public void SetUp()
    {
        // Call after PrepareLevelElements; the lists are rebuilt from the children of Content, and
        // levelNames index i belongs to level i + 1.
        levelsCount = 0; // levels count is zero

        // clear all lists to prepare for fresh elements
        levelButtonsAnimators.Clear();
        levelButtons.Clear();
        levelNames.Clear();

        content = (RectTransform)transform.Find("Viewport/Content"); // get content

        // add element if it is not the "more" element
        foreach (Transform tr in content)
        {
            if (tr.name != moreElementPrefab.name)
            {
                levelButtonsAnimators.Add(tr.GetComponent<Animator>()); // animator
                levelButtons.Add(tr); // button itself
                levelNames.Add(tr.Find("LevelName").GetComponent<Text>().text); // level name

                int levelNumber = int.Parse(tr.name); // get button numnber
                // levelNumber is a new local on each pass, so each listener keeps its own number.
                tr.GetComponent<Button>().onClick.AddListener(() => PlayLevel(levelNumber)); // add listener to button on element
                tr.Find("BuyUnlock").GetComponent<Button>().onClick.AddListener(() => PlayLevel(levelNumber)); // add listener to buy button on element
                tr.Find("AdsUnlock").GetComponent<Button>().onClick.AddListener(() => UnlockLevelWithAds(levelNumber)); // add listener to buy button on element

                levelsCount++; // add one to level count
            }
        }

        UpdateAllElements(); // after we are done, update elements
    }
    
    void OnEnable()
    {
    }

    // Update all elements
    public void UpdateAllElements()
    {
        for (int i = 0; i < levelsCount; i++)
            UpdateElement(i); // update them    
    }

    // update element with index elementIndex
    public void UpdateElement(int elementIndex)
    {
        // if this is the first time that we loaded this element, set some values
        levelButtonsAnimators[elementIndex].enabled = false; // disable animator
        // This flag means locked when true, so false means the level can be played.
        bool buttonEnabled = true; // level locked until proven otherwise
        int[] starsArray = new int[3];
        string cleanLevelName = GetCleanLevelName(elementIndex + 1);

        // this is first time elemtn is created
        if (!PlayerPrefs.HasKey(cleanLevelName + "Lock"))
        {
            // Only index 0 starts unlocked; for each difficulty the rest start locked with stars
            // set to 0.
            if (elementIndex == 0 && levelDifficulty == LevelDifficulty.Easy || (elementIndex == 0 && levelDifficulty == LevelDifficulty.Medium ||elementIndex ==0 && levelDifficulty ==LevelDifficulty.Hard))
            {
                PlayerPrefs.SetInt(cleanLevelName + "Lock", 1); // reset elemet fully first level
                buttonEnabled = false; // first level is unlocked
            }
            else
            {
                PlayerPrefs.SetInt(cleanLevelName + "Lock", 0); // reset elemet
                buttonEnabled = true; // level stays locked
            }
            // Star keys are cleanName + "Star1" to "Star3"; starsArray stays all zero on this
            // pass, so every star shows grey.
            for (int i = 1; i < 4; i++)
            {
                PlayerPrefs.SetInt(cleanLevelName + "Star" + i, 0); // reset elemet
            }
        }
        else // we have already loaded these elements
        {
            if (PlayerPrefs.GetInt(cleanLevelName + "Lock") == 1) // level is unlocked
                buttonEnabled = false;

            // gets star prefs for states and write values to stars array
            for (int i = 1; i < 4; i++)
                starsArray[i - 1] = PlayerPrefs.GetInt(cleanLevelName + "Star" + i);
        }

        // if the level is unlocked
        if (!buttonEnabled)
        {
            levelButtons[elementIndex].GetComponent<Button>().enabled = true; // enable button
            levelButtons[elementIndex].Find("Lock").gameObject.SetActive(false); // disable lock
            levelButtons[elementIndex].Find("AdsUnlock").gameObject.SetActive(false); // disable Ads lock button
            levelButtons[elementIndex].Find("BrakeLine").gameObject.SetActive(false); // disable brake line
            levelButtons[elementIndex].Find("BuyUnlock").gameObject.SetActive(false); // disable buy lock button

            levelButtons[elementIndex].Find("Desert").GetComponent<Image>().color = Color.white; // set colors
            levelButtons[elementIndex].Find("Forest").GetComponent<Image>().color = Color.white; // set colors
            levelButtons[elementIndex].Find("Arctic").GetComponent<Image>().color = Color.white; // set colors

            // set up level
            levelButtons[elementIndex].Find("Star1").GetComponent<Image>().enabled = true;
            levelButtons[elementIndex].Find("Star2").GetComponent<Image>().enabled = true;
            levelButtons[elementIndex].Find("Star3").GetComponent<Image>().enabled = true;

            // set star image and colors
            if (starsArray[0] == 1) // if 1 is true
                levelButtons[elementIndex].Find("Star1").GetComponent<Image>().color = Color.white;
            else
                levelButtons[elementIndex].Find("Star1").GetComponent<Image>().color = Color.grey;

            if (starsArray[1] == 1) // if 2 is true
                levelButtons[elementIndex].Find("Star2").GetComponent<Image>().color = Color.white;
            else
                levelButtons[elementIndex].Find("Star2").GetComponent<Image>().color = Color.grey;

            if (starsArray[2] == 1) // if 3 is true
                levelButtons[elementIndex].Find("Star3").GetComponent<Image>().color = Color.white;
            else
                levelButtons[elementIndex].Find("Star3").GetComponent<Image>().color = Color.grey;
        }
        else // not unlocked we disable level
        {
            levelButtons[elementIndex].GetComponent<Button>().enabled = false; // disable button
            levelButtons[elementIndex].Find("Lock").gameObject.SetActive(true); // enable lock
            levelButtons[elementIndex].Find("AdsUnlock").gameObject.SetActive(true); // enable Ads lock button
            levelButtons[elementIndex].Find("BrakeLine").gameObject.SetActive(true); // enable brake line
            levelButtons[elementIndex].Find("BuyUnlock").gameObject.SetActive(true); // enable buy lock button

            levelButtons[elementIndex].Find("Desert").GetComponent<Image>().color = new Color(1, 1, 1, 0.5f); // set colors
            levelButtons[elementIndex].Find("Forest").GetComponent<Image>().color = new Color(1, 1, 1, 0.5f); // set colors
            levelButtons[elementIndex].Find("Arctic").GetComponent<Image>().color = new Color(1, 1, 1, 0.5f); // set colors

            // get stars and set them up
            Image star1 = levelButtons[elementIndex].Find("Star1").GetComponent<Image>();
            Image star2 = levelButtons[elementIndex].Find("Star2").GetComponent<Image>();
            Image star3 = levelButtons[elementIndex].Find("Star3").GetComponent<Image>();
            star1.enabled = false;
            star2.enabled = false;
            star3.enabled = false;
            star1.color = Color.grey;
            star2.color = Color.grey;
            star3.color = Color.grey;
        }
    }
    
    // Called to load a level with given level number
    public void PlayLevel(int levelNumber)
    {
        // levelNumber is 1-based, matching the element name set in AddLevelElement.
        string levelName = levelNames[levelNumber - 1]; // gets arrays index
        string cleanLevelName = GetCleanLevelName(levelNumber);

        // Lock value 1 means unlocked; otherwise the click spends levelCost stars if the player
        // has them.
        if (PlayerPrefs.GetInt(cleanLevelName + "Lock") == 1) // we are able to click on this level
            Menu.Instance.LoadLevel("Game", true, GetFolderPath() + levelName, levelName); // load relevant game scene
		else if (StarsScore.Instance.DecreaseStars(levelCost)) // decrease stars if we can
			LevelPurchase(levelNumber); // get level
		else
			Menu.Instance.CantGetLevel();
	}

    // Tries to buy this element, calling the Menu functions
    public void LevelPurchase(int levelNumber)
    {
        string cleanLevelName = GetCleanLevelName(levelNumber);

        // The unlock is stored before the animation, so a later UpdateElement shows the level as
        // open.
        PlayerPrefs.SetInt(cleanLevelName + "Lock", 1); // unlocked

        // start animator
        levelButtonsAnimators[levelNumber - 1].enabled = true;
        levelButtonsAnimators[levelNumber - 1].Play("LevelElement Purchase"); // play animation

        Menu.Instance.GetLevel(); // add to playercount
    }
    
    // Shows Ads to unlock a level
    public void UnlockLevelWithAds(int levelNumber)
    {
		// LevelPurchase is handed over as the reward callback along with the level number, so the
		// unlock happens only when AdsController calls it.
		AdsController.Instance.ShowRewardedAd(levelNumber, LevelPurchase);
    }
    
    // Gets file path
    public string GetFolderPath()
    {
        // An empty path is returned only for a difficulty outside the three listed cases.
        string folderPath = string.Empty;
        switch (levelDifficulty)
        {
            case LevelDifficulty.Easy:
                folderPath = "Levels/Easy/";
                break;
            case LevelDifficulty.Medium:
                folderPath = "Levels/Medium/";
                break;
            case LevelDifficulty.Hard:
                folderPath = "Levels/Hard/";
                break;
        }
        return folderPath;
    }
    
    // Since we have two appended to the end of our name, we need to remove some, do this for cleaniness
    public string GetCleanLevelName(int levelNumber)
    {
        string levelName = levelNames[levelNumber - 1]; // gets arrays index
        // Drops the last two characters of the name to form the PlayerPrefs key prefix, e.g.
        // "easy3D" gives "easy3"; names shorter than two characters throw.
        return levelName.Remove(levelName.Length - 2);
    }
    
    public enum LevelDifficulty
    {
        Easy,
        Medium,
        Hard,
    }
}
