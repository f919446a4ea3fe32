/*
 * Lets one or more player cursors move over a fixed list of selectables and reports the chosen
 * entry's index together with the player's index. Initialize must run before AddCursor. It parents
 * the elements under this menu, spaces them if a spacer is set, and links neighbors along the
 * given direction. Disabled entries keep their index but are not reported.
 */
using minigame;
using player;
using shared;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ui {

    /// <summary>
    /// A menu which has a bunch of selectables associated with simple int values, which presumably
    /// tie into some underlying logic. This is used to decouple UI implementation from data logic
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class IntegerMenu : MonoBehaviour {

        public delegate void ReceiveIntegerSelections(int selection, int playerIndex);
        private ReceiveIntegerSelections onSelection;

        [SerializeField]
        [Tooltip("The MenuCursor used for navigating this menu. Cloned for use by one or more players.")]
        private MenuCursor menuCursorBase = null;

        [SerializeField]
        [Tooltip("Spaces the contents of the menu. Optional.")]
        private ui.evenSpacer.EvenSpacerBase evenSpacer = null;

        public List<SelectableBase> selectables { get; private set; }

        public void Initialize(ReceiveIntegerSelections onSelection, SelectableBase[] selectables, Vector2 positiveInputDirection) {
            if(selectables.Length == 0) {
                throw new ArgumentException("Expected at least one selectable to be provided to IntegerMenu.");
            }

            this.selectables = new List<SelectableBase>( selectables );

            for(int i = 0; i < selectables.Length; ++i) {
                // Passing false keeps each element's local position rather than its world
                // position.
                selectables[i].transform.SetParent(base.transform, false);
            }
            if(evenSpacer != null) {
                evenSpacer.SpaceNestedObjects();
            }
            SelectableBase.NeighborSelectablesInSequence( selectables, positiveInputDirection );
            this.onSelection = onSelection;
        }

        public MenuCursor AddCursor(PlayerProfile controllingPlayer, int initialEntryIndex, params string[] additionalParams) {
            // The template is cloned and then activated, so the template itself can stay inactive.
            MenuCursor createdCursor = ResourceLoader.Clone(menuCursorBase.gameObject, base.transform).GetComponent<MenuCursor>();
            createdCursor.gameObject.SetActive(true);
            // initialEntryIndex must be within the list. Cancel is off and pause is on. The
            // cursor's Initialize reparents it onto that entry, so SetAsLastSibling orders it
            // among that entry's children.
            createdCursor.Initialize(controllingPlayer, DoSelection, selectables[initialEntryIndex], false, () => {}, true, additionalParams);
            createdCursor.transform.SetAsLastSibling();
            return createdCursor;
        }

        /// <summary>
        /// The cursor deactivates itself before calling this, which removes its input. For a
        /// disabled entry it is reactivated, which registers its input again so the player can keep
        /// choosing.
        /// </summary>
        private void DoSelection(MenuCursor selectingCursor, SelectableBase selectedElement) {
            if(selectedElement.enabled) {
                int theIndex = selectables.IndexOf(selectedElement);
                onSelection(theIndex, selectingCursor.playerIndex);
            }
            else {
                selectingCursor.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// The entry stays in the list, so every entry keeps the index passed to onSelection.
        /// </summary>
        public void DisableSelectable(int index) {
            if(selectables.Count <= index) {
                core.Logger.Warning("Can't disable selectable index " + index + ", as there are only " + selectables.Count + " present.");
                return;
            }

            selectables[index].enabled = false;
        }
    }
}
