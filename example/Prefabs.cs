// Stand-in for the project's prefab assets: the bikes with their rider rig, the finish, and the level pieces by category (with their editor previews).
using System;
using System.Collections.Generic;
using UnityEngine;
using B = Build;

/// <summary>
/// Build fills every public static field. The pieces, bikes and finish read the materials and
/// effect assets that Build sets first, so nothing here is usable until Build has run.
/// </summary>
public static class Prefabs
{
    // User layers (Host.Layers): the bikes' bodies, the rider's ragdoll bones, the pieces' snap points (Snap names
    // it), and the editor's preview models that ObjectsRTs' cameras film.
    public const int BikeLayer = 8;
    /// <summary>
    /// Masks below are built as 1 &lt;&lt; layer. The bike layer alone is 256, bike plus ragdoll is
    /// 256 | 512 = 768, and the snap layer alone is 1024.
    /// </summary>
    public const int RagdollLayer = 9;
    public const int SnapPointLayer = 10;
    public const int PreviewLayer = 11;

    // Index i is what the menu saves as "CurrentBike" / "CurrentHelmet".
    public static readonly string[] BikeNames = { "Bike0", "Bike1", "Bike2" };
    /// <summary>
    /// The same names are given to the helmet models under each rider's head, so one index names
    /// both an entry here and a child there.
    /// </summary>
    public static readonly string[] HelmetNames = { "Helmet0", "Helmet1", "Helmet2" };

    // "Bikes": every bike as a child (InGameController.bikes), carrying the LevelObjectSettings that Level places.
    public static Transform Bikes;
    // "Finish": the level's finish, which Level places (Level.finish) and InGameController finds by name.
    public static Transform Finish;
    // The pieces by category, as PrefabsHolder.prefabCategories holds them; a piece's prefab name is its level-file name.
    public static List<PrefabsHolder.PrefabCategory> Categories;

    /// <summary>
    /// These are set in Build before Categories; the Star, Glass and Explosive pieces hand them to
    /// their scripts.
    /// </summary>
    public static Transform StarParticles;
    public static Transform GlassParticles;
    public static Transform GlassBroken;
    public static Transform ExplosionParticles;

    /// <summary>
    /// Renderers take these through sharedMaterial, so every piece using one shares the same
    /// material, and a change to it shows on all of them.
    /// </summary>
    static Material platform, glass, timeGlass, glassCracked, timeGlassCracked, explosive, trigger, sign, star, whale, bone, helmet;
    static Material[] bikeMaterials;

    public static void Build()
    {
        // Once per registration: Host.Reset destroys the assets, and Scenes.Register builds them again.
        if (Bikes != null)
            return;

        // Layer names are registered in Host.Layers under the same indexes as the constants above.
        Host.Layers[BikeLayer] = "Bike";
        Host.Layers[RagdollLayer] = "Ragdoll";
        Host.Layers[SnapPointLayer] = "SnapPoint";
        Host.Layers[PreviewLayer] = "Preview";

        platform = B.Mat("Platform");
        glass = B.Mat("Glass");
        timeGlass = B.Mat("TimeGlass");
        glassCracked = B.Mat("GlassCracked");
        timeGlassCracked = B.Mat("TimeGlassCracked");
        explosive = B.Mat("Explosive");
        trigger = B.Mat("Trigger");
        sign = B.Mat("Sign");
        star = B.Mat("Star");
        whale = B.Mat("Whale");
        bone = B.Mat("BrokenBone");
        helmet = B.Mat("Helmet");
        // bikeMaterials[i] colours the body of bike i.
        bikeMaterials = new[] { B.Mat("Bike0"), B.Mat("Bike1"), B.Mat("Bike2") };

        // The effect assets are assigned before Bikes and Categories, so the piece builders that
        // read them find them already set.
        StarParticles = Host.Asset(() => Particles("StarParticles"));
        GlassParticles = Host.Asset(() => Particles("GlassParticles"));
        ExplosionParticles = Host.Asset(() => Particles("ExplosionParticles"));
        // GlassBroken comes after GlassParticles and before any Glass piece, since Glass reads
        // both.
        GlassBroken = Host.Asset(BrokenGlass);

        Bikes = Host.Asset(BikeHolder);
        Finish = Host.Asset(() => Gate("Finish", true).transform);

        // There are three categories in this order. Each piece's name is also its level-file name,
        // and its third argument is the size of its preview box.
        Categories = new List<PrefabsHolder.PrefabCategory>
        {
            Category("Platforms",
                Piece("Block", () => Block("Block", 2f, true), new Vector3(1f, 0.5f, 2f)),
                Piece("LongBlock", () => Block("LongBlock", 4f, true), new Vector3(1f, 0.5f, 4f)),
                Piece("Ramp", Ramp, new Vector3(1f, 1f, 3f)),
                Piece("Crate", () => Block("Crate", 1f, false), Vector3.one),
                Piece("Glass", () => Glass("Glass", false), new Vector3(1f, 0.2f, 2f)),
                Piece("TimeGlass", () => Glass("TimeGlass", true), new Vector3(1f, 0.2f, 2f))),
            Category("Objects",
                Piece("Explosive", Explosive, Vector3.one),
                Piece("BouncyBall", BouncyBall, new Vector3(1f, 2f, 1f)),
                Piece("HingePlatform", HingePlatform, new Vector3(0.5f, 0.2f, 2f)),
                Piece("RotatingBar", RotatingBar, new Vector3(0.5f, 0.3f, 4f)),
                Piece("Boost", Boost, new Vector3(1f, 1f, 2f)),
                Piece("JumpOff", JumpOff, new Vector3(2f, 2f, 1f)),
                Piece("WindArea", WindArea, new Vector3(2f, 4f, 2f))),
            // ObjectsRTs skips "Star" (it has no preview).
            Category("Track",
                Piece("Checkpoint", () => Gate("Checkpoint", false), new Vector3(1f, 3f, 0.5f)),
                Piece("Star", Star, new Vector3(1f, 1f, 0.2f)),
                Piece("CameraZoomArea", CameraZoomArea, new Vector3(2f, 6f, 4f)),
                Piece("KillerWhale", KillerWhale, new Vector3(1f, 1.5f, 3f)))
        };
    }

