// Stand-in for the game's Rewired input setup: the default keyboard map of each player and the default joystick map.
using UnityEngine;

namespace Rewired
{
    /// <summary>
    /// Every map is category 0, layout 0, and lists its bindings in the order Left, Right, Up, Down,
    /// A, B, Pause (so button map 4 is the A key and 5 the B key). Keyboard layouts, by player id:
    /// 0 arrows + Z/X/Return; 1 W/A/S/D + F/G/Tab; 2 I/J/K/L + O/P/Backspace;
    /// 3 keypad 8/4/5/6 + Keypad0/KeypadPeriod/KeypadEnter; later ids get an empty keyboard map.
    /// A joystick uses its left stick halves and A/B/Start, then the d-pad as a second set of directions.
    /// </summary>
    internal static class DefaultMaps
    {
        private const int Horizontal = 0;
        private const int Vertical = 1;
        private const int AButton = 2;
        private const int BButton = 3;
        private const int PauseButton = 4;

        private static readonly KeyCode[][] KeyboardLayouts =
        {
            new[] { KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.Z, KeyCode.X, KeyCode.Return },
            new[] { KeyCode.A, KeyCode.D, KeyCode.W, KeyCode.S, KeyCode.F, KeyCode.G, KeyCode.Tab },
            new[] { KeyCode.J, KeyCode.L, KeyCode.I, KeyCode.K, KeyCode.O, KeyCode.P, KeyCode.Backspace },
            new[] { KeyCode.Keypad4, KeyCode.Keypad6, KeyCode.Keypad8, KeyCode.Keypad5, KeyCode.Keypad0, KeyCode.KeypadPeriod, KeyCode.KeypadEnter }
        };

        internal static KeyboardMap ForKeyboard(Keyboard keyboard, int playerId)
        {
            KeyboardMap map = new KeyboardMap(keyboard, 0, 0);
            if (playerId < 0 || playerId >= KeyboardLayouts.Length)
            {
                return map;
            }
            KeyCode[] keys = KeyboardLayouts[playerId];
            AddKey(map, keys[0], Horizontal, Pole.Negative);
            AddKey(map, keys[1], Horizontal, Pole.Positive);
            AddKey(map, keys[2], Vertical, Pole.Positive);
            AddKey(map, keys[3], Vertical, Pole.Negative);
            AddKey(map, keys[4], AButton, Pole.Positive);
            AddKey(map, keys[5], BButton, Pole.Positive);
            AddKey(map, keys[6], PauseButton, Pole.Positive);
            return map;
        }

        internal static JoystickMap ForJoystick(Joystick joystick)
        {
            JoystickMap map = new JoystickMap(joystick, 0, 0);
            AddJoystickElement(map, ControllerElementType.Axis, 0, AxisRange.Negative, Horizontal, Pole.Negative);
            AddJoystickElement(map, ControllerElementType.Axis, 0, AxisRange.Positive, Horizontal, Pole.Positive);
            AddJoystickElement(map, ControllerElementType.Axis, 1, AxisRange.Positive, Vertical, Pole.Positive);
            AddJoystickElement(map, ControllerElementType.Axis, 1, AxisRange.Negative, Vertical, Pole.Negative);
            AddJoystickElement(map, ControllerElementType.Button, 6, AxisRange.Full, AButton, Pole.Positive);
            AddJoystickElement(map, ControllerElementType.Button, 7, AxisRange.Full, BButton, Pole.Positive);
            AddJoystickElement(map, ControllerElementType.Button, 13, AxisRange.Full, PauseButton, Pole.Positive);
            AddJoystickElement(map, ControllerElementType.Button, 19, AxisRange.Full, Horizontal, Pole.Negative);
            AddJoystickElement(map, ControllerElementType.Button, 17, AxisRange.Full, Horizontal, Pole.Positive);
            AddJoystickElement(map, ControllerElementType.Button, 16, AxisRange.Full, Vertical, Pole.Positive);
            AddJoystickElement(map, ControllerElementType.Button, 18, AxisRange.Full, Vertical, Pole.Negative);
            return map;
        }

        private static void AddKey(KeyboardMap map, KeyCode key, int actionId, Pole pole)
        {
            map.ReplaceOrCreateElementMap(new ElementAssignment(ControllerType.Keyboard, ControllerElementType.Button, (int)key, AxisRange.Full, key, ModifierKeyFlags.None, actionId, pole, false));
        }

        private static void AddJoystickElement(JoystickMap map, ControllerElementType type, int elementId, AxisRange range, int actionId, Pole pole)
        {
            map.ReplaceOrCreateElementMap(new ElementAssignment(ControllerType.Joystick, type, elementId, range, KeyCode.None, ModifierKeyFlags.None, actionId, pole, false));
        }
    }
}
