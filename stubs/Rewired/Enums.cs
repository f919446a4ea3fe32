// Stand-in for Rewired's small enums (controller and element types, axis poles and ranges, modifier keys).
using System;

namespace Rewired
{
    public enum ControllerType
    {
        Keyboard = 0,
        Joystick = 2
    }

    public enum ControllerElementType
    {
        Axis = 0,
        Button = 1
    }

    public enum Pole
    {
        Positive = 0,
        Negative = 1
    }

    public enum AxisRange
    {
        Full = 0,
        Positive = 1,
        Negative = 2
    }

    [Flags]
    public enum ModifierKeyFlags
    {
        None = 0
    }
}