    #region Helpers
    // A box mesh (its eight corners) of the given size around center, so renderers have real bounds.
    static Mesh BoxMesh(Vector3 size, Vector3 center)
    {
        // Bit k of i picks the sign on axis k: bit 0 for x, bit 1 for y, bit 2 for z. For example,
        // size (1, 0.5, 2), centre zero and i = 5 (binary 101) give (0.5, -0.25, 1).
        var vertices = new Vector3[8];
        for (int i = 0; i < 8; i++)
            vertices[i] = center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
        return new Mesh { name = "Box", vertices = vertices };
    }

    static GameObject Part(string name, Transform parent, Vector3 localPosition, int layer = 0)
    {
        var go = new GameObject(name);
        // Without a layer argument a part stays on layer 0, Unity's Default layer.
        go.layer = layer;
        // SetParent with false keeps local values, so localPosition is relative to the parent;
        // with a null parent it is a world position.
        if (parent != null)
            go.transform.SetParent(parent, false);
        go.transform.localPosition = localPosition;
        return go;
    }

    static MeshRenderer Model(GameObject go, Vector3 size, Material material, Vector3 center = default(Vector3))
    {
        B.Add<MeshFilter>(go).sharedMesh = BoxMesh(size, center);
        var renderer = B.Add<MeshRenderer>(go);
        renderer.sharedMaterial = material;
        return renderer;
    }

    static BoxCollider Box(GameObject go, Vector3 size, bool isTrigger = false, Vector3 center = default(Vector3))
    {
        var box = go.AddComponent<BoxCollider>();
        box.size = size;
        // A non-zero centre lets trigger volumes rest on the root's origin instead of being
        // centred on it.
        box.center = center;
        box.isTrigger = isTrigger;
        return box;
    }

    static SphereCollider Ball(GameObject go, float radius, bool isTrigger = false)
    {
        var sphere = go.AddComponent<SphereCollider>();
        sphere.radius = radius;
        sphere.isTrigger = isTrigger;
        return sphere;
    }

    // Level pieces and the bike rest kinematic until LevelObjectSettings lets gravity on.
    static Rigidbody Body(GameObject go, float mass)
    {
        var body = go.AddComponent<Rigidbody>();
        body.mass = mass;
        body.isKinematic = true;
        return body;
    }

    static Transform Particles(string name)
    {
        var go = new GameObject(name);
        go.AddComponent<ParticleSystem>();
        return go.transform;
    }

    static PrefabsHolder.PrefabCategory Category(string type, params PrefabsHolder.Prefab[] prefabs)
    {
        // The params array is copied into a new list, so later changes to that array don't reach
        // the category.
        return new PrefabsHolder.PrefabCategory { type = type, prefabs = new List<PrefabsHolder.Prefab>(prefabs) };
    }

    static PrefabsHolder.Prefab Piece(string name, Func<GameObject> build, Vector3 previewSize)
    {
        return new PrefabsHolder.Prefab
        {
            name = name,
            prefab = Host.Asset(() => build().transform),
            prefabPreview = Host.Asset(() =>
            {
                var preview = new GameObject(name + "Preview");
                preview.layer = PreviewLayer;
                Model(preview, previewSize, platform);
                return preview.transform;
            }),
            descriptionText = string.Empty
        };
    }

