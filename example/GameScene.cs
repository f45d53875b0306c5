// Stand-in for the saved "Game" scene (build index 2): the level with its bikes and finish, camera, sound, the run's controller and the in-game HUD.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Make = Build;

public static class GameScene
{
    public static void Build()
    {
        var game = BuildRun(out var level, out var camera, typeof(InGameController), typeof(Objectives), typeof(Timer), typeof(Tutorial));
        // Shown by InGameController.Init on the first level of each difficulty.
        game.GetComponent<Tutorial>().enabled = false;
        Make.Go("AdsController", null, typeof(AdsController));
        BuildInGame(game, level, camera);

        // Editor-time step that the saved scene already holds.
        game.GetLevelsList();
    }

    // What the Game and Editor scenes share: events, the level, the run's controller with the scene's components
    // beside it (in that order), the camera and the sound.
    public static InGameController BuildRun(out Level level, out Camera camera, params System.Type[] controller)
    {
        Make.Go("EventManager", null, typeof(EventManager));
        Make.Go("EventSystem", null, typeof(EventSystem));
        // Before the HUD: InGameController finds the finish by the name "Finish", which the HUD's track also uses.
        level = BuildLevel();
        var game = Make.Go("GameController", null, controller).GetComponent<InGameController>();
        foreach (Transform bike in level.bikes)
            game.bikes.Add(bike);
        game.helmetsNames = new List<string>(Prefabs.HelmetNames);
        game.WSAD = true;
        game.ragdollLayerMask = 1 << Prefabs.RagdollLayer;
        camera = BuildCamera(game);
        Make.Sound(Prefabs.GameSfx());
        return game;
    }

    // "Level" with "LevelObjects" (the pieces Level builds), "Bikes" and "Finish", as the Game and Editor scenes hold it.
    public static Level BuildLevel()
    {
        var go = Make.Go("Level", null, typeof(Level));
        Make.Go("LevelObjects", go.transform);
        var level = go.GetComponent<Level>();
        level.bikes = Object.Instantiate(Prefabs.Bikes, go.transform);
        level.bikes.name = "Bikes";
        level.finish = Object.Instantiate(Prefabs.Finish, go.transform);
        level.finish.name = "Finish";
        return level;
    }

    // The main camera follows the chosen bike and holds the pieces (PrefabsHolder) for Level and the editor.
    public static Camera BuildCamera(InGameController game)
    {
        var go = Make.Go("Main Camera", null, typeof(Camera), typeof(CameraFollow), typeof(PrefabsHolder));
        go.tag = "MainCamera";
        go.transform.position = new Vector3(10f, 4f, 0f);
        go.transform.rotation = Quaternion.Euler(0f, -90f, 0f);
        int chosen = Mathf.Clamp(PlayerPrefs.GetInt("CurrentBike"), 0, game.bikes.Count - 1);
        go.GetComponent<CameraFollow>().target = game.bikes[chosen].Find("Frame/CamTarget");
        go.GetComponent<PrefabsHolder>().prefabCategories = new List<PrefabsHolder.PrefabCategory>(Prefabs.Categories);
        return go.GetComponent<Camera>();
    }

