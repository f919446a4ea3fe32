/*
 * Shows a submenu while this card is highlighted and, when the card is selected, hands input to a
 * second cursor inside that submenu. OnStart caches the submenu background and its color, greys
 * the background unless isUnselectable is set, and hides the container by scaling it to zero.
 * Highlight and unhighlight switch that scale between one and zero. Selecting restores the cached
 * color and, for a selectable submenu, disables the outer cursor and clones it onto
 * submenuInitial. When the clone cancels, OnSubmenuCancel re-enables the outer cursor, runs
 * DoOnSubmenuCancel and greys the background again.
 */
using core;
using shared;
using UnityEngine;
using UnityEngine.UI;
using Color = UnityEngine.Color;
using Object = UnityEngine.Object;
using Text = UnityEngine.UI.Text;

namespace ui
{
    public class SelectableSupermenu : SelectableColorCards
    {
        #region Members        
        [SerializeField, Tooltip("This is only displayed as long as this Selectable is highlighted. Should begin disabled.")]
        GameObject submenuContainer;
        Graphic submenuBG;
        /// <summary>
        /// Original background color, read in OnStart before any greying so OnSelect can restore
        /// it.
        /// </summary>
        Color submenuColor;
        [SerializeField, Tooltip("This will be highlighted on OnSelect.")]
        SelectableBase submenuInitial;
        [SerializeField]
        bool isUnselectable;
        #endregion
        #region Properties
        public SelectableBase SubmenuInitial { set { submenuInitial = value; } }
        public Callbacks.Void DoOnSubmenuCancel { private get; set; }
        #endregion
        #region Overrides
        public override void OnStart()
        {
            submenuBG = submenuContainer.GetComponentInChildren<Graphic>();
            submenuColor = submenuBG.color;
            if (!isUnselectable)
                submenuBG.color = Color.grey;
            // Zero scale hides the container without deactivating its GameObject.
            submenuContainer.transform.localScale = Vector3.zero;
        }

        public override void OnHighlightExtra(MenuCursor cursorOverThis)
        {
            submenuContainer.transform.localScale = Vector3.one;
        }

        public override void OnUnhighlightExtra(MenuCursor cursorOverThis)
        {
            submenuContainer.transform.localScale = Vector3.zero;
        }
        public override void OnSelect(MenuCursor cursorOverThis, params string[] additionalParams)
        {
            base.OnSelect(cursorOverThis, additionalParams);
            ToggleColors(true);
            submenuBG.color = submenuColor;
            cursorOverThis.gameObject.SetActive(true);

            if (!isUnselectable)
            {
                cursorOverThis.OnDisable();
                // The clone is parented under submenuInitial's transform, so it starts on the
                // submenu's first item.
                GameObject submenuCursorItem = ResourceLoader.Clone(cursorOverThis.gameObject, submenuInitial.transform);
                MenuCursor submenuCursor = submenuCursorItem.GetComponentInChildren<MenuCursor>();
                submenuCursorItem.GetComponent<Image>().enabled = true;

                // The cancel lambda captures the outer cursor so OnSubmenuCancel can hand control
                // back to it.
                submenuCursor.Initialize(cursorOverThis, null, submenuInitial, true, () => OnSubmenuCancel(cursorOverThis));
            }
        }
        #endregion
        #region Methods
        void OnSubmenuCancel(MenuCursor cursorOverThis)
        {
            if (!isUnselectable)
                cursorOverThis.OnEnable();
            
            if (DoOnSubmenuCancel != null)
                DoOnSubmenuCancel();

            submenuBG.color = Color.grey;
        }
        #endregion
    }
}
