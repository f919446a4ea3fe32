/*
 * Runs the pause menu. Initialize stores the controlling player and callbacks, fills in the name
 * label, sets up the reassign rows and joins them into a navigation grid, and registers OnUpdate.
 * After a short countdown, OnUpdate starts the main cursor. Its selection handler then resumes,
 * quits through a fade, restarts through a fade, or opens the reassign submenu. Player-type
 * choices from the rows are only stored in mostRecentReassignRequests, and ReassignUpdatedPlayers
 * applies them on resume, quit or restart. Controller swaps take effect at once.
 */
using core;
using player;
using time;
using UnityEngine;
using UnityEngine.UI;

namespace ui
{
	public class PauseScreenController : MonoBehaviour
	{
		[SerializeField]
		private GameObject backgroundObscuringGame;

		[SerializeField]
		private RectTransform reassignMenuContainer;

		[SerializeField]
		private MenuCursor mainMenuCursor;

		[SerializeField]
		private MenuCursor reassignMenuCursor;

		[SerializeField]
		private Text controllingPlayerName;

		// Who has the power to control this pause screen?
		private PlayerProfile controllingPlayer;

		[SerializeField]
		private SelectableBase resumeGame;

		[SerializeField]
		private SelectableBase reassignMenuOpen;

		[SerializeField]
		private SelectableBase quitToMenu;

		[SerializeField]
		private SelectableBase restartGame;

		[SerializeField]
		[Tooltip("In player order.")]
		private PauseScreenPlayerReassign[] pauseScreenPlayerReassigns;

		[SerializeField]
		[Tooltip("In player order.")]
		private PauseScreenControllerReassign[] pauseScreenControllerReassigns;

		[SerializeField]
		[Tooltip("If saving is disabled for some reason, make a note.")]
		private Text displayIfAutoSaveIsDisabled;

		[SerializeField]
		[Tooltip("For funsies, the cursor will be the hands of the controlling player, or Kiro and Dane if all players are AI.")]
		private RawImage[] handCursors;

		[SerializeField]
		[Tooltip("There might be points during gameplay where player reassignment is not allowed, so there should be some way to indicate that visually.")]
		private TextPlus reassignPlayerButtonText;

		/// <summary>
		/// Set during Initialize when the tutorial flag is nonzero; the reassign button then only
		/// re-enables the cursor instead of opening the submenu.
		/// </summary>
		private bool shouldIgnoreReassign;

		// These counteract the fact that the Main menu state will fire off Selected before we could initialize...
		private float deadTime = 0.3f;

		// Connects to a list of stuff used to reassign player input sources.
		private PlayerProfile.PlayerType[] mostRecentReassignRequests;

		// This'll be called when the pause screen is resumed, begins reassigning, or starts Quit.
		private Callbacks.Void howToUnpause;

		// This'll run exclusively when resuming.
		private Callbacks.Void onResume;

		/// <summary>
		/// True from Initialize until the main cursor has been started, so that start happens only
		/// once.
		/// </summary>
		private bool canUpdate;

		/// <summary>
		/// Called once with just the players whose type actually changed.
		/// </summary>
		public delegate void DoPlayerReassign(params PlayerProfile[] playersToUpdate);
		private DoPlayerReassign howToReassignPlayerInputs;

		// The information necessary to kick off an initialization call.
		public class InitializeData
		{
			public Callbacks.Bool shouldObscureGame;
			public DoPlayerReassign howToReassignPlayerInputs;
			public InitializeData(Callbacks.Bool shouldObscureGame, DoPlayerReassign howToReassignPlayerInputs)
			{
				this.shouldObscureGame = shouldObscureGame;
				this.howToReassignPlayerInputs = howToReassignPlayerInputs;
			}
		}
		