    // The root is what the editor selects (tag) and moves (parent); rend is the renderer it highlights.
    static LevelObjectSettings Settings(GameObject root, Renderer rend, bool useGravity, Level.ObjectType type = Level.ObjectType.Standard)
    {
        root.tag = "Selectable";
        var settings = root.AddComponent<LevelObjectSettings>();
        settings.parent = root.transform;
        settings.rend = rend;
        settings.useGravity = useGravity;
        settings.type = type;
        // useType is true only when the root already carries a Breakable, so Settings must be
        // called after Breakable is added; of these pieces, only Glass adds one.
        settings.useType = root.GetComponent<Breakable>() != null;
        return settings;
    }

    // Keeps a dynamic piece on the track: no sliding towards the camera, turning only about the track's side axis.
    static FreezeConstraints Freeze(GameObject root, params Transform[] rotateChildren)
    {
        var freeze = root.AddComponent<FreezeConstraints>();
        freeze.xPosition = true;
        freeze.yRotation = true;
        freeze.zRotation = true;
        freeze.rotateChildren = rotateChildren;
        return freeze;
    }
    #endregion

    #region Pieces
    // A platform block: its model sits under "Turn", which the editor's Y turns rotate; snap points at both ends.
    static GameObject Block(string name, float length, bool snap)
    {
        var root = new GameObject(name);
        // Mass grows with length: Block weighs 10, LongBlock 20 and Crate 5.
        Body(root, 5f * length);
        var turn = Part("Turn", root.transform, Vector3.zero);
        var model = Part("Model", turn.transform, Vector3.zero);
        // The model is tagged Selectable too, besides the root that Settings tags.
        model.tag = "Selectable";
        var size = new Vector3(1f, 0.5f, length);
        var rend = Model(model, size, platform);
        Box(model, size);
        Freeze(root, turn.transform);
        root.AddComponent<OnImpactSound>().sound = "Impact";
        if (snap)
        {
            // Snap points sit at z = -length/2 and +length/2, which for Block is -1 and +1, the
            // ends of its 2-long model. Each is a small box in the sign material with a 0.1
            // trigger sphere on SnapPointLayer.
            foreach (float end in new[] { -0.5f, 0.5f })
            {
                var point = Part("SnapPoint", root.transform, new Vector3(0f, 0f, end * length), SnapPointLayer);
                Model(point, Vector3.one * 0.2f, sign);
                Ball(point, 0.1f, true);
            }
            // The mask is 1 << 10 = 1024, the snap layer alone. Crate passes snap false and gets
            // neither snap points nor Snap.
            root.AddComponent<Snap>().layerMask = 1 << SnapPointLayer;
        }
        Settings(root, rend, true);
        return root;
    }

    static GameObject Ramp()
    {
        var root = new GameObject("Ramp");
        Body(root, 10f);
        var turn = Part("Turn", root.transform, Vector3.zero);
        var model = Part("Model", turn.transform, new Vector3(0f, 0.5f, 0f));
        // The ramp model is lifted half a unit and tilted -20 degrees about X; the collider on the
        // same object tilts with it.
        model.transform.localRotation = Quaternion.Euler(-20f, 0f, 0f);
        model.tag = "Selectable";
        var size = new Vector3(1f, 0.3f, 3f);
        var rend = Model(model, size, platform);
        Box(model, size);
        Freeze(root, turn.transform);
        root.AddComponent<OnImpactSound>().sound = "Impact";
        Settings(root, rend, true);
        return root;
    }

    // Breakable glass; the same prefab breaks on a hard hit (Breakable) or some time after a touch (TimeBreakable),
    // as its LevelObjectSettings.type says.
    static GameObject Glass(string name, bool onTime)
    {
        var root = new GameObject(name);
        var size = new Vector3(1f, 0.2f, 2f);
        // Unlike Block, the pane's model and collider sit on the root itself, with no Turn child.
        var rend = Model(root, size, glass);
        Box(root, size);
        Body(root, 2f);
        var breakable = root.AddComponent<Breakable>();
        breakable.breakableMaterial = glass;
        breakable.timeBreakableMaterial = timeGlass;
        breakable.crackedMaterial = glassCracked;
        breakable.timeBreakMaterial = timeGlassCracked;
        breakable.brokenObjectPrefab = GlassBroken;
        breakable.particles = GlassParticles;
        breakable.breakForce = 10f;
        breakable.breakOnTime = onTime;
        breakable.timeToBreak = 1.5f;
        // This mask is 768, the bike and ragdoll layers together.
        breakable.layerMask = (1 << BikeLayer) | (1 << RagdollLayer);
        root.AddComponent<OnImpactSound>().sound = "Impact";
        Freeze(root);
        var settings = Settings(root, rend, true, onTime ? Level.ObjectType.TimeBreakable : Level.ObjectType.Breakable);
        // Glass also turns off rotateY, as the checkpoint and finish do.
        settings.rotateY = false;
        return root;
    }

