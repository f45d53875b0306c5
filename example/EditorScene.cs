// Stands in for Unity's saved "Editor" scene (build index 3): the level editor over the Game scene's level, camera, sound and HUD (its test play).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Make = Build;

public static class EditorScene
{
    // The marker the minimap shows for each piece, the bikes and the finish (LevelEditor.minimapObjectPrefab).
    static GameObject minimapMarker;

    public static void Build()
    {
        // LevelEditor sits beside InGameController, which takes that as the editor's test play.
        var game = GameScene.BuildRun(out var level, out var camera, typeof(InGameController), typeof(LevelEditor), typeof(Objectives), typeof(Timer));
        var inGame = GameScene.BuildInGame(game, level, camera).Find("InGame");

        // The editor's art: the highlight material, the minimap's marker and the buttons' icons.
        var editor = game.GetComponent<LevelEditor>();
        editor.selectedMat = new Material(Shader.Find("Standard")) { name = "Selected" };
        if (minimapMarker == null)
            minimapMarker = Host.Asset(() => Make.UI("MinimapObject", null, typeof(Image)));
        minimapMarker.GetComponent<RectTransform>().sizeDelta = new Vector2(6f, 6f);
        editor.minimapObjectPrefab = minimapMarker;
        foreach (var field in typeof(LevelEditor).GetFields())  // each icon a blank sprite named after its field
            if (field.FieldType == typeof(Sprite))
                field.SetValue(editor, Icon(field.Name));

        BuildTestPlay(game, editor, inGame);
        BuildEditorCanvas(editor);
        BuildAddPanel(editor.EditorCanvasAnimator.transform, level);

        // The shadow under the pieces, which the editor resizes with each zoom step.
        var shadow = Make.Go("ShadowProjector", null, typeof(Projector), typeof(DynamicShadowProjector.DrawTargetObject), typeof(ProjectorAdjust));
        shadow.transform.position = new Vector3(0f, 20f, 0f);
        shadow.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
        shadow.GetComponent<ProjectorAdjust>().shadowReceiver = Make.Go("ShadowReceiver", shadow.transform).transform;
        editor.drawShadowScript = shadow.GetComponent<DynamicShadowProjector.DrawTargetObject>();
    }

    // The test play's extra HUD: back to the editor from the pause and finish panels, and the finish panel's
    // upload (the in-game name field, kept equal to the editor's, with its messages).
    static void BuildTestPlay(InGameController game, LevelEditor editor, Transform inGame)
    {
        Make.Button("EditorButton", inGame.Find("PausePanel"), game.BackToEditor, "BackToEditor");
        var finished = inGame.Find("FinishedPanel");
        Make.Button("EditorButton", finished, game.BackToEditor, "BackToEditor");

        var share = Make.UI("Share", finished).transform;
        editor.inGameIField = NameField("NameField", share, editor);
        editor.shareButton = Make.Button("ShareButton", share, editor.ShareConfirm, "Upload");
        editor.noNameText = Message("NoNameText", share, "NoName");
        editor.levelUploadedText = Message("UploadedText", share, "LevelUploaded");
        editor.levelNotUploadedText = Message("NotUploadedText", share, "LevelNotUploaded");
        editor.loadingIndicator = Make.UI("Loading", share, typeof(Image));
        editor.loadingIndicator.SetActive(false);
    }