		/// <summary>
		/// Must run before anything else. The player rows, controller rows,
		/// mostRecentReassignRequests and CurrentPlayers are indexed in parallel by the player-row
		/// loop, so there must be at most 4 player rows and at least as many controller rows.
		/// </summary>
		public void Initialize(PlayerProfile controllingPlayer, InitializeData initializeData, Callbacks.Void howToUnpause)
		{
			this.controllingPlayer = controllingPlayer;
			backgroundObscuringGame.SetActive(initializeData.shouldObscureGame());
			this.howToUnpause = howToUnpause;
			howToReassignPlayerInputs = initializeData.howToReassignPlayerInputs;

			// An empty character name falls back to the literal "PlayerTitle".
			controllingPlayerName.text = !string.IsNullOrEmpty(controllingPlayer.CharacterName) ? controllingPlayer.CharacterName : "PlayerTitle";
			controllingPlayerName.color = controllingPlayer.GetPrimaryColorLighter();

			canUpdate = true;
			// OnDestroy removes this registration again.
			Game.Instance.Updater.RegisterForUpdateNoPause(OnUpdate);

			reassignMenuContainer.gameObject.SetActive(false);

			mostRecentReassignRequests = new PlayerProfile.PlayerType[4];
			var allSelectables = new System.Collections.Generic.List<SelectableBase>();
			for(int i = 0; i < pauseScreenPlayerReassigns.Length; ++i)
			{
				// Seeding with the live type means ReassignUpdatedPlayers later applies only real
				// differences.
				mostRecentReassignRequests[i] = Game.Instance.CurrentPlayers[i].inputSourceType;
				pauseScreenPlayerReassigns[i].Initialize(controllingPlayer, ReceivePlayerReassignRequest);
				pauseScreenControllerReassigns[i].Initialize(controllingPlayer, ReceiveControllerSwapRequest);
				allSelectables.Add(pauseScreenPlayerReassigns[i].selectablePlayerType);
			}

			for(int i = 0; i < pauseScreenControllerReassigns.Length; ++i)
			{
				allSelectables.Add(pauseScreenControllerReassigns[i].mySelectable);
			}
			// Player-type selectables come first, then controller selectables, and all are linked
			// as one grid for cursor movement.
			SelectableBase.NeighborSelectablesInGrid(allSelectables.ToArray(), Vector2.right, Vector2.up);

			displayIfAutoSaveIsDisabled.enabled = Game.Instance.Save.saveData.DidPreviousSaveFail;

			// Without a character name, the scene's own hand textures stay; both of the first two
			// hand images get the same texture.
			if(!string.IsNullOrEmpty(controllingPlayer.CharacterName))
			{
				string path = controllingPlayer.ResourcesPath + "/Icons/Hand" + controllingPlayer.CharacterName + "_point";
				handCursors[0].texture = shared.ResourceLoader.Get<Texture2D>(path, true);
				handCursors[1].texture = shared.ResourceLoader.Get<Texture2D>(path, true);
			}

			// The key is checked before indexing because the dictionary indexer throws on a
			// missing key. Any nonzero value locks reassignment.
			if(Game.Instance.Save.saveData.Flags.ContainsKey("IsInTutorial"))
			{
				if(Game.Instance.Save.saveData.Flags["IsInTutorial"] != 0d)
				{
					reassignPlayerButtonText.color = Color.grey;
					shouldIgnoreReassign = true;
				}
			}
		}

		public void OnDestroy()
		{
			Game.Instance.Updater.UnregisterForUpdateNoPause(OnUpdate);
		}

		public void OnUpdate(float dt)
		{
			if(!canUpdate)
			{
				return;
			}

			deadTime -= dt;
			if(deadTime < 0f)
			{
				// The main cursor begins on the resume button.
				mainMenuCursor.Initialize(controllingPlayer, OnSelection_Main, resumeGame);
				canUpdate = false;
			}
		}

