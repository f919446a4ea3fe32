/*
 * Runs a setup wizard that walks through a fixed sequence of setting submenus. It records each
 * confirmed selection index into a name-to-int dictionary and calls the completion callback once
 * nothing is left to assign. Three stacks track progress: unassignedSettings holds the remaining
 * names with the next one on top, appliedSettings holds consumed names, and
 * appliedSettingsSubmenus runs parallel to appliedSettings, holding either the shown submenu
 * object or null for a setting skipped because of the mode. A submenu's confirm callback pushes
 * onto the applied stacks and advances through StepSetup. Its cancel callback unwinds to the last
 * submenu actually shown, or fires the total-cancel callback when nothing has been applied.
 * Initialize must run before StepSetup.
 */
using core;
using player;
using shared;
using System.Collections.Generic;
using UnityEngine;

namespace ui.mainMenu
{
    public class SetupMenuController : MonoBehaviour
    {
        private OnComplete onComplete;
        private Callbacks.Void onTotalCancel;
        /// <summary>
        /// Receives the controller's own setupSettings dictionary, not a copy.
        /// </summary>
        public delegate void OnComplete(Dictionary<string, int> setupData);

        /// <summary>
        /// Every setting starts at 0. A skipped setting keeps its last stored value, which is 0 if
        /// it was never chosen.
        /// </summary>
        private Dictionary<string, int> setupSettings = new Dictionary<string, int>();
        /// <summary>
        /// The top of this stack is the next setting StepSetup will show.
        /// </summary>
        private Stack<string> unassignedSettings = new Stack<string>();
        private Stack<string> appliedSettings = new Stack<string>();

        // Store the display objects for each setting, to destroy them in case of cancel.
        private Stack<GameObject> appliedSettingsSubmenus = new Stack<GameObject>();

        // We build this so we don't need extra array index logic when indices are skipped.
        private Dictionary<string, ISetupSubmenu> submenusByName = new Dictionary<string, ISetupSubmenu>();

        /// <summary>
        /// IMPORTANT: Note that the order of these lists determines the menu order, and thus should be persistent unless
        /// you intend to make a behavioral change. Think about adding something to the end, or acknowledge the behavioral change.
        /// </summary>
        public void Initialize(OnComplete onComplete, Callbacks.Void onTotalCancel, PlayerProfile menuController)
        {
            this.onComplete = onComplete;
            this.onTotalCancel = onTotalCancel;

            // Each name both selects the prefab "Board/Setup/<name>Submenu" and becomes a key in
            // setupSettings.
            List<string> allSettings = new List<string>()
            {
                "Mode",
                "Players",
                "Characters",
                "BoardSelect",
                "NumTurns",
                "Ready"
            };

            for (int i = 0; i < allSettings.Count; i++)
            {
                InitializeSubmenu(allSettings[i], menuController);
                // Dictionary.Add throws on a repeated name, so each name in the list must be
                // unique.
                setupSettings.Add(allSettings[i], 0);
            }

            // A Stack built from a list pushes the items in order, leaving the last one on top.
            // Reversing first puts "Mode" on top.
            allSettings.Reverse();
            unassignedSettings = new Stack<string>(allSettings);
        }