    static Transform BrokenGlass()
    {
        var root = new GameObject("GlassBroken");
        for (int i = 0; i < 3; i++)
        {
            // Three 0.6-long shards sit at z = -0.6, 0 and 0.6, covering -0.9 to 0.9 against the
            // whole pane's 2. Their Rigidbody is added directly, not through Body, so they start
            // non-kinematic and fall at once.
            var shard = Part("Shard", root.transform, new Vector3(0f, 0f, (i - 1) * 0.6f));
            var size = new Vector3(1f, 0.2f, 0.6f);
            Model(shard, size, glassCracked);
            Box(shard, size);
            shard.AddComponent<Rigidbody>().mass = 0.5f;
        }
        return root.transform;
    }

    static GameObject Explosive()
    {
        var root = new GameObject("Explosive");
        Ball(root, 0.5f);
        Body(root, 1f);
        var model = Part("Model", root.transform, Vector3.zero);
        var rend = Model(model, Vector3.one, explosive);
        // Inside Prefabs, the name Explosive means this method, so global:: is needed to reach the
        // type; the same holds for the other scripts named like their builders.
        var bomb = root.AddComponent<global::Explosive>();
        bomb.explosionParticles = ExplosionParticles;
        bomb.layerMask = (1 << BikeLayer) | (1 << RagdollLayer);
        bomb.ragdollLayerMask = 1 << RagdollLayer;
        root.AddComponent<OnImpactSound>().sound = "Impact";
        Settings(root, rend, true);
        return root;
    }

    // A ball on a joint: Elastic, so a reset puts the ball back under its anchor.
    static GameObject BouncyBall()
    {
        var root = new GameObject("BouncyBall");
        var anchor = Part("Anchor", root.transform, Vector3.zero);
        Model(anchor, Vector3.one * 0.2f, platform);
        // The anchor marker stays at the root's origin and the ball hangs 1.5 below it. Only the
        // ball gets a collider, a body and the joint.
        var ball = Part("Ball", root.transform, new Vector3(0f, -1.5f, 0f));
        ball.tag = "Selectable";
        var rend = Model(ball, Vector3.one, platform);
        Ball(ball, 0.5f);
        Body(ball, 1f);
        // The joint's connectedBody is left unset here.
        ball.AddComponent<ConfigurableJoint>();
        ball.AddComponent<global::BouncyBall>();
        Settings(root, rend, true, Level.ObjectType.Elastic);
        return root;
    }

    static GameObject HingePlatform()
    {
        var root = new GameObject("HingePlatform");
        var anchor = Part("Anchor", root.transform, Vector3.zero);
        Model(anchor, Vector3.one * 0.2f, platform);
        // The plank's centre is 1 unit along z, so its 2-long box runs from the anchor at z 0 to z
        // 2.
        var plank = Part("Platform", root.transform, new Vector3(0f, 0f, 1f));
        plank.tag = "Selectable";
        var size = new Vector3(0.5f, 0.2f, 2f);
        var rend = Model(plank, size, platform);
        Box(plank, size);
        Body(plank, 3f);
        plank.AddComponent<HingeJoint>();
        plank.AddComponent<global::HingePlatform>();
        Settings(root, rend, true, Level.ObjectType.Elastic);
        return root;
    }

    // A bar turning about the track's side axis (ObjectRotate on the child, so placement keeps the root's pose).
    static GameObject RotatingBar()
    {
        var root = new GameObject("RotatingBar");
        var pivot = Part("Pivot", root.transform, Vector3.zero);
        Model(pivot, Vector3.one * 0.3f, platform);
        var bar = Part("Bar", root.transform, Vector3.zero);
        bar.tag = "Selectable";
        var size = new Vector3(0.5f, 0.3f, 4f);
        var rend = Model(bar, size, platform);
        Box(bar, size);
        // The bar has no Rigidbody, and Settings gets useGravity false for it.
        var rotate = bar.AddComponent<ObjectRotate>();
        rotate.rotation = ObjectRotate.Rotation.Local;
        rotate.rotationAxis = ObjectRotate.Axis.X;
        rotate.startRotation = Vector3.zero;
        rotate.rotationSpeed = 60f;
        Settings(root, rend, false);
        return root;
    }

    static GameObject Boost()
    {
        var root = new GameObject("Boost");
        var size = new Vector3(1f, 1f, 2f);
        // The trigger box is centred half its height up, so it spans y 0 to 1 and rests on the
        // root's origin. JumpOff (2 high, centre 1) and WindArea (4 high, centre 2) follow the
        // same rule.
        var center = new Vector3(0f, 0.5f, 0f);
        var rend = Model(root, size, sign, center);
        Box(root, size, true, center);
        root.AddComponent<global::Boost>().layerMask = 1 << BikeLayer;
        Settings(root, rend, false);
        return root;
    }