    // "EditorCanvas": its animator (LevelEditor.EditorCanvasAnimator) holds the selected piece's tools, the editing
    // panel, the level menu, the share and reset questions and the loading screen.
    static void BuildEditorCanvas(LevelEditor editor)
    {
        var canvas = Make.UI("EditorCanvas", null, typeof(Canvas), typeof(CanvasScaler), typeof(Animator)).transform;
        var animator = canvas.GetComponent<Animator>();
        foreach (var state in new[] { "Editor Show", "Editor Menu", "Editor Menu Back", "Editor Menu Hide(Close)", "Editor Menu Share",
            "Editor Menu Share Back", "Editor Menu Reset", "Editor Menu Reset Back", "Editor Loading" })
            animator.AddState(state, 0.5f);
        var panels = ScriptableObject.CreateInstance<EditorPanels>();
        panels.canvas = canvas;
        animator.AddBehaviour(panels);
        editor.EditorCanvasAnimator = animator;

        // Follows the selected piece; each tool shows as the piece's LevelObjectSettings allows.
        // Move and Rotate are dragged: pointer down ButtonDown(true), drag Move() / Rotate(), up ButtonUp(true).
        // Rotate sits at 45 degrees and Move at 90: the angle between them is Rotate's own, so a press does not turn the ring.
        var tools = Make.UI("ObjectTools", canvas, typeof(Animator)).transform;
        var toolsAnimator = tools.GetComponent<Animator>();
        foreach (var state in new[] { "ObjectTools.Show", "ObjectTools.Hide", "ObjectTools.ShowButtons", "ObjectTools.HideButtons" })
            toolsAnimator.AddState(state, 0.5f);
        var toolPanels = ScriptableObject.CreateInstance<ToolsPanels>();
        toolPanels.tools = tools;
        toolsAnimator.AddBehaviour(toolPanels);
        Make.Button("MoveButton", tools, null).transform.localPosition = new Vector3(0f, 80f, 0f);
        Make.Button("RotateButton", tools, null).transform.localPosition = Quaternion.Euler(0f, 0f, 45f) * new Vector3(80f, 0f, 0f);
        var rotation = Make.UI("Rotation", tools, typeof(Image)).GetComponent<Image>();
        rotation.enabled = false;
        Make.UI("RotationAngleText", rotation.transform, typeof(Text)).GetComponent<Text>().enabled = false;
        Make.Button("GravityToggle", tools, editor.GravityToggle);
        Make.Button("TypeToggle", tools, editor.Type);
        Make.Button("RotateYButton", tools, editor.RotateY);
        Make.Button("DuplicateButton", tools, editor.Duplicate);
        Make.Button("DeleteButton", tools, editor.Delete);
        foreach (var tool in ToolsPanels.Tools)
            tools.Find(tool).gameObject.SetActive(false);

        // The editing panel: level name, menu, gravity preview, snap, zoom steps and the minimap (a tap jumps the
        // camera to the bike, the finish, then the level's centre).
        var panel = Make.UI("EditorPanel", canvas).transform;
        editor.levelNameText = Make.Label("LevelName", panel, "");
        Make.Button("MenuButton", panel, editor.Menu);
        var gravity = Make.Button("GravityButton", panel, editor.Gravity);
        editor.toggleGravityImage = gravity.GetComponent<Image>();
        editor.toggleGravityImage.sprite = editor.gravityOff;
        var snap = Make.Button("SnapButton", panel, null);
        snap.GetComponent<Image>().sprite = editor.snapOff;
        snap.onClick.AddListener(() => editor.Snap(snap.GetComponent<Image>()));
        var zoom = Make.Button("ZoomButton", panel, null);
        zoom.GetComponent<Image>().sprite = editor.zoom1;
        zoom.onClick.AddListener(() => editor.CameraZoomSwitch(zoom.GetComponent<Image>()));
        var minimap = Make.Button("Minimap", panel, editor.CameraToCentroid).GetComponent<RectTransform>();
        minimap.sizeDelta = new Vector2(300f, 120f);
        minimap.anchorMin = minimap.anchorMax = new Vector2(1f, 1f);
        minimap.anchoredPosition = new Vector2(-160f, -70f);
        Make.UI("MinimapCamera", minimap, typeof(Image)).GetComponent<RectTransform>().sizeDelta = new Vector2(40f, 24f);
        editor.minimap = minimap;

        // The level menu: name, location, test play, share, reset to default, back to editing, exit (saves).
        var menu = Make.UI("Menu", canvas).transform;
        editor.editorIField = NameField("NameField", menu, editor);
        string[] locations = { "Desert", "Arctic", "Forest" };
        for (int i = 0; i < locations.Length; i++)
        {
            int index = i;
            Make.Button("LevelsSelect/" + locations[i] + "RaycastMask/" + locations[i] + "Button", menu, () => editor.LevelLocationSelect(index));
        }
        Make.Button("ContinueButton", menu, editor.Continue, "Continue");
        Make.Button("TestButton", menu, editor.Test, "Test");
        Make.Button("ShareButton", menu, editor.Share, "Share");
        Make.Button("ResetButton", menu, editor.Reset, "Reset");
        Make.Button("ExitButton", menu, editor.Exit, "Exit");

        var share = Make.UI("SharePanel", canvas).transform;
        Make.Label("Text", share, "ShareTestFirst", "ShareTestFirst");
        Make.Button("YesButton", share, editor.ShareYes, "Yes");
        Make.Button("NoButton", share, editor.ShareNo, "No");

        var reset = Make.UI("ResetPanel", canvas).transform;
        Make.Label("Text", reset, "ResetLevel", "ResetLevel");
        Make.Button("YesButton", reset, editor.ResetYes, "Yes");
        Make.Button("NoButton", reset, editor.ResetNo, "No");

        var loading = Make.UI("LoadingPanel", canvas).transform;
        Make.Label("Title", loading, "Loading", "Loading");

        EditorPanels.Show(canvas, "EditorPanel");
    }

