// Stand-in for Unity's player loop: object registry, lifecycle calls, activity, destruction, Instantiate's copy, frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Engine
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Component> components = new List<Component>();
        static readonly List<Component> pending = new List<Component>();
        static readonly List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static int deferDepth;
        static float fixedAccumulator;

        internal static bool buildingAssets;
        internal static Scene buildingScene;

        internal static void Reset()
        {
            foreach (var go in objects.ToList()) DestroyNow(go);
            objects.Clear();
            components.Clear();
            pending.Clear();
            doomed.Clear();
            Coroutines.Clear();
            deferDepth = 0;
            fixedAccumulator = 0f;
            buildingScene = default(Scene);
        }

        internal static void Register(GameObject go) { objects.Add(go); }

        internal static void Forget(Component c)
        {
            c.destroyed = true;
            components.Remove(c);
            pending.Remove(c);
        }

        internal static IEnumerable<GameObject> GameObjects() { return objects.Where(go => !go.destroyed && !go.IsAssetRoot).ToList(); }

        internal static IEnumerable<Component> Components()
        {
            return components.Where(c => !c.destroyed && !c.gameObject.IsAssetRoot).ToList();
        }

        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            string key = type.FullName + ":" + name + ":" + argCount;
            if (methods.TryGetValue(key, out var found)) return found;
            for (var t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount);
            methods[key] = found;
            return found;
        }

        internal static object Call(Component c, string name)
        {
            var method = FindMethod(c.GetType(), name, 0);
            if (method == null) return null;
            try
            {
                var result = method.Invoke(c, null);
                // Any message whose method returns an IEnumerator is started as a coroutine here,
                // Awake and Update included, whereas Unity runs only certain messages, such as
                // Start, as coroutines.
                if (result is IEnumerator routine && c is MonoBehaviour mb) return mb.StartCoroutine(routine);
                return result;
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return null;
        }

        internal static void Added(Component c)
        {
            components.Add(c);
            if (deferDepth > 0) pending.Add(c);
            else Refresh(c);
        }

        // Calls Awake, OnEnable or OnDisable as the component's activity now requires.
        internal static void Refresh(Component c)
        {
            if (deferDepth > 0 || c.destroyed) return;
            if (c.gameObject.activeInHierarchy && !c.awoken)
            {
                c.awoken = true;
                if (c is Behaviour) Call(c, "Awake");
            }
            bool enable = c is Behaviour b && b.enabled && c.gameObject.activeInHierarchy && !c.destroyed;
            if (enable == c.enabledCalled) return;
            c.enabledCalled = enable;
            Call(c, enable ? "OnEnable" : "OnDisable");
        }

        static List<Component> Subtree(GameObject go)
        {
            var list = new List<Component>();
            void Walk(Transform t)
            {
                list.AddRange(t.gameObject.components);
                foreach (var child in t.children.ToList()) Walk(child);
            }
            Walk(go.transform);
            return list;
        }

        internal static void ChangeActivity(GameObject go, Action change)
        {
            change();
            foreach (var c in Subtree(go)) Refresh(c);
            if (!go.activeInHierarchy) Coroutines.StopOn(go);
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            if (obj != null) doomed.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            if (obj is GameObject go)
            {
                var all = Subtree(go);
                go.transform.parentTransform?.children.Remove(go.transform);
                go.transform.parentTransform = null;
                foreach (var c in all) Remove(c);
                foreach (var c in all) c.gameObject.destroyed = true;
                objects.RemoveAll(o => o.destroyed);
                Coroutines.StopOn(go);
            }
            else if (obj is Transform t) DestroyNow(t.gameObject);
            else if (obj is Component c)
            {
                Remove(c);
                c.gameObject.components.Remove(c);
                if (c is MonoBehaviour mb) mb.StopAllCoroutines();
            }
            else obj.destroyed = true;
        }

        static void Remove(Component c)
        {
            if (c.destroyed) return;
            if (c.enabledCalled)
            {
                c.enabledCalled = false;
                Call(c, "OnDisable");
            }
            if (c.awoken && c is Behaviour) Call(c, "OnDestroy");
            c.destroyed = true;
            components.Remove(c);
        }

        // Instantiate: copies the hierarchy, points references inside it at the copies, then wakes the copy.
        internal static Object Clone(Object original, Transform parent, Action<Transform> place = null)
        {
            var sourceGo = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceGo == null) return CopyAsset(original);
            var map = new Dictionary<object, object>();
            deferDepth++;
            bool assets = buildingAssets;
            buildingAssets = false;
            var savedScene = buildingScene;
            buildingScene = parent != null ? parent.root.gameObject.scene : buildingScene.IsValid() ? buildingScene : SceneManager.GetActiveScene();
            try
            {
                var copy = CopyTree(sourceGo.transform, map);
                foreach (var pair in map.ToList())
                    if (pair.Key is Component from && !(from is Transform) || pair.Key is RectTransform)
                        CopyFields(pair.Key, pair.Value, map);
                copy.gameObject.name = sourceGo.name + "(Clone)";
                if (parent != null) copy.SetParent(parent, false);
                place?.Invoke(copy);
            }
            finally
            {
                buildingAssets = assets;
                buildingScene = savedScene;
                deferDepth--;
            }
            if (deferDepth == 0) Wake();
            return (Object)map[original];
        }

        static Transform CopyTree(Transform source, Dictionary<object, object> map)
        {
            var go = new GameObject(source.gameObject.name);
            map[source.gameObject] = go;
            go.tag = source.gameObject.tag;
            go.layer = source.gameObject.layer;
            if (!source.gameObject.activeSelf) go.SetActive(false);
            foreach (var c in source.gameObject.components)
            {
                map[c] = c.GetType() == typeof(Transform) ? go.transform : go.AddComponent(c.GetType());
            }
            var t = go.transform;
            t.localPosition = source.localPosition;
            t.localRotation = source.localRotation;
            t.localScale = source.localScale;
            foreach (var child in source.children) CopyTree(child, map).SetParent(t, false);
            return t;
        }

        static Object CopyAsset(Object original)
        {
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, copy, new Dictionary<object, object>());
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static readonly Type[] engineBases = { typeof(Object), typeof(Component), typeof(GameObject), typeof(Transform) };

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (var type = from.GetType(); type != null && !engineBases.Contains(type); type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!Serialized(field)) continue;
                    var value = CopyValue(field.GetValue(from), map, out bool keep);
                    if (keep) field.SetValue(to, value);
                }
        }

        static bool Serialized(FieldInfo field)
        {
            if (field.IsNotSerialized || field.IsInitOnly || typeof(Delegate).IsAssignableFrom(field.FieldType)) return false;
            if (field.DeclaringType.Assembly == typeof(Engine).Assembly) return true;
            return field.IsPublic || field.IsDefined(typeof(SerializeField), false);
        }

        static object CopyValue(object value, Dictionary<object, object> map, out bool keep)
        {
            keep = true;
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _: return value;
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) newArray.SetValue(CopyValue(array.GetValue(i), map, out _), i);
                    return newArray;
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) newList.Add(CopyValue(item, map, out _));
                    return newList;
            }
            var type = value.GetType();
            if (type.IsValueType) return value;
            if (!type.IsSerializable || type.Assembly == typeof(object).Assembly) { keep = false; return null; }
            var copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            CopyFields(value, copy, map);
            return copy;
        }

        static void Wake()
        {
            while (pending.Count > 0)
            {
                var batch = pending.ToList();
                pending.Clear();
                foreach (var c in batch) Refresh(c);
            }
        }

        internal static void BuildScene(Scene scene, Action builder)
        {
            buildingScene = scene;
            deferDepth++;
            try { builder(); }
            finally
            {
                deferDepth--;
                buildingScene = default(Scene);
            }
            Wake();
        }

        internal static void UnloadAllBut(Scene keep)
        {
            foreach (var go in objects.ToList())
                if (!go.destroyed && !go.isAsset && go.transform.parent == null && go.scene.handle != keep.handle) DestroyNow(go);
        }

        static void RunStarts()
        {
            foreach (var c in Components())
                if (c is Behaviour b && !c.started && c.enabledCalled && b.isActiveAndEnabled)
                {
                    c.started = true;
                    Call(c, "Start");
                }
        }

        static void Each(string method)
        {
            foreach (var c in Components())
                if (c is Behaviour b && c.started && b.isActiveAndEnabled && !c.destroyed) Call(c, method);
        }

        internal static void Step(float dt)
        {
            SceneManager.ProcessLoads();
            Time.unscaledDeltaTime = dt;
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.frameCount++;
            fixedAccumulator += Time.deltaTime;
            float frameDelta = Time.deltaTime;
            // The number of fixed steps in one frame has no limit here, while Unity caps the time
            // a frame can hand to fixed updates with Time.maximumDeltaTime. For example, a single
            // Step of 1 second with a fixedDeltaTime of 0.02 runs 50 fixed steps here, but fewer
            // in Unity with its default cap.
            while (Time.fixedDeltaTime > 0f && fixedAccumulator >= Time.fixedDeltaTime)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                RunStarts();
                Each("FixedUpdate");
                foreach (var c in Components()) if (c.gameObject.activeInHierarchy) c.EngineFixedUpdate();
                Coroutines.Run(Coroutines.Phase.Fixed);
            }
            Time.deltaTime = frameDelta;
            RunStarts();
            Each("Update");
            Coroutines.Run(Coroutines.Phase.Update);
            Each("LateUpdate");
            foreach (var c in Components()) if (c.gameObject.activeInHierarchy && !c.destroyed) c.EngineUpdate();
            Coroutines.Run(Coroutines.Phase.EndOfFrame);
            foreach (var pair in doomed.Where(p => p.Value <= Time.time).ToList())
            {
                doomed.Remove(pair);
                DestroyNow(pair.Key);
            }
            Input.EndFrame();
        }
    }
}
