// Stand-in for Rewired's Player: reads actions from the enabled maps of the controllers it owns.
using System;
using System.Collections.Generic;

namespace Rewired
{
    /// <summary>
    /// An action reads the player's joysticks, and the keyboard while controllers.hasKeyboard is
    /// set. GetAxis adds the strongest positive and the strongest negative binding (so Left and
    /// Right held together give 0); a button action is down while any of its bindings is active.
    /// Down/Up compare this frame's sample with the previous one.
    /// </summary>
    public sealed partial class Player
    {
        internal Player(int id)
        {
            this.id = id;
            controllers = new ControllerHelper(this);
        }

        public int id { get; private set; }

        public ControllerHelper controllers { get; private set; }

        public bool GetButtonDown(string actionName)
        {
            return IsPressed(actionName, false) && !IsPressed(actionName, true);
        }

        public bool GetButtonUp(string actionName)
        {
            return !IsPressed(actionName, false) && IsPressed(actionName, true);
        }

        public float GetAxis(string actionName)
        {
            float strongestPositive = 0f;
            float strongestNegative = 0f;
            foreach (ActionElementMap aem in ReadBindings(actionName))
            {
                float value = aem.GetValue(false);
                strongestPositive = Math.Max(strongestPositive, value);
                strongestNegative = Math.Min(strongestNegative, value);
            }
            return strongestPositive + strongestNegative;
        }

        private bool IsPressed(string actionName, bool previous)
        {
            foreach (ActionElementMap aem in ReadBindings(actionName))
            {
                if (aem.IsActive(previous))
                {
                    return true;
                }
            }
            return false;
        }

        private IEnumerable<ActionElementMap> ReadBindings(string actionName)
        {
            ReInput.EnsureCurrent();
            InputAction action = InputAction.Find(actionName);
            List<ActionElementMap> bindings = new List<ActionElementMap>();
            if (action == null)
            {
                return bindings;
            }
            foreach (ControllerMap map in controllers.maps.Ordered())
            {
                if (!map.enabled || (map.controllerType == ControllerType.Keyboard && !controllers.hasKeyboard))
                {
                    continue;
                }
                IList<ActionElementMap> all = map.AllMaps;
                for (int i = 0; i < all.Count; ++i)
                {
                    if (all[i].actionId == action.id)
                    {
                        bindings.Add(all[i]);
                    }
                }
            }
            return bindings;
        }
    }
}
