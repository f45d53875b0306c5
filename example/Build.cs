// The start's scene-building helpers: what Unity's editor would have saved into scenes and prefabs.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Build
{
    // Finds or creates the object at "a/b/c" under parent (a root when parent is null), adding the given components.
    public static GameObject Go(string path, Transform parent = null, params Type[] components)
    {
        GameObject go = null;
        foreach (var part in path.Split('/'))
        {
            var found = parent != null ? parent.Find(part) : null;
            go = found != null ? found.gameObject : new GameObject(part);
            if (found == null && parent != null) go.transform.SetParent(parent, false);
            parent = go.transform;
        }
        foreach (var type in components)
            if (go.GetComponent(type) == null) go.AddComponent(type);
        return go;
    }

    // Like Go, with RectTransforms for a UI hierarchy.
    public static GameObject UI(string path, Transform parent, params Type[] components)
    {
        GameObject go = null;
        foreach (var part in path.Split('/'))
        {
            var found = parent != null ? parent.Find(part) : null;
            if (found == null)
            {
                go = new GameObject(part);
                go.AddComponent<RectTransform>();
                if (parent != null) go.transform.SetParent(parent, false);
            }
            else go = found.gameObject;
            parent = go.transform;
        }
        foreach (var type in components)
            if (go.GetComponent(type) == null) go.AddComponent(type);
        return go;
    }

    public static T Add<T>(GameObject go) where T : Component
    {
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    // Sets an inspector value, public or [SerializeField] private.
    public static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }
}
