// Stand-in for Rewired's Player.ControllerHelper: the controllers a player owns.
using System.Collections.Generic;

namespace Rewired
{
    public sealed partial class Player
    {
        /// <summary>
        /// The keyboard can serve every player at once (each with its own keyboard map) and is read
        /// while hasKeyboard is set; a joystick brings its default map along when it is added and
        /// takes its maps away when it is removed.
        /// </summary>
        public sealed partial class ControllerHelper
        {
            private readonly Player player;
            private readonly List<Joystick> joysticks = new List<Joystick>();

            internal ControllerHelper(Player player)
            {
                this.player = player;
                maps = new MapHelper(player);
                hasKeyboard = true;
            }

            public MapHelper maps { get; private set; }

            public bool hasKeyboard { get; set; }

            public Keyboard Keyboard
            {
                get { return ReInput.controllers.Keyboard; }
            }

            public IList<Joystick> Joysticks
            {
                get { return joysticks.AsReadOnly(); }
            }

            public int joystickCount
            {
                get { return joysticks.Count; }
            }

            /// <summary>Adding the keyboard sets hasKeyboard.</summary>
            public void AddController(Controller controller, bool removeFromOtherPlayers)
            {
                if (controller == null)
                {
                    return;
                }
                if (controller is Keyboard)
                {
                    hasKeyboard = true;
                    return;
                }
                Joystick joystick = (Joystick)controller;
                if (removeFromOtherPlayers)
                {
                    foreach (Player other in ReInput.players.Players)
                    {
                        if (other != player)
                        {
                            other.controllers.RemoveController(joystick);
                        }
                    }
                }
                if (!joysticks.Contains(joystick))
                {
                    joysticks.Add(joystick);
                    maps.Put(DefaultMaps.ForJoystick(joystick));
                }
            }

            /// <summary>Removing the keyboard clears hasKeyboard (its maps stay).</summary>
            public void RemoveController(Controller controller)
            {
                if (controller is Keyboard)
                {
                    hasKeyboard = false;
                    return;
                }
                if (joysticks.Remove(controller as Joystick))
                {
                    maps.RemoveAllFor(controller);
                }
            }

            public bool ContainsController(Controller controller)
            {
                return controller != null && ContainsController(controller.type, controller.id);
            }

            public bool ContainsController(ControllerType controllerType, int controllerId)
            {
                if (controllerType == ControllerType.Keyboard)
                {
                    return hasKeyboard;
                }
                return joysticks.Exists(j => j.id == controllerId);
            }
        }
    }
}