    // The add panel: a category button opens its scrolling list of previews (ObjectsRTs); a tap on an element
    // adds that piece (its persistent call: Level.CreateObject with the element, which is named after its prefab).
    static void BuildAddPanel(Transform canvas, Level level)
    {
        var panel = Make.UI("EditorPanel/AddPanel", canvas, typeof(Animator)).transform;
        var animator = panel.GetComponent<Animator>();
        var lists = ScriptableObject.CreateInstance<CategoryLists>();
        lists.panel = panel;
        animator.AddBehaviour(lists);

        var previews = Make.Go("ObjectsRTs", null, typeof(ObjectsRTs));
        previews.transform.position = new Vector3(0f, -1000f, 0f);
        var rts = previews.GetComponent<ObjectsRTs>();
        rts.cameraLayerMask = 1 << Prefabs.PreviewLayer;
        rts.addPanelAnimator = animator;
        rts.viewport = new List<RectTransform>();
        rts.content = new List<RectTransform>();
        rts.scrollbar = new List<Scrollbar>();

        // Labelled with the categories' names (PrefabsHolder.PrefabCategory.type).
        string[] buttons = { "FirstCategoryButton", "SecondCategoryButton", "ThirdCategoryButton", "BackButton" };
        for (int i = 0; i < buttons.Length; i++)
        {
            int id = i;
            Make.Button("Categories/" + buttons[i], panel, () => rts.SelectObjectCategoryButton(id), i < Prefabs.Categories.Count ? Prefabs.Categories[i].type : "Back");
        }

        // The element template, inactive in the scene; ObjectsRTs copies it for every preview.
        var element = Make.Button("Element", panel, null).GetComponent<RectTransform>();
        Make.Call(element.gameObject, level, "CreateObject", element.gameObject);
        element.sizeDelta = new Vector2(120f, 120f);
        element.anchorMin = element.anchorMax = new Vector2(0f, 0.5f);
        var image = Make.UI("ObjectImage", element, typeof(RawImage)).GetComponent<RectTransform>();
        image.sizeDelta = new Vector2(100f, 100f);
        Make.Label("Text", element, "").gameObject.SetActive(false);
        element.gameObject.SetActive(false);
        rts.elementPrefab = element;

        foreach (var category in CategoryLists.Lists)
        {
            var list = Make.UI(category, panel).transform;
            var viewport = Make.UI("Viewport", list).GetComponent<RectTransform>();
            viewport.sizeDelta = new Vector2(500f, 140f);
            var content = Make.UI("Content", viewport).GetComponent<RectTransform>();
            content.anchorMin = new Vector2(0f, 0f);
            content.anchorMax = new Vector2(0f, 1f);
            content.pivot = new Vector2(0f, 0.5f);
            content.sizeDelta = Vector2.zero;
            var scrollbar = Make.UI("Scrollbar", list, typeof(Image), typeof(Scrollbar)).GetComponent<Scrollbar>();
            scrollbar.onValueChanged.AddListener(value => rts.RepositionRTCameras());
            rts.viewport.Add(viewport);
            rts.content.Add(content);
            rts.scrollbar.Add(scrollbar);
            list.gameObject.SetActive(false);
        }
    }

