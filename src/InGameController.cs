/*
 * Runs one play session of a bike level. At wake it shows the saved bike and helmet, caches the
 * rider's parts, and picks editor-test mode (a LevelEditor on the same object) or normal play.
 * Init freezes physics and records the start checkpoint. The first control input unfreezes it and
 * starts the timer, and a crash reported through "ToRagdoll" arms a delayed respawn at the last
 * checkpoint. Finish awards objective stars for built-in levels or saves the best time for
 * user-made ones, while the next-level button comes from the ordered inGameLevels list and
 * PlayerPrefs lock flags. Scene changes go through the Loading coroutine.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class InGameController : MonoBehaviour
{
    /// <summary>
    /// A level resource name paired with the star cost shown on the unlock button when it is the
    /// next level.
    /// </summary>
    [Serializable]
    public class InGameLevel
    {
        public string levelName;
        public int levelCost;

        public InGameLevel(string ln, int lc)
        {
            levelName = ln;
            levelCost = lc;
        }
    }

    public List<Transform> bikes = new List<Transform>();
    public List<string> helmetsNames = new List<string>();
    [HideInInspector]
    public List<Transform> helmets = new List<Transform>();
    public List<Transform> checkpoints = new List<Transform>();
    /// <summary>
    /// Start index in inGameLevels of the easy, medium and hard bands; Init compares the level at
    /// each of the three indexes with the loaded level to pick a tutorial.
    /// </summary>
    public List<int> tutorialLevelsIndexes = new List<int>();
    /// <summary>
    /// Ordered easy, then medium, then hard; SetUpNextButton treats the entry after the current
    /// level as the next one.
    /// </summary>
    public List<InGameLevel> inGameLevels = new List<InGameLevel>();

    public GameState gameState;
    public static InGameController Instance;
    public bool WSAD;
    /// <summary>
    /// True while the timer is stopped and the gravity toggle is in its frozen state; Freeze and
    /// Unfreeze must alternate on it.
    /// </summary>
    public bool freezed;
    public bool paused;
    public bool dead;
    public Transform currentBike;
    [HideInInspector]
    public BikeMotor bikeMotor;
    [HideInInspector]
    public Ragdoll ragdoll;
    [HideInInspector]
    public BreakableBones breakableBones;
    [HideInInspector]
    public Transform pelvis;
    [HideInInspector]
    public Transform frame;
    [HideInInspector]
    public Transform camTarget;
    public Transform currentHelmet;
    [HideInInspector]
    public GameObject startCheckpoint;
    [HideInInspector]
    public GameObject finish;
    public Animator inGameAnimator;
    public Animator[] starAnimator;
    private Transform level;
    private Transform levelObjectsHolder;
    public LayerMask ragdollLayerMask;
    public Transform lastCheckpoint;
    /// <summary>
    /// Compared against the CollectStars objective target in Finish and reset to zero by Retry.
    /// </summary>
    public int collectedStars;
    /// <summary>
    /// Counts returns to a checkpoint; the FinishSafely objective is only awarded while this is
    /// zero.
    /// </summary>
    public int retries;

    public Button[] rateButtons;
    public Text rateTip;
    public Text rateStatus;
    public GameObject rateLoading;

    public Text levelNameText;
    public RectTransform starsFill;

    [HideInInspector]
    public string nextLevelName = string.Empty;
    [HideInInspector]
    public string nextFolderPath = string.Empty;
    public Button nextButton;
    public GameObject nextText;
    public GameObject unlockText;
    public GameObject adsUnlock;
    public GameObject buyUnlock;

    /// <summary>
    /// Each input value is 1 while its control is held and 0 once released; Dead zeroes all four.
    /// </summary>
    [HideInInspector]
    public int AccelValue;
    [HideInInspector]
    public int BrakeValue;
    [HideInInspector]
    public int LeanBackValue;
    [HideInInspector]
    public int LeanForwardValue;

    [HideInInspector]
    public GameObject LeftHanded;
    [HideInInspector]
    public GameObject RightHanded;

    [HideInInspector]
    public LevelEditor levelEditor;
    private Canvas ingameCanvas;
    private Canvas editorCanvas;

    [HideInInspector]
    public bool blockHWButtons;

    [HideInInspector]
    public int nextLevelCost;

    /// <summary>
    /// Becomes true one second after a crash; from then on any control input respawns the rider at
    /// the last checkpoint.
    /// </summary>
    [HideInInspector]
    private bool handlingRestart;
    private Coroutine handlingRestartCoroutine;

    public enum GameState
    {
        Game,
        Editor,
        Menu
    }

    /// <summary>
    /// Builds inGameLevels from the three resource folders, with each file placed by the number in
    /// its name. For example, with 10 easy and 8 medium files, "medium3" followed by two more
    /// characters lands at index 10 + 3 - 1 = 12.
    /// </summary>
    public void GetLevelsList()
    {
        List<string> easyLevels = BinarySaver.GetTextResources("Levels/Easy/");
        List<string> mediumLevels = BinarySaver.GetTextResources("Levels/Medium/");
        List<string> hardLevels = BinarySaver.GetTextResources("Levels/Hard/");

        tutorialLevelsIndexes.Clear();
        // Band starts: easy at 0, medium after all easy levels, hard after easy plus medium; with
        // 10 easy and 8 medium this gives 0, 10, 18.
        tutorialLevelsIndexes.Add(0);
        tutorialLevelsIndexes.Add(easyLevels.Count);
        tutorialLevelsIndexes.Add(easyLevels.Count+mediumLevels.Count);

        // Pre-sized with null slots so each file can be written at the index its number gives,
        // whatever order the resources come back in.
        inGameLevels = new List<InGameLevel>(new InGameLevel[easyLevels.Count + mediumLevels.Count + hardLevels.Count]);

        Debug.Log(inGameLevels.Count);

        foreach (string file in easyLevels)
        {
            int levelNumber;

            // Drops the last two characters, then strips the difficulty word, so only the 1-based
            // level number is left to parse.
            string levelName = file.Remove(file.Length - 2);
            Int32.TryParse(levelName.Replace("easy", string.Empty), out levelNumber);

            // Unlock costs rise by difficulty: 1 for easy, 3 for medium, 5 for hard.
            inGameLevels[levelNumber - 1] = new InGameLevel(file, 1);
        }

        foreach (string file in mediumLevels)
        {
            int levelNumber;

            string levelName = file.Remove(file.Length - 2);
            Int32.TryParse(levelName.Replace("medium", string.Empty), out levelNumber);

            inGameLevels[easyLevels.Count + levelNumber - 1] = new InGameLevel(file, 3);
        }

        foreach (string file in hardLevels)
        {
            int levelNumber;

            string levelName = file.Remove(file.Length - 2);
            Int32.TryParse(levelName.Replace("hard", string.Empty), out levelNumber);

            inGameLevels[easyLevels.Count + mediumLevels.Count + levelNumber - 1] = new InGameLevel(file, 5);
        }
    }

    /// <summary>
    /// Sets the static Instance and prepares the chosen bike, helmet, UI and level references
    /// before any Start runs.
    /// </summary>
    void Awake()
    {
        Instance = this;

        // A missing key is stored as 0, so the first bike in the list is the default.
        if (!PlayerPrefs.HasKey("CurrentBike"))
        {
            PlayerPrefs.SetInt("CurrentBike", 0);
        }

        // All bikes are hidden first so only the saved one stays active.
        foreach(Transform t in bikes)
        {
            t.gameObject.SetActive(false);
        }

        currentBike = bikes[PlayerPrefs.GetInt("CurrentBike")];
        currentBike.gameObject.SetActive(true);

        // The motor, ragdoll, bones, pelvis and camera target are found by fixed hierarchy paths
        // under the bike, so renaming those children breaks this lookup.
        bikeMotor = currentBike.GetComponent<BikeMotor>();
        frame = currentBike.Find("Frame");
        ragdoll = currentBike.Find("Frame/Character").GetComponent<Ragdoll>();
        breakableBones = currentBike.Find("Frame/Character").GetComponent<BreakableBones>();
        pelvis = currentBike.Find("Frame/Character/Armature/Pelvis");
        camTarget = frame.FindChild("CamTarget");
        
        currentBike.parent.GetComponent<LevelObjectSettings>().rend = currentBike.FindChild("BikeRenderer").GetComponent<Renderer>();

        if (!PlayerPrefs.HasKey("CurrentHelmet"))
        {
            PlayerPrefs.SetInt("CurrentHelmet", 0);
        }

        Transform root = pelvis.Find("Spine/Neck/Head");

        helmets = new List<Transform>();

        // Helmets are collected from under the head in helmetsNames order, and CurrentHelmet
        // indexes this list.
        for (int i = 0; i < helmetsNames.Count; i++)
            helmets.Add(root.FindChild(helmetsNames[i]));

        foreach (Transform t in helmets)
        {
            t.gameObject.SetActive(false);
        }

        currentHelmet = helmets[PlayerPrefs.GetInt("CurrentHelmet")];
        currentHelmet.gameObject.SetActive(true);
        
        levelEditor = GetComponent<LevelEditor>();

        // A LevelEditor on this object means the level is being test-played from the editor, which
        // needs both canvases. Otherwise the next-level button is set up now.
        if (levelEditor != null)
        {
            editorCanvas = GameObject.Find("EditorCanvas").GetComponent<Canvas>();
            ingameCanvas = GameObject.Find("InGameCanvas").GetComponent<Canvas>();
        }
        else
        {
            SetUpNextButton();
        }

        levelNameText.text = SceneToScene.levelName;
        // The vote fills the star bar in fifths: a vote of 3 sets anchorMax.x to 0.6.
        starsFill.anchorMax = new Vector2(0.2f * SceneToScene.levelVote, starsFill.anchorMax.y);
        starsFill.anchoredPosition = new Vector2(0, 0);

        // An empty object holds the spawn pose so Retry and ToCheckpoint can return to it like any
        // other checkpoint.
        startCheckpoint = new GameObject();
        startCheckpoint.name = "StartCheckpoint";
        finish = GameObject.Find("Finish");
        level = GameObject.Find("Level").transform;
        levelObjectsHolder = level.FindChild("LevelObjects");
        
        if(!PlayerPrefs.HasKey("LeftOrRight"))
        {
            PlayerPrefs.SetInt("LeftOrRight", 0);
        }

        // A value of 0 keeps the right-handed control layout and hides the left-handed one; any
        // other value does the reverse.
        if(PlayerPrefs.GetInt("LeftOrRight") == 0)
        {
            inGameAnimator.transform.Find("InGamePanel/ControlButtons/LeftHanded").gameObject.SetActive(false);
        }
        else
        {
            inGameAnimator.transform.Find("InGamePanel/ControlButtons/RightHanded").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// In editor mode the camera is frozen, the in-game UI is hidden and the state is set to
    /// Editor, so Init waits for the editor to call it. Normal play initialises at once.
    /// </summary>
    void Start()
    {
        SoundManager.Instance.ChangeSnapshot("Default", 1f);

        if (levelEditor != null)
        {
            CameraFollow.Instance.cameraFreezed = true;
            inGameAnimator.gameObject.SetActive(false);
            ToggleGameState(GameState.Editor);
        }
        else
        {
            ToggleGameState(GameState.Game);
            Init();
        }
    }

    /// <summary>
    /// Prepares a run: freezes physics, collects checkpoints, stores the start pose, then switches
    /// UI for editor tests or starts a tutorial on the first level of a band.
    /// </summary>
    public void Init()
    {
        // Freezing here means the level waits for the first control input, which calls Unfreeze.
        Freeze();

        checkpoints.Clear();
        // Only objects named exactly "Checkpoint" directly under LevelObjects are collected.
        foreach (Transform t in levelObjectsHolder)
        {
            if (t.parent == levelObjectsHolder)
            {
                if (t.name == "Checkpoint")
                {
                    checkpoints.Add(t);
                }
            }
        }

        // The start pose is copied from wherever the bike sits now, before any movement.
        startCheckpoint.transform.position = currentBike.position;
        startCheckpoint.transform.rotation = currentBike.rotation;
        Checkpoint(startCheckpoint.transform);

        // Test play from the editor: hands control to the game UI and turns the editor off until
        // BackToEditor.
        if (levelEditor != null)
        {
            ToggleGameState(GameState.Game);
            CameraFollow.Instance.cameraFreezed = false;
            inGameAnimator.gameObject.SetActive(true);
            inGameAnimator.Play("InGame ShowUp");
            levelEditor.enabled = false;
            editorCanvas.enabled = false;
            ingameCanvas.enabled = true;
        }
        else
        {
            // Tutorials only run for built-in levels; each band's first level gets the tutorial
            // set with the same band number.
            if (SceneToScene.loadFromResources)
            {
                if (SceneToScene.levelName == inGameLevels[tutorialLevelsIndexes[0]].levelName)
                {
                    Tutorial t = GetComponent<Tutorial>();
                    t.enabled = true;
                    t.SetCurrentTutorials(0);
                    t.ShowTutorial();
                }
                if (SceneToScene.levelName == inGameLevels[tutorialLevelsIndexes[1]].levelName)
                {
                    Tutorial t = GetComponent<Tutorial>();
                    t.enabled = true;
                    t.SetCurrentTutorials(1);
                    t.ShowTutorial();
                }
                if (SceneToScene.levelName == inGameLevels[tutorialLevelsIndexes[2]].levelName)
                {
                    Tutorial t = GetComponent<Tutorial>();
                    t.enabled = true;
                    t.SetCurrentTutorials(2);
                    t.ShowTutorial();
                }
            }
        }
        
        CameraFollow.Instance.ChangeTarget(camTarget, frame.GetComponent<Rigidbody>());
        paused = false;
        VisualTrack.Instance.SetupTrack();
    }

    void Update()
    {
        // Nothing in game input is handled while editing.
        if (gameState == GameState.Editor) return;

        HardwareButtons();

        // Keyboard input follows the same path as the on-screen buttons. A maps to lean back and D
        // to lean forward, so their release codes are 3 and 2.
        if (WSAD && !paused && !dead)
        {
            if (Input.GetKeyDown(KeyCode.W))
            {
                Accelerate();
            }
            else if (Input.GetKeyUp(KeyCode.W))
            {
                ButtonUp(0);
            }

            if (Input.GetKeyDown(KeyCode.S))
            {
                Brake();
            }
            else if (Input.GetKeyUp(KeyCode.S))
            {
                ButtonUp(1);
            }

            if (Input.GetKeyDown(KeyCode.A))
            {
                LeanBack();
            }
            else if (Input.GetKeyUp(KeyCode.A))
            {
                ButtonUp(3);
            }

            if (Input.GetKeyDown(KeyCode.D))
            {
                LeanForward();
            }
            else if (Input.GetKeyUp(KeyCode.D))
            {
                ButtonUp(2);
            }            
        }
    }

    /// <summary>
    /// Freeze and Unfreeze both fire the same toggle event, so calls must alternate. Two Freeze
    /// calls in a row would flip gravity back on. Pause, Retry and BackToEditor check freezed for
    /// this reason.
    /// </summary>
    public void Freeze()
    {
        freezed = true;
        Timer.Instance.StopTimer();
        EventManager.TriggerEvent("ToggleGravity");
    }

    /// <summary>
    /// Counterpart of Freeze; the control methods call it on the first input after Init,
    /// ToCheckpoint or Retry.
    /// </summary>
    public void Unfreeze()
    {
        CameraFollow.Instance.cameraFreezed = false;
        freezed = false;
        Timer.Instance.StartTimer();
        EventManager.TriggerEvent("ToggleGravity");
    }

    #region Pause/Finish/Retry
    /// <summary>
    /// Ends a run. The paused check makes a second call a no-op, and hardware buttons stay blocked
    /// until Retry or BackToEditor clears them.
    /// </summary>
    public void Finish()
    {
        if (paused) return;

        blockHWButtons = true;
        paused = true;
        Timer.Instance.StopTimer();

        if (levelEditor == null)
        {
            if (SceneToScene.loadFromResources)
            {
                inGameAnimator.Play("InGame Finished");

                int newStars = 0;

                // Each objective not yet done is checked by type, and a newly met one plays the
                // star animation with the same index. starAnimator therefore needs at least as
                // many entries as there are objectives.
                for (int i = 0; i < Level.Instance.level.objectives.Count; i++)
                {
                    if (Level.Instance.level.objectives[i].objectiveType == Level.ObjectiveType.ReachFinish)
                    {
                        if (!Level.Instance.level.objectives[i].isDone)
                        {
                            Objectives.Instance.SetObjectiveStatus(i);
                            starAnimator[i].Play("Star ShowUp");
                            newStars++;
                            Debug.Log("ReachFinish!");
                        }
                    }
                    else if (Level.Instance.level.objectives[i].objectiveType == Level.ObjectiveType.BeatTime)
                    {
                        if (!Level.Instance.level.objectives[i].isDone && Timer.Instance.time < Level.Instance.level.objectives[i].timeToBeat)
                        {
                            Objectives.Instance.SetObjectiveStatus(i);
                            starAnimator[i].Play("Star ShowUp");
                            newStars++;
                            Debug.Log("BeatTime!");
                        }
                    }
                    else if (Level.Instance.level.objectives[i].objectiveType == Level.ObjectiveType.CollectStars)
                    {
                        // For this type timeToBeat holds the star count to match, and the match
                        // must be exact.
                        if (!Level.Instance.level.objectives[i].isDone && Level.Instance.level.objectives[i].timeToBeat == collectedStars)
                        {
                            Objectives.Instance.SetObjectiveStatus(i);
                            starAnimator[i].Play("Star ShowUp");
                            newStars++;
                            Debug.Log("CollectStars!");
                        }
                    }
                    else if (Level.Instance.level.objectives[i].objectiveType == Level.ObjectiveType.FinishSafely)
                    {
                        if (!Level.Instance.level.objectives[i].isDone && retries == 0)
                        {
                            Objectives.Instance.SetObjectiveStatus(i);
                            starAnimator[i].Play("Star ShowUp");
                            newStars++;
                            Debug.Log("FinishSafely!");
                        }
                    }
                }
                Objectives.Instance.UpdateObjectiveText();

                // Only objectives first met in this run add to the star total.
                StarsScore.Instance.IncreaseStars(newStars);
            }
            else
            {
                inGameAnimator.Play("InGame Finished UserCreated");

                // User-made levels keep a best time by level ID instead of awarding stars.
                LevelFileManager.Instance.SaveBestTime(Timer.Instance.time, SceneToScene.levelID);

                AdsController.Instance.ShowAdNoBlock();
            }
        }
        else
        {
            inGameAnimator.Play("InGame Finished Test");
        }
    }

    public void AnimateStar(int index)
    {
        starAnimator[index].Play("Star ShowUp");
    }

    public void Checkpoint(Transform newCheckpoint)
    {
        lastCheckpoint = newCheckpoint;
    }

    public void GetStar()
    {
        collectedStars++;
    }

    public void LoseStar()
    {
        collectedStars--;
    }

    /// <summary>
    /// Returns the rider to the last checkpoint after a crash or a button press, leaving the level
    /// frozen until the next control input.
    /// </summary>
    public void ToCheckpoint()
    {
        SoundManager.Instance.PlaySfx("UI Click");

        // Returning while already frozen is skipped, because Freeze would toggle gravity back on.
        if (freezed) return;

        // A pending post-crash delay is cancelled so it cannot set handlingRestart again after
        // this respawn.
        if (handlingRestartCoroutine != null)
        {
            StopCoroutine(handlingRestartCoroutine);   
        }

        handlingRestart = false;

        CameraFollow.Instance.ResetZoom();
        Freeze();

        EventManager.TriggerEvent("RebuildLevel");
        Timer.Instance.StopTimer();

        // At the start checkpoint the timer restarts from zero; at a later checkpoint the time so
        // far is kept and the bike is moved to that checkpoint's pose.
        if (lastCheckpoint == startCheckpoint.transform)
        {
            Timer.Instance.ResetTimer();
        }
        else
        {
            currentBike.position = lastCheckpoint.position;
            currentBike.rotation = lastCheckpoint.rotation;
        }

        breakableBones.FixBones();
        // Any return counts, which rules out FinishSafely for this run.
        retries++;
        EventManager.TriggerEvent("ToCheckpoint");
    }

    /// <summary>
    /// Freezes the level if it is running and plays the pause animation for the current mode:
    /// built-in, user-made or editor test.
    /// </summary>
    public void Pause()
    {
        SoundManager.Instance.PlaySfx("UI Click");

        CameraFollow.Instance.cameraFreezed = true;
        if (!freezed) Freeze();
        
        if (levelEditor == null)
        {
            if (SceneToScene.loadFromResources)
            {
                paused = true;
                inGameAnimator.Play("InGame Pause");
            }
            else
            {
                paused = true;
                inGameAnimator.Play("InGame Pause UserCreated");
            }
        }
        else
        {
            paused = true;
            inGameAnimator.Play("InGame Pause Test");
        }

        Objectives.Instance.UpdateObjectiveText();
    }

    /// <summary>
    /// Only valid in editor test play, because it uses levelEditor and both canvases set up in
    /// Awake.
    /// </summary>
    public void BackToEditor()
    {
        blockHWButtons = false;
        SoundManager.Instance.PlaySfx("UI Click Back");

        CameraFollow.Instance.cameraFreezed = true;
        if (!freezed)
        {
            Freeze();
        }
        inGameAnimator.Play("InGame HideUp");
        levelEditor.enabled = true;
        editorCanvas.enabled = true;
        ingameCanvas.enabled = false;
        levelEditor.TestingToEditor();
        ToggleGameState(GameState.Editor);
        Timer.Instance.ResetTimer();
        EventManager.TriggerEvent("RebuildLevel");
        levelEditor.Init();
    }

    /// <summary>
    /// Only hides the pause panel; the level stays frozen until the next control input calls
    /// Unfreeze.
    /// </summary>
    public void Continue()
    {
        SoundManager.Instance.PlaySfx("UI Click");

        if (levelEditor == null)
        {
            if (SceneToScene.loadFromResources)
            {
                inGameAnimator.Play("InGame UnPause");
            }
            else
            {
                inGameAnimator.Play("InGame UnPause UserCreated");
            }
        }
        else
        {
            inGameAnimator.Play("InGame UnPause Test");
        }
        paused = false;
    }

    /// <summary>
    /// Finds the level after the current one and shows the Next button, or the unlock options if
    /// that level is still locked.
    /// </summary>
    public void SetUpNextButton()
    {
        for (int i = 0; i < inGameLevels.Count; i++)
		{
            if (inGameLevels[i].levelName == SceneToScene.levelName)
            {
                // The last level leaves nextLevelName empty, which disables the button below.
                if (i != inGameLevels.Count - 1)
                {
                    nextLevelName = inGameLevels[i + 1].levelName;
                    nextLevelCost = inGameLevels[i + 1].levelCost;
                }
            }
        }

        if (string.IsNullOrEmpty(nextLevelName))
        {
            nextButton.enabled = false;
            nextText.SetActive(true);
            unlockText.SetActive(false);
            adsUnlock.SetActive(false);
            buyUnlock.SetActive(false);

            Text text = nextText.GetComponent<Text>();
            // With no next level the Next text stays visible but dimmed to alpha 0.3.
            text.color = new Color(text.color.r, text.color.g, text.color.b, 0.3f);
        }
        else
        {
            // The folder is picked from the first letter of the level name: e, m or h.
            if (nextLevelName[0].ToString() == "e")
            {
                nextFolderPath = "Levels/Easy/";
            }
            else if (nextLevelName[0].ToString() == "m")
            {
                nextFolderPath = "Levels/Medium/";
            }
            else if (nextLevelName[0].ToString() == "h")
            {
                nextFolderPath = "Levels/Hard/";
            }

            string levelName = nextLevelName.Remove(nextLevelName.Length - 2);
            // The lock flag's key is the level name without its last two characters plus "Lock";
            // only the value 1 counts as unlocked, so a missing key reads as 0 and stays locked.
            if (PlayerPrefs.GetInt(levelName + "Lock") == 1)
            {
                nextButton.enabled = true;
                nextText.SetActive(true);
                unlockText.SetActive(false);
                adsUnlock.SetActive(false);
                buyUnlock.SetActive(false);
            }
            else
            {
                nextButton.enabled = false;
                nextText.SetActive(false);
                unlockText.SetActive(true);
                adsUnlock.SetActive(true);
                buyUnlock.SetActive(true);
                
                buyUnlock.transform.FindChild("UnlockText").GetComponent<Text>().text = nextLevelCost.ToString();
            }
        }
    }

    public void Next()
    {
        SoundManager.Instance.PlaySfx("UI Click");

        LoadLevel("Game", true, nextFolderPath + nextLevelName, nextLevelName);
    }

    /// <summary>
    /// The int parameter is ignored; it lets this method be passed as the rewarded-ad callback in
    /// UnlockLevelWithAds.
    /// </summary>
    public void UnlockLevel(int empty)
    {
        string levelName = nextLevelName.Remove(nextLevelName.Length - 2);

        PlayerPrefs.SetInt(levelName + "Lock", 1);

        nextButton.enabled = true;
        nextText.SetActive(true);
        unlockText.SetActive(false);
        adsUnlock.SetActive(false);
        buyUnlock.SetActive(false);

        StarsScore.Instance.AnimateUpdate();
        SoundManager.Instance.PlaySfx("UI Purchase");
    }

    public void PurchaseLevel()
    {
        // Unlocks only when the star balance covers nextLevelCost; otherwise it plays the
        // cannot-buy feedback.
        if (StarsScore.Instance.DecreaseStars(nextLevelCost))
        {
            UnlockLevel(0);
        }
        else
        {
            StarsScore.Instance.AnimateCantUpdate();
            SoundManager.Instance.PlaySfx("UI CantPurchase");
        }
    }

    public void UnlockLevelWithAds()
    {
        AdsController.Instance.ShowRewardedAd(0, new AdsController.Delegate(UnlockLevel));
    }

    /// <summary>
    /// Stores the level to load in SceneToScene, then fades out and loads the scene once the
    /// loading animation's clip length has elapsed.
    /// </summary>
    public void LoadLevel(string sceneName, bool resourcesLoad, string fileName = "default", string levelName = "default")
    {
        SceneToScene.fileNameToLoad = fileName;
        SceneToScene.levelName = levelName;
        SceneToScene.loadFromResources = resourcesLoad;
        inGameAnimator.Play("InGame Loading");
        SoundManager.Instance.ChangeSnapshot("SoundOff", 1f);
        StartCoroutine(Loading(inGameAnimator.GetCurrentAnimatorClipInfo(0)[0].clip.length, sceneName));
    }

    /// <summary>
    /// Restarts the level from the start checkpoint with stars, retries and timer reset, and clears
    /// any post-crash restart state.
    /// </summary>
    public void Retry()
    {
        SoundManager.Instance.PlaySfx("UI Click");

        if (handlingRestartCoroutine != null)
        {
            StopCoroutine(handlingRestartCoroutine);
        }

        handlingRestart = false;
        blockHWButtons = false;

        CameraFollow.Instance.ResetZoom();
        // Freeze is skipped if already frozen, to keep the gravity toggle in step.
        if (!freezed) Freeze();
        
        EventManager.TriggerEvent("RebuildLevel");
        Timer.Instance.StopTimer();
        // Sets the respawn point back to the start, so a later ToCheckpoint also resets the timer.
        lastCheckpoint = startCheckpoint.transform;
        Timer.Instance.ResetTimer();
        breakableBones.FixBones();

        if (levelEditor == null)
        {
            if (SceneToScene.loadFromResources)
            {
                inGameAnimator.Play("InGame UnPause");
            }
            else
            {
                inGameAnimator.Play("InGame UnPause UserCreated");
            }
        }
        else
        {
            inGameAnimator.Play("InGame UnPause Test");
        }

        paused = false;
        ToggleGameState(GameState.Game);
        collectedStars = 0;
        retries = 0;
        EventManager.TriggerEvent("Retry");
    }

    /// <summary>
    /// Fills the first stars buttons and locks all of them while the vote is sent; for example,
    /// stars = 3 fills buttons 0 to 2.
    /// </summary>
    public void RateLevel(int stars)
    {
        SoundManager.Instance.PlaySfx("UI Click");

        rateLoading.SetActive(true);
        for (int i = 0; i < rateButtons.Length; i++)
        {
            if (stars > i)
            {
                rateButtons[i].transform.FindChild("StarFill").GetComponent<Image>().enabled = true;
            }
            rateButtons[i].enabled = false;
        }
        LevelFileManager.Instance.VoteLevel(stars, SceneToScene.levelID);
    }

    /// <summary>
    /// Re-enables the rating buttons and swaps the tip for the status text once the vote has gone
    /// through.
    /// </summary>
    public void RateSuccessful()
    {
        SoundManager.Instance.PlaySfx("UI Purchase");

        for (int i = 0; i < rateButtons.Length; i++)
        {
            rateButtons[i].enabled = true;
        }
        rateTip.enabled = false;
        rateStatus.enabled = true;
        rateLoading.SetActive(false);
    }

    public void Quit()
    {
        SoundManager.Instance.PlaySfx("UI Click Back");
        
        inGameAnimator.Play("InGame Loading");
        SoundManager.Instance.ChangeSnapshot("SoundOff", 1f);
        StartCoroutine(Loading(inGameAnimator.GetCurrentAnimatorClipInfo(0)[0].clip.length, "MainMenu"));
    }    

    /// <summary>
    /// Slows game time over the given duration, then restores it and loads the scene.
    /// </summary>
    IEnumerator Loading(float time, string sceneName)
    {
        SetupRT.Instance.BlurOut(2f);

        float initialTime = time;

        float fixedDeltaTime = Time.fixedDeltaTime;

        while (time > 0f)
        {
            // For a 1 s clip with 0.5 s left the scale is 0.55. The added 0.05 keeps it above
            // zero, so the scaled deltaTime still counts time down and the loop ends.
            Time.timeScale = Mathf.Clamp01(time/initialTime + 0.05f);
            // Physics steps are scaled with the time scale so they keep pace with the slowed time.
            Time.fixedDeltaTime = fixedDeltaTime * Time.timeScale;
            time -= Time.deltaTime;

            yield return null;
        }
        // Time scale and fixed step are restored before loading, so the new scene starts at normal
        // speed.
        Time.timeScale = 1;
        Time.fixedDeltaTime = fixedDeltaTime;
        SceneManager.LoadScene(sceneName);
    }
    #endregion

    /// <summary>
    /// The crash message only shows during play, not while editing.
    /// </summary>
    public void BrokenBonesMessage()
    {
        if (gameState == GameState.Game)
        {
            inGameAnimator.Play("InGame Crashed");
        }
    }

    /// <summary>
    /// Broadcasts the new state through "ToggleGameState" so listeners can react.
    /// </summary>
    public void ToggleGameState(GameState newGameState)
    {
        gameState = newGameState;
        EventManager.TriggerEvent("ToggleGameState");
    }

    #region Controls
    /// <summary>
    /// The first press after a freeze starts the run. While alive and unpaused it sets the input;
    /// after a crash it respawns, but only once the one-second delay has set handlingRestart.
    /// Brake, LeanBack and LeanForward follow the same pattern.
    /// </summary>
    public void Accelerate()
    {
        if (freezed)
        {
            Unfreeze();
        }

        if (!dead)
        {
            if (!paused)
            {
                AccelValue = 1;
            }
        }
        else
        {
            if (handlingRestart)
            {
                ToCheckpoint();
                handlingRestart = false;
            }
        }
    }

    public void Brake()
    {
        if (freezed)
        {
            Unfreeze();
        }

        if (!dead)
        {
            if (!paused)
            {
                BrakeValue = 1;
            }
        }
        else
        {
            if (handlingRestart)
            {
                ToCheckpoint();
                handlingRestart = false;
            }
        }
    }

    public void LeanBack()
    {
        if (freezed)
        {
            Unfreeze();
        }

        if (!dead)
        {
            if (!paused)
            {
                LeanBackValue = 1;
            } 
        }
        else
        {
            if (handlingRestart)
            {
                ToCheckpoint();
                handlingRestart = false;
            }
        }
    }

    public void LeanForward()
    {
        if (freezed)
        {
            Unfreeze();
        }

        if (!dead)
        {
            if (!paused)
            {
                LeanForwardValue = 1;
            }            
        }
        else
        {
            if (handlingRestart)
            {
                ToCheckpoint();
                handlingRestart = false;
            }
        }
    }

    /// <summary>
    /// Release codes: 0 accelerate, 1 brake, 2 lean forward, 3 lean back.
    /// </summary>
    public void ButtonUp(int value)
    {
        if (value == 0)
        {
            AccelValue = 0;
        }
        if (value == 1)
        {
            BrakeValue = 0;
        }
        if (value == 2)
        {
            LeanForwardValue = 0;
        }
        if (value == 3)
        {
            LeanBackValue = 0;
        }
    }
    #endregion

    #region Dead/Events

    IEnumerator HandlingRestartDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        handlingRestart = true;
    }

    void OnEnable()
    {
        if (!enabled)
            return;

        // Crash and recovery are signalled through the ragdoll events; OnDisable removes the same
        // handlers.
        EventManager.StartListening("ToRagdoll", Dead);
        EventManager.StartListening("FromRagdoll", UnDead);
    }

    void OnDisable()
    {
        EventManager.StopListening("ToRagdoll", Dead);
        EventManager.StopListening("FromRagdoll", UnDead);
    }

    /// <summary>
    /// Marks the rider dead, drops all held inputs and restarts the one-second delay before a
    /// respawn input is accepted.
    /// </summary>
    void Dead()
    {
        dead = true;

        AccelValue = 0;
        BrakeValue = 0;
        LeanBackValue = 0;
        LeanForwardValue = 0;

        if (handlingRestartCoroutine != null)
        {
            StopCoroutine(handlingRestartCoroutine);
        }
        // Restarting the coroutine on each crash measures the delay from the latest crash.
        handlingRestartCoroutine = StartCoroutine(HandlingRestartDelay(1f));
    }

    void UnDead()
    {
        dead = false;
    }
    #endregion

    /// <summary>
    /// Escape toggles pause unless Finish has blocked hardware buttons.
    /// </summary>
    void HardwareButtons()
    {
        if (!blockHWButtons)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (paused)
                {
                    Continue();
                }
                else
                {
                    Pause();
                }
            }
        }
    }

    /// <summary>
    /// Losing focus during unpaused play pauses the game.
    /// </summary>
    void OnApplicationFocus(bool focusStatus)
    {
        if (!focusStatus)
        {
            if (gameState == GameState.Game)
            {
                if (!paused)
                {
                    Pause();
                }
            }
        }
    }
}
