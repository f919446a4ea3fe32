using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ui.mainMenu
{
    /// <summary>
    /// Picks the number of turns. The endless entry ("∞") is offered only when CanDisplayEndless is
    /// set, and the play time for the highlighted count is shown beside it.
    /// </summary>
    public class SetupSubmenuDirectional_NumTurns : SetupSubmenuDirectional
    {
        public const string endless_c = "∞";

        [SerializeField, Tooltip("Shows the play time, in minutes, for the highlighted number of turns. Optional.")]
        private Text playTimeOutput;

        /// <summary>
        /// Every entry of the loaded list, endless included.
        /// </summary>
        private List<string> allContents;

        public bool CanDisplayEndless { get; set; }

        /// <summary>
        /// Minutes of play per turn, used for the play time shown.
        /// </summary>
        public float DisplayTimePerSelectionValue { get; set; }

        protected override void Display_Extra()
        {
            if (allContents == null)
            {
                allContents = new List<string>(contents.Contents);
            }

            List<string> shown = new List<string>(allContents);
            if (!CanDisplayEndless)
            {
                shown.Remove(endless_c);
            }
            contents.Contents = shown;
            textSelector.ReplaceContents(shown, Mathf.Clamp(contents.DefaultIndex, 0, shown.Count - 1));
        }

        protected override void OnDisplayChange(string selection)
        {
            base.OnDisplayChange(selection);

            if (playTimeOutput == null)
            {
                return;
            }

            int numTurns;
            if (int.TryParse(selection, out numTurns))
            {
                playTimeOutput.text = Mathf.RoundToInt(numTurns * DisplayTimePerSelectionValue).ToString();
            }
            else
            {
                playTimeOutput.text = endless_c;
            }
        }
    }
}