    // A level name field: reserved characters are stripped, then both name fields and the level take the name.
    static InputField NameField(string path, Transform parent, LevelEditor editor)
    {
        var field = Make.UI(path, parent, typeof(Image), typeof(InputField), typeof(InputFieldCharacterRestrictions)).GetComponent<InputField>();
        var restrictions = field.GetComponent<InputFieldCharacterRestrictions>();
        field.onValueChanged.AddListener(text => restrictions.CleanString(field));
        field.onValueChanged.AddListener(text => editor.SetLevelName(field));
        return field;
    }

    // A message the editor switches on (Text.enabled).
    static Text Message(string path, Transform parent, string key)
    {
        var text = Make.Label(path, parent, key, key);
        text.enabled = false;
        return text;
    }

    static Sprite Icon(string name)
    {
        var sprite = Sprite.Create(null, new Rect(0f, 0f, 64f, 64f), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
    }

    // What the editor canvas's animation clips do: each state shows its panels (the object tools stay, as the
    // editor shows and hides their buttons itself).
    class EditorPanels : StateMachineBehaviour
    {
        static readonly string[] Panels = { "EditorPanel", "Menu", "SharePanel", "ResetPanel", "LoadingPanel" };

        public Transform canvas;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            switch (animator.GetCurrentAnimatorClipInfo(0)[0].clip.name)
            {
                case "Editor Show":
                case "Editor Menu Back": Show(canvas, "EditorPanel"); break;
                case "Editor Menu":
                case "Editor Menu Share Back":
                case "Editor Menu Reset Back": Show(canvas, "Menu"); break;
                case "Editor Menu Share": Show(canvas, "Menu", "SharePanel"); break;
                case "Editor Menu Reset": Show(canvas, "Menu", "ResetPanel"); break;
                case "Editor Loading": Show(canvas, "LoadingPanel"); break;
                default: Show(canvas); break;
            }
        }

        public static void Show(Transform canvas, params string[] shown)
        {
            foreach (var panel in Panels)
                canvas.Find(panel).gameObject.SetActive(System.Array.IndexOf(shown, panel) >= 0);
        }
    }

    // What the object tools' clips do: Hide takes every tool away (ShowObjectTools then shows the allowed ones).
    class ToolsPanels : StateMachineBehaviour
    {
        public static readonly string[] Tools = { "MoveButton", "RotateButton", "GravityToggle", "TypeToggle", "RotateYButton", "DuplicateButton", "DeleteButton" };

        public Transform tools;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (animator.GetCurrentAnimatorClipInfo(0)[0].clip.name == "ObjectTools.Hide")
                foreach (var tool in Tools)
                    tools.Find(tool).gameObject.SetActive(false);
        }
    }

    // What the add panel's clips do: each category state shows its list, the Back states hide them all.
    class CategoryLists : StateMachineBehaviour
    {
        public static readonly string[] Lists = { "FirstCategory", "SecondCategory", "ThirdCategory" };

        public Transform panel;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            string state = animator.GetCurrentAnimatorClipInfo(0)[0].clip.name;
            foreach (var list in Lists)
                panel.Find(list).gameObject.SetActive(state == "Editor " + list);
        }
    }
}
