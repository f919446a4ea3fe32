using System.Collections.Generic;
using core;
using player;

namespace ui.mainMenu
{
    /// <summary>
    /// Picks the board. Each entry of the loaded list is a board name (a file under
    /// Resources/Board/BoardStored), and the confirmed value is its index in BoardSelectOptions_s.
    /// </summary>
    public class SetupSubmenuDirectional_Board : SetupSubmenuDirectional
    {
        /// <summary>
        /// The board names in menu order, filled when the submenu is initialized.
        /// </summary>
        public static List<string> BoardSelectOptions_s = new List<string>();

        public override void Initialize(string settingYamlResourcesPath, Callbacks.VInt howToConfirmSetting, Callbacks.Void howToCancel, params PlayerProfile[] p1)
        {
            base.Initialize(settingYamlResourcesPath, howToConfirmSetting, howToCancel, p1);
            BoardSelectOptions_s = new List<string>(contents.Contents);
        }
    }
}
