// Part of the stand-in for Unity's UnityEngine: Input. The host sets the pointer, buttons, keys and touches between frames;
// each frame starts by taking them in, so Down/Up and touch phases last one frame, as on a device.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled,
    }

    public enum KeyCode
    {
        Escape = 27,
    }

    public struct Touch
    {
        public int fingerId { get; internal set; }
        public Vector2 position { get; internal set; }
        public Vector2 deltaPosition { get; internal set; }
        public TouchPhase phase { get; internal set; }
    }

    public static class Input
    {
        private static readonly bool[] s_buttons = new bool[3];
        private static readonly bool[] s_held = new bool[3];
        private static readonly bool[] s_down = new bool[3];
        private static readonly bool[] s_up = new bool[3];
        private static readonly SortedDictionary<int, Vector2> s_fingers = new SortedDictionary<int, Vector2>();
        private static readonly Dictionary<int, Touch> s_lastTouches = new Dictionary<int, Touch>();
        private static Touch[] s_touches = new Touch[0];
        private static readonly HashSet<KeyCode> s_keys = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_heldKeys = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_downKeys = new HashSet<KeyCode>();

        /// <summary>Host setting: the pointer in pixels, origin bottom-left.</summary>
        public static Vector3 mousePosition { get; set; }

        /// <summary>Host input: presses or releases a mouse button.</summary>
        public static void SetMouseButton(int button, bool down)
        {
            s_buttons[button] = down;
        }

        /// <summary>Host input: a finger touches, or moves on, the screen at that position.</summary>
        public static void SetTouch(int fingerId, Vector2 position)
        {
            s_fingers[fingerId] = position;
        }

        /// <summary>Host input: the finger leaves the screen.</summary>
        public static void EndTouch(int fingerId)
        {
            s_fingers.Remove(fingerId);
        }

        /// <summary>Host input: presses or releases a key (Escape is Android's Back key).</summary>
        public static void SetKey(KeyCode key, bool down)
        {
            if (down)
            {
                s_keys.Add(key);
            }
            else
            {
                s_keys.Remove(key);
            }
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return s_downKeys.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return s_held[button];
        }

        public static bool GetMouseButtonDown(int button)
        {
            return s_down[button];
        }

        public static bool GetMouseButtonUp(int button)
        {
            return s_up[button];
        }

        public static int touchCount
        {
            get { return s_touches.Length; }
        }

        public static Touch GetTouch(int index)
        {
            return s_touches[index];
        }

        /// <summary>Takes in the host's input at the start of a frame.</summary>
        internal static void NewFrame()
        {
            for (int i = 0; i < s_buttons.Length; i++)
            {
                s_down[i] = s_buttons[i] && !s_held[i];
                s_up[i] = !s_buttons[i] && s_held[i];
                s_held[i] = s_buttons[i];
            }
            s_downKeys.Clear();
            s_downKeys.UnionWith(s_keys.Except(s_heldKeys));
            s_heldKeys.Clear();
            s_heldKeys.UnionWith(s_keys);

            var touches = new List<Touch>();
            foreach (var finger in s_fingers)
            {
                Touch last;
                bool known = s_lastTouches.TryGetValue(finger.Key, out last) && last.phase != TouchPhase.Ended;
                var delta = known ? finger.Value - last.position : Vector2.zero;
                touches.Add(new Touch
                {
                    fingerId = finger.Key,
                    position = finger.Value,
                    deltaPosition = delta,
                    phase = !known ? TouchPhase.Began : delta == Vector2.zero ? TouchPhase.Stationary : TouchPhase.Moved,
                });
            }
            foreach (var last in s_lastTouches.Values.Where(t => t.phase != TouchPhase.Ended && !s_fingers.ContainsKey(t.fingerId)))
            {
                touches.Add(new Touch { fingerId = last.fingerId, position = last.position, phase = TouchPhase.Ended });
            }
            s_touches = touches.OrderBy(t => t.fingerId).ToArray();
            s_lastTouches.Clear();
            foreach (var touch in s_touches)
            {
                s_lastTouches[touch.fingerId] = touch;
            }
        }

        /// <summary>Forgets all input: the player quits.</summary>
        internal static void Reset()
        {
            for (int i = 0; i < s_buttons.Length; i++)
            {
                s_buttons[i] = s_held[i] = s_down[i] = s_up[i] = false;
            }
            s_fingers.Clear();
            s_lastTouches.Clear();
            s_touches = new Touch[0];
            s_keys.Clear();
            s_heldKeys.Clear();
            s_downKeys.Clear();
            mousePosition = Vector3.zero;
        }
    }
}
