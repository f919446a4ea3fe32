// Stand-in for Rewired's Joystick: a generic gamepad whose button and axis values the host sets.
using System;

namespace Rewired
{
    /// <summary>
    /// Element identifier ids: axes 0 Left Stick X, 1 Left Stick Y (positive is up), 2 Right Stick X,
    /// 3 Right Stick Y, 4 Left Trigger, 5 Right Trigger; buttons 6 A, 7 B, 8 X, 9 Y, 10 Left Shoulder,
    /// 11 Right Shoulder, 12 Back, 13 Start, 14 Left Stick Button, 15 Right Stick Button,
    /// 16 D-Pad Up, 17 D-Pad Right, 18 D-Pad Down, 19 D-Pad Left. Joysticks come and go through
    /// HostInput.AddJoystick.
    /// </summary>
    public sealed class Joystick : ControllerWithAxes
    {
        internal static readonly Guid GamepadTypeGuid = new Guid("6e5d3a40-0001-4000-8000-67616d657061");

        private static readonly ControllerElementIdentifier[] Elements =
        {
            new ControllerElementIdentifier(0, "Left Stick X", ControllerElementType.Axis, "Left Stick Right", "Left Stick Left"),
            new ControllerElementIdentifier(1, "Left Stick Y", ControllerElementType.Axis, "Left Stick Up", "Left Stick Down"),
            new ControllerElementIdentifier(2, "Right Stick X", ControllerElementType.Axis, "Right Stick Right", "Right Stick Left"),
            new ControllerElementIdentifier(3, "Right Stick Y", ControllerElementType.Axis, "Right Stick Up", "Right Stick Down"),
            new ControllerElementIdentifier(4, "Left Trigger", ControllerElementType.Axis),
            new ControllerElementIdentifier(5, "Right Trigger", ControllerElementType.Axis),
            new ControllerElementIdentifier(6, "A", ControllerElementType.Button),
            new ControllerElementIdentifier(7, "B", ControllerElementType.Button),
            new ControllerElementIdentifier(8, "X", ControllerElementType.Button),
            new ControllerElementIdentifier(9, "Y", ControllerElementType.Button),
            new ControllerElementIdentifier(10, "Left Shoulder", ControllerElementType.Button),
            new ControllerElementIdentifier(11, "Right Shoulder", ControllerElementType.Button),
            new ControllerElementIdentifier(12, "Back", ControllerElementType.Button),
            new ControllerElementIdentifier(13, "Start", ControllerElementType.Button),
            new ControllerElementIdentifier(14, "Left Stick Button", ControllerElementType.Button),
            new ControllerElementIdentifier(15, "Right Stick Button", ControllerElementType.Button),
            new ControllerElementIdentifier(16, "D-Pad Up", ControllerElementType.Button),
            new ControllerElementIdentifier(17, "D-Pad Right", ControllerElementType.Button),
            new ControllerElementIdentifier(18, "D-Pad Down", ControllerElementType.Button),
            new ControllerElementIdentifier(19, "D-Pad Left", ControllerElementType.Button)
        };

        // Per element: the latest value the host set, the one before it, and the first frame that sees the latest.
        private readonly float[] hostValues = new float[Elements.Length];
        private readonly float[] hostValuesBefore = new float[Elements.Length];
        private readonly int[] hostChangeFrames = new int[Elements.Length];

        internal Joystick(int id, string name, Guid deviceInstanceGuid)
            : base(id, name, ControllerType.Joystick, GamepadTypeGuid, deviceInstanceGuid, Elements)
        {
        }

        /// <summary>Host only (not Rewired's): holds a button down or lets it go, from the next engine frame on.</summary>
        public void SetButton(int elementIdentifierId, bool isDown)
        {
            Set(IndexOf(elementIdentifierId, ControllerElementType.Button), isDown ? 1f : 0f);
        }

        /// <summary>Host only (not Rewired's): sets an axis, clamped to [-1, 1] (triggers to [0, 1]), from the next engine frame on.</summary>
        public void SetAxis(int elementIdentifierId, float value)
        {
            int index = IndexOf(elementIdentifierId, ControllerElementType.Axis);
            float min = index == 4 || index == 5 ? 0f : -1f;
            Set(index, Math.Max(min, Math.Min(1f, value)));
        }

        internal override float ReadElement(ControllerElementIdentifier element, bool previousFrame)
        {
            int frame = UnityEngine.Time.frameCount - (previousFrame ? 1 : 0);
            return frame >= hostChangeFrames[element.id] ? hostValues[element.id] : hostValuesBefore[element.id];
        }

        private void Set(int index, float value)
        {
            int nextFrame = UnityEngine.Time.frameCount + 1;
            if (hostChangeFrames[index] < nextFrame)
            {
                hostValuesBefore[index] = hostValues[index];
            }
            hostValues[index] = value;
            hostChangeFrames[index] = nextFrame;
        }

        private static int IndexOf(int elementIdentifierId, ControllerElementType type)
        {
            if (elementIdentifierId < 0 || elementIdentifierId >= Elements.Length || Elements[elementIdentifierId].elementType != type)
            {
                throw new ArgumentOutOfRangeException("elementIdentifierId", elementIdentifierId, "The gamepad has no " + type + " with this id.");
            }
            return elementIdentifierId;
        }
    }
}
