using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Xunit.Abstractions;

public class GameTests
{
    readonly ITestOutputHelper o;
    public GameTests(ITestOutputHelper o) { this.o = o; }

    static InGameController Play(string file)
    {
        World.Boot();
        SceneToScene.fileNameToLoad = "Levels/" + file;
        SceneToScene.levelName = file.Substring(file.IndexOf('/') + 1);
        SceneToScene.loadFromResources = true;
        SceneManager.LoadScene("Game");
        Host.Run(1f);
        return InGameController.Instance;
    }

    static string St() { var c = World.Get<Animator>("InGameCanvas/InGame").GetCurrentAnimatorClipInfo(0); return c.Length > 0 ? c[0].clip.name : "-"; }
    static Level.LevelObject P(string name, float y, float z, Level.ObjectType type = Level.ObjectType.Standard, bool gravity = false)
    {
        var p = new Level.LevelObject { prefabName = name, type = type, gravity = gravity };
        p.Set(new Vector3(0, y, z), Quaternion.identity);
        return p;
    }
    static bool Sound(string clip) { foreach (var s in UnityEngine.Object.FindObjectsOfType<AudioSource>()) if (s.isPlaying && s.clip != null && s.clip.name == clip) return true; return false; }

    [Fact]
    public void Explore10()
    {
        World.Boot();
        var lc = (Level.LevelClass)BinarySaver.LoadResources("Levels/Def/default");
        lc.name = "pieces-20240101010101AMD";
        lc.levelObjects.Add(P("Glass", 0, 20, Level.ObjectType.Breakable));
        lc.levelObjects.Add(P("TimeGlass", 0, 24, Level.ObjectType.TimeBreakable));
        lc.levelObjects.Add(P("Explosive", 0.5f, 3));
        lc.levelObjects.Add(P("WindArea", 0, 30));
        lc.levelObjects.Add(P("JumpOff", 0, 34));
        lc.levelObjects.Add(P("Boost", 0, 38));
        lc.levelObjects.Add(P("BouncyBall", 3, 42, Level.ObjectType.Elastic, true));
        lc.levelObjects.Add(P("HingePlatform", 2, 46, Level.ObjectType.Elastic, true));
        lc.levelObjects.Add(P("CameraZoomArea", 0, 50));
        lc.levelObjects.Add(P("KillerWhale", -1, 54));
        lc.levelObjects.Add(P("RotatingBar", 2, 58));
        lc.levelObjects.Add(P("Crate", 1, 62, Level.ObjectType.Standard, true));
        var rot = P("Block", 1, 66); rot.yRotation = 90; lc.levelObjects.Add(rot);
        LevelFileManager.Instance.SaveLevel(lc);
        SceneToScene.fileNameToLoad = lc.name; SceneToScene.levelName = "pieces"; SceneToScene.loadFromResources = false;
        SceneManager.LoadScene("Game");
        Host.Run(1f);
        var game = InGameController.Instance;
        foreach (Transform t in Host.Find("Level/LevelObjects").transform) o.WriteLine($"{t.name} {t.position}");
        game.Accelerate(); game.ButtonUp(0);
        Host.Run(0.2f);
        Program.Run("hit Level/LevelObjects/Glass Level/Bikes/Bike0/Frame 7");
        o.WriteLine($"glass {World.Get<Renderer>("Level/LevelObjects/Glass").sharedMaterial.name} en {World.Get<Breakable>("Level/LevelObjects/Glass").enabled}");
        Program.Run("hit Level/LevelObjects/Glass Level/Bikes/Bike0/Frame 12");
        Host.Run(0.1f);
        o.WriteLine($"glass active {Host.Find("Level/LevelObjects/Glass").activeSelf} snd {Sound("GlassBreak")}");
        Program.Run("hit Level/LevelObjects/TimeGlass Level/Bikes/Bike0/Frame 1");
        o.WriteLine($"tglass {World.Get<Renderer>("Level/LevelObjects/TimeGlass").sharedMaterial.name}");
        Host.Run(1f);
        o.WriteLine($"tglass active {Host.Find("Level/LevelObjects/TimeGlass").activeSelf}");
        Host.Run(0.6f);
        o.WriteLine($"tglass active {Host.Find("Level/LevelObjects/TimeGlass").activeSelf}");
        Program.Run("enter Level/LevelObjects/WindArea Level/Bikes/Bike0/Frame");
        Host.Run(0.5f);
        o.WriteLine($"wind frame v {game.frame.GetComponent<Rigidbody>().velocity}");
        Program.Run("stay Level/LevelObjects/Boost Level/Bikes/Bike0/Frame");
        o.WriteLine($"boost frame v {game.frame.GetComponent<Rigidbody>().velocity} boost {Host.Find("Level/LevelObjects/Boost").activeSelf}");
        o.WriteLine($"ball anchor {World.Get<ConfigurableJoint>("Level/LevelObjects/BouncyBall/Ball").connectedAnchor} hinge {World.Get<HingeJoint>("Level/LevelObjects/HingePlatform/Platform").connectedAnchor}");
        Program.Run("stay Level/LevelObjects/CameraZoomArea Level/Bikes/Bike0/Frame");
        Host.Run(1.5f);
        o.WriteLine($"fov {Camera.main.fieldOfView} dist {CameraFollow.Instance.cameraDistance}");
        o.WriteLine($"star rot {Host.Find("Level/LevelObjects/Star").transform.eulerAngles} bar {Host.Find("Level/LevelObjects/RotatingBar/Bar").transform.eulerAngles}");
        o.WriteLine($"block turn {Host.Find("Level/LevelObjects/Block/Turn").transform.localEulerAngles}");
        var crate = World.Get<Rigidbody>("Level/LevelObjects/Crate");
        o.WriteLine($"crate kin {crate.isKinematic}");
        crate.velocity = new Vector3(3, 1, 1); crate.angularVelocity = new Vector3(1, 1, 1);
        Host.Run(0.5f);
        o.WriteLine($"crate {crate.position} {crate.rotation.eulerAngles}");
        Program.Run("hit Level/LevelObjects/Explosive Level/Bikes/Bike0/Frame 10");
        Host.Run(0.1f);
        o.WriteLine($"explosive {Host.Find("Level/LevelObjects/Explosive").transform.position} ragdoll {game.ragdoll.ragdoll} snd {Sound("Explosion")}");
        World.Tap("GameController", "InGameController", "Retry");
        Host.Run(0.1f);
        o.WriteLine($"after retry glass {Host.Find("Level/LevelObjects/Glass").activeSelf} {Host.Find("Level/LevelObjects/Glass").transform.position} boost {Host.Find("Level/LevelObjects/Boost").activeSelf} explosive {Host.Find("Level/LevelObjects/Explosive").transform.position} {World.Get<Renderer>("Level/LevelObjects/Explosive/Model").enabled} ragdoll {game.ragdoll.ragdoll}");
        foreach (var e in Host.Errors) o.WriteLine("ERR " + e);
    }