    // "InGameCanvas": the run's HUD driven by InGameController (through the animator's states), the objectives,
    // the finish panel, the user level's rating and the tutorials; plus the blur SetupRT fades in while loading.
    public static Transform BuildInGame(InGameController game, Level level, Camera mainCamera)
    {
        var canvas = Make.UI("InGameCanvas", null, typeof(Canvas), typeof(CanvasScaler)).transform;
        var inGame = Make.UI("InGame", canvas, typeof(Animator)).transform;
        var animator = inGame.GetComponent<Animator>();
        foreach (var state in new[] { "InGame ShowUp", "InGame HideUp", "InGame Pause", "InGame Pause UserCreated", "InGame Pause Test",
            "InGame UnPause", "InGame UnPause UserCreated", "InGame UnPause Test", "InGame Finished", "InGame Finished UserCreated",
            "InGame Finished Test", "InGame Loading", "InGame Idle" })
            animator.AddState(state, 0.5f);
        animator.AddState("InGame Crashed", 2f);
        var panels = ScriptableObject.CreateInstance<PanelAnimation>();
        panels.inGame = inGame;
        animator.AddBehaviour(panels);
        game.inGameAnimator = animator;

        // Always on: pause, timer, track, level name, controls.
        var hud = Make.UI("InGamePanel", inGame).transform;
        Make.Button("PauseButton", hud, game.Pause);
        var runTime = Make.Label("Timer", hud, "00:00:00");
        game.levelNameText = Make.Label("LevelName", hud, "");
        var track = Make.UI("VisualTrack", hud, typeof(VisualTrack)).transform;
        var path = Make.UI("Path", track, typeof(Image)).GetComponent<RectTransform>();
        path.sizeDelta = new Vector2(400f, 10f);
        foreach (var marker in new[] { "Start", "Finish", "Checkpoint", "Bike" })
        {
            var rect = Make.UI(marker, path, typeof(Image)).GetComponent<RectTransform>();
            rect.anchorMin = rect.anchorMax = new Vector2(0f, 0.5f);
            rect.sizeDelta = new Vector2(10f, 10f);
        }
        // Pressed: Accelerate / Brake / LeanBack / LeanForward; released: ButtonUp(0 / 1 / 3 / 2).
        foreach (var side in new[] { "RightHanded", "LeftHanded" })
        {
            var set = Make.UI("ControlButtons/" + side, hud);
            foreach (var control in new[] { "Accelerate", "Brake", "LeanBack", "LeanForward" })
                Make.Button(control, set.transform, null);
        }
        game.RightHanded = hud.Find("ControlButtons/RightHanded").gameObject;
        game.LeftHanded = hud.Find("ControlButtons/LeftHanded").gameObject;

        // The star balance, always awake for the finish panel's purchases.
        var stars = Make.UI("StarsScore", inGame, typeof(Animator), typeof(StarsScore));
        foreach (var state in new[] { "StarsScore UpdateValue", "StarsScore CantUpdateValue" })
            stars.GetComponent<Animator>().AddState(state, 0.5f);
        var starsScore = stars.GetComponent<StarsScore>();
        starsScore.starsText = Make.Label("StarsText", stars.transform, "0");
        starsScore.starsImage = Make.UI("StarImage", stars.transform, typeof(Image)).GetComponent<Image>();

        var pause = Make.UI("PausePanel", inGame).transform;
        Make.Label("Title", pause, "Pause", "Pause");
        Make.Button("ContinueButton", pause, game.Continue, "Continue");
        Make.Button("RetryButton", pause, game.Retry, "Retry");
        Make.Button("QuitButton", pause, game.Quit, "Menu");

        var objectives = Make.UI("ObjectivesPanel", inGame).transform;
        level.objectivesText = new[] { Make.Label("Objective1", objectives, ""), Make.Label("Objective2", objectives, ""), Make.Label("Objective3", objectives, "") };

        var crashed = Make.UI("CrashedPanel", inGame, typeof(CrashEnd)).transform;
        crashed.GetComponent<CrashEnd>().animator = animator;
        Make.Label("Message", crashed, "BrokenBones", "BrokenBones");

        var finished = Make.UI("FinishedPanel", inGame).transform;
        Make.Label("Title", finished, "LevelComplete", "LevelComplete");
        game.GetComponent<Timer>().timerText = new[] { runTime, Make.Label("Time", finished, "00:00:00") };
        var starAnimators = new List<Animator>();
        for (int i = 1; i <= 3; i++)
        {
            var star = Make.UI("Stars/Star" + i, finished, typeof(Image), typeof(Animator)).GetComponent<Animator>();
            star.AddState("Star ShowUp", 0.5f);
            star.keepAnimatorStateOnDisable = true;
            starAnimators.Add(star);
        }
        game.starAnimator = starAnimators.ToArray();
        Make.Button("RetryButton", finished, game.Retry, "Retry");
        Make.Button("QuitButton", finished, game.Quit, "Menu");
        game.nextButton = Make.Button("NextButton", finished, game.Next);
        game.nextText = Make.Label("NextButton/NextText", finished, "Next", "Next").gameObject;
        game.unlockText = Make.Label("UnlockText", finished, "Unlock", "Unlock").gameObject;
        game.adsUnlock = Make.Button("AdsUnlock", finished, game.UnlockLevelWithAds).gameObject;
        game.buyUnlock = Make.Button("BuyUnlock", finished, game.PurchaseLevel).gameObject;
        Make.Label("UnlockText", game.buyUnlock.transform, "");

        // A user level's finish: its name, average vote and the rating buttons.
        var rate = Make.UI("RatePanel", inGame).transform;
        var fill = Make.UI("Rating/StarsFill", rate, typeof(Image)).GetComponent<RectTransform>();
        fill.anchorMin = Vector2.zero;
        fill.anchorMax = Vector2.one;
        fill.sizeDelta = Vector2.zero;
        game.starsFill = fill;
        var rateButtons = new List<Button>();
        for (int i = 1; i <= 5; i++)
        {
            int vote = i;
            var button = Make.Button("RateButtons/Rate" + i, rate, () => game.RateLevel(vote));
            Make.UI("StarFill", button.transform, typeof(Image)).GetComponent<Image>().enabled = false;
            rateButtons.Add(button);
        }
        game.rateButtons = rateButtons.ToArray();
        game.rateTip = Make.Label("RateTip", rate, "RateLevel", "RateLevel");
        game.rateStatus = Make.Label("RateStatus", rate, "ThanksForRating", "ThanksForRating");
        game.rateStatus.enabled = false;
        game.rateLoading = Make.UI("RateLoading", rate, typeof(Image));
        game.rateLoading.SetActive(false);

        var loading = Make.UI("LoadingPanel", inGame, typeof(Tips)).transform;
        Make.Label("Title", loading, "Loading", "Loading");
        var tips = loading.GetComponent<Tips>();
        foreach (var tip in new[] { "Tip1", "Tip2" })
        {
            var text = Make.Label(tip, loading, tip);
            text.gameObject.SetActive(false);
            tips.tips.Add(text.gameObject);
        }

        // Tutorial popups, each closed by its button (Tutorial.ContinueTutorial with the popup).
        var tutorial = game.GetComponent<Tutorial>();
        if (tutorial != null)
        {
            tutorial.easyTutorials = new List<GameObject> { Popup(tutorial, inGame, "Easy1", "TutorialControls"), Popup(tutorial, inGame, "Easy2", "TutorialLean") };
            tutorial.mediumTutorials = new List<GameObject> { Popup(tutorial, inGame, "Medium1", "TutorialMedium") };
            tutorial.hardTutorials = new List<GameObject> { Popup(tutorial, inGame, "Hard1", "TutorialHard") };
            PointerLine(tutorial.easyTutorials[0].transform);
        }

        foreach (var overlay in PanelAnimation.Overlays)
            inGame.Find(overlay).gameObject.SetActive(false);

        // SetupRT fades this blur in while InGameController loads the next scene.
        var blur = Make.UI("Blur", canvas, typeof(RawImage)).GetComponent<RawImage>();
        blur.enabled = false;
        var blurCamera = Make.Go("BlurCamera", null, typeof(Camera), typeof(SetupRT));
        var setup = blurCamera.GetComponent<SetupRT>();
        setup.renderCamera = blurCamera.GetComponent<Camera>();
        setup.renderCamera.enabled = false;
        setup.mainCamera = mainCamera;
        setup.rawImage = blur;
        setup.updateRenderCamera = true;
        return canvas;
    }

