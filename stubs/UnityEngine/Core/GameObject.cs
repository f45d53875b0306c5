// Stand-in for Unity's UnityEngine.GameObject: components, activity, tag and layer, Find, SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isAsset;
        internal Scene scene;
        bool active = true;

        /// <summary>
        /// Any string can be assigned as a tag here, while Unity throws when the tag is not defined
        /// in its tag list.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            isAsset = Engine.buildingAssets;
            scene = Engine.buildingScene;
            Engine.Register(this);
            AddComponent(typeof(Transform));
            foreach (var type in components) AddComponent(type);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get { return activeTree && !destroyed && !IsAssetRoot; }
        }

        internal bool activeTree { get { return active && (transform.parent == null || transform.parent.gameObject.activeTree); } }

        internal bool IsAssetRoot { get { return transform.root.gameObject.isAsset; } }

        public void SetActive(bool value)
        {
            if (active == value) return;
            Engine.ChangeActivity(this, () => active = value);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            if (component is Transform transform && components.Count > 0)
            {
                var old = this.transform;
                old.ReplaceWith(transform);
                components[0] = transform;
                Engine.Forget(old);
            }
            else components.Add(component);
            component.gameObject = this;
            Engine.Added(component);
            return component;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed); }
        public T[] GetComponents<T>() { return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray(); }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            if (includeInactive || activeTree) Collect(transform, includeInactive, found);
            return found.ToArray();
        }

        static void Collect<T>(Transform t, bool includeInactive, List<T> found)
        {
            found.AddRange(t.gameObject.GetComponents<T>());
            foreach (Transform child in t)
                if (includeInactive || child.gameObject.activeSelf) Collect(child, includeInactive, found);
        }

        /// <summary>
        /// This walk also checks inactive ancestors and their components, while Unity's
        /// GetComponentInParent by default returns only components on active GameObjects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public static GameObject Find(string name)
        {
            var path = name.TrimStart('/').Split('/');
            foreach (var go in Engine.GameObjects())
            {
                if (go.name != path[0] || !go.activeInHierarchy) continue;
                if (path.Length == 1) return go;
                if (go.transform.parent != null) continue;
                var found = go.transform.Find(string.Join("/", path.Skip(1)));
                if (found != null && found.gameObject.activeInHierarchy) return found.gameObject;
            }
            return null;
        }

        /// <summary>
        /// Receivers are called whether or not this object is active, while Unity does not send
        /// messages to inactive objects.
        /// </summary>
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (var c in components.OfType<MonoBehaviour>().ToArray())
            {
                var method = Engine.FindMethod(c.GetType(), methodName, value == null ? 0 : 1)
                    ?? (value == null ? null : Engine.FindMethod(c.GetType(), methodName, 0));
                if (method == null) continue;
                received = true;
                method.Invoke(c, method.GetParameters().Length == 0 ? null : new[] { value });
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }
}