    static GameObject JumpOff()
    {
        var root = new GameObject("JumpOff");
        var size = new Vector3(2f, 2f, 1f);
        var center = new Vector3(0f, 1f, 0f);
        var rend = Model(root, size, trigger, center);
        Box(root, size, true, center);
        root.AddComponent<global::JumpOff>().layerMask = 1 << BikeLayer;
        Settings(root, rend, false);
        return root;
    }

    static GameObject WindArea()
    {
        var root = new GameObject("WindArea");
        var size = new Vector3(2f, 4f, 2f);
        var center = new Vector3(0f, 2f, 0f);
        var rend = Model(root, size, trigger, center);
        Box(root, size, true, center);
        var wind = root.AddComponent<global::WindArea>();
        wind.layerMask = (1 << BikeLayer) | (1 << RagdollLayer);
        // Wind acts on the bike and ragdoll layers together (mask 768) with a force of 15.
        wind.force = 15f;
        Settings(root, rend, false);
        return root;
    }

    // Checkpoint or finish: the trigger volume's renderer comes first (the scripts take the first MeshRenderer as
    // the trigger mesh), the animated flag after it.
    static GameObject Gate(string name, bool finish)
    {
        var root = new GameObject(name);
        var size = new Vector3(2f, 4f, 1f);
        var center = new Vector3(0f, 2f, 0f);
        // The trigger volume is 2 by 4 by 1, spanning y 0 to 4 above the root.
        Model(root, size, trigger, center);
        Box(root, size, true, center);
        // The flag's 3-high pole is centred at 1.5, so it spans y 0 to 3.
        var flag = Part("Flag", root.transform, new Vector3(0f, 1.5f, 0f));
        var rend = Model(flag, new Vector3(0.2f, 3f, 0.2f), sign);
        B.States(flag, "CheckpointIdle", "CheckpointPass", "CheckpointReset");
        if (finish)
        {
            var gate = root.AddComponent<global::Finish>();
            gate.sound = "Finish";
            gate.layerMask = 1 << BikeLayer;
            // The lamp on top of the finish flag blinks yellow.
            var lamp = Part("Lamp", flag.transform, new Vector3(0f, 1.7f, 0f));
            // The lamp sits 1.7 above the flag's centre, at 3.2 over the root, so its 0.3 box
            // spans 3.05 to 3.35, just above the top of the pole at 3.
            var blink = lamp.AddComponent<MaterialColorBlink>();
            blink.rend = Model(lamp, Vector3.one * 0.3f, sign);
            blink.selectedMat = B.Mat("FinishLamp");
        }
        else
        {
            var gate = root.AddComponent<Checkpoint>();
            gate.sound = "Checkpoint";
            gate.layerMask = 1 << BikeLayer;
        }
        // Settings gets the flag's renderer, not the trigger's, as the renderer the editor
        // highlights.
        var settings = Settings(root, rend, false);
        settings.rotateY = false;
        if (finish)
        {
            // The finish can't be rotated, deleted or duplicated, while a checkpoint keeps all
            // three.
            settings.rotate = false;
            settings.delete = false;
            settings.duplicate = false;
        }
        return root;
    }

    static GameObject Star()
    {
        var root = new GameObject("Star");
        var rend = Model(root, new Vector3(1f, 1f, 0.2f), star);
        // The star's sphere is a trigger of radius 0.5, so the bike passes through it.
        Ball(root, 0.5f, true);
        var rotate = root.AddComponent<ObjectRotate>();
        rotate.rotation = ObjectRotate.Rotation.Global;
        rotate.rotationAxis = ObjectRotate.Axis.Y;
        rotate.rotationSpeed = 90f;
        var pickup = root.AddComponent<global::Star>();
        pickup.layerMask = 1 << BikeLayer;
        pickup.starsParticles = StarParticles;
        pickup.sound = "Star";
        Settings(root, rend, false);
        return root;
    }

    static GameObject CameraZoomArea()
    {
        var root = new GameObject("CameraZoomArea");
        var size = new Vector3(2f, 6f, 4f);
        var center = new Vector3(0f, 3f, 0f);
        var rend = Model(root, size, trigger, center);
        Box(root, size, true, center);
        var signPost = Part("Sign", root.transform, new Vector3(0f, 3f, 0f));
        var zoom = root.AddComponent<global::CameraZoomArea>();
        // The trigger box's renderer is both the zoom's trigger mesh and the renderer handed to
        // Settings.
        zoom.triggerMesh = rend;
        zoom.signMesh = Model(signPost, new Vector3(0.2f, 1f, 1f), sign);
        // Entering the zoom area applies time 1, field of view 75 and camera distance 15.
        zoom.zoomSettings = new global::CameraZoomArea.ZoomSettings { time = 1f, FOV = 75f, camDistance = 15f };
        zoom.layerMask = 1 << BikeLayer;
        Settings(root, rend, false);
        return root;
    }

