// Stand-in for Rewired's ControllerWithAxes: a controller that also has axes, with how long each has been active.
using System;

namespace Rewired
{
    public abstract class ControllerWithAxes : Controller
    {
        internal ControllerWithAxes(int id, string name, ControllerType type, Guid hardwareTypeGuid, Guid deviceInstanceGuid, ControllerElementIdentifier[] elements)
            : base(id, name, type, hardwareTypeGuid, deviceInstanceGuid, elements)
        {
        }

        /// <summary>Seconds the axis has been active (magnitude of 0.5 or more), 0 while it is not.</summary>
        public float GetAxisTimeActiveById(int elementIdentifierId)
        {
            return GetTimeInState(elementIdentifierId, true);
        }

        /// <summary>Seconds the axis has been inactive, 0 while it is active.</summary>
        public float GetAxisTimeInactiveById(int elementIdentifierId)
        {
            return GetTimeInState(elementIdentifierId, false);
        }
    }
}
