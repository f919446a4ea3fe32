// Stand-in for Rewired's Player.ControllerHelper.MapHelper: the controller maps a player holds, and searches in them.
using System.Collections.Generic;
using System.Linq;

namespace Rewired
{
    public sealed partial class Player
    {
        public sealed partial class ControllerHelper
        {
            /// <summary>
            /// Holds the keyboard map(s) whether or not hasKeyboard is set, and the maps of the
            /// player's joysticks. Searches look at joystick maps first, then keyboard maps.
            /// </summary>
            public sealed class MapHelper
            {
                private readonly Player player;
                private readonly List<ControllerMap> held = new List<ControllerMap>();

                internal MapHelper(Player player)
                {
                    this.player = player;
                    held.Add(DefaultMaps.ForKeyboard(ReInput.controllers.Keyboard, player.id));
                }

                public ControllerMap GetFirstMapInCategory(Controller controller, int categoryId)
                {
                    return held.Find(map => map.controller == controller && map.categoryId == categoryId);
                }

                public ControllerMap GetFirstMapInCategory(ControllerType controllerType, int controllerId, int categoryId)
                {
                    return held.Find(map => map.controllerType == controllerType && map.controllerId == controllerId && map.categoryId == categoryId);
                }

                public ActionElementMap GetFirstElementMapWithAction(string actionName, bool skipDisabledMaps)
                {
                    List<ActionElementMap> results = new List<ActionElementMap>();
                    GetElementMapsWithAction(actionName, skipDisabledMaps, results);
                    return results.Count > 0 ? results[0] : null;
                }

                /// <summary>Clears results, fills it with every element map bound to the action, and gives their count.</summary>
                public int GetElementMapsWithAction(string actionName, bool skipDisabledMaps, List<ActionElementMap> results)
                {
                    results.Clear();
                    InputAction action = InputAction.Find(actionName);
                    if (action == null)
                    {
                        return 0;
                    }
                    foreach (ControllerMap map in Ordered())
                    {
                        if (!skipDisabledMaps || map.enabled)
                        {
                            results.AddRange(map.AllMaps.Where(aem => aem.actionId == action.id));
                        }
                    }
                    return results.Count;
                }

                /// <summary>
                /// Clears results, fills it with every element map bound to the same element of the
                /// same controller as elementTarget (for an axis, to an overlapping half), and gives
                /// their count.
                /// </summary>
                public int GetElementMapsWithElementTarget(ActionElementMap elementTarget, bool skipDisabledMaps, List<ActionElementMap> results)
                {
                    results.Clear();
                    foreach (ControllerMap map in Ordered())
                    {
                        if (!skipDisabledMaps || map.enabled)
                        {
                            results.AddRange(map.AllMaps.Where(aem => aem.HasSameTarget(elementTarget)));
                        }
                    }
                    return results.Count;
                }

                /// <summary>Replaces the player's maps of this controller type with the defaults.</summary>
                public void LoadDefaultMaps(ControllerType controllerType)
                {
                    held.RemoveAll(map => map.controllerType == controllerType);
                    if (controllerType == ControllerType.Keyboard)
                    {
                        held.Add(DefaultMaps.ForKeyboard(ReInput.controllers.Keyboard, player.id));
                        return;
                    }
                    foreach (Joystick joystick in player.controllers.Joysticks)
                    {
                        held.Add(DefaultMaps.ForJoystick(joystick));
                    }
                }

                /// <summary>
                /// Gives the map to this controller and holds it in place of the player's map with the
                /// same controller, category and layout. The controller must be the keyboard or one
                /// of the player's joysticks, and of the map's kind.
                /// </summary>
                public void AddMap(Controller controller, ControllerMap map)
                {
                    bool kindMatches = controller != null && map != null
                        && (controller is Keyboard ? map is KeyboardMap : map is JoystickMap);
                    if (!kindMatches || (controller is Joystick && !player.controllers.ContainsController(controller)))
                    {
                        UnityEngine.Debug.LogError("Rewired: the map cannot be added for this controller.");
                        return;
                    }
                    map.controller = controller;
                    Put(map);
                }

                internal void Put(ControllerMap map)
                {
                    held.RemoveAll(old => old.controller == map.controller && old.categoryId == map.categoryId && old.layoutId == map.layoutId);
                    held.Add(map);
                }

                internal void RemoveAllFor(Controller controller)
                {
                    held.RemoveAll(map => map.controller == controller);
                }

                internal IEnumerable<ControllerMap> Ordered()
                {
                    return held.OrderBy(map => map.controllerType == ControllerType.Joystick ? 0 : 1).ToList();
                }
            }
        }
    }
}