    static GameObject KillerWhale()
    {
        var root = new GameObject("KillerWhale");
        var body = Part("Whale", root.transform, Vector3.zero);
        var size = new Vector3(1f, 1.5f, 3f);
        var rend = Model(body, size, whale);
        Box(body, size);
        body.tag = "Selectable";
        // Both splash particle objects sit at the root's origin.
        Part("BigSplashParticles", root.transform, Vector3.zero).AddComponent<ParticleSystem>();
        Part("SplashParticles", root.transform, Vector3.zero).AddComponent<ParticleSystem>();
        var orca = root.AddComponent<global::KillerWhale>();
        orca.bigSplashSound = "WhaleBigSplash";
        orca.splashSound = "WhaleSplash";
        // The whale's looping jump clip: its animation events splash as it leaves the water and as it falls back in.
        var jump = root.AddComponent<Animator>();
        jump.AddState("KillerWhale Jump", 4f, true);
        jump.AddEvent("KillerWhale Jump", 1f, "Splash");
        jump.AddEvent("KillerWhale Jump", 2.5f, "BigSplash");
        jump.defaultState = "KillerWhale Jump";
        // Its state machine picks one of its jumps and a cycle offset at random, so whales don't jump in step.
        var pick = ScriptableObject.CreateInstance<RandomAnimation>();
        pick.paremeter = "Jump";
        pick.animationsCount = 3;
        jump.AddBehaviour(pick);
        var offset = ScriptableObject.CreateInstance<RandomStartFrame>();
        offset.paremeter = "Offset";
        jump.AddBehaviour(offset);
        Settings(root, rend, false);
        return root;
    }
    #endregion

    #region Bikes
    static Transform BikeHolder()
    {
        var holder = new GameObject("Bikes");
        // Each BikeNames entry gets one child, built by Bike with its index.
        for (int i = 0; i < BikeNames.Length; i++)
            Bike(i, holder.transform);

        // InGameController.Awake hands it the chosen bike's BikeRenderer.
        var settings = holder.AddComponent<LevelObjectSettings>();
        settings.bike = true;
        settings.parent = holder.transform;
        // The holder's ragdoll mask is the bike layer alone, 256.
        settings.ragdollLayerMask = 1 << BikeLayer;
        settings.rotate = false;
        settings.rotateY = false;
        settings.delete = false;
        settings.duplicate = false;
        settings.useGravity = false;
        return holder.transform;
    }

