// Stand-in for Rewired's ControllerPollingInfo: one element found active by a controller poll.
using UnityEngine;

namespace Rewired
{
    public struct ControllerPollingInfo
    {
        internal ControllerPollingInfo(Controller controller, ControllerElementIdentifier element, float value)
            : this()
        {
            success = true;
            this.controller = controller;
            elementType = element.elementType;
            elementIdentifierId = element.id;
            keyboardKey = controller.type == ControllerType.Keyboard ? (KeyCode)element.id : KeyCode.None;
            axisPole = value < 0f ? Pole.Negative : Pole.Positive;
        }

        public bool success { get; private set; }

        public Controller controller { get; private set; }

        public int controllerId
        {
            get { return controller != null ? controller.id : -1; }
        }

        public ControllerType controllerType
        {
            get { return controller != null ? controller.type : ControllerType.Keyboard; }
        }

        public ControllerElementType elementType { get; private set; }

        public int elementIdentifierId { get; private set; }

        /// <summary>The key, for a keyboard; KeyCode.None otherwise.</summary>
        public KeyCode keyboardKey { get; private set; }

        /// <summary>The side an axis was pushed to (Positive for a button).</summary>
        public Pole axisPole { get; private set; }
    }
}
