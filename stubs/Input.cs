// Stand-in for the Unity engine: Input, fed by the ConsoleDevice for one frame at a time.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { KeypadPlus, KeypadMinus }

    public static class Input
    {
        internal static string key;
        internal static readonly bool[] mouseDown = new bool[3], mouseHeld = new bool[3], mouseUp = new bool[3];
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        /// <summary>Called after every frame: the device's input lasts one frame.</summary>
        internal static void clear()
        {
            key = null;
            Array.Clear(mouseDown);
            Array.Clear(mouseHeld);
            Array.Clear(mouseUp);
            axes.Clear();
        }

        /// <summary>A key name like "q" or "escape"; KeyCode names compare without case.</summary>
        public static bool GetKey(string name) => string.Equals(key, name, StringComparison.OrdinalIgnoreCase);
        public static bool GetKey(KeyCode code) => GetKey(code.ToString());
        public static bool GetKeyDown(string name) => GetKey(name);

        public static bool GetMouseButton(int button) => mouseHeld[button];
        public static bool GetMouseButtonDown(int button) => mouseDown[button];
        public static bool GetMouseButtonUp(int button) => mouseUp[button];

        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0;
    }
}
