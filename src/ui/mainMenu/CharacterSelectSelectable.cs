/*
 * One character tile on the selection screen. Initialize loads the character's model and voice and
 * makes the tile selectable. A cursor that highlights the tile fills in its player's info panel.
 * Selecting locks the tile to one cursor: a human player gets a B-button command that can undo the
 * pick, while an AI pick goes through a difficulty submenu. OnDeselect undoes the lock unless the
 * deselect callback refuses, and each change to the lock redraws the panels of the other cursors
 * still over the tile.
 */
using System.Collections.Generic;
using UnityEngine;

using audio;
using core.command;
using dlc;
using player;
using shared;

namespace ui.mainMenu {
	public class CharacterSelectSelectable : SelectableBase {
		public delegate void OnCharacterSelect(int playerIndex, int characterIndex, player.PlayerProfile.PlayerType playerType);

		[SerializeField]
		private Transform characterModelContainer;
		private GameObject characterModel;
		private Animator characterAnimator;
		private CharacterSelectInfo[] playerUiRegions;
		private List<MenuCursor> cursorsOverThis = new List<MenuCursor>();

		[SerializeField]
		private AudioPlayer sfxVoiceSelect;

		[SerializeField][Tooltip("Its GameObject will be en/disabled to set state.")]
		private ParticleSystem selectParticles;

		private string characterName;
		private string characterResourcePath;
		private Color characterColor;
		private Color characterColorSwap;
		private int characterIndex;
		private bool canBeSelected;

		/// <summary>
		/// The colour actually shown, either the normal or the palette-swap colour; characterColor
		/// and characterColorSwap keep both.
		/// </summary>
		private Color CharacterColor {
			get;
			set;
		}

		private MenuCursor menuCursorThatSelected;

		private core.command.ICommand deselectCommand;
		private OnCharacterSelect onCharacterSelected;
		/// <summary>
		/// Returns false to refuse a deselection, and OnDeselect then leaves everything unchanged.
		/// </summary>
		private core.Callbacks.BoolT<int> onCharacterDeselected;

		private string setupResourcesDirectory;
		#region LOGIC METHODS

		public void Initialize(CharacterSelectInfo[] playerUiRegions, CharacterDataLoader.CharacterData characterData, OnCharacterSelect onCharacterSelected, core.Callbacks.BoolT<int> onCharacterDeselected, string setupResourcesDirectory) {
			this.playerUiRegions = playerUiRegions;
			characterResourcePath = characterData.ResourcesPath;
			deselectCommand = new ExecuteCommandPausable(delegate () { OnDeselect(); });
			this.onCharacterSelected = onCharacterSelected;
			this.onCharacterDeselected = onCharacterDeselected;
			this.setupResourcesDirectory = setupResourcesDirectory;
			
			characterName = characterData.Name;
			characterColor = characterData.PrimaryColorHex.GetFromHex();
			characterColorSwap = characterData.PrimaryColorSwapHex.GetFromHex();
			CharacterColor = characterColor;
			characterIndex = characterData.CharacterIndex;

			RefreshCharacterModel();

			sfxVoiceSelect.AudioEventPath = "event:/Voice/" + characterName;
			sfxVoiceSelect.Initialize();

			canBeSelected = true;
		}

		/// <summary>
		/// Replaces any existing model, then picks the shown colour again from the palette-swap
		/// state, so calling it again applies a changed swap.
		/// </summary>
		public void RefreshCharacterModel() {
			if(characterModel != null) {
				characterAnimator = null;
				Destroy(characterModel);
			}

			characterModel = ResourceLoader.Instantiate(characterResourcePath + "/ModelObject", true, characterModelContainer);
			characterModel.GetComponentInChildren<Projector>().enabled = false;
			characterAnimator = characterModel.GetComponentInChildrenOrThrow<Animator>();
			characterAnimator.GetComponentInChildren<player.PlayerFaceAnimator>().Initialize();

			if(CheatCodesManager.Instance != null) {
				CharacterColor = CheatCodesManager.Instance.IsPaletteSwapActiveFor(characterName) ? characterColorSwap : characterColor;
			}

			var main = selectParticles.main;
			main.startColor = CharacterColor;
		}

		public override void OnHighlight(MenuCursor cursorOverThis) {
			// First remove all destroyed cursors
			for(int i = cursorsOverThis.Count - 1; i >= 0; i--) {
				// Destroyed cursors compare equal to null in Unity, so they are pruned here; going
				// backwards keeps the indices valid while removing.
				if(cursorsOverThis[i] == null) {
					cursorsOverThis.RemoveAt(i);
				}
			}
			// A taken tile shows an empty name and black to the player hovering over it.
			playerUiRegions[cursorOverThis.TargetPlayerIndex].DisplayCharacter(canBeSelected ? characterName : string.Empty, canBeSelected ? CharacterColor : Color.black);
			if(!cursorsOverThis.Contains(cursorOverThis)) {
				cursorsOverThis.Add(cursorOverThis);
			}
		}

