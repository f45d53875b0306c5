// Stand-in for Unity's UnityEngine.SceneManagement: scenes the host registers, loaded Single or Additive.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        static int nextHandle;
        internal static readonly Scene DontDestroy = new Scene("DontDestroyOnLoad");

        public string name { get; private set; }
        internal int handle { get; private set; }

        internal Scene(string name) : this()
        {
            this.name = name;
            handle = ++nextHandle;
        }

        public bool IsValid() { return handle != 0; }
    }

    public static class SceneManager
    {
        internal sealed class Entry { public int index; public string name; public Action build; }

        internal static readonly List<Entry> registered = new List<Entry>();
        static readonly List<KeyValuePair<Entry, LoadSceneMode>> requests = new List<KeyValuePair<Entry, LoadSceneMode>>();
        static Scene active;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        internal static void Reset()
        {
            registered.Clear();
            requests.Clear();
            active = default(Scene);
            sceneLoaded = null;
        }

        public static Scene GetActiveScene() { return active; }

        /// <summary>
        /// The scene is matched by exact registered name only, unlike Unity, which also accepts the
        /// scene's path.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            Request(registered.FirstOrDefault(e => e.name == sceneName), sceneName, mode);
        }

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            Request(registered.FirstOrDefault(e => e.index == sceneBuildIndex), "#" + sceneBuildIndex, mode);
        }

        static void Request(Entry entry, string what, LoadSceneMode mode)
        {
            if (entry == null) Debug.LogError("Scene '" + what + "' couldn't be loaded because it has not been added to the build settings");
            else requests.Add(new KeyValuePair<Entry, LoadSceneMode>(entry, mode));
        }

        internal static void ProcessLoads()
        {
            while (requests.Count > 0)
            {
                var request = requests[0];
                requests.RemoveAt(0);
                var scene = new Scene(request.Key.name);
                if (request.Value == LoadSceneMode.Single)
                {
                    Engine.UnloadAllBut(Scene.DontDestroy);
                    active = scene;
                }
                else if (!active.IsValid()) active = scene;
                Engine.BuildScene(scene, request.Key.build);
                sceneLoaded?.Invoke(scene, request.Value);
            }
        }
    }
}