		private void OnSelection_Main(MenuCursor cursor, SelectableBase selected)
		{
			// Do something, since this should only ever be active when the action CAN be taken.
			if(selected.Equals(resumeGame))
			{
				// The order is: unpause, apply buffered reassignments, run the optional resume
				// hook, then destroy this object, whose OnDestroy unregisters the update.
				howToUnpause();
				ReassignUpdatedPlayers();
				if(onResume != null)
				{
					onResume();
				}
				Destroy(gameObject);
			}
			else if(selected.Equals(quitToMenu))
			{
				// Reassignments are applied right away. The fade callback unpauses and loads the
				// freeplay scene when the board is minigame-only, otherwise the main menu. The
				// fade itself starts after 0.3 seconds through DoInRealtime.
				GameObject instance = shared.ResourceLoader.Instantiate("Shared/SceneTransitions/Fade", true);
				FadeController fade = instance.GetComponentOrThrow<FadeController>();
				ReassignUpdatedPlayers();

				fade.Initialize(delegate
				{
					howToUnpause();
					Game.Instance.SceneChanger.ReturnToSpecificScene(Game.Instance.Save.saveData.Board.IsInMinigameOnly() ? "Scenes/Board/MinigameFreeplay" : "Scenes/Board/MainMenu");
				}, null);

				StartCoroutine(shared.Coroutines.DoInRealtime(0.3f, delegate
				{
					fade.StartFade();
				}));
			}
			else if(selected.Equals(reassignMenuOpen))
			{
				if(!shouldIgnoreReassign)
				{
					reassignMenuContainer.gameObject.SetActive(true);
					// The submenu cursor starts from the main cursor on the first selectable in
					// the container, and cancelling hides the container.
					reassignMenuCursor.Initialize(mainMenuCursor, OnSelectPlayerReassignSelector, reassignMenuContainer.GetComponentInChildren<SelectableBase>(), true, OnCancel_Reassign);
					reassignMenuCursor.gameObject.SetActive(true);
				}
				else
				{
					// The button is locked, so the selecting cursor is simply reactivated, as the
					// row handlers do when they finish.
					cursor.gameObject.SetActive(true);
				}
			}
			else if(selected.Equals(restartGame))
			{
				// Same fade flow as quit, except that the callback reloads the current scene.
				GameObject instance = shared.ResourceLoader.Instantiate("Shared/SceneTransitions/Fade", true);
				FadeController fade = instance.GetComponentOrThrow<FadeController>();
				ReassignUpdatedPlayers();
				fade.Initialize(delegate
				{
					howToUnpause();
					Game.Instance.SceneChanger.RepeatCurrentScene();
				}, null);

				StartCoroutine(shared.Coroutines.DoInRealtime(0.3f, delegate
				{
					fade.StartFade();
				}));
			}
		}

		private void OnCancel_Reassign()
		{
			reassignMenuContainer.gameObject.SetActive(false);
		}

		private void OnSelectPlayerReassignSelector(MenuCursor cursor, SelectableBase selected)
		{
			// Do NOT change stuff. Only on start, which needs to control whether to go back to the original or not.
		}

		private void ReceivePlayerReassignRequest(int playerIndex, PlayerProfile.PlayerType targetType)
		{
			// Only records the choice; a later choice for the same index overwrites it, and
			// nothing changes until ReassignUpdatedPlayers.
			mostRecentReassignRequests[playerIndex] = targetType;
		}

		/// <summary>
		/// Compares each buffered type with the live one and re-sets the input source only for
		/// changed players, keeping the same source with the new type. For example, if only index 1
		/// went from Human to AI_Easy, the callback gets just that player. It runs once, then icons
		/// are rebuilt, a save is requested and a message is sent. With no changes, none of this
		/// happens.
		/// </summary>
		private void ReassignUpdatedPlayers()
		{
			var updatedPlayers = new System.Collections.Generic.List<PlayerProfile>();

			for(int i = 0; i < mostRecentReassignRequests.Length; ++i)
			{
				if(mostRecentReassignRequests[i] != Game.Instance.CurrentPlayers[i].inputSourceType)
				{
					Game.Instance.CurrentPlayers[i].SetInputSource(Game.Instance.CurrentPlayers[i].inputSource, mostRecentReassignRequests[i], true);
					updatedPlayers.Add(Game.Instance.CurrentPlayers[i]);
				}
			}

			if(updatedPlayers.Count > 0)
			{
				howToReassignPlayerInputs(updatedPlayers.ToArray());
				CompositeInputIconGenerator.Reinitialize();

				Game.Instance.Save.RequestSave();
				Game.Instance.Messenger.SendMessage("Players reassigned");
			}
		}

		// These fire when the menu items change would-be assignments.
		private void ReceiveControllerSwapRequest(int originPlayerIndex, int targetPlayerIndex)
		{
			// Unlike type changes, swaps apply immediately. Both rows are refreshed so their
			// labels show the new devices; if the two indices are equal, the same row refreshes
			// twice.
			PlayerProfile.SwapControllers(originPlayerIndex, targetPlayerIndex);

			pauseScreenControllerReassigns[originPlayerIndex].Refresh();
			pauseScreenControllerReassigns[targetPlayerIndex].Refresh();
		}
	}
}