    // A bike riding along +Z: Frame (body), wheels beside it, the rider under Frame/Character with IK onto the
    // handlebar and pegs, and a ragdoll of jointed bones that takes over on a crash.
    static void Bike(int index, Transform parent)
    {
        var bike = Part(BikeNames[index], parent, Vector3.zero);
        var motor = bike.AddComponent<BikeMotor>();
        // Speed and torque rise with the index: bike 0 gets 18 and 60, bike 1 gets 21 and 70, and
        // bike 2 gets 24 and 80.
        motor.maxSpeed = 18f + 3f * index;
        motor.motorTorque = 60f + 10f * index;
        // BikeRenderer is the visible body in bikeMaterials[index], with no collider and on the
        // Default layer.
        Model(Part("BikeRenderer", bike.transform, new Vector3(0f, 0.8f, 0f)), new Vector3(0.3f, 0.6f, 1.6f), bikeMaterials[index]);

        // The frame is the bike's main body: 0.8 up, mass 20, on the bike layer.
        var frame = Part("Frame", bike.transform, new Vector3(0f, 0.8f, 0f), BikeLayer);
        frame.tag = "Selectable";
        var frameBody = Body(frame, 20f);
        Box(frame, new Vector3(0.3f, 0.4f, 1.4f));
        var camTarget = Part("CamTarget", frame.transform, new Vector3(0f, 0.6f, 0f));
        // Each wheel's anchor point is a child of the frame, 0.35 below its centre and 0.75 behind
        // (back wheel) or ahead (front wheel).
        Wheel(bike, "BackWheel", false, Part("BackWheelFix", frame.transform, new Vector3(0f, -0.35f, -0.75f)), frameBody);
        Wheel(bike, "FrontWheel", true, Part("FrontWheelFix", frame.transform, new Vector3(0f, -0.35f, 0.75f)), frameBody);

        // The rider's body: driven by its joint to the frame until the crash; its collider follows the pelvis.
        // Unit masses: a hit's impulse is its speed change, so Ragdoll.force and BreakableBones.hitMin read as speeds.
        var character = Part("Character", frame.transform, new Vector3(0f, 0.15f, -0.25f), BikeLayer);
        // In bike space, the character starts at (0, 0.95, -0.25): the frame's 0.8 plus 0.15.
        character.tag = "Selectable";
        var characterBody = Body(character, 1f);
        character.AddComponent<ConfigurableJoint>().connectedBody = frameBody;
        var characterCollider = Part("CharacterCollider", character.transform, new Vector3(0f, 0.5f, 0f), BikeLayer).AddComponent<CapsuleCollider>();
        characterCollider.radius = 0.25f;
        characterCollider.height = 1.2f;

        var armature = Part("Armature", character.transform, Vector3.zero);
        // Only the pelvis has no joint, since Bone adds one only when given a body to connect to.
        var pelvis = Bone("Pelvis", armature.transform, new Vector3(0f, 0.2f, 0f), null);
        var spine = Bone("Spine", pelvis.transform, new Vector3(0f, 0.25f, 0.05f), pelvis);
        // The neck is a plain part with no body, so the head's joint connects straight to the
        // spine.
        var neck = Part("Neck", spine.transform, new Vector3(0f, 0.3f, 0.05f));
        var head = Bone("Head", neck.transform, new Vector3(0f, 0.15f, 0f), spine);
        // All three helmets are made under the head, one model per HelmetNames entry.
        foreach (var name in HelmetNames)
            Model(Part(name, head.transform, new Vector3(0f, 0.05f, 0f)), Vector3.one * 0.3f, helmet);

        // Arms hang from the spine and legs from the pelvis; -1 builds the left side and 1 the
        // right.
        Limb(frame, spine, "UpperArmL", "LowerArmL", "HandL", -1f, true);
        Limb(frame, spine, "UpperArmR", "LowerArmR", "HandR", 1f, true);
        Limb(frame, pelvis, "ThighL", "ShinL", "FootL", -1f, false);
        Limb(frame, pelvis, "ThighR", "ShinR", "FootR", 1f, false);

        var ragdoll = character.AddComponent<Ragdoll>();
        ragdoll.Bike = bike;
        ragdoll.characterCollider = characterCollider;
        ragdoll.characterRigidbody = characterBody;
        ragdoll.mainBone = pelvis.gameObject;
        ragdoll.ragdollLayerMask = 1 << RagdollLayer;
        ragdoll.hitSounds = new List<string> { "BodyHit" };

        character.AddComponent<BreakableBones>().hitSounds = new List<string> { "BoneBreak" };

        var physic = character.AddComponent<CharacterPhysicController>();
        physic.animatorIK = character.AddComponent<Animator>();
        physic.head = head.transform;
        physic.pelvis = pelvis.transform;
        // A hit mask of 1 is bit 0 alone, Unity's Default layer.
        physic.hitLayerMask = 1;

        var follow = camTarget.AddComponent<BikeCameraTarget>();
        follow.bikeFrame = frame.transform;
        follow.character = pelvis.transform;
        follow.frameToChar = 0.3f;
    }

    static void Wheel(GameObject bike, string name, bool front, GameObject fix, Rigidbody frameBody)
    {
        // The wheel is a child of the bike, not of the frame, so its position adds the frame's
        // local position to the anchor's. The sum holds only while the frame is unrotated and
        // unscaled. For example, the back wheel lands at (0, 0.8, 0) + (0, -0.35, -0.75) = (0,
        // 0.45, -0.75).
        var wheel = Part(name, bike.transform, fix.transform.parent.localPosition + fix.transform.localPosition, BikeLayer);
        wheel.tag = "Selectable";
        Body(wheel, 2f);
        // A radius of 0.35 around y 0.45 puts each wheel's lowest point at y 0.1 in bike space.
        Ball(wheel, 0.35f);
        // The hinge joins the wheel to the frame's body.
        wheel.AddComponent<HingeJoint>().connectedBody = frameBody;
        var visual = Part("WheelModel", wheel.transform, Vector3.zero);
        Model(visual, new Vector3(0.1f, 0.7f, 0.7f), platform);
        var script = wheel.AddComponent<global::Wheel>();
        script.front = front;
        script.posFix = fix.transform;
        script.visualWheel = visual.transform;
        wheel.AddComponent<WheelSpin>();
    }

