// Stand-in for Unity's Input: keys, mouse buttons and touches as the host set them for this frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { None = 0, Escape = 27, A = 97, D = 100, S = 115, W = 119 }
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly bool[] buttons = new bool[3], buttonsDown = new bool[3], buttonsUp = new bool[3];
        static readonly List<Touch> touches = new List<Touch>();

        public static Vector3 mousePosition { get; private set; }
        public static int touchCount { get { return touches.Count; } }

        public static Touch GetTouch(int index) { return touches[index]; }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        public static bool GetMouseButton(int button) { return buttons[button]; }
        public static bool GetMouseButtonDown(int button) { return buttonsDown[button]; }
        public static bool GetMouseButtonUp(int button) { return buttonsUp[button]; }

        internal static void SetKey(KeyCode key, bool isDown)
        {
            if (isDown && held.Add(key)) down.Add(key);
            if (!isDown && held.Remove(key)) up.Add(key);
        }

        internal static void SetMouse(int button, bool isDown, Vector3 position)
        {
            mousePosition = position;
            if (buttons[button] == isDown) return;
            buttons[button] = isDown;
            (isDown ? buttonsDown : buttonsUp)[button] = true;
        }

        internal static void AddTouch(Vector2 position, TouchPhase phase)
        {
            // Here fingerId is only the touch's place in this frame's list, and EndFrame clears
            // all touches, so the host must add them again every frame; Unity keeps one fingerId
            // per finger for the whole contact.
            touches.Add(new Touch { fingerId = touches.Count, position = position, phase = phase });
        }

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
            for (int i = 0; i < 3; i++) buttonsDown[i] = buttonsUp[i] = false;
            touches.Clear();
        }

        internal static void Reset()
        {
            EndFrame();
            held.Clear();
            for (int i = 0; i < 3; i++) buttons[i] = false;
            mousePosition = Vector3.zero;
        }
    }
}
