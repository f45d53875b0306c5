// Stands in for Unity's saved scene 1 "MainMenu": canvas, panels, level lists and their element prefabs, camera, logo, customisation items, sound, stars and ads.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using B = Build;

/// <summary>
/// Every builder below writes into the Menu held in the static menu field. Build sets that field
/// before it calls Logo, Banner, Customization and Panels, so those helpers and Btn work only
/// during or after a Build call. Calling Build again points menu at the new canvas's Menu.
/// </summary>
public static class MainMenuScene
{
    // What the level element's purchase clip ends on: the level shown open (lock, its buttons and line gone, stars and icons shown).
    public class PurchaseAnimation : StateMachineBehaviour
    {
        /// <summary>
        /// Each name looked up here is a child made by LevelElement: Lock, BuyUnlock, AdsUnlock,
        /// BrakeLine, Star1 to Star3, and the three icons made by Icons. Transform.Find returns
        /// null for a missing child, so renaming any of them there makes this method throw when the
        /// purchase state is entered.
        /// </summary>
        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            foreach (var part in new[] { "Lock", "BuyUnlock", "AdsUnlock", "BrakeLine" })
                animator.transform.Find(part).gameObject.SetActive(false);
            // The bound of 3 matches the three stars LevelElement adds, and all three are enabled
            // here unconditionally.
            for (int i = 1; i <= 3; i++)
                animator.transform.Find("Star" + i).GetComponent<Image>().enabled = true;
            foreach (var icon in new[] { "Desert", "Forest", "Arctic" })
                animator.transform.Find(icon).GetComponent<Image>().color = Color.white;
            // The element's own Button ends enabled, so the opened level can be clicked.
            animator.GetComponent<Button>().enabled = true;
        }
    }

    // What the menu's user-levels clips do: the browser shows with them (its list asks the server when first shown).
    public class UserCreatedAnimation : StateMachineBehaviour
    {
        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Reads the name of the first clip playing on layer 0. Layer 0 must have a clip when
            // the state is entered, since an empty clip-info array makes the [0] index throw.
            string state = animator.GetCurrentAnimatorClipInfo(0)[0].clip.name;
            // "MainMenu UserCreated" and "MainMenu UserCreated F" both turn the panel on, because
            // neither ends in Back. "MainMenu UserCreated Back" turns it off, and any other state,
            // such as "MainMenu Levels", leaves it as it is. The panel is found by name directly
            // under the animator's object, MainCanvas, so it must stay named "UserCreatedPanel".
            if (state.StartsWith("MainMenu UserCreated"))
                animator.transform.Find("UserCreatedPanel").gameObject.SetActive(!state.EndsWith("Back"));
        }
    }

    /// <summary>
    /// Set in Build: the Menu component on MainCanvas that every handler, list and item below is
    /// wired to.
    /// </summary>
    static Menu menu;

    public static void Build()
    {
        // The six UI clip names become one list through Select, each made with 0.5 as its second
        // argument. The two theme clips are passed on their own with 120.
        B.Sound(new List<AudioClip>(new[] { "UI Click", "UI Click Back", "UI Click Toggle", "UI Purchase", "UI CantPurchase", "BuyBike" }
            .Select(name => B.Clip(name, 0.5f))), B.Clip("Menu Theme", 120f), B.Clip("Menu Theme 2", 120f));
        B.Go("AdsController", null, typeof(AdsController));

        // MainCanvas carries the Menu, so menu.gameObject is the canvas; Logo depends on that when
        // it names the target of the intro's closing call.
        var canvas = B.UI("MainCanvas", null, typeof(Canvas), typeof(Animator), typeof(Menu));
        menu = canvas.GetComponent<Menu>();
        // UserCreatedAnimation tests these names by their "MainMenu UserCreated" prefix and "Back"
        // suffix. Renaming those three states changes whether the user levels panel is shown.
        menu.menuAnimator = B.States(canvas, "MainMenu ShowIn", "MainMenu Loading", "MainMenu Exit", "MainMenu Exit Back",
            "MainMenu Play", "MainMenu Play Back", "MainMenu Editor", "MainMenu Editor Back", "MainMenu Editor F",
            "MainMenu Editor Delete", "MainMenu Editor Delete Back", "MainMenu Settings", "MainMenu Settings Back",
            "MainMenu About", "MainMenu About Back", "MainMenu Reset", "MainMenu Reset Back",
            "MainMenu Bike", "MainMenu Bike Back", "MainMenu Bike AddPanel", "MainMenu Bike AddPanel Back",
            "MainMenu Levels", "MainMenu Levels Back", "MainMenu UserCreated", "MainMenu UserCreated Back", "MainMenu UserCreated F",
            "MainMenu Easy", "MainMenu Easy Back", "MainMenu Easy F", "MainMenu Medium", "MainMenu Medium Back", "MainMenu Medium F",
            "MainMenu Hard", "MainMenu Hard Back", "MainMenu Hard F");
        menu.songTimes = new float[] { 0f, 30f };

        var camera = B.Go("Main Camera", null, typeof(Camera), typeof(Animator), typeof(SetupRT));
        // Unity's Camera.main finds its camera by this tag.
        camera.tag = "MainCamera";
        menu.camAnimator = B.States(camera, "MenuCamera Idle", "MenuCamera BikeIdle", "MenuCamera HelmetIdle");
        var setupRT = camera.GetComponent<SetupRT>();
        setupRT.mainCamera = camera.GetComponent<Camera>();
        setupRT.renderCamera = B.Go("RenderCamera", camera.transform, typeof(Camera)).GetComponent<Camera>();
        // A disabled Camera no longer renders by itself each frame, though it still renders when a
        // script calls its Render method.
        setupRT.renderCamera.enabled = false;

        Logo();
        Banner();
        Customization();
        Panels(canvas.transform);
        // The blur image is made after every panel under the same canvas, and it starts with its
        // RawImage disabled.
        setupRT.rawImage = B.UI("BlurImage", canvas.transform, typeof(RawImage)).GetComponent<RawImage>();
        setupRT.rawImage.enabled = false;
    }

    static void Logo()
    {
        var go = B.Go("Logo", null, typeof(Animator), typeof(Logo));
        menu.logoAnimator = B.States(go, "LogoOff");
        // The intro clip's events: its sounds, the pause that Menu sets by SetDelay, and at its end CallFunction, i.e. Menu.ShowMenu.
        menu.logoAnimator.AddState("Logo Intro", 3.5f);
        menu.logoAnimator.AddEvent("Logo Intro", 0.5f, "PlayChipsSound");
        menu.logoAnimator.AddEvent("Logo Intro", 2.5f, "LogoDelay");
        menu.logoAnimator.AddEvent("Logo Intro", 2.5f, "PlayOverloadSound");
        menu.logoAnimator.AddEvent("Logo Intro", 3.5f, "CallFunction");
        menu.logoAnimator.Play("Logo Intro");  // the entry state
        var logo = go.GetComponent<Logo>();
        // menu.gameObject is MainCanvas, so the call at the end of the intro is sent to the object
        // that holds the Menu.
        logo.targetCall = menu.gameObject;
        logo.functionCall = "ShowMenu";
        logo.material = Mat("Logo");
        logo.fade = B.Go("Fade", go.transform).transform;
        logo.shadow = B.Go("Shadow", go.transform).transform;
        logo.brainTriangles = B.Go("BrainTriangles", go.transform).transform;
        logo.overloadPlane = B.Go("OverloadPlane", go.transform).transform;
        logo.background = B.Go("Background", go.transform).transform;
        logo.overloadASource = B.Go("OverloadSound", go.transform, typeof(AudioSource)).GetComponent<AudioSource>();
        logo.overloadASource.clip = B.Clip("Overload", 1f);
        // An AudioSource plays on awake by default. Turning that off here and for the chips source
        // leaves both sounds to the intro's events.
        logo.overloadASource.playOnAwake = false;
        logo.chipsASource = B.Go("ChipsSound", go.transform, typeof(AudioSource)).GetComponent<AudioSource>();
        logo.chipsASource.clip = B.Clip("Chips", 1f);
        logo.chipsASource.playOnAwake = false;
    }

    // The banner behind the menu: MeshWave ripples its mesh, and a touch on it moves the point its shader bends around.
    static void Banner()
    {
        // The Banner sits at world z 10. Its BoxCollider is later sized to the same 8 by 4 extent
        // as the grid built below.
        var go = B.Go("Banner", null, typeof(MeshFilter), typeof(MeshRenderer), typeof(BoxCollider), typeof(MeshWave));
        go.transform.position = new Vector3(0f, 0f, 10f);
        var mesh = new Mesh { name = "Banner" };
        // The vertices form a 9 by 5 grid: i % 9 minus 4 gives x from -4 to 4, and i / 9 minus 2
        // gives y from -2 to 2. For example, i = 13 gives x = 13 % 9 - 4 = 0 and y = 13 / 9 - 2 =
        // -1.
        var vertices = new Vector3[9 * 5];
        for (int i = 0; i < vertices.Length; i++)
            vertices[i] = new Vector3(i % 9 - 4f, i / 9 - 2f, 0f);
        var triangles = new System.Collections.Generic.List<int>();
        // Each grid cell gets two triangles, with 8 cells across and 4 up, so 64 triangles and 384
        // indices. For the cell at x = 0, y = 0 the indices are 0, 9, 1 and 1, 9, 10, both wound
        // clockwise as seen from -Z.
        for (int y = 0; y < 4; y++)
            for (int x = 0; x < 8; x++)
                triangles.AddRange(new[] { y * 9 + x, (y + 1) * 9 + x, y * 9 + x + 1, y * 9 + x + 1, (y + 1) * 9 + x, (y + 1) * 9 + x + 1 });
        // Vertices go in before triangles because Unity rejects triangle indices past the end of
        // the current vertex array.
        mesh.vertices = vertices;
        mesh.triangles = triangles.ToArray();
        go.GetComponent<MeshFilter>().sharedMesh = mesh;
        go.GetComponent<MeshRenderer>().sharedMaterial = Mat("Banner");
        // The size of 8 by 4 covers the grid's x range -4 to 4 and y range -2 to 2, with a depth
        // of 0.1.
        go.GetComponent<BoxCollider>().size = new Vector3(8f, 4f, 0.1f);
        var wave = go.GetComponent<MeshWave>();
        wave.wave = true;
        wave.waveSize = new Vector3(0f, 0.1f, 0.3f);
        wave.waveSpeed = 2f;
        wave.waveScaleFactor = Vector3.one;
        wave.touchObject = B.Go("TouchPoint", go.transform).transform;
        // The touch point starts one unit along the banner's local Z from its plane.
        wave.touchObject.localPosition = new Vector3(0f, 0f, 1f);
    }

    // Three bikes and three helmets (the Game scene's InGameController indexes its own lists by the same numbers).
    static void Customization()
    {
        var root = B.Go("Customization").transform;
        // Costs go by index: bike 1 costs 10, helmet 2 costs 10, and index 0 of each costs 0.
        int[] bikeCosts = { 0, 10, 20 }, helmetCosts = { 0, 5, 10 };
        for (int i = 0; i < 3; i++)
        {
            // Every bike and helmet is made inactive, so this builder shows none of them.
            var bike = B.Go("Bikes/Bike" + i, root);
            bike.SetActive(false);
            // Items are appended to lists the Menu already holds. The item at index i of bikes and
            // helmets is the one built in round i, paired with bikeCosts[i] or helmetCosts[i].
            menu.bikes.Add(new Menu.Item { item = bike.transform, itemCost = bikeCosts[i] });
            var helmet = B.Go("Rider/Helmets/Helmet" + i, root);
            helmet.SetActive(false);
            menu.helmets.Add(new Menu.Item { item = helmet.transform, itemCost = helmetCosts[i] });
        }
        var ik = menu.ikPositions = new Menu.IKPositions();
        ik.Hand_L = B.Go("Rider/IK/Hand_L", root).transform;
        ik.Hand_R = B.Go("Rider/IK/Hand_R", root).transform;
        ik.Foot_L = B.Go("Rider/IK/Foot_L", root).transform;
        ik.Foot_R = B.Go("Rider/IK/Foot_R", root).transform;
        // The four Pos arrays need at least three slots, one per bike index. For bike 2, both
        // hands sit at height 1 + 0.05 * 2 = 1.1 and both feet at z 0.1.
        for (int i = 0; i < 3; i++)
        {
            ik.Hand_L_Pos[i] = new Vector3(-0.25f, 1f + 0.05f * i, 0.5f);
            ik.Hand_R_Pos[i] = new Vector3(0.25f, 1f + 0.05f * i, 0.5f);
            ik.Foot_L_Pos[i] = new Vector3(-0.2f, 0.4f, 0.05f * i);
            ik.Foot_R_Pos[i] = new Vector3(0.2f, 0.4f, 0.05f * i);
        }
        menu.bikeMaterial = Mat("Bike");
        menu.helmetMaterial = Mat("Helmet");
        menu.charMaterial = Mat("Character");
    }

    static void Panels(Transform canvas)
    {
        // Each button: its name, its Menu handler and its label's key.
        Buttons(canvas, "HomePanel", ("PlayButton", "Play", "Play"), ("EditorButton", "Editor", "Editor"),
            ("SettingsButton", "Settings", "Settings"), ("ExitButton", "Back", "Exit"));
        // The exit panel's Yes button runs the Exit handler, and its No button runs Back.
        Buttons(canvas, "ExitPanel", ("YesButton", "Exit", "Yes"), ("NoButton", "Back", "No"));
        Buttons(canvas, "PlayPanel", ("LevelsButton", "Levels", "Levels"), ("UserCreatedButton", "UserCreated", "UserCreated"),
            ("CustomizeButton", "Customization", "Customize"), ("BackButton", "Back", "Back"));
        Buttons(canvas, "LevelsPanel", ("EasyButton", "Easy", "Easy"), ("MediumButton", "Medium", "Medium"),
            ("HardButton", "Hard", "Hard"), ("BackButton", "Back", "Back"));
        // One LevelElement prefab is built here and shared by all three difficulty lists.
        var levelElement = LevelElement();
        // The lists are added in Easy, Medium, Hard order, so levelLists indexes 0 to 2 follow
        // that order. Their level costs are 1, 3 and 5.
        menu.levelLists.Add(LevelList(canvas, "EasyPanel", LevelsList.LevelDifficulty.Easy, 1, levelElement));
        menu.levelLists.Add(LevelList(canvas, "MediumPanel", LevelsList.LevelDifficulty.Medium, 3, levelElement));
        menu.levelLists.Add(LevelList(canvas, "HardPanel", LevelsList.LevelDifficulty.Hard, 5, levelElement));

        var editor = B.UI("EditorPanel", canvas).transform;
        var editorList = B.UI("List", editor, typeof(LevelsEditorList)).GetComponent<LevelsEditorList>();
        var editorContent = B.UI("Viewport/Content", editorList.transform).transform;
        // The add-level button goes inside the editor list's scroll content, under a
        // NewLevelElement object.
        Btn(editorContent, "NewLevelElement/AddLevelButton", "AddLevel", "NewLevel");
        editorList.elementPrefab = EditorLevelElement();
        menu.levelsEditorList = editorList;
        Btn(editor, "BackButton", "Back", "Back");
        // DeletePanel is a separate panel under the canvas, beside EditorPanel, with its own
        // DeleteYes and DeleteNo handlers.
        Buttons(canvas, "DeletePanel", ("YesButton", "DeleteYes", "Yes"), ("NoButton", "DeleteNo", "No"));

        var settings = B.UI("SettingsPanel", canvas).transform;
        // Only the hand toggle starts on and gets a preference key; the SFX and music toggles
        // start off with a null key.
        SettingsToggle(settings, "HandToggle", "ToogleHand", "LeftOrRight", true);
        SettingsToggle(settings, "SFXToggle", "ToogleSFX", null, false);
        SettingsToggle(settings, "MusicToggle", "ToogleMusic", null, false);
        Btn(settings, "AboutButton", "About", "About");
        // A null key leaves the reset button without a label key, unlike its two neighbours.
        Btn(settings, "ResetButton", "Reset", null);
        Btn(settings, "BackButton", "Back", "Back");
        Buttons(canvas, "ResetPanel", ("YesButton", "ResetYes", "Yes"), ("NoButton", "ResetNo", "No"));

        var about = B.UI("AboutPanel", canvas).transform;
        Btn(about, "BackButton", "Back", "Back");
        // The mask around the about text is 400 wide and 40 high.
        Size(B.UI("Mask", about), 400f, 40f);
        var aboutText = B.UI("Mask/AboutText", about, typeof(Text), typeof(ContentSizeFitter), typeof(TextHorizontalScroll));
        aboutText.GetComponent<Text>().text = "A bike game about physics, levels of your own and levels of everyone else.";
        // With PreferredSize on the horizontal axis, the text's width follows its content, so a
        // long line can run wider than the 400-wide mask around it.
        aboutText.GetComponent<ContentSizeFitter>().horizontalFit = ContentSizeFitter.FitMode.PreferredSize;

        UserCreated(canvas);
        CustomizationPanel(canvas);
        Stars(canvas);

        // Three texts, "Tip 1" to "Tip 3", are made under Tips, all inactive, and added to its
        // list in that order.
        var tips = B.UI("LoadingPanel/Tips", canvas, typeof(Tips)).GetComponent<Tips>();
        for (int i = 1; i <= 3; i++)
        {
            var tip = B.UI("Tip" + i, tips.transform, typeof(Text));
            tip.GetComponent<Text>().text = "Tip " + i;
            tip.SetActive(false);
            tips.tips.Add(tip);
        }
    }

    /// <summary>
    /// The list is the panel's List child, so list.transform.parent is the panel, and that is where
    /// the Back button goes.
    /// </summary>
    static LevelsList LevelList(Transform canvas, string panel, LevelsList.LevelDifficulty difficulty, int cost, RectTransform element)
    {
        var list = B.UI(panel + "/List", canvas, typeof(LevelsList)).GetComponent<LevelsList>();
        Btn(list.transform.parent, "BackButton", "Back", "Back");
        var content = B.UI("Viewport/Content", list.transform).transform;
        list.levelDifficulty = difficulty;
        list.levelCost = cost;
        list.elementPrefab = element;
        var more = B.UI("More", content, typeof(Text));
        // The More text is made inside the content and left inactive, and the list keeps it as
        // moreElementPrefab.
        more.SetActive(false);
        list.moreElementPrefab = (RectTransform)more.transform;
        // PrepareLevelElements runs only after difficulty, cost and both prefabs are set, so it
        // sees all of them.
        list.PrepareLevelElements();
        return list;
    }

    static void UserCreated(Transform canvas)
    {
        var panel = B.UI("UserCreatedPanel", canvas).transform;
        var list = B.UI("List", panel, typeof(UserLevelsList)).GetComponent<UserLevelsList>();
        // The list and its viewport are both 800 by 500.
        Size(list.gameObject, 800f, 500f);
        Size(B.UI("Viewport", list.transform), 800f, 500f);
        // Content starts at 0 by 0. With its anchors stretched across the top and a top pivot, its
        // width follows the viewport's, and any height it is given grows downwards from the top
        // edge.
        var content = Size(B.UI("Viewport/Content", list.transform), 0f, 0f);
        content.anchorMin = new Vector2(0f, 1f);
        content.anchorMax = new Vector2(1f, 1f);
        content.pivot = new Vector2(0.5f, 1f);
        var scrollbar = B.UI("Scrollbar Vertical", list.transform, typeof(Scrollbar));
        // The vertical scrollbar starts at value 1.
        scrollbar.GetComponent<Scrollbar>().value = 1f;
        B.Call(scrollbar, list, "RepositionVisualElements");
        list.elementPrefab = UserLevelElement();
        list.loadingElementPrefab = LoadingElement();
        menu.userLevelsList = list;

        // Each sort makes a button named, for example, "SortTopButton" inside TopButtons, with
        // handler "OrderTop", label key "Top", and a SelectionLine image inside it.
        foreach (var sort in new[] { "New", "Top", "Favourite", "Search" })
        {
            var button = Btn(panel, "TopButtons/Sort" + sort + "Button", "Order" + sort, sort);
            B.UI("SelectionLine", button.transform, typeof(Image));
        }
        var field = B.UI("SearchField", panel, typeof(Image), typeof(InputField));
        B.UI("Text", field.transform, typeof(Text));
        // The search button passes the SearchField's InputField to the Search handler as its
        // argument.
        Btn(panel, "SearchButton", "Search", "Search", field.GetComponent<InputField>());
        Btn(panel, "BackButton", "Back", "Back");
        // The panel starts inactive. UserCreatedAnimation, added to the menu's animator next,
        // turns it on and off with the UserCreated states.
        panel.gameObject.SetActive(false);
        menu.menuAnimator.AddBehaviour(ScriptableObject.CreateInstance<UserCreatedAnimation>());
    }

    static void CustomizationPanel(Transform canvas)
    {
        var panel = B.UI("CustomizationPanel", canvas).transform;
        // The next, previous and select buttons get null label keys. The Menu keeps the Button
        // components, and for select its RectTransform.
        menu.nextItemButton = Btn(panel, "NextButton", "NextItem", null).GetComponent<Button>();
        menu.prevItemButton = Btn(panel, "PrevButton", "PrevItem", null).GetComponent<Button>();
        var select = Btn(panel, "SelectButton", "ItemSelect", null);
        menu.selectButton = (RectTransform)select.transform;
        menu.selectStarImage = B.UI("StarImage", select.transform, typeof(Image));
        menu.selectCost = B.UI("Cost", select.transform);
        menu.selectCostText = B.UI("Cost/CostText", select.transform, typeof(Text)).GetComponent<Text>();
        // SelectText starts shown and SelectedText hidden, so the select button first reads as
        // Select.
        menu.selectText = B.Label("SelectText", select.transform, "Select", "Select").gameObject;
        menu.selectedText = B.Label("SelectedText", select.transform, "Selected", "Selected").gameObject;
        menu.selectedText.SetActive(false);
        var switcher = Btn(panel, "SwitchButton", "CustomizationStateSwitch", null);
        // Both underline images sit inside the switch button, one for the bike side and one for
        // the helmet side.
        menu.BikeUnderline = B.UI("BikeUnderline", switcher.transform, typeof(Image)).GetComponent<Image>();
        menu.CharUnderline = B.UI("HelmetUnderline", switcher.transform, typeof(Image)).GetComponent<Image>();
        menu.itemCounterText = B.UI("ItemCounter", panel, typeof(Text)).GetComponent<Text>();
        Btn(panel, "BackButton", "Back", "Back");
    }

    static void Stars(Transform canvas)
    {
        var go = B.UI("StarsScore", canvas, typeof(Animator), typeof(StarsScore));
        B.States(go, "StarsScore UpdateValue", "StarsScore CantUpdateValue", "StarsScore Bike", "StarsScore BikeBack",
            "StarsScore ShowUp", "StarsScore ShowUpSlow", "StarsScore Hide", "StarsScore OpenAddPanel", "StarsScore CloseAddPanel",
            "StarsScore Arrow Up", "StarsScore Arrow Down Static", "StarsScore Bike OpenAddPanel", "StarsScore Bike CloseAddPanel",
            "StarsScore BuyButton Show", "StarsScore BuyButton Hide");
        var stars = go.GetComponent<StarsScore>();
        stars.starsText = B.UI("StarsText", go.transform, typeof(Text)).GetComponent<Text>();
        stars.starsImage = B.UI("StarImage", go.transform, typeof(Image)).GetComponent<Image>();
        // The add button and the two AddPanel buttons are wired to the Menu handlers AddPanel,
        // FreeStarsRewardedVideo and BuyButton.
        Btn(go.transform, "AddButton", "AddPanel", null);
        Btn(go.transform, "AddPanel/VideoButton", "FreeStarsRewardedVideo", "FreeStars");
        Btn(go.transform, "AddPanel/BuyButton", "BuyButton", "Buy");
    }

    // The prefab of one built-in level in a LevelsList (LevelsList adds its buttons' listeners).
    static RectTransform LevelElement()
    {
        return Host.Asset(() =>
        {
            var e = B.UI("LevelElement", null, typeof(Image), typeof(Button), typeof(Animator));
            // The purchase state gets PurchaseAnimation, which looks up by name the children made
            // just below.
            B.States(e, "LevelElement Purchase").AddBehaviour(ScriptableObject.CreateInstance<PurchaseAnimation>());
            B.UI("LevelNumber", e.transform, typeof(Text));
            B.UI("LevelName", e.transform, typeof(Text));
            B.UI("BuyUnlock", e.transform, typeof(Image), typeof(Button));
            B.UI("BuyUnlock/UnlockText", e.transform, typeof(Text));
            B.UI("AdsUnlock", e.transform, typeof(Image), typeof(Button));
            B.UI("Lock", e.transform, typeof(Image));
            B.UI("BrakeLine", e.transform, typeof(Image));
            Icons(e.transform);
            // These are Star1, Star2 and Star3, the three names PurchaseAnimation enables.
            for (int i = 1; i <= 3; i++) B.UI("Star" + i, e.transform, typeof(Image));
            return Size(e, 200f, 300f);
        });
    }

    // The prefab of one saved level in the editor's list: its name, icon, edit (listener added by LevelsEditorList) and delete.
    static RectTransform EditorLevelElement()
    {
        return Host.Asset(() =>
        {
            var e = B.UI("EditorLevelElement", null, typeof(Image));
            var name = B.UI("LevelNameMask/LevelName", e.transform, typeof(Text), typeof(LocalizatronCall));
            // The name's localization key is set to "Unnamed", but its LocalizatronCall is
            // disabled.
            name.GetComponent<LocalizatronCall>().key = "Unnamed";
            name.GetComponent<LocalizatronCall>().enabled = false;
            Icons(e.transform);
            B.UI("EditButton", e.transform, typeof(Image), typeof(Button));
            // The delete button passes this element's own Transform, so DeleteLevel receives the
            // row it was pressed on.
            Btn(e.transform, "DeleteButton", "DeleteLevel", "Delete", e.transform);
            return Size(e, 200f, 300f);
        });
    }

    // The prefab of one pooled row of the user levels browser.
    static RectTransform UserLevelElement()
    {
        return Host.Asset(() =>
        {
            var e = B.UI("UserLevelElement", null, typeof(Image));
            foreach (var text in new[] { "NumberText", "NameText", "RatingText", "VotesCountText", "BestScore", "DateText" })
                B.UI(text, e.transform, typeof(Text));
            // The best time shows in the favourites only.
            e.transform.Find("BestScore").GetComponent<Text>().enabled = false;
            // The BestScore label starts disabled too, along with the value above it.
            B.Label("BestScoreText", e.transform, "BestScore", "BestScore").enabled = false;
            B.UI("Stars/Fill", e.transform, typeof(Image));
            B.Label("Downloading", e.transform, "Downloading", "Downloading");
            // Both row buttons pass the row's GameObject as their argument, so the handlers get
            // the row that was pressed.
            Btn(e.transform, "DownloadButton", "DownloadUserLevel", null, e);
            Btn(e.transform, "PlayButton", "PlayUserLevel", "Play", e);
            // Rows are 800 by 120, the same size as LoadingElement, and as wide as the list.
            return Size(e, 800f, 120f);
        });
    }

    static RectTransform LoadingElement()
    {
        return Host.Asset(() =>
        {
            var e = B.UI("LoadingElement", null);
            B.Label("Text", e.transform, "Levels", "Levels");
            B.UI("CountText", e.transform, typeof(Text));
            B.UI("Spinner", e.transform, typeof(Image));
            return Size(e, 800f, 120f);
        });
    }

    // A toggle whose change calls the Menu handler; ToggleHide shows its on or off icon (and saves it under prefKey).
    static void SettingsToggle(Transform panel, string path, string method, string prefKey, bool isOn)
    {
        var go = B.UI(path, panel, typeof(Image), typeof(Toggle), typeof(ToggleHide));
        go.GetComponent<Toggle>().isOn = isOn;
        var hide = go.GetComponent<ToggleHide>();
        hide.graphic = go.GetComponent<Image>();
        // obj1 holds the off icon and obj2 the on icon, and the two start opposite each other. For
        // example, the hand toggle with isOn true starts with OnIcon active and OffIcon inactive.
        hide.obj1 = new[] { B.UI("OffIcon", go.transform, typeof(Image)) };
        hide.obj2 = new[] { B.UI("OnIcon", go.transform, typeof(Image)) };
        hide.obj1[0].SetActive(!isOn);
        hide.obj2[0].SetActive(isOn);
        hide.playerPrefProperty = prefKey;
        // The Menu handler is hooked onto the toggle's object by its method name.
        B.Call(go, menu, method);
    }

    static void Buttons(Transform canvas, string panel, params (string path, string method, string key)[] buttons)
    {
        var parent = B.UI(panel, canvas).transform;
        // Each tuple becomes one Btn under the newly made panel named by the panel argument.
        foreach (var button in buttons)
            Btn(parent, button.path, button.method, button.key);
    }

    static GameObject Btn(Transform parent, string path, string method, string key, UnityEngine.Object argument = null)
    {
        var go = B.Button(path, parent, null, key).gameObject;
        B.Call(go, menu, method, argument);
        // The button's GameObject is returned so callers can take its Button or Transform or add
        // children to it.
        return go;
    }

    static void Icons(Transform element)
    {
        // All three terrain icons start with their Image disabled; PurchaseAnimation later sets
        // only their colour.
        foreach (var icon in new[] { "Desert", "Forest", "Arctic" })
            B.UI(icon, element, typeof(Image)).GetComponent<Image>().enabled = false;
    }

    static RectTransform Size(GameObject go, float width, float height)
    {
        // The cast throws InvalidCastException when the object's transform is a plain Transform,
        // so Size suits only objects made as UI.
        var rt = (RectTransform)go.transform;
        rt.sizeDelta = new Vector2(width, height);
        return rt;
    }

    static Material Mat(string name)
    {
        var material = B.Mat(name);
        // Every material made through Mat in this scene gets _Mod set to 0 before it is handed
        // out.
        material.SetFloat("_Mod", 0f);
        return material;
    }

}
