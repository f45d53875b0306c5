// The start: does Unity's part for the built game — registers the scenes, runs the frame loop, and reads the
// player's taps as typed lines (see README.md).
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Drives the game from Main's loop: typed lines become Host input, physics or UI messages, or
/// direct method calls, and between lines Host advances the game one fixed frame at a time.
/// </summary>
public static class Program
{
    /// <summary>
    /// One frame at 60 frames per second, about 0.0167 seconds, used both as the step given to Host
    /// and as the real sleep, so game time roughly keeps pace with wall time.
    /// </summary>
    const float Frame = 1f / 60f;

    public static void Main()
    {
        var lines = new BlockingCollection<string>();
        // Console input is read on a background thread into a queue, so the frame loop never
        // blocks on ReadLine; being a background thread, it does not keep the process alive.
        new Thread(() => { string line; while ((line = Console.ReadLine()) != null) lines.Add(line); }) { IsBackground = true }.Start();
        // Scenes must be registered before scene index 0 can be loaded.
        Scenes.Register();
        SceneManager.LoadScene(0);
        // Game time before which no further line is taken; a wait line raises it, and every other
        // line resets it to 0 so the next line runs at once.
        float waitUntil = 0f;
        while (!Host.QuitRequested)
        {
            // Several lines can run within one frame if none asked to wait; after "wait 2" at
            // Time.time 5, later lines stay queued until Time.time reaches 7.
            while (Time.time >= waitUntil && lines.TryTake(out var line))
            {
                waitUntil = Run(line);
                // Lines queued after quit never run.
                if (Host.QuitRequested) return;
            }
            Host.Step(Frame);
            Thread.Sleep(TimeSpan.FromSeconds(Frame));
        }
    }

