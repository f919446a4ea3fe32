// Stand-in for Rewired's ActionElementMap: one binding of a controller element to an action, inside a controller map.
using System;
using UnityEngine;

namespace Rewired
{
    /// <summary>
    /// An element bound to one half of an axis (AxisRange Positive/Negative), or a button, drives
    /// the action towards its axisContribution pole; a full axis drives it directly.
    /// </summary>
    public sealed class ActionElementMap
    {
        private bool invert;

        internal ActionElementMap(ControllerMap controllerMap, int id, ElementAssignment assignment)
        {
            this.controllerMap = controllerMap;
            this.id = id;
            Assign(assignment);
        }

        internal ActionElementMap(ControllerMap controllerMap, ActionElementMap source)
        {
            this.controllerMap = controllerMap;
            id = source.id;
            actionId = source.actionId;
            elementType = source.elementType;
            elementIdentifierId = source.elementIdentifierId;
            axisRange = source.axisRange;
            axisContribution = source.axisContribution;
            keyCode = source.keyCode;
            invert = source.invert;
        }

        public int id { get; private set; }

        public ControllerMap controllerMap { get; private set; }

        public int actionId { get; private set; }

        public ControllerElementType elementType { get; private set; }

        public int elementIdentifierId { get; private set; }

        public AxisRange axisRange { get; private set; }

        public Pole axisContribution { get; private set; }

        /// <summary>The key, in a keyboard map; KeyCode.None otherwise.</summary>
        public KeyCode keyCode { get; private set; }

        /// <summary>
        /// The action's name, or for an axis action bound by a button or half an axis, the name of
        /// the pole it drives ("Left", "Right", "Up", "Down").
        /// </summary>
        public string actionDescriptiveName
        {
            get
            {
                InputAction action = InputAction.Find(actionId);
                if (action == null)
                {
                    return string.Empty;
                }
                if (!action.isAxis || (elementType == ControllerElementType.Axis && axisRange == AxisRange.Full))
                {
                    return action.descriptiveName;
                }
                return axisContribution == Pole.Positive ? action.positiveDescriptiveName : action.negativeDescriptiveName;
            }
        }

        /// <summary>The element's name ("Z", "Left Arrow", "A", "Left Stick Left"...).</summary>
        public string elementIdentifierName
        {
            get
            {
                ControllerElementIdentifier element = controllerMap.controller.GetElement(elementIdentifierId);
                return element != null ? element.GetName(axisRange) : string.Empty;
            }
        }

        internal void Assign(ElementAssignment assignment)
        {
            actionId = assignment.actionId;
            axisContribution = assignment.axisContribution;
            invert = assignment.invert;
            if (controllerMap.controllerType == ControllerType.Keyboard)
            {
                elementType = ControllerElementType.Button;
                elementIdentifierId = assignment.keyboardKey != KeyCode.None ? (int)assignment.keyboardKey : assignment.elementIdentifierId;
                keyCode = (KeyCode)elementIdentifierId;
                axisRange = AxisRange.Full;
            }
            else
            {
                elementType = assignment.elementType;
                elementIdentifierId = assignment.elementIdentifierId;
                keyCode = KeyCode.None;
                axisRange = elementType == ControllerElementType.Button ? AxisRange.Full : assignment.axisRange;
            }
        }

        /// <summary>What this binding gives its action, at the latest sample or the one before.</summary>
        internal float GetValue(bool previous)
        {
            float raw = controllerMap.controller.GetValue(elementIdentifierId, previous);
            float part = elementType == ControllerElementType.Button || axisRange == AxisRange.Full ? raw
                : axisRange == AxisRange.Positive ? Math.Max(raw, 0f)
                : Math.Max(-raw, 0f);
            float value = axisContribution == Pole.Negative ? -part : part;
            return invert ? -value : value;
        }

        /// <summary>Whether this binding holds a button action down.</summary>
        internal bool IsActive(bool previous)
        {
            return Controller.IsActive(GetValue(previous));
        }

        /// <summary>Same controller, same element, and overlapping halves for an axis.</summary>
        internal bool HasSameTarget(ActionElementMap other)
        {
            if (controllerMap.controllerType != other.controllerMap.controllerType
                || controllerMap.controllerId != other.controllerMap.controllerId
                || elementIdentifierId != other.elementIdentifierId)
            {
                return false;
            }
            return elementType == ControllerElementType.Button || axisRange == AxisRange.Full
                || other.axisRange == AxisRange.Full || axisRange == other.axisRange;
        }
    }
}
