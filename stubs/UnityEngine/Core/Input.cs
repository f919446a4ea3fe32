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
            // GetKey reads the live set, so a SetKey call made during a frame shows here at once,
            // but GetKeyDown and GetKeyUp change only at the next frame's start; Unity keeps all
            // three fixed for the frame.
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
    }
}