    // Runs one typed line; answers the game time until which the next line waits.
    public static float Run(string line)
    {
        // Words split on spaces; a word in double quotes may hold spaces (an object named "Main Camera").
        var words = Regex.Matches(line, "\"[^\"]*\"|\\S+").Select(m => m.Value.Trim('"')).ToArray();
        // Blank lines and lines starting with # do nothing and delay nothing.
        if (words.Length == 0 || words[0].StartsWith("#")) return 0f;
        // Any failure, such as a missing word, an unknown name or a failed parse, prints the line
        // with the message and the loop goes on; the inner exception that reflection's Invoke
        // wraps is shown instead of the wrapper.
        try
        {
            switch (words[0])
            {
                case "call": Call(Host.Find(words[1]), words[2], words[3], words.Skip(4).ToArray()); break;
                case "key":
                    // down only presses and up only releases, while press holds the key for one
                    // frame; key names must match KeyCode's case.
                    var key = (KeyCode)Enum.Parse(typeof(KeyCode), words[2]);
                    if (words[1] != "up") Host.Key(key, true);
                    if (words[1] == "press") Host.Step(Frame);
                    if (words[1] != "down") Host.Key(key, false);
                    break;
                case "tap":
                    var at = new Vector2(Number(words[1]), Number(words[2]));
                    Host.PointerOverUI = words.Length > 3 && words[3] == "ui";  // the pointer stays over what it tapped
                    // Touch and mouse are both fed so either kind of input code sees the tap, and
                    // the frame between Began and Ended lets scripts see it held.
                    Host.Touch(at, TouchPhase.Began);
                    Host.MouseButton(0, true, at);
                    Host.Step(Frame);
                    Host.Touch(at, TouchPhase.Ended);
                    Host.MouseButton(0, false, at);
                    break;
                // The listeners run directly, without checking whether the button is interactable.
                case "press": Host.Find(words[1]).GetComponent<Button>().onClick.Invoke(); break;
                case "hit":
                case "leave":
                    // The first object gets the message with a contact against the second, at
                    // speed 1 unless a third word gives one; objects with no handler ignore it.
                    Host.Find(words[1]).SendMessage(words[0] == "hit" ? "OnCollisionEnter" : "OnCollisionExit",
                        Contact(Host.Find(words[1]), Host.Find(words[2]), words.Length > 3 ? Number(words[3]) : 1f),
                        SendMessageOptions.DontRequireReceiver);
                    break;
                case "hold":  // the contact stays for that long: OnCollisionStay each frame
                    var self = Host.Find(words[1]);
                    var held = Contact(self, Host.Find(words[2]), 0f);
                    // The held contact has speed 0, and the loop runs one frame per step: "hold A
                    // B 0.04" sends it at t = 0, 0.0167 and 0.0333, three times, and with no
                    // duration just once.
                    for (float t = 0f; t < (words.Length > 3 ? Number(words[3]) : Frame); t += Frame)
                    {
                        self.SendMessage("OnCollisionStay", held, SendMessageOptions.DontRequireReceiver);
                        Host.Step(Frame);
                    }
                    break;
                case "enter":
                case "stay":
                case "exit":
                    // The message carries the first collider found in the second object or its
                    // children.
                    Host.Find(words[1]).SendMessage(words[0] == "enter" ? "OnTriggerEnter" : words[0] == "stay" ? "OnTriggerStay" : "OnTriggerExit",
                        Host.Find(words[2]).GetComponentInChildren<Collider>(), SendMessageOptions.DontRequireReceiver);
                    break;
                case "focus":
                    // Each MonoBehaviour that FindObjectsOfType returns gets true only for "on".
                    foreach (var mb in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
                        mb.SendMessage("OnApplicationFocus", words[1] == "on", SendMessageOptions.DontRequireReceiver);
                    break;
                // The only command that returns a time, which holds back later lines in Main.
                case "wait": return Time.time + Number(words[1]);
                case "show": Console.WriteLine(Show(Host.Find(words[1]).transform, "")); break;
                case "quit": Host.QuitRequested = true; break;
                default: Console.WriteLine("? call|key|tap|press|hit|hold|leave|enter|stay|exit|focus|wait|show|quit"); break;
            }
        }
        catch (Exception e) { Console.WriteLine("! " + line + ": " + (e.InnerException ?? e).Message); }
        return 0f;
    }

    // A contact between two objects as the physics engine would report it to the first one.
    public static Collision Contact(GameObject self, GameObject other, float speed)
    {
        var otherCollider = other.GetComponentInChildren<Collider>();
        // The point is the nearest point of the other collider's bounds to self, and the normal
        // points from it toward self: self at (0,2,0) above a box whose top is y=1 gives point
        // (0,1,0) and normal up; inside the bounds the normal is zero.
        var point = otherCollider.bounds.ClosestPoint(self.transform.position);
        var normal = (self.transform.position - point).normalized;
        var body = self.GetComponentInParent<Rigidbody>();
        // The velocity points into the surface; the impulse scales the speed by the mass of a
        // Rigidbody on self or a parent, else 1, so speed 3 with mass 2 gives 6.
        return new Collision
        {
            collider = otherCollider,
            relativeVelocity = normal * -speed,
            impulse = normal * speed * (body != null ? body.mass : 1f),
            contacts = new[] { new ContactPoint(point, normal, otherCollider) }
        };
    }

    /// <summary>
    /// Invariant culture makes "0.5" parse the same on every system.
    /// </summary>
    static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    // Calls a handler as a Button's onClick would, with its arguments from the typed words.
    public static object Call(GameObject target, string component, string method, params string[] args)
    {
        // The first component whose type's short name matches is taken, then the first public
        // method with that name and exactly as many parameters as words, each word converted by
        // Argument.
        var c = target.GetComponents<Component>().First(x => x.GetType().Name == component);
        var m = c.GetType().GetMethods().First(x => x.Name == method && x.GetParameters().Length == args.Length);
        var values = m.GetParameters().Select((p, i) => Argument(p.ParameterType, args[i])).ToArray();
        return m.Invoke(c, values);
    }

    static object Argument(Type type, string word)
    {
        // Object-typed parameters take an object name; enums parse by name; anything else goes
        // through Convert.ChangeType, so "2.5" becomes float 2.5.
        if (type == typeof(Transform)) return Host.Find(word).transform;
        if (type == typeof(GameObject)) return Host.Find(word);
        if (typeof(Component).IsAssignableFrom(type)) return Host.Find(word).GetComponent(type);
        if (type.IsEnum) return Enum.Parse(type, word);
        return Convert.ChangeType(word, type, CultureInfo.InvariantCulture);
    }

    // What a part of the screen shows: active objects, their texts, images, toggles and buttons.
    public static string Show(Transform t, string indent)
    {
        // An inactive object prints nothing, and neither do its children.
        if (!t.gameObject.activeInHierarchy) return "";
        var parts = new System.Collections.Generic.List<string> { t.name };
        var text = t.GetComponent<Text>();
        if (text != null) parts.Add("\"" + text.text + "\"" + (text.enabled ? "" : " (text off)"));
        var input = t.GetComponent<InputField>();
        if (input != null) parts.Add("[" + input.text + "]");
        var image = t.GetComponent<Image>();
        // A disabled image is marked off; otherwise only a non-white tint is printed.
        if (image != null && !image.enabled) parts.Add("(image off)");
        else if (image != null && image.color != Color.white) parts.Add("(" + image.color + ")");
        var toggle = t.GetComponent<Toggle>();
        if (toggle != null) parts.Add(toggle.isOn ? "(on)" : "(off)");
        var button = t.GetComponent<Button>();
        if (button != null && !button.interactable) parts.Add("(disabled)");
        var animator = t.GetComponent<Animator>();  // the state that shows or hides its parts (a screen, a panel)
        // Only the first clip playing on layer 0 is named.
        if (animator != null && animator.GetCurrentAnimatorClipInfo(0).Length > 0) parts.Add("<" + animator.GetCurrentAnimatorClipInfo(0)[0].clip.name + ">");
        foreach (var source in t.GetComponents<AudioSource>())  // what plays, at what volume (the music slots share one object)
            if (source.isPlaying) parts.Add("(playing " + source.clip.name + " " + source.volume.ToString("0.##", CultureInfo.InvariantCulture) + ")");
        var sound = t.GetComponent<SoundManager>();  // the mixer's snapshot
        if (sound != null) parts.Add("[" + sound.masterMixer.currentSnapshot.name + "]");
        // One line per object, children indented two more spaces each level.
        var result = indent + string.Join(" ", parts) + "\n";
        foreach (Transform child in t) result += Show(child, indent + "  ");
        return result;
    }
}