        private void InitializeSubmenu(string settingName, PlayerProfile menuController)
        {
            // Every submenu is created up front, parented under this controller. StepSetup only
            // decides which one to show.
            GameObject submenuObject = ResourceLoader.Instantiate("Board/Setup/" + settingName + "Submenu", false, transform, false);
            ISetupSubmenu submenu = submenuObject.GetComponentInChildren<ISetupSubmenu>();
            // The closure captures this submenu's object and name, so DoSelection knows which
            // entry to record.
            Callbacks.VInt howToConfirm = (int i) => DoSelection(submenuObject, i, settingName);
            Callbacks.Void howToCancel = () =>
            {
                if (appliedSettings.Count > 0)
                {
                    // Pops the null entries of skipped settings back onto unassignedSettings, so
                    // cancel lands on the last submenu that was shown. For example, in mode 1 with
                    // applied = Mode, Players, Characters, BoardSelect(null), a cancel returns
                    // BoardSelect and then Characters to the unassigned stack and calls Deselect
                    // on Characters.
                    while (appliedSettingsSubmenus.Peek() == null)
                    {
                        appliedSettingsSubmenus.Pop();
                        unassignedSettings.Push(appliedSettings.Pop());
                    }

                    unassignedSettings.Push(appliedSettings.Pop());
                    GameObject previous = appliedSettingsSubmenus.Pop();
                    // StepSetup is not called here. The earlier submenu, still on screen, takes
                    // input again through Deselect.
                    previous.GetComponentInChildren<ISetupSubmenu>().Deselect();
                }
                else
                {
                    this.onTotalCancel();
                }
            };
            // The Characters submenu gets the shared directory, because it builds its own resource
            // paths under it. The others get their own resource path.
            submenu.Initialize(settingName.Equals("Characters") ? "Board/Setup" : ("Board/Setup/" + settingName),
                               howToConfirm, howToCancel, menuController);
            submenusByName.Add(settingName, submenu);
        }

        public void StepSetup()
        {
            if (unassignedSettings.Count == 0)
            {
                EndSetup();
                return;
            }

            ISetupSubmenu submenu;

            string settingName = unassignedSettings.Peek();
            // Falls back to 0 if "Mode" is missing.
            int mode = setupSettings.ContainsKey("Mode") ? setupSettings["Mode"] : 0;
            // In mode 2, NumTurns is skipped. In any mode above 0, BoardSelect is skipped. A
            // skipped name is recorded with a null submenu so the cancel callback can step back
            // over it. Recursion then moves on to the next name.
            if ((settingName.Equals("NumTurns") && mode == 2) ||
                (settingName.Equals("BoardSelect") && mode > 0))
            {
                unassignedSettings.Pop();
                appliedSettingsSubmenus.Push(null);
                appliedSettings.Push(settingName);
                StepSetup();
                return;
            }

            submenu = submenusByName[settingName];
            // A name without a submenu is dropped without being recorded as applied, so cancelling
            // never returns to it.
            if (submenu == null)
            {
                core.Logger.Warning(string.Format("Setting {0} didn't have a submenu object. Skipping...", settingName));
                unassignedSettings.Pop();
                StepSetup();
                return;
            }

            // Endless turns are offered only when mode is above 0. The per-selection display time
            // is 4 in mode 0 and 2.5 otherwise.
            if (submenu is SetupSubmenuDirectional_NumTurns)
            {
                (submenu as SetupSubmenuDirectional_NumTurns).CanDisplayEndless = mode > 0;
                (submenu as SetupSubmenuDirectional_NumTurns).DisplayTimePerSelectionValue = mode == 0 ? 4 : 2.5f;
            }

            // The Players entry holds a selection index, so index n means n+1 players. For
            // example, an index of 1 passes GetRange(0, 2), the first two current profiles. A
            // negative index passes an empty array.
            if (submenu is SetupSubmenuCharacters)
            {
                (submenu as SetupSubmenuCharacters).Display(setupSettings["Players"] >= 0 ? (Game.Instance.CurrentPlayers as List<PlayerProfile>).GetRange(0, setupSettings["Players"] + 1).ToArray() : new PlayerProfile[0]);
            }
            else
            {
                submenu.Display();
            }
        }

        /// <summary>
        /// The applied stacks are pushed before the unassigned stack is popped, keeping the two
        /// sides in step. StepSetup then shows the next submenu, or ends the setup.
        /// </summary>
        private void DoSelection(GameObject submenuObject, int selectionIndex, string settingName)
        {
            appliedSettingsSubmenus.Push(submenuObject);
            setupSettings[settingName] = selectionIndex;
            appliedSettings.Push(settingName);
            unassignedSettings.Pop();
            StepSetup();
        }

        private void EndSetup()
        {
            // Passes the live settings dictionary to the caller.
            onComplete(setupSettings);
        }
    }
}