    static GameObject Popup(Tutorial tutorial, Transform parent, string name, string key)
    {
        var popup = Make.UI("Tutorials/" + name, parent).gameObject;
        Make.Label("Text", popup.transform, key, key);
        Make.Button("ContinueButton", popup.transform, () => tutorial.ContinueTutorial(popup), "Continue");
        popup.SetActive(false);
        return popup;
    }

    // The controls tutorial's pointer: a line from its text down to the control buttons, marked at both ends and the middle.
    static void PointerLine(Transform popup)
    {
        var line = Make.UI("Line", popup, typeof(Image), typeof(FakeUILine)).GetComponent<FakeUILine>();
        line.startPos = new Vector2(640f, 330f);
        line.endPos = new Vector2(1160f, 90f);
        line.width = 4f;
        line.startIcon = Make.UI("LineStart", popup, typeof(Image)).GetComponent<RectTransform>();
        line.middleIcon = Make.UI("LineMiddle", popup, typeof(Image)).GetComponent<RectTransform>();
        line.endIcon = Make.UI("LineEnd", popup, typeof(Image)).GetComponent<RectTransform>();
    }

    // The HUD controller's exit transition: when the crash clip ends it goes back to idle, which hides the message.
    class CrashEnd : MonoBehaviour
    {
        public Animator animator;

        void Update()
        {
            var clips = animator.GetCurrentAnimatorClipInfo(0);
            if (clips.Length > 0 && clips[0].clip.name == "InGame Crashed" && animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
                animator.Play("InGame Idle");
        }
    }

    // What the HUD's animation clips do: each InGame state shows its panels over the always-on InGamePanel.
    class PanelAnimation : StateMachineBehaviour
    {
        public static readonly string[] Overlays = { "PausePanel", "ObjectivesPanel", "CrashedPanel", "FinishedPanel", "RatePanel", "LoadingPanel" };

        public Transform inGame;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            string state = animator.GetCurrentAnimatorClipInfo(0)[0].clip.name;
            if (state == "InGame HideUp")
            {
                inGame.Find("InGamePanel").gameObject.SetActive(false);
            }
            else if (state == "InGame ShowUp")
            {
                inGame.Find("InGamePanel").gameObject.SetActive(true);
            }
            foreach (var overlay in Overlays)
                inGame.Find(overlay).gameObject.SetActive(Shows(state, overlay));
        }

        static bool Shows(string state, string overlay)
        {
            switch (overlay)
            {
                case "PausePanel": return state.StartsWith("InGame Pause");
                case "ObjectivesPanel": return state == "InGame Pause" || state == "InGame Finished";
                case "CrashedPanel": return state == "InGame Crashed";
                case "FinishedPanel": return state == "InGame Finished" || state == "InGame Finished Test";
                case "RatePanel": return state == "InGame Finished UserCreated";
                default: return state == "InGame Loading";
            }
        }
    }
}