    static InGameController Pieces(params Level.LevelObject[] pieces)
    {
        World.Boot();
        var lc = (Level.LevelClass)BinarySaver.LoadResources("Levels/Def/default");
        lc.name = "pieces-20240101010101AMD";
        lc.levelObjects.AddRange(pieces);
        LevelFileManager.Instance.SaveLevel(lc);
        SceneToScene.fileNameToLoad = lc.name; SceneToScene.levelName = "pieces"; SceneToScene.loadFromResources = false;
        SceneManager.LoadScene("Game");
        Host.Run(1f);
        return InGameController.Instance;
    }

    [Fact]
    public void Explore10b()
    {
        var game = Pieces(P("Explosive", 0.5f, 3), P("JumpOff", 0, 34), P("KillerWhale", -1, 54), P("Block", 1, 62), P("Block", 1, 64.2f));
        game.Accelerate();
        Host.Run(0.2f);
        game.ButtonUp(0);
        o.WriteLine($"wheel {game.currentBike.Find("BackWheel").GetComponent<Rigidbody>().angularVelocity}");
        Program.Run("hit Level/LevelObjects/Explosive Level/Bikes/Bike0/Frame 10");
        Host.Run(0.1f);
        o.WriteLine($"explosive {Host.Find("Level/LevelObjects/Explosive").transform.position} ragdoll {game.ragdoll.ragdoll} frame v {game.frame.GetComponent<Rigidbody>().velocity} dead {game.dead}");
        World.Tap("GameController", "InGameController", "Retry");
        game.Accelerate();
        Host.Run(0.1f);
        o.WriteLine($"ragdoll {game.ragdoll.ragdoll} dead {game.dead}");
        Program.Run("stay Level/LevelObjects/JumpOff Level/Bikes/Bike0/Frame");
        o.WriteLine($"jumpoff ragdoll {game.ragdoll.ragdoll} dead {game.dead}");
        var bp = World.Get<ParticleSystem>("Level/LevelObjects/KillerWhale/BigSplashParticles");
        var sp = World.Get<ParticleSystem>("Level/LevelObjects/KillerWhale/SplashParticles");
        o.WriteLine($"whale {sp.isPlaying} {bp.isPlaying}");
        Host.Run(1.5f);
        o.WriteLine($"whale {sp.isPlaying} {bp.isPlaying} {Sound("WhaleSplash")}");
        Host.Run(1.5f);
        o.WriteLine($"whale {sp.isPlaying} {bp.isPlaying} {Sound("WhaleBigSplash")}");
        var block = Level.Instance.levelGameObjects[Level.Instance.levelGameObjects.Count - 1].transform;
        o.WriteLine($"block {block.position}");
        block.GetComponent<LevelObjectSettings>().EnableSnap();
        Host.Step();
        o.WriteLine($"block {block.position}");
        block.GetComponent<LevelObjectSettings>().SwitchYRotation();
        Host.Run(0.6f);
        o.WriteLine($"turn {block.Find("Turn").localEulerAngles} {block.GetComponent<LevelObjectSettings>().rotationY}");
        block.GetComponent<LevelObjectSettings>().SwitchYRotation();
        block.GetComponent<LevelObjectSettings>().SwitchYRotation();
        Host.Run(0.6f);
        o.WriteLine($"turn {block.Find("Turn").localEulerAngles} {block.GetComponent<LevelObjectSettings>().rotationY}");
        foreach (var e in Host.Errors) o.WriteLine("ERR " + e);
    }

