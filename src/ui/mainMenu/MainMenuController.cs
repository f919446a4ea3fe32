/*
 * Runs the main menu scene. On entry it wires up the setup and options submenus, starts the logo
 * animation and the background monsters, and greys out the continue entry when no game is in
 * progress. Animation events arrive through Alert: when the logo animation ends, Alert enables the
 * menu animator, and when that animation ends, it builds the selectable menu. Selections move or
 * rotate the camera toward the setup or options submenus, and their cancel callbacks move it back
 * and restore the cursor. Starting or continuing a game goes through FadeToSceneChange, whose fade
 * callback runs ActuallyFinishSetup to write board and player data before the scene changes.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Collections;
using core.command;


namespace ui.mainMenu
{	
	/**
	 * Main Menu
	 */
	public class MainMenuController : shared.SceneEntryPoint, core.IObserver
	{
		[SerializeField] private SetupMenuController setupMenuController = null;
		[SerializeField] private OptionsMenuController optionsMenuController = null;
		
		[SerializeField] private Camera mainCamera = null;
		/// <summary>
		/// Camera position captured in OnSceneEnter; OnPlayCancelled lerps back to it.
		/// </summary>
		private Vector3 mainCameraInitialPos;

		[SerializeField] private Animator logoAnimator = null;
		[SerializeField] private shared.AnimatorAlerter logoAnimatorAlerter = null;
		[SerializeField] private shared.AnimatorAlerter menuAnimatorAlerter = null;
		[SerializeField, Tooltip("A single audio player that includes all of the characters shouting the game name.")] private audio.AudioPlayer playerTitleVoiceClips = null;
		[SerializeField] private audio.AudioPlayer musTitleTheme = null;

		[SerializeField] private IntegerMenu mainMenu = null;
		[SerializeField] private Animator mainMenuAnimator = null;
		[SerializeField] private List<SelectableBase> mainMenuSelectables = null;
		[SerializeField, Tooltip("If a saved game doesn't exist, this button will be greyed out. Should have a CanvasGroup.")]
		private SelectableBase continueGameButton = null;

		[SerializeField] private MenuBGMonsterSpawner menuBGMonsterSpawner = null;
		[SerializeField] private CanvasGroup menuBGMonsterSpawnerGroup = null;

		[SerializeField, Tooltip("When the player has unlocked the extra minigames, this prompt will appear to inform them.")] 
		private MainMenuUnlockPrompt minigameUnlockPrompt = null;

		/// <summary>
		/// Null until OnSetupComplete stores it; ActuallyFinishSetup treats null as a continue and
		/// only reloads players.
		/// </summary>
		private Dictionary<string, int> setupData;
		/// <summary>
		/// Scene that the fade callback loads; it is set by FadeToSceneChange(string) or, for
		/// minigame sequences, inside ActuallyFinishSetup just before it is read.
		/// </summary>
		private string pendingTargetSceneResourcePath;

		/**
		 * What happens each time this scene is entered.
		 */
		public override void OnSceneEnter()
		{
			core.Game.Instance.OnMainMenuEnter();

			base.OnSceneEnter();

			// Setup reports back through OnSetupComplete or OnPlayCancelled, options through
			// OnOptionsCancelled.
			setupMenuController.Initialize(OnSetupComplete, OnPlayCancelled, core.Game.Instance.MenuPlayer);
			optionsMenuController.Initialize(OnOptionsCancelled);
			
			mainCameraInitialPos = mainCamera.transform.position;
			logoAnimator.SetTrigger(core.Random.Bool() ? "Bounce" : "64");
			// Both alerters feed Alert; the menu animator stays disabled until the logo reports
			// that its animation ended.
			logoAnimatorAlerter.AddObserver(this);
			menuAnimatorAlerter.AddObserver(this);
			mainMenuAnimator.enabled = false;

			menuBGMonsterSpawner.BeginSpawning();

			if (core.Game.Instance.Save.saveData.IsGameInProgress() == false)
			{
				// Removing the entry keeps it out of the array later passed to
				// mainMenu.Initialize, which is why OnMenuInput shifts indices only when a game is
				// in progress.
				mainMenuSelectables.Remove(continueGameButton);

				continueGameButton.GetComponent<CanvasGroup>().alpha = 0.3f;
			}

			core.Game.Instance.Save.SetFlag("IsInTutorial", 0);

			if (MainMenuUnlockPrompt.ShouldDisplayPrompt(core.Game.Instance.Save))
			{
				minigameUnlockPrompt.gameObject.SetActive(true);
				minigameUnlockPrompt.Initialize(core.Game.Instance.MenuPlayer);
			}
		}

		public void OnDestroy()
		{
            // While the application is quitting, the observer removal and palette updates below
            // are skipped.
            if(core.Game.Instance.IsApplicationQuitting)
            {
                return;
            }

			logoAnimatorAlerter.RemoveObserver(this);

			// Reapplies each current player's palette swap state from the cheat manager, when one
			// exists.
			if (dlc.CheatCodesManager.Instance != null)
			{
				foreach (player.PlayerProfile playerProfile in core.Game.Instance.CurrentPlayers)
				{
					playerProfile.SetPaletteSwapColors( dlc.CheatCodesManager.Instance.IsPaletteSwapActiveFor(playerProfile.CharacterName) );
				}
			}
		}

		public void Alert(core.IObservable observee, string additionalInfo)
		{
			if (observee.Equals(logoAnimatorAlerter) && additionalInfo.Equals("Animation ended"))
			{
				mainMenuAnimator.enabled = true;
			}
			else if (observee.Equals(menuAnimatorAlerter) && additionalInfo.Equals("Animation ended"))
			{
				mainMenu.Initialize(OnMenuInput, mainMenuSelectables.ToArray(), Vector2.down);
				ReactivateMenu();
			}
			else if (observee.Equals(logoAnimatorAlerter) && additionalInfo.Equals("Play title voices"))
			{
				playerTitleVoiceClips.Play();
				musTitleTheme.Play();

				// After 0.6 s the scrolling image's material alpha starts rising from 0 toward
				// 0.75 with smooth-step easing, while the monster group's canvas fade waits a
				// further 0.5 s in the sequence.
				StartCoroutine( shared.Coroutines.DoIn(0.6f, () =>
				{
					this.StartCoroutineSequence(
						shared.Coroutines.DoIn(0.5f, () => { }),
						shared.Coroutines.LerpCanvasAlpha(menuBGMonsterSpawnerGroup, 1, false, 0.8f)
						);
					Material scrollingMat = menuBGMonsterSpawnerGroup.GetComponentInChildren<Image>().material;

					StartCoroutine( shared.Coroutines.LerpArbitrary((float f) =>
					{
						scrollingMat.color = new Color(scrollingMat.color.r, scrollingMat.color.g, scrollingMat.color.b, f);
					}, 0, 0.75f, false, 0.8f, shared.CoroutineLerps.SmoothStep) );
				} ) );
			}
		}

		/**
		 * Handles menu input.
		 */
		private void OnMenuInput(int selection, int unused)
		{
			// Indices shift when the continue entry is present: with a game in progress, raw 0
			// becomes -1 (Continue), 1 Play, 2 Options; without one, 0 is Play and 1 Options. Any
			// other value quits, e.g. raw 3 with a game in progress or raw 2 without.
			bool isContinueGameAvailable = core.Game.Instance.Save.saveData.IsGameInProgress();
			if (isContinueGameAvailable)
			{
				selection--;
			}

			if (selection == -1)
			{
				OnContinueSelected();
			}
			else if (selection == 0)
			{
				OnPlaySelected();
			}
			else if (selection == 1)
			{
				OnOptionsSelected();
			}
			else
			{
				Application.Quit();
			}
		}

		/**
		 * What happens when "Play" is selected.
		 */
		private void OnPlaySelected()
		{
			// Keeps only the camera's y, moving x and z to 0 over 1.2 s, then hands control to the
			// setup menu.
			StartCoroutine( shared.Coroutines.LerpPosition(
				mainCamera.transform, mainCamera.transform.position.MultiplyBy(0, 1, 0), true, 1.2f, false, shared.CoroutineLerps.SmoothStep,
				setupMenuController.StepSetup
			) );
		}

		/**
		 * What happens when play menu is cancelled.
		 */
		private void OnPlayCancelled()
		{
			// Returns to the position captured on scene entry, then restores the menu cursor.
			StartCoroutine( shared.Coroutines.LerpPosition(
				mainCamera.transform, mainCameraInitialPos, true, 0.8f, false, shared.CoroutineLerps.SmoothStep,
				ReactivateMenu
			) );
		}

		/**
		 * What happens when "Options" is selected.
		 */
		private void OnOptionsSelected()
		{
			// Turns 180 degrees about world up relative to the current rotation;
			// OnOptionsCancelled undoes this with -180, so the two must stay paired.
			StartCoroutine( shared.Coroutines.LerpRotation(
				mainCamera.transform, mainCamera.transform.rotation * Quaternion.AngleAxis(180, Vector3.up), false, 1.2f, false, shared.CoroutineLerps.SmoothStep,
				optionsMenuController.Activate
			) );
		}

		/**
		 * What happens when options menu is cancelled.
		 */
		private void OnOptionsCancelled()
		{
			StartCoroutine( shared.Coroutines.LerpRotation(
				mainCamera.transform, mainCamera.transform.rotation * Quaternion.AngleAxis(-180, Vector3.up), false, 1.2f, false, shared.CoroutineLerps.SmoothStep,
				ReactivateMenu
			) );
		}

		/**
		 * What happens when the continue selection is made.
		 */
		private void OnContinueSelected()
		{
			// A board inside a minigame sequence resumes at the next minigame scene, otherwise the
			// board scene loads; setupData stays unset, so ActuallyFinishSetup only reloads
			// players.
			if (core.Game.Instance.Save.saveData.GetDefaultBoard().IsInMinigameSequence())
			{
				FadeToSceneChange( minigame.common.MinigameSequenceRunner.GetNextMinigameScenePath(true) );
			}
			else
			{
				FadeToSceneChange("Scenes/Board/TicketToMetroBoard");
				board.monster.MonsterData.CanMonsterDataBeModified = true;
			}
		}

		/**
		 *Re-enables the menu in its initial state.
		 */
		private void ReactivateMenu()
		{
			// Puts the menu player's cursor back at index 0.
			mainMenu.AddCursor( core.Game.Instance.MenuPlayer, 0 );
		}

		/**
		 * Callback for when the setup for the game is complete.
		 */
		private void OnSetupComplete(Dictionary<string, int> setupData)
		{
			// Kept for ActuallyFinishSetup, which runs later from the fade callback.
			this.setupData = setupData;

			if (setupData["Mode"] == (int)board.BoardState.Modes.MinigameFreePlay)
			{
				FadeToSceneChange("Scenes/Board/MinigameFreeplay");
			}
			else if (setupData["Mode"] == (int)board.BoardState.Modes.MinigameSequence)
			{
				// No path yet: ActuallyFinishSetup sets pendingTargetSceneResourcePath after
				// building the sequence state, before the scene change reads it.
				FadeToSceneChange();
			}
			else
			{
				FadeToSceneChange("Scenes/Board/TicketToMetroBoard");
			}
		}

		private void ActuallyFinishSetup()
		{
			if (setupData == null)
			{
				core.Game.Instance.ReloadCurrentPlayers();
				return;
			} //Otherwise, just reload input users

			board.BoardData boardData = core.Game.Instance.Save.saveData.Board;
			// ToFileTimeUtc returns a long; the modulo keeps the value below int.MaxValue so the
			// cast fits, and the same seed then drives core.Random.
			boardData.Seed = (int)(System.DateTime.Now.ToFileTimeUtc() % int.MaxValue);
			core.Random.SetSeed(boardData.Seed);
			boardData.Minigames.Clear();

			//Initialize player data
			for(int i = 0; i < boardData.Players.Count; i++)
			{
				// Characters packs 3 bits per player starting at bit 3i. For player 1 the mask is
				// 7<<3 = 56, and a value of 16 gives (16 & 56) >> 3 = 2, the third name. Indices
				// 0-4 pick fixed names; any other value picks the last one.
				int mask = 7 << (i * 3);
				int charIndex = (setupData["Characters"] & mask) >> (i * 3);

				boardData.Players[i] = new player.PlayerData();
				boardData.Players[i].PlayerIndex = i;
				boardData.Players[i].Character = charIndex == 0 ? "Joel" : (charIndex == 1 ? "Shinji" : (charIndex == 2 ? "Nubia" : (charIndex == 3 ? "Ashe" : (charIndex == 4 ? "Knute" : "Raquel"))));
				boardData.Players[i].CharacterIndex = charIndex;

				// Input types are 2-bit fields starting at bit 12 + 2i. For player 1 the mask is
				// 3<<14; with bit 15 set the field reads 2, and the chain maps it to PlayerType
				// value 3, so each field becomes its value plus one.
				int maskInput = 3 << ( (i * 2) + 12);
				int playerInput = (setupData["Characters"] & maskInput) >> ((i * 2) + 12);
				boardData.Players[i].InputType = (player.PlayerProfile.PlayerType)(playerInput == 0 ? 1 : (playerInput == 1 ? 2 : (playerInput == 2 ? 3 : 4 )));

				boardData.Players[i].CurrentSpace = -1;
			}

			if (setupData["Mode"] == (int)board.BoardState.Modes.MinigameFreePlay)
			{
				boardData.SetInitialMinigameOnlyState();
			}
			else if(setupData["Mode"] == (int)board.BoardState.Modes.MinigameSequence)
			{
				boardData.SetInitialMinigameSequenceState();
				pendingTargetSceneResourcePath = minigame.common.MinigameSequenceRunner.GetNextMinigameScenePath(true);
			}
			else
			{
				boardData.SetInitialBoardState();
			}
			
			// Turn count, board choice and the save request apply only outside the minigame-only
			// state.
			if(boardData.IsInMinigameOnly() == false)
			{
				boardData.TurnTotal = (short)setupData["NumTurns"];
				boardData.CurrentTurn = 1;
				if (boardData.IsInBoard())
				{
					// BoardSelect is an index into the submenu's static option array.
					boardData.SelectedBoard = SetupSubmenuDirectional_Board.BoardSelectOptions_s[setupData["BoardSelect"]];
				}

				core.Game.Instance.Save.saveData.Board.SetNoMoreMinigameOnlyState();

				core.Game.Instance.Save.RequestSave();
			}
			
			core.Game.Instance.ReloadCurrentPlayers(); //If this isn't here, achievements won't unlock.
			// Monster data loads and monster scoring resets only for a new board game.
			if(setupData["Mode"] == (int)board.BoardState.Modes.Board)
			{
				board.monster.MonsterData.LoadMonsterData("Monster");
				board.monster.MonsterScorer.OnNewBoardStart();
			}
		}

		/// <summary>
		/// Left empty, so entering this scene doesn't change input sources.
		/// </summary>
		protected override void SetInputSourcesOnSceneEnter(IEnumerable<player.PlayerProfile> playerProfiles)
		{
		}

		private void FadeToSceneChange(string targetSceneResourcePath)
		{
			pendingTargetSceneResourcePath = targetSceneResourcePath;
			FadeToSceneChange();
		}
			
		private void FadeToSceneChange()
		{
			GameObject go = shared.ResourceLoader.Instantiate("Shared/SceneTransitions/Fade");
			FadeController fade = go.GetComponentOrThrow<FadeController>();
			// The order matters: ActuallyFinishSetup may set pendingTargetSceneResourcePath, which
			// the scene change then reads.
			fade.Initialize( () => {
				ActuallyFinishSetup();
				core.Game.Instance.SceneChanger.DoSceneChange(pendingTargetSceneResourcePath);
			} );
			// The fade starts 0.3 s later, while the title theme's stop is issued right away.
			StartCoroutine( shared.Coroutines.DoIn(0.3f, () => {
				fade.StartFade();
			})); // Can't have extra stuff to do if using fade as the target.

			musTitleTheme.Stop(false, 0.75f);
		}
	}
}
