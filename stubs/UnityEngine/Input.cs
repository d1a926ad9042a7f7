// A stand-in for the Unity engine: input, as the host feeds it (see Host).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public int fingerId { get; internal set; }
        public Vector2 position { get; internal set; }
        public Vector2 deltaPosition { get; internal set; }
        public TouchPhase phase { get; internal set; }
    }
    public enum KeyCode { UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276 }

    public static class Input
    {
        static readonly bool[] held = new bool[3], down = new bool[3], up = new bool[3];
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static Touch[] touches = new Touch[0];

        /// <summary>
        /// Kept but ignored here, since touches never move the mouse, unlike Unity, which turns
        /// touches into mouse input while this is true.
        /// </summary>
        public static bool simulateMouseWithTouches { get; set; } = true;
        public static Vector3 mousePosition { get; private set; }
        public static Vector2 mouseScrollDelta { get; private set; }
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
        public static bool GetMouseButton(int button) => held[button];
        public static bool GetMouseButtonDown(int button) => down[button];
        public static bool GetMouseButtonUp(int button) => up[button];
        public static bool GetKey(KeyCode key) => keys.Contains(key);

        // Takes what the host fed since the last frame.
        internal static void NextFrame()
        {
            for (int b = 0; b < 3; b++)
            {
                held[b] = Host.mouseHeld[b];
                down[b] = Host.mousePressed.Contains(b);
                up[b] = Host.mouseReleased.Contains(b);
            }
            Host.mousePressed.Clear(); Host.mouseReleased.Clear();
            keys.Clear();
            keys.UnionWith(Host.keysHeld);
            mousePosition = Host.MousePosition;
            mouseScrollDelta = new Vector2(0, Host.scroll);
            Host.scroll = 0;
            var list = new List<Touch>();
            for (int i = 0; i < Host.touches.Length; i++)
            {
                var pos = Host.touches[i];
                // A finger's id is its index in the host's list, so lifting an earlier finger
                // renumbers the later ones, unlike Unity, whose ids follow one finger until it
                // lifts.
                int k = Array.FindIndex(touches, t => t.fingerId == i && t.phase != TouchPhase.Ended);
                var delta = k < 0 ? Vector2.zero : pos - touches[k].position;
                var phase = k < 0 ? TouchPhase.Began : delta == Vector2.zero ? TouchPhase.Stationary : TouchPhase.Moved;
                list.Add(new Touch { fingerId = i, position = pos, deltaPosition = delta, phase = phase });
            }
            foreach (var t in touches)
                if (t.phase != TouchPhase.Ended && t.fingerId >= Host.touches.Length)
                    list.Add(new Touch { fingerId = t.fingerId, position = t.position, phase = TouchPhase.Ended });
            touches = list.ToArray();
        }
        internal static void Clear()
        {
            Array.Clear(held); Array.Clear(down); Array.Clear(up);
            keys.Clear();
            touches = new Touch[0];
            mousePosition = Vector3.zero; mouseScrollDelta = Vector2.zero;
            simulateMouseWithTouches = true;
        }
    }
}
