// Stand-in for Rewired's ControllerMap: the element maps binding one controller's elements to actions.
using System;
using System.Collections.Generic;

namespace Rewired
{
    /// <summary>
    /// A player reads an action from the enabled maps of its controllers. A copy (see KeyboardMap
    /// and JoystickMap) keeps the element map ids of its source, so an edit found by id in the copy
    /// changes the copy only.
    /// </summary>
    public abstract class ControllerMap
    {
        private static int nextMapId;
        private static int nextElementMapId;

        private readonly List<ActionElementMap> elementMaps = new List<ActionElementMap>();

        internal ControllerMap(Controller controller, int categoryId, int layoutId)
        {
            id = nextMapId++;
            this.controller = controller;
            this.categoryId = categoryId;
            this.layoutId = layoutId;
            enabled = true;
        }

        internal ControllerMap(ControllerMap source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            id = nextMapId++;
            controller = source.controller;
            categoryId = source.categoryId;
            layoutId = source.layoutId;
            enabled = source.enabled;
            for (int i = 0; i < source.elementMaps.Count; ++i)
            {
                elementMaps.Add(new ActionElementMap(this, source.elementMaps[i]));
            }
        }

        public int id { get; private set; }

        public int categoryId { get; private set; }

        public int layoutId { get; private set; }

        /// <summary>A disabled map gives its actions nothing.</summary>
        public bool enabled { get; set; }

        public Controller controller { get; internal set; }

        public ControllerType controllerType
        {
            get { return controller.type; }
        }

        public int controllerId
        {
            get { return controller.id; }
        }

        /// <summary>The hardware type of the controller (its hardwareTypeGuid).</summary>
        public Guid hardwareGuid
        {
            get { return controller.hardwareTypeGuid; }
        }

        public IList<ActionElementMap> AllMaps
        {
            get { return elementMaps.AsReadOnly(); }
        }

        /// <summary>The index-th element map bound to a button, or null.</summary>
        public ActionElementMap GetButtonMap(int index)
        {
            int count = 0;
            for (int i = 0; i < elementMaps.Count; ++i)
            {
                if (elementMaps[i].elementType == ControllerElementType.Button && count++ == index)
                {
                    return elementMaps[i];
                }
            }
            return null;
        }

        public ActionElementMap GetFirstElementMapMatch(Predicate<ActionElementMap> predicate)
        {
            return elementMaps.Find(predicate);
        }

        /// <summary>
        /// Rebinds the element map whose id is assignment.elementMapId, or adds a new one when the map
        /// has none with that id. False if the assignment is for another kind of controller or an
        /// action that does not exist.
        /// </summary>
        public bool ReplaceOrCreateElementMap(ElementAssignment assignment)
        {
            if (assignment.type != controllerType || InputAction.Find(assignment.actionId) == null)
            {
                return false;
            }
            ActionElementMap existing = assignment.elementMapId >= 0 ? elementMaps.Find(aem => aem.id == assignment.elementMapId) : null;
            if (existing != null)
            {
                existing.Assign(assignment);
            }
            else
            {
                elementMaps.Add(new ActionElementMap(this, nextElementMapId++, assignment));
            }
            return true;
        }

        public void ClearElementMaps()
        {
            elementMaps.Clear();
        }
    }
}