    // A ragdoll bone: body, collider and joint on the ragdoll layer, and the mesh BreakableBone shows when broken.
    static Rigidbody Bone(string name, Transform parent, Vector3 localPosition, Rigidbody connectedTo)
    {
        var go = Part(name, parent, localPosition, RagdollLayer);
        var body = Body(go, 1f);
        var capsule = go.AddComponent<CapsuleCollider>();
        capsule.radius = 0.08f;
        capsule.height = 0.3f;
        if (connectedTo != null)
        {
            var joint = go.AddComponent<ConfigurableJoint>();
            joint.connectedBody = connectedTo;
            joint.angularXMotion = ConfigurableJointMotion.Limited;
            joint.angularYMotion = ConfigurableJointMotion.Limited;
            joint.angularZMotion = ConfigurableJointMotion.Limited;
            // X swings from -40 to 40 and Y and Z up to 20 each. The drives pull back with spring
            // 200 and damper 10, with no force cap.
            joint.lowAngularXLimit = new SoftJointLimit { limit = -40f };
            joint.highAngularXLimit = new SoftJointLimit { limit = 40f };
            joint.angularYLimit = new SoftJointLimit { limit = 20f };
            joint.angularZLimit = new SoftJointLimit { limit = 20f };
            joint.angularXDrive = new JointDrive { positionSpring = 200f, positionDamper = 10f, maximumForce = float.MaxValue };
            joint.angularYZDrive = new JointDrive { positionSpring = 200f, positionDamper = 10f, maximumForce = float.MaxValue };
        }
        var mesh = Part("BoneMesh", go.transform, Vector3.zero);
        // Each bone gets a 0.1 box in the broken-bone material, which BreakableBone keeps as its
        // mesh.
        go.AddComponent<BreakableBone>().boneMesh = Model(mesh, Vector3.one * 0.1f, bone);
        return body;
    }

    // An arm (onto the handlebar) or a leg (onto the peg): IK poses it while riding, ConfigurableJointIK after a crash.
    static void Limb(GameObject frame, Rigidbody from, string rootName, string midName, string endName, float side, bool arm)
    {
        // For the left arm (side -1), the upper arm starts at (-0.2, 0.25, 0) from the spine. A
        // leg's thigh starts at (0.12 times side, -0.05, 0.05) from the pelvis.
        var root = Bone(rootName, from.transform, arm ? new Vector3(0.2f * side, 0.25f, 0f) : new Vector3(0.12f * side, -0.05f, 0.05f), from);
        var mid = Bone(midName, root.transform, arm ? new Vector3(0f, -0.28f, 0.05f) : new Vector3(0f, -0.4f, 0.1f), root);
        var end = Part(endName, mid.transform, arm ? new Vector3(0f, -0.25f, 0.05f) : new Vector3(0f, -0.4f, 0f));
        // As the rig's bones are imported: each extends along its local -X and bends about its local Y (the IK solvers' axes).
        Vector3 midAt = mid.transform.position, endAt = end.transform.position;
        root.transform.rotation = Quaternion.LookRotation(midAt - root.transform.position) * Quaternion.Euler(0f, 90f, 0f);
        mid.transform.position = midAt;
        mid.transform.rotation = Quaternion.LookRotation(endAt - midAt) * Quaternion.Euler(0f, 90f, 0f);
        end.transform.position = endAt;

        // A negative side gives the suffix L and a positive side gives R, for both the target and
        // the hint.
        string suffix = side < 0f ? "L" : "R";
        // Targets hang on the frame, not the rider. For example, the right hand's HandleR is at
        // (0.25, 0.6, 0.15), the right foot's PegR at (0.2, -0.2, 0), and the right elbow's hint
        // ElbowR at (0.4, 0.7, -0.1).
        var target = Part((arm ? "Handle" : "Peg") + suffix, frame.transform,
            arm ? new Vector3(0.25f * side, 0.6f, 0.15f) : new Vector3(0.2f * side, -0.2f, 0f));
        var hint = Part((arm ? "Elbow" : "Knee") + suffix, frame.transform,
            arm ? new Vector3(0.4f * side, 0.7f, -0.1f) : new Vector3(0.25f * side, 0.2f, 0.4f));

        // IK and ConfigurableJointIK both sit on the limb's root bone and get the same three
        // bones, hint and target.
        var ik = root.gameObject.AddComponent<IK>();
        ik.Root = root.transform;
        ik.Mid = mid.transform;
        ik.End = end.transform;
        ik.MidIK = hint.transform;
        ik.EndIK = target.transform;
        ik.armOrLeg = arm;

        var physicIK = root.gameObject.AddComponent<ConfigurableJointIK>();
        physicIK.root = root.transform;
        physicIK.mid = mid.transform;
        physicIK.end = end.transform;
        physicIK.elbowTarget = hint.transform;
        physicIK.target = target.transform;
        physicIK.animatePhysics = true;
        physicIK.armOrLeg = arm;
    }
    #endregion

    // The sound effects that the pieces and the rider name (SoundManager.sfx of the Game and Editor scenes).
    public static List<AudioClip> GameSfx()
    {
        var names = new[] { "UI Click", "UI Click Back", "UI Click Toggle", "UI Purchase", "UI CantPurchase",
            "Checkpoint", "Finish", "Star", "GlassCrack", "GlassBreak", "Explosion", "Impact",
            "BodyHit", "BoneBreak", "WhaleSplash", "WhaleBigSplash" };
        var clips = new List<AudioClip>();
        // One clip per name, kept in the order of the names array.
        foreach (var name in names)
            clips.Add(B.Clip(name));
        return clips;
    }
}
