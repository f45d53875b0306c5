// Stand-in only: what Unity's player does for a built game, called by the host program (example/) and tests, never by src/.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        public static readonly List<string> Errors = new List<string>();
        public static bool QuitRequested;
        public static bool PointerOverUI;
        public static readonly string[] Layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI",
            "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" };

        public static void RegisterScene(int buildIndex, string name, Action build)
        {
            SceneManager.registered.Add(new SceneManager.Entry { index = buildIndex, name = name, build = build });
        }

        // Builds objects that stay outside every scene (prefabs) until Instantiate copies them.
        public static T Asset<T>(Func<T> build)
        {
            bool was = Engine.buildingAssets;
            Engine.buildingAssets = true;
            try { return build(); }
            finally { Engine.buildingAssets = was; }
        }

        public static void Step(float deltaTime = 1f / 60f) { Engine.Step(deltaTime); }

        public static void Run(float seconds, float deltaTime = 1f / 60f)
        {
            for (float t = 0f; t < seconds; t += deltaTime) Engine.Step(deltaTime);
        }

        public static void Key(KeyCode key, bool down) { Input.SetKey(key, down); }
        public static void MouseButton(int button, bool down, Vector3 position) { Input.SetMouse(button, down, position); }
        public static void Touch(Vector2 position, TouchPhase phase) { Input.AddTouch(position, phase); }

        // Finds an object of a loaded scene by its path from a root, active or not.
        public static GameObject Find(string path)
        {
            var parts = path.Split(new[] { '/' }, 2);
            foreach (var go in Engine.GameObjects())
            {
                if (go.transform.parent != null || go.name != parts[0]) continue;
                var found = parts.Length == 1 ? go.transform : go.transform.Find(parts[1]);
                if (found != null) return found.gameObject;
            }
            throw new ArgumentException("no object at " + path);
        }

        // Clears every object, scene, time and input state, for a fresh start in the same process.
        public static void Reset()
        {
            Engine.Reset();
            SceneManager.Reset();
            Input.Reset();
            Time.Reset();
            Errors.Clear();
            QuitRequested = false;
            PointerOverUI = false;
        }
    }
}
