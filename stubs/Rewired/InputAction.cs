// Stand-in for Rewired's input actions: the game's fixed action set (ids 0-4), as its input setup defines them.
using System.Collections.Generic;

namespace Rewired
{
    /// <summary>
    /// One action of the game's input setup. Axis actions name their two poles ("Left"/"Right"),
    /// which is the descriptive name an element map bound to one pole reports.
    /// </summary>
    internal sealed class InputAction
    {
        internal static readonly IList<InputAction> All = new List<InputAction>
        {
            new InputAction(0, "Horizontal", true, "Right", "Left"),
            new InputAction(1, "Vertical", true, "Up", "Down"),
            new InputAction(2, "A Button", false, null, null),
            new InputAction(3, "B Button", false, null, null),
            new InputAction(4, "Pause Button", false, null, null)
        }.AsReadOnly();

        internal readonly int id;
        internal readonly string name;
        internal readonly bool isAxis;
        internal readonly string positiveDescriptiveName;
        internal readonly string negativeDescriptiveName;

        private InputAction(int id, string name, bool isAxis, string positiveDescriptiveName, string negativeDescriptiveName)
        {
            this.id = id;
            this.name = name;
            this.isAxis = isAxis;
            this.positiveDescriptiveName = positiveDescriptiveName;
            this.negativeDescriptiveName = negativeDescriptiveName;
        }

        internal string descriptiveName
        {
            get { return name; }
        }

        internal static InputAction Find(int id)
        {
            for (int i = 0; i < All.Count; ++i)
            {
                if (All[i].id == id)
                {
                    return All[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Logs an error and gives null for a name the input setup does not define, as Rewired does.
        /// </summary>
        internal static InputAction Find(string name)
        {
            for (int i = 0; i < All.Count; ++i)
            {
                if (All[i].name == name)
                {
                    return All[i];
                }
            }
            UnityEngine.Debug.LogError("Rewired: no action named \"" + name + "\" exists.");
            return null;
        }
    }
}
