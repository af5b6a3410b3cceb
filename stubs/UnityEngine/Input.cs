// Stand-in for the Unity engine's input: a device fed by the player's commands (taps, keys, axes);
// a tap is a touch in phase Began and the Fire1 button for one frame; the axis Acceleration is the
// device's acceleration along x.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space, Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7,
        Alpha8, Alpha9, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        LeftBracket, RightBracket, UpArrow, DownArrow, LeftArrow, RightArrow, LeftShift, RightShift,
        LeftControl, RightControl, LeftAlt, RightAlt, Menu, Mouse0, Mouse1
    }

    public static class Input
    {
        /// <summary>The device state the player's commands write.</summary>
        public static class Device
        {
            internal static readonly HashSet<KeyCode> Held = new HashSet<KeyCode>();
            internal static readonly HashSet<KeyCode> Down = new HashSet<KeyCode>();
            internal static readonly HashSet<KeyCode> Up = new HashSet<KeyCode>();
            internal static readonly HashSet<KeyCode> ReleaseNext = new HashSet<KeyCode>();
            internal static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();
            internal static bool Tapped;

            /// <summary>The name of the object the current tap is aimed at (Physics.Raycast's hit).</summary>
            public static string TapTarget { get; private set; } = "TapBox";

            public static void Tap(string target = null)
            {
                Tapped = true;
                TapTarget = string.IsNullOrEmpty(target) ? "TapBox" : target;
            }

            public static void KeyDown(string name)
            {
                KeyCode k = Parse(name);
                if (Held.Add(k)) Down.Add(k);
            }

            public static void KeyUp(string name)
            {
                KeyCode k = Parse(name);
                if (Held.Remove(k)) Up.Add(k);
            }

            /// <summary>Down this frame, up the next.</summary>
            public static void Key(string name)
            {
                KeyDown(name);
                ReleaseNext.Add(Parse(name));
            }

            public static void SetAxis(string name, float value) { Axes[name] = value; }

            internal static void EndFrame()
            {
                Tapped = false;
                Down.Clear();
                Up.Clear();
                foreach (KeyCode k in ReleaseNext.ToList())
                {
                    ReleaseNext.Remove(k);
                    Held.Remove(k);
                    Up.Add(k);
                }
            }

            internal static void Reset()
            {
                Held.Clear();
                Down.Clear();
                Up.Clear();
                ReleaseNext.Clear();
                Axes.Clear();
                Tapped = false;
                TapTarget = "TapBox";
            }

            static readonly Dictionary<string, KeyCode> s_Names = new Dictionary<string, KeyCode>
            {
                { "tab", KeyCode.Tab }, { "space", KeyCode.Space }, { "escape", KeyCode.Escape }, { "return", KeyCode.Return },
                { "backspace", KeyCode.Backspace }, { "[", KeyCode.LeftBracket }, { "]", KeyCode.RightBracket },
                { "left shift", KeyCode.LeftShift }, { "right shift", KeyCode.RightShift }, { "left ctrl", KeyCode.LeftControl },
                { "right ctrl", KeyCode.RightControl }, { "left alt", KeyCode.LeftAlt }, { "right alt", KeyCode.RightAlt },
                { "up", KeyCode.UpArrow }, { "down", KeyCode.DownArrow }, { "left", KeyCode.LeftArrow }, { "right", KeyCode.RightArrow },
                { "menu", KeyCode.Menu }
            };

            /// <summary>A KeyCode name (LeftShift, Alpha1) or Unity's key name (left shift, 1, [).</summary>
            public static KeyCode Parse(string name)
            {
                if (s_Names.TryGetValue(name.ToLowerInvariant(), out KeyCode k)) return k;
                if (name.Length == 1 && char.IsDigit(name[0])) return KeyCode.Alpha0 + (name[0] - '0');
                if (Enum.TryParse(name, true, out k)) return k;
                throw new ArgumentException("Input Key named: " + name + " is unknown");
            }
        }

        /// <summary>
        /// Always the centre of the screen, unlike Unity, which gives the pointer's position.
        /// </summary>
        public static Vector3 mousePosition { get { return new Vector3(Screen.width / 2f, Screen.height / 2f, 0); } }
        /// <summary>The device's acceleration: the axis named Acceleration along x (`axis Acceleration 3` shakes it).</summary>
        public static Vector3 acceleration { get { return new Vector3(GetAxis("Acceleration"), 0f, 0f); } }
        public static int touchCount { get { return Device.Tapped ? 1 : 0; } }
        /// <summary>
        /// A tap yields one touch at the screen centre in phase Began. No Moved or Ended phases
        /// follow, unlike a finger on a Unity device.
        /// </summary>
        public static Touch[] touches { get { return Device.Tapped ? new[] { GetTouch(0) } : new Touch[0]; } }
        public static bool anyKeyDown { get { return Device.Tapped || Device.Down.Count > 0; } }

        public static Touch GetTouch(int index)
        {
            if (index >= touchCount) throw new ArgumentException("Index out of bounds.");
            return new Touch { position = mousePosition, phase = TouchPhase.Began };
        }

        public static bool GetKeyDown(KeyCode key) { return Device.Down.Contains(key); }
        public static bool GetKeyDown(string name) { return GetKeyDown(Device.Parse(name)); }
        public static bool GetKeyUp(KeyCode key) { return Device.Up.Contains(key); }
        /// <summary>
        /// Any name other than Fire1 gives false here, whereas Unity reads the buttons set up in
        /// its Input Manager and reports an error for unknown ones.
        /// </summary>
        public static bool GetButtonDown(string name) { return name == "Fire1" && Device.Tapped; }

        public static float GetAxis(string name)
        {
            // An axis never set reads 0, and a set value applies at once, with none of the
            // smoothing Unity's input axes may apply.
            return Device.Axes.TryGetValue(name, out float v) ? v : 0f;
        }
    }
}
