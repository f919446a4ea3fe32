/*
 * Runs the Settings menu: Initialize wires each player's remap submenu, loads saved mappings, sets
 * up the sound and display tabs, and links the tabs left to right, adding a cheats tab only if its
 * asset bundle loads. Activate, called after Initialize, fills the minigame tab, spawns a fresh
 * cursor on the input tab and refreshes the conflict message. Cancelling destroys that cursor,
 * calls the stored cancel callback and saves the mappings.
 */
using core;
using dlc;
using player;
using shared;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace ui.mainMenu {
	/// <summary>
	/// Controller for the Settings submenu in the main game.
	/// </summary>
	public class OptionsMenuController : MonoBehaviour {
		[SerializeField]
		private SelectableSupermenu inputSubmenuTab					= null;
		[SerializeField]
		private SelectableSupermenu minigameSubmenuTab				= null;
		[SerializeField]
		private SelectableSupermenu soundSubmenuTab					= null;
		[SerializeField]
		private SelectableSupermenu creditsSubmenuTab				= null;
		[SerializeField]
		private SelectableSupermenu displaySubmenuTab				= null;

		[SerializeField][Tooltip("If additional submenus are loaded in dynamically, they should be placed here.")]
		private RectTransform additionalSubmenuContainer			= null;

		[SerializeField]
		private MenuCursor menuCursorBase							= null;
		/// <summary>
		/// A clone made by each Activate and destroyed in OnCancel.
		/// </summary>
		private MenuCursor myCursor									= null;
		
		[SerializeField]
		private OptionsMenuRemappingController[] remapSubmenusByPlayer = null;

		private Callbacks.Void onCancel;

		[SerializeField][Tooltip("Global messages (e.g. \"A conflict exists!\") for remapping will appear here.")]
		private Text remappingGlobalOutput							= null;
		
		public void Initialize(Callbacks.Void onTotalCancel) {
			onCancel = onTotalCancel;

			for (int i = 0; i < remapSubmenusByPlayer.Length; i++) {
				// Each submenu gets its player index and the whole array, so conflicts can be
				// checked across players; any remap re-runs OnAnyRemap.
				remapSubmenusByPlayer[i].Initialize(i, remapSubmenusByPlayer, () => OnAnyRemap());
			}

			// Runs only after every submenu is initialized.
			OptionsMenuRemappingController.TryLoadingSavedMappings(remapSubmenusByPlayer);

			OptionsMenuSoundController soundController = soundSubmenuTab.gameObject.GetComponentInImmediateParentOrThrow<OptionsMenuSoundController>();
			soundController.Initialize();

			OptionsMenuMinigameController minigameController = minigameSubmenuTab.gameObject.GetComponentInImmediateParentOrThrow<OptionsMenuMinigameController>();

			OptionsMenuDisplayController displayController = displaySubmenuTab.gameObject.GetComponentInImmediateParentOrThrow<OptionsMenuDisplayController>();
			// The display tab gets the minigame controller so a language change can repopulate the
			// minigame list.
			displayController.Initialize(minigameController);
			
			// Tab neighbors are linked only inside this callback, so tab navigation waits for the
			// load result; a null asset gives the five fixed tabs.
			CheatCodesManager.Instance.TryLoadAssetBundleAsync<GameObject>("CheatCodes/cheatcodes", "CheatCodesOptionsSubmenu", (go) => {
				if (go != null) {
					GameObject submenuObj = ResourceLoader.Clone(go, additionalSubmenuContainer);
					OptionsMenuCheatController cheatsController = submenuObj.GetComponentOrThrow<OptionsMenuCheatController>();
					
					SelectableBase.NeighborSelectablesInSequence(new SelectableBase[] {
						displaySubmenuTab, soundSubmenuTab, inputSubmenuTab, minigameSubmenuTab, creditsSubmenuTab, cheatsController.GetComponentInChildren<SelectableBase>()
					}, Vector2.right);
					
					cheatsController.Initialize();
				} else {
					SelectableBase.NeighborSelectablesInSequence(new SelectableBase[] {
						displaySubmenuTab, soundSubmenuTab, inputSubmenuTab, minigameSubmenuTab, creditsSubmenuTab
					}, Vector2.right);
				}
			});
		}

		public void Activate() {
			OptionsMenuMinigameController minigameController = minigameSubmenuTab.gameObject.GetComponentInImmediateParentOrThrow<OptionsMenuMinigameController>();
			minigameController.Populate();
			
			GameObject cursorHolder = ResourceLoader.Clone(menuCursorBase.gameObject, inputSubmenuTab.transform);
			cursorHolder.SetActive(true);
			myCursor = cursorHolder.GetComponentInChildren<MenuCursor>();
			myCursor.Initialize(core.Game.Instance.MenuPlayer, (m,s) => m.OnDisable(), inputSubmenuTab, true, OnCancel);

			OnAnyRemap();
		}
		
		private void OnCancel() {
			Destroy(myCursor.gameObject);
			onCancel();

			// Mappings are saved after the outer callback runs, on every cancel.
			OptionsMenuRemappingController.TrySavingMappings(remapSubmenusByPlayer);
		}
		
		private void OnAnyRemap(string baseMsg = "") {
			bool showWarning = false;
			for (int i = 0; i < remapSubmenusByPlayer.Length; i++) {
				// The check is called before the OR so every submenu is checked even after a
				// conflict is found.
				showWarning = remapSubmenusByPlayer[i].CheckForConflicts() || showWarning;
			}

			// The key is appended after a space, so an empty baseMsg still yields "
			// Options_RemapConflict".
			remappingGlobalOutput.text = showWarning ? baseMsg + " Options_RemapConflict" : baseMsg;
		}
	}
}