		public override void OnUnhighlight(MenuCursor cursorOverThis) {
			cursorsOverThis.Remove(cursorOverThis);
		}

		public override void OnSelect(MenuCursor cursorOverThis, params string[] additionalParams) {
			if(!canBeSelected) {
				// A taken tile ignores the press and only re-activates the cursor's GameObject.
				cursorOverThis.gameObject.SetActive(true);
			}
			else {
				cursorOverThis.OnDisable();
				menuCursorThatSelected = cursorOverThis;
				characterAnimator.SetTrigger("IsVictorious");

				sfxVoiceSelect.SetParameter("Voice Index", 0f);
				sfxVoiceSelect.Play();

				canBeSelected = false;
				// Automatically setting this really simplifies tutorial logic
				if(additionalParams.Length == 0 || !additionalParams[0].Equals("AI")) {
					// Reached when no parameter is given or the first one is not "AI"; this is the
					// human pick.
					var playerReference = core.Game.Instance.CurrentPlayers[cursorOverThis.playerIndex];
					// ShouldExecuteOnlyTop is set before deselectCommand is added to the player's
					// B-button list, and OnDeselect and OnDestroy remove it again.
					playerReference.OnBButtonHit.ShouldExecuteOnlyTop = true;
					playerReference.OnBButtonHit.Add(deselectCommand);
					onCharacterSelected(cursorOverThis.playerIndex, characterIndex, PlayerProfile.PlayerType.Human);
				}
				else {
					var aiDifficultySelectorObject = ResourceLoader.Instantiate(this.setupResourcesDirectory + "/AIDifficultySubmenu", false, transform);
					var aiSelectorComp = aiDifficultySelectorObject.GetComponentInChildrenOrThrow<SetupSubmenuDirectional>();
					// Choosing a difficulty completes the selection through OnAISelect, and
					// cancelling the submenu undoes it through OnDeselect; both destroy the
					// submenu.
					aiSelectorComp.Initialize(this.setupResourcesDirectory + "/AIDifficulty", (int i) => { OnAISelect(i); Destroy(aiDifficultySelectorObject); }, () => { Destroy(aiDifficultySelectorObject); OnDeselect(); }, new PlayerProfile[] { core.Game.Instance.CurrentPlayers[cursorOverThis.playerIndex] });
					aiSelectorComp.Display();
				}

				// Redraws the panels of the other hovering cursors so they show the tile as taken.
				for(int i = 0; i < cursorsOverThis.Count; i++) {
					if(cursorsOverThis[i].Equals(menuCursorThatSelected)) {
						continue;
					}

					if(cursorsOverThis[i] != null) {
						OnHighlight(cursorsOverThis[i]);
					}
				}
			}
		}

		public void OnDeselect() {
			if(canBeSelected) {
				return;
			}
			// The callback can refuse; the tile then stays taken and the B-button command stays
			// registered.
			if(!onCharacterDeselected(menuCursorThatSelected.TargetPlayerIndex)) {
				return;
			}

			var playerReference = core.Game.Instance.CurrentPlayers[menuCursorThatSelected.playerIndex];
			playerReference.OnBButtonHit.Remove(deselectCommand);
			menuCursorThatSelected.OnEnable();// This is safer than just deleting the selected cursor, which isn't guaranteed to only be used here
			menuCursorThatSelected.gameObject.SetActive(true);
			menuCursorThatSelected = null;
			characterAnimator.SetTrigger("IsDefeatedMinor");
			characterAnimator.ResetTrigger("IsVictorious");

			sfxVoiceSelect.SetParameter("Voice Index", 5f);
			sfxVoiceSelect.Play();

			canBeSelected = true;
			// Redraws the panel of every hovering cursor now that the tile is free.
			for(int i = 0; i < cursorsOverThis.Count; i++) {
				if(cursorsOverThis[i].Equals(menuCursorThatSelected)) {
					continue;
				}

				OnHighlight(cursorsOverThis[i]);
			}
		}

		private void OnAISelect(int selection) {
			var playerReference = core.Game.Instance.CurrentPlayers[menuCursorThatSelected.playerIndex];
			playerReference.OnBButtonHit.Add(deselectCommand);
			// Submenu index 0 maps to AI_Easy, 1 to AI_Medium, and anything else to AI_Hard.
			onCharacterSelected(menuCursorThatSelected.TargetPlayerIndex, characterIndex, (PlayerProfile.PlayerType)((selection == 0) ? PlayerProfile.PlayerType.AI_Easy : ((selection == 1) ? PlayerProfile.PlayerType.AI_Medium : PlayerProfile.PlayerType.AI_Hard)));
		}

		/// <summary>
		/// Removes the B-button command if the tile is destroyed while taken, so the player's list
		/// keeps no command for a destroyed tile.
		/// </summary>
		public void OnDestroy() {
			if(menuCursorThatSelected != null) {
				var playerReference = core.Game.Instance.CurrentPlayers[menuCursorThatSelected.playerIndex];
				playerReference.OnBButtonHit.Remove(deselectCommand);
			}
		}

		#endregion
	}
}
