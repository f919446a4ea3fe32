// Stand-in for Rewired's Keyboard: one button element per key, read from UnityEngine.Input.GetKey.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Rewired
{
    /// <summary>
    /// A key's element identifier id is its (int)KeyCode. The host presses keys with Host.SetKey.
    /// </summary>
    public sealed class Keyboard : Controller
    {
        private static readonly Guid KeyboardGuid = new Guid("6e5d3a40-0000-4000-8000-6b6579626f61");

        internal Keyboard()
            : base(0, "Keyboard", ControllerType.Keyboard, KeyboardGuid, KeyboardGuid, CreateElements())
        {
        }

        /// <summary>The key is held now; it was held in the frame before unless it went down this frame, or it went up.</summary>
        internal override float ReadElement(ControllerElementIdentifier element, bool previousFrame)
        {
            KeyCode key = (KeyCode)element.id;
            bool held = previousFrame ? Input.GetKeyUp(key) || (Input.GetKey(key) && !Input.GetKeyDown(key)) : Input.GetKey(key);
            return held ? 1f : 0f;
        }

        private static ControllerElementIdentifier[] CreateElements()
        {
            List<ControllerElementIdentifier> keys = new List<ControllerElementIdentifier>();
            HashSet<int> seen = new HashSet<int>();
            foreach (KeyCode key in Enum.GetValues(typeof(KeyCode)))
            {
                string keyName = key.ToString();
                if (key == KeyCode.None || keyName.StartsWith("Mouse") || keyName.StartsWith("Joystick") || !seen.Add((int)key))
                {
                    continue;
                }
                keys.Add(new ControllerElementIdentifier((int)key, KeyName(keyName), ControllerElementType.Button));
            }
            return keys.ToArray();
        }

        /// <summary>"LeftArrow" gives "Left Arrow", "Alpha1" gives "1", "Keypad8" gives "Keypad 8".</summary>
        private static string KeyName(string keyCodeName)
        {
            if (keyCodeName.StartsWith("Alpha") && keyCodeName.Length > 5)
            {
                return keyCodeName.Substring(5);
            }
            StringBuilder name = new StringBuilder();
            for (int i = 0; i < keyCodeName.Length; ++i)
            {
                char c = keyCodeName[i];
                bool wordStart = i > 0 && char.IsLower(keyCodeName[i - 1]) && (char.IsUpper(c) || (char.IsDigit(c) && keyCodeName.StartsWith("Keypad")));
                if (wordStart)
                {
                    name.Append(' ');
                }
                name.Append(c);
            }
            return name.ToString();
        }
    }
}
