/*
 * Each select flips isSelected and shows enableWhileSelected only while the flag is true, so two
 * selects return it to its first state.
 */
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace ui
{
    // A SelectableBase that toggles a state on or off when selected.
    public class SelectableToggle : SelectableBase
    {
        #region Members
        [SerializeField]
        Outline enableWhileSelected;

        bool isSelected;
        #endregion
        #region Properties
        public bool IsSelected { get { return isSelected; } }
        #endregion
        #region Overrides
        /// <summary>
        /// Highlight feedback is suppressed entirely; only the outline reflects state.
        /// </summary>
        public override void OnHighlight(MenuCursor cursorOverThis) { }
        public override void OnUnhighlight(MenuCursor cursorOverThis) { }

        public override void OnSelect(MenuCursor cursorOverThis, params string[] additionalParams)
        {
            isSelected = !isSelected;
            enableWhileSelected.enabled = isSelected;
        }
        #endregion
    }
}
