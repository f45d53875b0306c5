/*
 * Drives the level editor the way a player does: through the main menu's Editor list into the
 * Editor scene and back, with each step given some frames to play out. NewLevel and Exit move
 * between the two scenes. Press clicks a button directly and then runs 0.1 s. TapAt and
 * TouchAndDrag feed touch and mouse input together over three frames. Drag moves an object-tool
 * button with typed tap commands. The tests read the files in a fresh World.NewFolder directory
 * through BinarySaver, and read the list elements by paths built from the file name. The
 * level-server tests need TestToTheFinish to have finished a test ride first, because the share
 * button shows only on the finish panel.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class EditorTests
{
    const string List = "MainCanvas/EditorPanel/List/Viewport/Content/";
    const string Tools = "EditorCanvas/ObjectTools/";
    const string Panel = "EditorCanvas/EditorPanel/";
    const string Menu = "EditorCanvas/Menu/";
    const string Share = "InGameCanvas/InGame/FinishedPanel/Share/";

    // From the start to the editor on a new level, as the editor list's New level button opens it.
    static LevelEditor NewLevel(string dir = null, Action menu = null)
    {
        MenuTests.Menu(dir);
        // The optional action runs once the menu is up and before the editor opens. A test can use
        // it to change shared data, such as the order of the prefab categories, before the editor
        // builds from it.
        menu?.Invoke();
        World.TapMenu("Editor");
        World.TapMenu("AddLevel");
        // The scene change is waited for, and then one second lets the editor finish building the
        // level before the test reads it.
        World.RunUntil(() => SceneManager.GetActiveScene().name == "Editor");
        Host.Run(1f);
        return LevelEditor.Instance;
    }

    static void Exit()
    {
        // The tests read the level's .lvl file and the list entries after Exit, so Exit is how a
        // test puts the editor's work into the file and the list.
        Press(Menu + "ExitButton");
        World.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu");
        Host.Run(1f);
    }

    static void Press(string button)
    {
        // onClick is invoked straight away, with no pointer events. The 0.1 s that follows gives
        // any animation or coroutine the click starts time to run.
        World.Get<Button>(button).onClick.Invoke();
        Host.Run(0.1f);
    }

    static InputField NameField() { return World.Get<InputField>(Menu + "NameField"); }

    // A finger on the level at a world point: the touch begins, and ends the next frame.
    static void TapAt(Vector3 world) { TouchAndDrag(Camera.main.WorldToScreenPoint(world), Vector2.zero); }

    /// <summary>
    /// Touch and mouse button 0 are fed at the same points so that code reading either one sees the
    /// same gesture. The gesture takes three frames: down at from, held at from + by, then released
    /// at from + by. A by of zero is a tap.
    /// </summary>
    static void TouchAndDrag(Vector2 from, Vector2 by)
    {
        Host.Touch(from, TouchPhase.Began);
        Host.MouseButton(0, true, from);
        Host.Step();
        Host.MouseButton(0, true, from + by);
        Host.Step();
        Host.Touch(from + by, TouchPhase.Ended);
        Host.MouseButton(0, false, from + by);
        Host.Step();
    }

    // A drag of an object tool (a UI button) by a screen offset, as typed: pointer down on the button, Move or
    // Rotate where the pointer is released on it, pointer up.
    static void Drag(string tool, Vector2 by, string handler)
    {
        // The button's transform position is used as the screen point of the typed tap commands.
        Vector2 from = Host.Find(Tools + tool).transform.position;
        // Invariant formatting keeps a decimal point in the coordinates, so the typed command
        // parses the same under any culture.
        Program.Run(FormattableString.Invariant($"tap {from.x} {from.y} ui"));
        World.Tap("GameController", "LevelEditor", "ButtonDown", "True");
        Program.Run(FormattableString.Invariant($"tap {from.x + by.x} {from.y + by.y} ui"));
        World.Tap("GameController", "LevelEditor", handler);
        World.Tap("GameController", "LevelEditor", "ButtonUp", "True");
        Host.Step();
    }

    // The offset that takes the rotate button (45 degrees round the tools' ring) a number of degrees on round it.
    static Vector2 Turn(float degrees)
    {
        // Example with a 90-degree turn: Euler(0,0,135)·(80,0,0) = (-56.57, 56.57), minus
        // Euler(0,0,45)·(80,0,0) = (56.57, 56.57), gives a screen offset of (-113.1, 0).
        return Quaternion.Euler(0f, 0f, 45f + degrees) * new Vector3(80f, 0f, 0f) - Quaternion.Euler(0f, 0f, 45f) * new Vector3(80f, 0f, 0f);
    }

    static Level.LevelClass Saved(string dir)
    {
        // Single throws unless the folder holds exactly one .lvl file, so a test using Saved must
        // not create a second level file.
        return (Level.LevelClass)BinarySaver.Load(Directory.GetFiles(dir, "*.lvl").Single());
    }

    [Fact]
    public void ANewLevelIsACopyOfTheDefaultListedWithItsIconEditedAndDeletedAfterConfirming()
    {
        var dir = World.NewFolder();
        NewLevel(dir);
        // The editor's new level is built from the default level resource, so the two must hold
        // the same number of pieces.
        var level = (Level.LevelClass)BinarySaver.LoadResources("Levels/Def/default");
        string file = Level.Instance.level.name;
        Assert.Equal(level.levelObjects.Count, Level.Instance.levelGameObjects.Count);
        // An unnamed level's file name is an empty shown name followed by a dash, fourteen digits,
        // AM or PM, and a location letter. The D here goes with the Desert icon checked below.
        Assert.Matches("^-[0-9]{14}[AP]MD$", file);
        Exit();
        Assert.Equal("Unnamed level", World.Get<Text>(List + file + ".lvl/LevelNameMask/LevelName").text);
        Assert.True(World.Get<Image>(List + file + ".lvl/Desert").enabled);
        Assert.False(World.Get<Image>(List + file + ".lvl/Forest").enabled);

        Press(List + file + ".lvl/EditButton");
        World.RunUntil(() => SceneManager.GetActiveScene().name == "Editor");
        Assert.Equal(file, Level.Instance.level.name);
        // The copy's "Z" prefix puts it after the original in the list. This lets the deletion
        // below show the entries that follow moving up.
        File.Copy(Path.Combine(dir, file + ".lvl"), Path.Combine(dir, "Z" + file + ".lvl"));  // a second level, listed after it
        Exit();
        Press(List + file + ".lvl/DeleteButton");
        // The Delete button only opens the question; the file stays on disk until Yes is pressed.
        Assert.Equal("MainMenu Editor Delete", MenuTests.State("MainCanvas"));
        Assert.True(File.Exists(Path.Combine(dir, file + ".lvl")));
        Press("MainCanvas/DeletePanel/YesButton");
        Host.Step();
        Assert.False(File.Exists(Path.Combine(dir, file + ".lvl")));
        Assert.Equal(2, Host.Find(List.TrimEnd('/')).transform.childCount);
        Assert.Equal(0f, Host.Find(List + "Z" + file + ".lvl").transform.localPosition.x);  // moved into the deleted one's place
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void PiecesAreTappedMovedTurnedDuplicatedDeletedAddedAndToggledAndTheLevelFileKeepsThem()
    {
        var dir = World.NewFolder();
        var editor = NewLevel(dir, () => Prefabs.Categories[2].prefabs.Reverse(0, 2));  // the Track row starts with the Star, which has no preview
        // The third category's list is read after the first two prefabs of that row were swapped
        // in NewLevel's menu action.
        Assert.Equal(3, Host.Find(Panel + "AddPanel/ThirdCategory/Viewport/Content").transform.childCount);
        var pieces = Level.Instance.levelGameObjects;
        int count = pieces.Count;
        var block = pieces[1].transform;
        var rock = new GameObject("Rock") { tag = "Selectable" };  // no LevelObjectSettings: a tap on it drops the selection
        rock.AddComponent<BoxCollider>();
        rock.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
        rock.transform.SetParent(Host.Find("Level/LevelObjects").transform, false);
        rock.transform.position = block.position + Vector3.up * 3f;
        // Tapping the block and then the rock shows that a tap on a Selectable object with no
        // LevelObjectSettings drops the current selection and hides the tools.
        TapAt(block.position);
        TapAt(rock.transform.position);
        Assert.Null(editor.selectedObject);
        Assert.False(Host.Find(Tools + "MoveButton").activeSelf);
        TapAt(block.position);
        Assert.Same(block, editor.selectedObject);
        Assert.True(Host.Find(Tools + "MoveButton").activeSelf);
        // The block's screen point is taken before the move, because a drag of the move tool by
        // (100, 50) must carry the piece exactly that far on screen.
        Vector2 at = Camera.main.WorldToScreenPoint(block.position);
        Drag("MoveButton", new Vector2(100f, 50f), "Move");
        Assert.True(Vector2.Distance(at + new Vector2(100f, 50f), Camera.main.WorldToScreenPoint(block.position)) < 0.1f);
        Drag("RotateButton", Turn(90f), "Rotate");
        // A 90-degree drag round the ring ends at 270 on x (that is, -90), checked to whole
        // degrees.
        Assert.Equal(270f, block.localEulerAngles.x, 0);
        Press(Tools + "RotateYButton");
        Assert.Equal(90f, block.GetComponent<LevelObjectSettings>().rotationY);

        // The duplicate is a LongBlock like the block, becomes the new selection and is a separate
        // object, so the delete that follows removes the copy and leaves the block.
        Press(Tools + "DuplicateButton");
        Assert.Equal(count + 1, pieces.Count);
        Assert.Equal("LongBlock", editor.selectedObject.name);
        Assert.NotSame(block, editor.selectedObject);
        Press(Tools + "DeleteButton");
        Assert.Equal(count, pieces.Count);
        // After the delete nothing is selected, so the object tools are hidden.
        Assert.False(Host.Find(Tools + "DeleteButton").activeSelf);

        // Category button 0 opens FirstCategory, whose Glass button adds a Glass and selects it.
        World.Tap("ObjectsRTs", "ObjectsRTs", "SelectObjectCategoryButton", "0");
        Assert.True(Host.Find(Panel + "AddPanel/FirstCategory").activeSelf);
        Press(Panel + "AddPanel/FirstCategory/Viewport/Content/Glass");
        Assert.Equal("Glass", editor.selectedObject.name);
        // Each toggle changes the selected piece's settings, and the toggle's sprite shows the new
        // state: gravity on, and the TimeBreakable material.
        Press(Tools + "GravityToggle");
        Press(Tools + "TypeToggle");
        Assert.Equal("objectGravityOn", World.Get<Image>(Tools + "GravityToggle").sprite.name);
        Assert.Equal("objectMaterialTimeBreakable", World.Get<Image>(Tools + "TypeToggle").sprite.name);

        // New objects that are no pieces: one not tagged Selectable drops the selection; one without
        // LevelObjectSettings is selected without tools.
        editor.SelectCreatedObject(new GameObject("Marker").transform);
        Assert.Null(editor.selectedObject);
        Assert.False(Host.Find(Tools + "TypeToggle").activeSelf);
        // The rock carries the Selectable tag but has no LevelObjectSettings, so it is selected
        // while the tools stay hidden (TypeToggle is still off, as checked above).
        editor.SelectCreatedObject(rock.transform);
        Assert.Same(rock.transform, editor.selectedObject);

        // The block's local position is kept here, because the saved piece must carry it unchanged
        // after Exit.
        var moved = block.localPosition;
        Exit();
        var saved = Saved(dir).levelObjects;
        // count + 1 is the starting pieces plus the Glass: the duplicate was deleted, and the rock
        // is not among the saved pieces. Index 1 is the moved block, as in levelGameObjects.
        Assert.Equal(count + 1, saved.Count);
        Assert.Equal(moved, saved[1].GetPosition());
        Assert.Equal(90f, saved[1].yRotation);
        Assert.Contains(saved, o => o.prefabName == "Glass" && o.gravity && o.type == Level.ObjectType.TimeBreakable);
        Assert.Empty(Host.Errors);
    }

    [Theory]
    [InlineData(false, 324f)]
    [InlineData(true, 325f)]
    public void ATurnIsSnappedToFiveDegreesWithSnapOnAndSnapShowsTheSnapPoints(bool snap, float angle)
    {
        var editor = NewLevel();
        var block = Level.Instance.levelGameObjects[1].transform;
        // Snap is off at the start, so a single press switches it on; the button's sprite shows
        // which state is active.
        if (snap)
            Press(Panel + "SnapButton");
        Assert.Equal(snap ? "snapOn" : "snapOff", World.Get<Image>(Panel + "SnapButton").sprite.name);
        TapAt(block.position);
        // The selected block's snap point renders only while snap is on.
        Assert.Equal(snap, block.Find("SnapPoint").GetComponent<Renderer>().enabled);
        // A 36-degree drag gives 360 - 36 = 324 on x without snap (checked to whole degrees). With
        // snap on it rounds to the nearest multiple of five, 325, which is checked to three
        // decimals.
        Drag("RotateButton", Turn(36f), "Rotate");
        Host.Step();
        Assert.Equal(angle, block.localEulerAngles.x, snap ? 3 : 0);
        // The rotation a turn sets is also stored as the piece's start rotation.
        Assert.Equal(block.localRotation, block.GetComponent<LevelObjectSettings>().startLocalRotation);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ADragOffThePiecesPansTheCameraKeepingTheSelectionAndATapOffThemDropsIt()
    {
        var editor = NewLevel();
        var camera = Camera.main.transform;
        var block = Level.Instance.levelGameObjects[1].transform;
        TapAt(block.position);
        Vector3 start = camera.position;
        // A drag from (640, 600) left by 128 pixels, starting over no piece, pans the camera
        // forward by at least 1 in z, keeps its height and leaves the block selected.
        TouchAndDrag(new Vector2(640f, 600f), new Vector2(-128f, 0f));
        Assert.True(camera.position.z >= start.z + 1f);
        Assert.Equal(start.y, camera.position.y, 3);
        Assert.Same(block, editor.selectedObject);
        Host.Run(1f);
        // Three units above the block there is no piece, so this tap drops the selection and hides
        // the tools.
        TapAt(block.position + Vector3.up * 3f);
        Assert.Null(editor.selectedObject);
        Assert.False(Host.Find(Tools + "MoveButton").activeSelf);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ZoomStepsAndMinimapJumpsToBikeFinishAndCentreMoveTheCamera()
    {
        NewLevel();
        var camera = Camera.main.transform;
        var zoom = World.Get<Image>(Panel + "ZoomButton");
        // Each press of the zoom button moves to the next step of a cycle, 20, 30, then back to
        // 10. The camera's x is the distance and the icon names the step. The loop ends at
        // distance 10, which the minimap targets below expect.
        foreach (var (distance, icon) in new[] { (20f, "zoom2"), (30f, "zoom3"), (10f, "zoom1") })
        {
            Press(Panel + "ZoomButton");
            Host.Run(1f);
            Assert.Equal(distance, camera.position.x);
            Assert.Equal(icon, zoom.sprite.name);
        }

        var level = Level.Instance;
        var points = level.levelGameObjects.Select(o => o.transform.position).Append(level.bikes.position).Append(level.finish.position).ToList();
        // The centre target averages the heights and z of all pieces plus the bikes and the
        // finish, with a height floor of 0.5. For example, an average height of 0.2 gives a camera
        // height of 0.5.
        var centre = new Vector3(10f, Mathf.Max(0.5f, points.Average(p => p.y)), points.Average(p => p.z));
        // The minimap holds one MinimapObject per piece, plus one for the bikes and one for the
        // finish.
        Assert.Equal(points.Count, Host.Find(Panel + "Minimap").GetComponentsInChildren<Image>().Count(i => i.name == "MinimapObject(Clone)"));
        // Successive minimap presses move the camera to the bikes, then the finish, then the
        // centre, each at x 10 with the same 0.5 height floor.
        foreach (var target in new[] { new Vector3(10f, Mathf.Max(0.5f, level.bikes.position.y), level.bikes.position.z),
            new Vector3(10f, Mathf.Max(0.5f, level.finish.position.y), level.finish.position.z), centre })
        {
            Press(Panel + "Minimap");
            Assert.True(Vector3.Distance(target, camera.position) < 0.01f);
        }
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheLevelIsNamedPlacedPreviewedTestedResetAndSavedOnExitAndTheListShowsIt()
    {
        var dir = World.NewFolder();
        var editor = NewLevel(dir);
        int count = Level.Instance.levelGameObjects.Count;
        Press(Panel + "AddPanel/FirstCategory/Viewport/Content/Crate");
        Press(Panel + "GravityButton");  // the reset below ends the preview
        Press(Panel + "MenuButton");
        // The colon is a reserved character, so "Red:Hill" becomes "RedHill". The change reaches
        // the share panel's field and the editor's level name label as well.
        NameField().text = "Red:Hill";
        Assert.Equal("RedHill", World.Get<InputField>(Share + "NameField").text);
        Assert.Equal("RedHill", World.Get<Text>(Panel + "LevelName").text);
        // The confirmed reset removes the added Crate, bringing the piece count back to the start.
        // It ends the gravity preview, so the button shows gravityOff in white, and it keeps the
        // level's name.
        Press(Menu + "ResetButton");
        Press("EditorCanvas/ResetPanel/YesButton");
        Host.Run(0.3f);
        Assert.Equal("gravityOff", World.Get<Image>(Panel + "GravityButton").sprite.name);
        Assert.Equal(Color.white, World.Get<Image>(Panel + "GravityButton").color);
        Assert.Equal(count, Level.Instance.levelGameObjects.Count);
        Assert.Equal("RedHill", Level.Instance.GetShownName());
        Press(Menu + "LevelsSelect/ForestRaycastMask/ForestButton");
        Assert.Equal(Color.white, World.Get<Image>(Menu + "LevelsSelect/ForestRaycastMask/ForestButton").color);
        Press(Menu + "ContinueButton");

        // The gravity preview makes the bikes' body non-kinematic. The second press puts every
        // piece back where it was before the preview, so the block's manual shift is undone.
        var block = Level.Instance.levelGameObjects[1].transform;
        Vector3 start = block.position;
        Press(Panel + "GravityButton");
        Assert.True(editor.testingGravity);
        Assert.False(Level.Instance.bikes.GetComponentInChildren<Rigidbody>().isKinematic);
        block.position += Vector3.down;  // as the preview's physics would move it
        Press(Panel + "GravityButton");
        Assert.Equal(start, block.position);
        Assert.Equal("gravityOff", World.Get<Image>(Panel + "GravityButton").sprite.name);

        Press(Panel + "MenuButton");
        // Test play starts the game and disables the editor. The pause panel's Editor button
        // returns to the editor state and enables the editor again.
        Press(Menu + "TestButton");
        Assert.Equal(InGameController.GameState.Game, InGameController.Instance.gameState);
        Assert.False(editor.enabled);
        World.Tap("GameController", "InGameController", "Pause");
        Press("InGameCanvas/InGame/PausePanel/EditorButton");
        Assert.Equal(InGameController.GameState.Editor, InGameController.Instance.gameState);
        Assert.True(editor.enabled);
        Exit();
        var file = Directory.GetFiles(dir, "*.lvl").Single();
        // The location letter follows the Forest choice, F; the file name also starts with the
        // shown name.
        Assert.Matches("RedHill-[0-9]{14}[AP]MF.lvl$", file);
        Assert.Equal(Level.LevelLocation.Forest, Saved(dir).levelLocation);
        Assert.Equal("RedHill", World.Get<Text>(List + Path.GetFileName(file) + "/LevelNameMask/LevelName").text);
        Assert.True(World.Get<Image>(List + Path.GetFileName(file) + "/Forest").enabled);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheLevelFileIsNamedByTheShownNameAndTheLocationCodeAndANameWithADashReopensWhole()
    {
        var dir = World.NewFolder();
        NewLevel(dir);
        NameField().text = "My-Level";
        // Location 1 is letter A in the file name. The file is already on disk before Exit, so the
        // rename comes with the name and location changes.
        World.Tap("GameController", "LevelEditor", "LevelLocationSelect", "1");
        string file = Path.GetFileName(Directory.GetFiles(dir, "*.lvl").Single());
        Assert.Matches("^My-Level-[0-9]{14}[AP]MA.lvl$", file);
        Exit();
        Press(List + file + "/EditButton");
        World.RunUntil(() => SceneManager.GetActiveScene().name == "Editor");
        Host.Run(1f);
        // On reopening, the name is read back from a file name that itself holds dashes, and it
        // keeps its own dash. Reopening also leaves the file's name as it was.
        Assert.Equal("My-Level", NameField().text);
        Assert.Equal(file, Path.GetFileName(Directory.GetFiles(dir, "*.lvl").Single()));
    }

    [Fact]
    public void ReservedCharactersAreStrippedAndBothNameFieldsKeptEqual()
    {
        NewLevel();
        // The characters | \ ? * < " : > [ ] / ' are all removed while the space is kept. Writing
        // into the share panel's field also updates the menu field and the shown name.
        World.Get<InputField>(Share + "NameField").text = "a|b\\c?d*e<f\"g:h>i[j]k/l'm n";
        Assert.Equal("abcdefghijklm n", World.Get<InputField>(Share + "NameField").text);
        Assert.Equal("abcdefghijklm n", NameField().text);
        Assert.Equal("abcdefghijklm n", Level.Instance.GetShownName());
    }

    // Share from the level menu: the question, a test play to the finish, and the finish panel's share part.
    static void TestToTheFinish(string name)
    {
        // The name is set in the level menu before sharing, so the finish panel's share part
        // uploads under that name.
        Press(Panel + "MenuButton");
        NameField().text = name;
        Press(Menu + "ShareButton");
        Assert.True(Host.Find("EditorCanvas/SharePanel").activeInHierarchy);
        Press("EditorCanvas/SharePanel/YesButton");
        World.Ride(0.5f);
        Host.Run(0.5f);
        // The finish panel's share button shows only once the test ride has reached the finish.
        Assert.True(Host.Find(Share + "ShareButton").activeInHierarchy);
    }

    [Fact]
    public void ASharedLevelIsUploadedToTheLevelServerAfterATestToTheFinishAndAFailedUploadIsTriedAgain()
    {
        var editor = NewLevel();
        TestToTheFinish("Peak");
        string url = LevelFileManager.Instance.url;
        LevelFileManager.Instance.url = "http://127.0.0.1:1/";  // nothing listens: a network error
        Press(Share + "ShareButton");
        // After a network error, the not-uploaded text shows, the share button becomes usable
        // again and the loading indicator hides.
        World.RunUntil(() => editor.levelNotUploadedText.enabled);
        Assert.True(editor.shareButton.interactable);
        Assert.False(editor.loadingIndicator.activeSelf);

        LevelFileManager.Instance.url = url;
        Press(Share + "ShareButton");
        // While an upload is in progress the share button is disabled, which prevents a second
        // upload from starting.
        Assert.False(editor.shareButton.interactable);
        World.RunUntil(() => editor.levelUploadedText.enabled);
        Assert.False(editor.levelNotUploadedText.enabled);
        Assert.False(editor.loadingIndicator.activeSelf);
    }

    [Fact]
    public void AnUploadWithALostSessionFailsAndEnablesTheShareButtonAgain()
    {
        var editor = NewLevel();
        TestToTheFinish("Peak");
        LevelFileManager.Instance.dataRecieved.d.sid = "lost";  // the server answers its error code
        Press(Share + "ShareButton");
        World.RunUntil(() => editor.levelNotUploadedText.enabled);
        Assert.True(editor.shareButton.interactable);
        Assert.False(editor.loadingIndicator.activeSelf);
        // A rejected session counts as a failed upload: the not-uploaded text shows, not the
        // uploaded one, and the button is enabled again.
        Assert.False(editor.levelUploadedText.enabled);
    }

    [Theory]
    [InlineData("")]
    [InlineData("   ")]
    public void AnEmptyOrAllSpaceNameIsNotShared(string name)
    {
        var editor = NewLevel();
        TestToTheFinish(name);
        Press(Share + "ShareButton");
        // An empty or all-space name is refused before any upload: the no-name text shows, the
        // button stays usable and no loading indicator appears.
        Assert.True(editor.noNameText.enabled);
        Assert.True(editor.shareButton.interactable);
        Assert.False(editor.loadingIndicator.activeSelf);
        Assert.Empty(Host.Errors);
    }
}