    [Fact]
    public void Explore9()
    {
        var game = Play("Easy/easy1-D");
        o.WriteLine($"tut {Host.Find("InGameCanvas/InGame/Tutorials/Easy1").activeSelf} block {game.blockHWButtons}");
        World.Get<Button>("InGameCanvas/InGame/Tutorials/Easy1/ContinueButton").onClick.Invoke();
        o.WriteLine($"tut {Host.Find("InGameCanvas/InGame/Tutorials/Easy1").activeSelf} block {game.blockHWButtons}");
        game.Accelerate();
        Host.Run(0.5f);
        Program.Run("stay Level/LevelObjects/Star Level/Bikes/Bike0/Frame");
        Program.Run("stay Level/LevelObjects/Checkpoint Level/Bikes/Bike0/Frame");
        Host.Run(0.1f);
        o.WriteLine($"tut2 {Host.Find("InGameCanvas/InGame/Tutorials/Easy2").activeSelf} frozen {game.freezed} pos {game.currentBike.position}");
        game.Accelerate();
        Host.Run(0.5f);
        Program.Run("stay Level/Finish Level/Bikes/Bike0/Frame");
        Host.Run(1f);
        o.WriteLine($"state {St()} stars {StarsScore.Instance.starsText.text} {PlayerPrefs.GetInt("easy1Star1")}{PlayerPrefs.GetInt("easy1Star2")}{PlayerPrefs.GetInt("easy1Star3")}");
        o.WriteLine(Program.Show(Host.Find("InGameCanvas/InGame").transform, ""));
        World.Tap("GameController", "InGameController", "PurchaseLevel");
        o.WriteLine($"stars {StarsScore.Instance.starsText.text} lock {PlayerPrefs.GetInt("easy2Lock")} next {game.nextButton.enabled}");
        World.Tap("GameController", "InGameController", "Next");
        World.RunUntil(() => InGameController.Instance != game && InGameController.Instance != null);
        Host.Run(1f);
        o.WriteLine($"level {Level.Instance.level.name} {InGameController.Instance.levelNameText.text}");
        foreach (var e in Host.Errors) o.WriteLine("ERR " + e);
    }

    [Fact]
    public void Explore8()
    {
        var game = Play("Easy/easy2-F");
        var back = Wheel.Back.GetComponent<Rigidbody>();
        game.Accelerate();
        Host.Run(0.5f);
        foreach (var b in game.currentBike.GetComponentsInChildren<Rigidbody>()) o.WriteLine($"{b.name} L{b.gameObject.layer} kin {b.isKinematic}");
        o.WriteLine($"timer {Timer.Instance.time} torque {game.bikeMotor.torque} wheel {back.angularVelocity} kin {back.isKinematic} frame {game.frame.position}");
        Program.Run("stay Level/LevelObjects/Star Level/Bikes/Bike0/Frame");
        Program.Run("stay Level/LevelObjects/Checkpoint Level/Bikes/Bike0/Frame");
        Host.Run(0.1f);
        o.WriteLine($"stars {game.collectedStars} last {game.lastCheckpoint.name} {game.lastCheckpoint.position}");
        Program.Run("hit Level/Bikes/Bike0/Frame/Character Level/LevelObjects/LongBlock 10");
        o.WriteLine($"dead {game.dead} ragdoll {game.ragdoll.ragdoll} state {St()}");
        Program.Run("hit Level/Bikes/Bike0/Character/Armature/Pelvis/Spine Level/LevelObjects/LongBlock 10");
        o.WriteLine($"state {St()} crashed {Host.Find("InGameCanvas/InGame/CrashedPanel").activeSelf} {World.Get<Text>("InGameCanvas/InGame/CrashedPanel/Message").text}");
        game.Accelerate();
        o.WriteLine($"early: dead {game.dead}");
        Host.Run(1.1f);
        game.Accelerate();
        o.WriteLine($"late: dead {game.dead} ragdoll {game.ragdoll.ragdoll} bike {game.currentBike.position} frozen {game.freezed} retries {game.retries} stars {game.collectedStars}");
        foreach (var e in Host.Errors) o.WriteLine("ERR " + e);
    }
}
