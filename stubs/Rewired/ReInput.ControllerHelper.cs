// Stand-in for Rewired's ReInput.ControllerHelper: the connected keyboard and joysticks.
using System.Collections.Generic;

namespace Rewired
{
    public static partial class ReInput
    {
        public sealed class ControllerHelper
        {
            internal ControllerHelper()
            {
            }

            public Keyboard Keyboard
            {
                get { return keyboard; }
            }

            public IList<Joystick> Joysticks
            {
                get { return joysticks.AsReadOnly(); }
            }

            public int joystickCount
            {
                get { return joysticks.Count; }
            }

            /// <summary>The connected controller of this type and id, or null.</summary>
            public Controller GetController(ControllerType controllerType, int controllerId)
            {
                if (controllerType == ControllerType.Keyboard)
                {
                    return keyboard;
                }
                return joysticks.Find(j => j.id == controllerId);
            }

            /// <summary>Every connected controller of this type (an empty array if there is none).</summary>
            public Controller[] GetControllers(ControllerType controllerType)
            {
                if (controllerType == ControllerType.Keyboard)
                {
                    return new Controller[] { keyboard };
                }
                return joysticks.ConvertAll<Controller>(j => j).ToArray();
            }

            public bool IsJoystickAssignedToPlayer(int joystickId, int playerId)
            {
                Player player = players.GetPlayer(playerId);
                return player != null && player.controllers.ContainsController(ControllerType.Joystick, joystickId);
            }
        }
    }
}
