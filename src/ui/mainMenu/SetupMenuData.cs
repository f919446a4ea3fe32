using System.Collections.Generic;

namespace ui.mainMenu
{
    /// <summary>
    /// Holds data useful for configuring the menu from YAML.
    /// </summary>
    [System.Serializable]
    public class SetupMenuData
    {
        /// <summary>
        /// Both setters are private, so these values are only ever filled in by deserialization.
        /// </summary>
        public string SubmenuResourcesDirectory { get; private set; }
        public Dictionary<string, int> Settings { get; private set; }
    }
}
