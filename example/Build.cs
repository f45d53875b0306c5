// The start's scene-building helpers: what Unity's editor would have saved into scenes and prefabs.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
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

    // What a control's inspector event holds (a persistent call): the target, its handler and the argument.
    // Its listener is added when the control wakes, so copies of a prefab call it too (with their own copy of the argument).
    public class PersistentCall : MonoBehaviour
    {
        public Component target;
        public string method;
        public UnityEngine.Object argument;

        void Awake()
        {
            var handler = target.GetType().GetMethod(method);
            var args = handler.GetParameters().Length == 0 ? null : new object[] { argument };
            UnityAction call = () => handler.Invoke(target, args);
            var button = GetComponent<Button>();
            if (button != null) button.onClick.AddListener(call);
            var toggle = GetComponent<Toggle>();
            if (toggle != null) toggle.onValueChanged.AddListener(value => call());
            var scrollbar = GetComponent<Scrollbar>();
            if (scrollbar != null) scrollbar.onValueChanged.AddListener(value => call());
        }
    }

    public static void Call(GameObject go, Component target, string method, UnityEngine.Object argument = null)
    {
        var call = Add<PersistentCall>(go);
        call.target = target;
        call.method = method;
        call.argument = argument;
    }

    public static Button Button(string path, Transform parent, UnityAction onClick, string key = null)
    {
        var button = UI(path, parent, typeof(Image), typeof(Button)).GetComponent<Button>();
        if (onClick != null)
            button.onClick.AddListener(onClick);
        if (key != null)
            Label("Text", button.transform, key, key);
        return button;
    }

    // A text; with a key, LocalizatronCall sets it from the localisation table on Start.
    public static Text Label(string path, Transform parent, string text, string key = null)
    {
        var label = UI(path, parent, typeof(Text)).GetComponent<Text>();
        label.text = text;
        if (key != null)
            Add<LocalizatronCall>(label.gameObject).key = key;
        return label;
    }

    // An animator with the states the scripts play, each a short blank clip.
    public static Animator States(GameObject go, params string[] states)
    {
        var animator = Add<Animator>(go);
        foreach (var state in states)
            animator.AddState(state, 0.5f);
        return animator;
    }

    public static Material Mat(string name)
    {
        return new Material(Shader.Find("Standard")) { name = name };
    }

    // A blank clip of that length (no sound is played).
    public static AudioClip Clip(string name, float seconds = 1f)
    {
        return AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false);
    }

    // The scene's SoundManager on the project's mixers (made at boot), with its named clips.
    public static SoundManager Sound(List<AudioClip> sfx, params AudioClip[] music)
    {
        if (BootScene.masterMixer == null)
            BootScene.MakeMixers();
        var sound = Go("SoundManager", null, typeof(SoundManager)).GetComponent<SoundManager>();
        sound.masterMixer = BootScene.masterMixer;
        sound.engineMixer = BootScene.engineMixer;
        sound.musicMixerGroup = new AudioMixerGroup("Music");
        sound.sfxMixerGroup = new AudioMixerGroup("SFX");
        foreach (var name in new[] { "Default", "SoundOff", "MusicLowpass", "MusicLowpass2" })
            sound.snapshots.Add(BootScene.masterMixer.FindSnapshot(name));
        sound.music.AddRange(music);
        sound.sfx = sfx;
        sound.SoundManagerInit();
        return sound;
    }
}
