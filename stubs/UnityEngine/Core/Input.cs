// Stand-in for Unity's UnityEngine.Input: keyboard state set by Host.SetKey.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> heldLastFrame = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();

        internal static void SetKey(KeyCode key, bool isDown)
        {
            if (isDown)
            {
                held.Add(key);
            }
            else
            {
                held.Remove(key);
            }
        }

        internal static void BeginFrame()
        {
            down.Clear();
            up.Clear();
            foreach (KeyCode k in held)
            {
                if (!heldLastFrame.Contains(k))
                {
                    down.Add(k);
                }
            }
            foreach (KeyCode k in heldLastFrame)
            {
                if (!held.Contains(k))
                {
                    up.Add(k);
                }
            }
            heldLastFrame.Clear();
            heldLastFrame.UnionWith(held);
        }

        internal static void Reset()
        {
            held.Clear();
            heldLastFrame.Clear();
            down.Clear();
            up.Clear();
        }

        public static bool GetKey(KeyCode key)
        {
            return held.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return down.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return up.Contains(key);
        }

        public static bool GetKey(string name)
        {
            return held.Contains(Parse(name));
        }

        public static bool GetKeyDown(string name)
        {
            return down.Contains(Parse(name));
        }

        public static bool GetKeyUp(string name)
        {
            return up.Contains(Parse(name));
        }

        // Unity's key names: "a", "space", "left shift", "[1]", "up"…
        static KeyCode Parse(string name)
        {
            string n = name.Trim().ToLowerInvariant();
            switch (n)
            {
                case "up": return KeyCode.UpArrow;
                case "down": return KeyCode.DownArrow;
                case "left": return KeyCode.LeftArrow;
                case "right": return KeyCode.RightArrow;
                case "enter": return KeyCode.KeypadEnter;
                case "left ctrl": return KeyCode.LeftControl;
                case "right ctrl": return KeyCode.RightControl;
            }
            if (n.Length == 1 && char.IsDigit(n[0]))
            {
                return KeyCode.Alpha0 + (n[0] - '0');
            }
            if (n.Length == 3 && n[0] == '[' && n[2] == ']' && char.IsDigit(n[1]))
            {
                return KeyCode.Keypad0 + (n[1] - '0');
            }
            KeyCode key;
            if (Enum.TryParse(n.Replace(" ", ""), true, out key))
            {
                return key;
            }
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }
    }
}
