/*
 * Shared base for post-minigame menus. Initialize stores the players and callback, starts the blur
 * intro chain, and picks the controlling human whose hand icon becomes the cursor texture.
 * Subclasses register this object with the intro alerter; Alert unsubscribes and calls EnableMenu,
 * which either decides automatically or attaches a cursor to the results menu. Every path ends in
 * MakeDecision, which casts the integer choice to the next scene state and invokes the stored
 * callback.
 */
using System.Collections.Generic;
using player;
using UnityEngine;
using UnityEngine.UI;

namespace ui
{
	public abstract class PostMinigame_MenuController : Post_MenuController, core.IObserver
	{
		[SerializeField, Tooltip("These are expected to be inside an immediate parent container.")]
		protected TextPlus[] playerDraftOutputs;

		protected IList<PlayerProfile> currentPlayerProfiles;
		private core.Callbacks.VoidT<minigame.MinigameController.NextSceneState> onDecisionMade;


		[SerializeField, Tooltip("The menu which allows player input starts off-screen and needs to animate in before selection can occur.")]
		protected Animator resultsMenuIntroAnimator;
		[SerializeField]
		protected shared.AnimatorAlerter resultsMenuIntroEndAlerter;
		[SerializeField]
		protected IntegerMenu resultsMenu;
		[SerializeField]
		protected SelectableBase[] resultsMenuOptions;


		private PlayerProfile controllingPlayer;
		[SerializeField, Tooltip("For funsies, the cursor will be the hands of the controlling player, or Rowan and Tavi if all players are AI.")]
		private RawImage[] handCursors;


		public virtual void Initialize(
			IList<int> rankings,
			IList<PlayerProfile> currentPlayerProfiles,
			core.Callbacks.VoidT<minigame.MinigameController.NextSceneState> onDecisionMade
		) {
			this.SetBlur();

			this.currentPlayerProfiles = currentPlayerProfiles;
			this.onDecisionMade = onDecisionMade;

			this.controllingPlayer = null;
			// Walking from the last player down and overwriting on each human leaves the
			// lowest-indexed human as the controller; it stays null if no player is human.
			for(var p = core.Game.Instance.CurrentPlayers.Count - 1; p >= 0; p--) {
				if(core.Game.Instance.CurrentPlayers[p].inputSourceType != PlayerProfile.PlayerType.Human)
					continue;
				this.controllingPlayer = core.Game.Instance.CurrentPlayers[p];
			}

			// Without a controller or a character name the cursors keep their inspector textures.
			if(this.controllingPlayer != null && !string.IsNullOrEmpty(this.controllingPlayer.CharacterName)) {
				var path = this.controllingPlayer.ResourcesPath + "/Icons/Hand" + this.controllingPlayer.CharacterName + "_point";
				for(var c = 0; c < this.handCursors.Length; c++) {
					this.handCursors[c].texture = shared.ResourceLoader.Get<Texture2D>(path);
				}
			}
		}

		public void Alert(core.IObservable alerter, string args)
		{
			// Unsubscribing first keeps a later alert from the same alerter from enabling the menu
			// a second time.
			this.resultsMenuIntroEndAlerter.RemoveObserver(this);
			this.EnableMenu();
		}

		protected virtual void EnableMenu()
		{
			var isAnyoneHuman = false;
			for(var p = core.Game.Instance.CurrentPlayers.Count - 1; p >= 0; p--) {
				if(core.Game.Instance.CurrentPlayers[p].inputSourceType != PlayerProfile.PlayerType.Human)
					continue;
				isAnyoneHuman = true;
			}
			// With only AI players nobody can choose, so decision 1 is made at once.
			if(false == isAnyoneHuman) {
				this.MakeDecision(1, 0);
				return;
			}

			// A missing controller, or one whose input type is not human at this point, forces
			// decision 2.
			if(null == this.controllingPlayer || PlayerProfile.PlayerType.Human != this.controllingPlayer.inputSourceType) {
				this.MakeDecision(2, 0);
				return;
			}
			// Picks come back through MakeDecision; Vector2.down links the options so pressing
			// down moves to the next one, and the cursor starts on the second option when there is
			// more than one.
			this.resultsMenu.Initialize(new IntegerMenu.ReceiveIntegerSelections(MakeDecision), this.resultsMenuOptions, Vector2.down);
			this.resultsMenu.AddCursor(this.controllingPlayer, resultsMenuOptions.Length > 1 ? 1 : 0);
		}

		protected virtual void MakeDecision(int decision, int unused)
		{
			this.onDecisionMade((minigame.MinigameController.NextSceneState)decision);
		}
	}
}
