using core;
using shared;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using input;
using player;
using shared.initialize;
using ui;
using UnityEngine;
using UnityEngine.UI;
using minigame.common;
using audio;
using time;

namespace minigame {
	/*
	 * Minigame Controller: This class is a starting point for all minigame controllers. It implements simple (but common)
	 * minigame functionalities, such as music start/end, instruction displaying, and some other utilities.
	 * 
	 */
	public abstract class MinigameController : SceneEntryPoint{
		protected Canvas mainCanvas;
		protected bool hasGameStarted;
		// The amount of time since game start, in seconds. This does not increment until the game has begun.
		protected float gameLifetime;
		// Has game been requested to end?
		protected bool hasGameEnded;
		// A saved list of the current players, so that each derived minigame doesn't have to constantly pass this around.
		protected IList<PlayerProfile> currentPlayerProfiles;
		// Want minigame state includes things like beginning and end.
		protected IList<IWantMinigameState> minigameStateWanters;

		// Music player that is a child of this
		[SerializeField]
		protected AudioPlayer musicPlayer;
		// Audio that says "Ready, Go!" after instructions have finished displaying.
		[SerializeField]
		protected AudioPlayer readyGoAudioPlayer;
		// Audio that plays when the game is declared as over
		[SerializeField]
		protected AudioPlayer finishPlayer;
		// Victory Jingle that plays when players are crowned as victorious
		[SerializeField]
		protected AudioPlayer victoryPlayer;
		// Plays when the instructions main voice plays (if there is one)
		[SerializeField]
		protected AudioPlayer instructionsPlayer;
		// Our auto-logger, sends game messages directly to the unity editor during gameplay, without requiring any console input
		protected AutoLog autolog;

		// After minigame wipe finishes, this scene switch will be performed. Defaults to Repeat.
		public enum NextSceneState {
			Repeat,				// Repeat this scene (note, may need to be overriden if scene cache changes).
			Continue,			// Continue to next minigame, bringing back to main menu if at end.
			MainMenu			// Return to main menu.
		}
		private NextSceneState nextSceneState;

		// What the game recognizes this minigame as.
		private string minigameNameKey;


		protected string pauseScreenResourcePath {
			get {
				return Game.Instance.Save.saveData.Board.IsInMinigameOnly() ? "Minigame/Shared/PauseScreen_Freeplay" : "Minigame/Shared/PauseScreen";
			}
		}
		// Should this be true in a specific minigame, that minigame should override.
		protected virtual bool shouldPauseScreenObscureGame {
			get { return false; }
		}

		// No need to override this, but methods like this can be overridden in the future if needed.
		public override void OnSceneEnter(){
			mainCanvas = gameObject.GetComponentInChildrenOrThrow<Canvas>();
			
			// The pause screen is registered before any round setup, then held suspended until
			// StartMinigame, so the instructions cannot be paused.
			pauseHandler.RegisterForPause(Game.Instance.CurrentPlayers, pauseScreenResourcePath, new PauseScreenController.InitializeData(() => { return shouldPauseScreenObscureGame; }, ChangeInputSourcesMidGame));
			pauseHandler.SuspendPause(true);

			int seed = Game.Instance.Save.saveData.Board.Seed;
			if (seed < 0) {
				// A negative saved seed means no fixed seed, so one is taken from the clock. The
				// modulo keeps it within int range and non-negative.
				seed = (int) (DateTime.Now.ToFileTimeUtc() % int.MaxValue);
			}
			core.Random.SetSeed(seed);

			// Initialize runs before base.OnSceneEnter so that child IInitializeMyself components
			// and the players are ready before the scene entry point continues.
			Initialize(Game.Instance.CurrentPlayers);

			base.OnSceneEnter();
		}
		public override void OnSceneExit(){
			// Leaving the scene before FinishMinigame still runs the end notifications and stops
			// the music, so wanters always get OnMinigameEnd.
			if (!hasGameEnded) {
				OnGameForcedEnd();
			}
			Rewired.ReInput.ControllerPreDisconnectEvent -= PreControllerDisconnect;
			base.OnSceneExit();
		}

		/*
		 * Start the minigame. This will only be called once per game session. Must be called before OnSceneStart is called, so that
		 * components in the scene can be properly notified and initialized.
		 *
		 * Extending classes may wish to override this method to initialize members before the base method is called. This will ensure
		 * any things affected by this class are properly initialized before it has a chance to wake up.
		 *
		 * USAGE NOTE: This method may call OnSceneExit! If a scene transition happens during the startup sequence, this method may
		 * exit before completing.
		 * 
		 * currentPlayers: A list containing all players in the game.
		 */
		protected virtual void Initialize(IList<PlayerProfile> currentPlayers) {
			currentPlayerProfiles = currentPlayers;
			minigameStateWanters = new List<IWantMinigameState>();

			// Don't let the derived class have to make sure to initialize things, do it here.
			IInitializeMyself[] initUs = gameObject.GetComponentsInChildren<IInitializeMyself>();
			foreach (IInitializeMyself initMe in initUs) {
				initMe.Initialize();
			}

			// Unsubscribed in TransitionOutOfScene and again in OnSceneExit, so the handler does
			// not outlive the scene.
			Rewired.ReInput.ControllerPreDisconnectEvent += PreControllerDisconnect;
		}

		/*
		 * Makes sure the instruction displayer is created.
		 */
		protected void ShowInstructions(string minigameResourcesDirName, string nameKey, MinigameInstructionDisplayer.GifDisplayType gifType, bool isSplitscreen, string instructions1Key, string instructions2Key, Callbacks.Void onInstructionsCompleted, bool useLanguage = false, bool noGetReady = false){
			GameObject instructionScreenPrefab = ResourceLoader.Instantiate("Minigame/Shared/InstructionsDisplayBase", false);
			// Our content load is split into here and here, so we could do other actions in between instruction displaying and content loading.
			instructionScreenPrefab.GetComponent<MinigameInstructionDisplayer>().Initialize(Game.Instance.CurrentPlayers, minigameResourcesDirName, nameKey, gifType, isSplitscreen, instructions1Key, instructions2Key, instructionsPlayer, onInstructionsCompleted, useLanguage);
			if (readyGoAudioPlayer != null && !noGetReady) {
				readyGoAudioPlayer.Play();
			}

			// Requires nameKey to contain "_name", because IndexOf returns -1 otherwise and
			// Remove(-1) throws. For example "Race_name" becomes "Race". The result keys the
			// CompletedMinigame_ save flag and the log messages.
			minigameNameKey = nameKey.Remove(nameKey.IndexOf("_name"));
		}

		protected virtual void StartMinigame(){
			hasGameStarted = true;
			pauseHandler.SuspendPause(false);
			// Wanters are told in list order. Input sources added to this list get OnMinigameStart
			// before the music begins.
			for (int i = 0; i < minigameStateWanters.Count; ++i) {
				minigameStateWanters[i].OnMinigameStart();
			}
			if (musicPlayer != null) {
				musicPlayer.Play();
			}
			Game.Instance.Messenger.SendMessage("Minigame controller started: " + minigameNameKey);
		}

		public void Update() {
			// Unity calls Update by name. Derived controllers hook OnUpdate instead, so the
			// lifetime counting in the base always runs.
			OnUpdate(time.Time.deltaTime);	// Ensure that derived classes don't override this behavior, it should be effective
		}

		protected virtual void OnUpdate(float dt) {
			if (hasGameStarted && !hasGameEnded) {
				// Counts only between start and end, so gameLifetime freezes at the finish, and
				// time spent reading the instructions is excluded.
				gameLifetime += dt;
			}
		}
        public void ChangeInputSourcesMidGame(params PlayerProfile[] updatedPlayers)
        {
            // No players given means nothing changes, so neither the wanter list nor any input
            // source is touched.
            if (updatedPlayers.Length == 0)
            {
                return;
            }
            // Remove Input sources no longer in use from the want minigame state
            for (int i = minigameStateWanters.Count - 1; i >= 0; --i)
            {
                var inputSource = minigameStateWanters[i] as IInputSource;

                if (inputSource != null)
                {
                    for (int j = 0; j < updatedPlayers.Length; j++)
                    {
                        PlayerProfile existingPlayerProfile = currentPlayerProfiles[updatedPlayers[j].PlayerIndex];

                        if (existingPlayerProfile.inputSource.Equals(inputSource))
                        {
                            minigameStateWanters.RemoveAt(i);
                            inputSource.Dispose();
                        }
                    }

                }
            }
            // The old sources are disposed before new AI sources are created, so an AI source is
            // never disposed straight after being set up.
            ChangeAIInputSourcesMidGame(updatedPlayers);
            foreach (PlayerProfile player in updatedPlayers)
            {
                if (player.inputSourceType == PlayerProfile.PlayerType.Human)
                {
                    player.SetInputSource(new InputSourceHuman(player.rewiredPlayer), PlayerProfile.PlayerType.Human, false);
                }
                else if (player.inputSource is IWantMinigameState && hasGameStarted)
                {
                    (player.inputSource as IWantMinigameState).OnMinigameStart();
                }

            }
        }

        protected virtual void ChangeAIInputSourcesMidGame(params PlayerProfile[] updatedPlayers)
        {
            SetInputSourcesOnSceneEnter(updatedPlayers);
        }


        /*
		 * Finish the minigame. This will only be called once per game session.
		 */
        protected void FinishMinigame(){
			// This guard makes repeated finish requests harmless. Only the first call shows FINISH
			// and ranks the players.
			if (hasGameEnded) {
				return;
			}
			hasGameEnded = true;
			AlertPlayersOfMinigameEnd();

			// Show a "FINISH!" popup and then try to determine winners
			new FinishDisplayer(DetermineRankings, mainCanvas.GetComponent<RectTransform>());

			for (int i = 0; i < minigameStateWanters.Count; ++i) {
				minigameStateWanters[i].OnMinigameEnd();
			}
			// Play the finish SFX when we stop the game
			if (finishPlayer != null) {
				finishPlayer.Play();
			}
			// Pause stays suspended from here through the victory sequence, and
			// TransitionOutOfScene lifts it again.
			pauseHandler.SuspendPause(true);
			if (musicPlayer != null) {
				musicPlayer.Stop();
			}
			Game.Instance.Messenger.SendMessage("Minigame controller finished: " + minigameNameKey);
		}
		// Do this if the minigame did not determine winners. This shouldn't happen unless there's a bug.
		private void OnGameForcedEnd() {
			hasGameEnded = true;
			AlertPlayersOfMinigameEnd();

			for (int i=0; i<minigameStateWanters.Count; ++i) {
				minigameStateWanters[i].OnMinigameEnd();
			}
			if (musicPlayer != null) {
				// Stops the music with the flag set, unlike the normal finish, because the scene
				// is already being left.
				musicPlayer.Stop(true);
			}
		}

		// When all players have reported - this method will be called. Rewards will be given
		// based on the given ranking system. This should serve as the main callback when a player
		// wins and loses the game... in most cases, either OnFinishReported or DetermineRankings
		// will call DeclareWinners at some point.
		protected void DeclareWinners(IList<int> rankings) {
			// rankings is indexed by player index and must have exactly one entry per player. Rank
			// 1 means winner, and several players can share rank 1.
			if (rankings.Count != currentPlayerProfiles.Count) {
				throw new ArgumentException(string.Format("{0} didn't return a ranking for all players.", GetType().Name));
			}
			// Build the winning text, tell the winners, tell the losers
			StringBuilder winningText = new StringBuilder();
			// These appended strings look like localisation keys, and the Text shows them as they
			// are.
			winningText.Append("WinnerPrefix");

			List<PlayerProfile> winners = new List<PlayerProfile>(rankings.Count);
			for (int i=0; i<rankings.Count; ++i) {
				if (rankings[i] == 1) {
					PlayerProfile player = currentPlayerProfiles[i];

					if (winners.Count > 0) {
						winningText.Append("WinnerBetween");
					}
					// Each winner's name is coloured with the lighter primary colour, for example
					// <color=#RRGGBBAA>Name</color>.
					winningText.Append(string.Format("<color=#{1}>{0}</color>", player.CharacterName, ((Color32)player.GetPrimaryColorLighter()).ToHex()));
					winners.Add(player);

					OnPlayerWin(i);
				} else {
					OnPlayerLose(i);
				}
			}

			winningText.Append(winners.Count > 1 ? "WinnerSuffixPlural" : "WinnerSuffixSingular");

			GameObject winnerCalloutPrefab = ResourceLoader.Instantiate("Minigame/Shared/WinnersText", false, mainCanvas.transform);
			winnerCalloutPrefab.GetComponent<Text>().text = winningText.ToString();


			// The rankings are saved before the victory sequence, so the next scene can read them.
			Game.Instance.Save.saveData.Board.SetMinigameRankings(rankings);
			
			if (victoryPlayer != null) {
				// With a single winner the jingle uses that character's index. A tie passes -1.
				victoryPlayer.SetParameter("CharacterIndex", winners.Count == 1 ? winners[0].CharacterIndex : -1);
				victoryPlayer.Play();
			}

			// Show the victory sequence
			StartCoroutine(DoVictorySequence(rankings));

			Game.Instance.Save.SetFlag("CompletedMinigame_" + minigameNameKey, 1);
			Game.Instance.Messenger.SendMessage("Minigame controller declared winners: " + minigameNameKey);
		}

		// Play back a certain character's feedback. This should be done on a per-game basis.
		protected abstract void OnPlayerWin(int playerIndex);
		protected abstract void OnPlayerLose(int playerIndex);
		protected abstract void DoIntro();
		// IMPORTANT: This should be the way that players are alerted of a minigame's completion. This way,
		// the game can properly stop input et al.
		protected abstract void AlertPlayersOfMinigameEnd();
		// Callback for when this controller should finish the minigame and declare winners.
		protected abstract void DetermineRankings();


		protected virtual void OnVictorySequenceStart() {
		}
		protected IEnumerator DoVictorySequence(IList<int> rankings) {
			// This delay leaves the winner text and the jingle on screen before the post-game menu
			// appears.
			yield return new WaitForSeconds(4.0f);

			OnVictorySequenceStart();
			pauseHandler.SuspendPause(true);

			// Show a winner panel, then end the scene.
			if (Game.Instance.Save.saveData.Board.IsInMinigameOnly()) {
				GameObject winnerPanelPrefab = ResourceLoader.Instantiate("Minigame/Shared/PostMinigameFreeplayMenu", true);
				winnerPanelPrefab.GetComponent<PostMinigameFreeplayMenuController>().Initialize(rankings, currentPlayerProfiles, (NextSceneState nss) => {
					// nextSceneState is set right after DoWipe begins. This only works if the wipe
					// calls TransitionOutOfScene later, not during StartWipe.
					DoWipe();
					nextSceneState = nss;
				});
			} else if (Game.Instance.Save.saveData.Board.IsInMinigameSequence()) {
				GameObject winnerPanelPrefab = ResourceLoader.Instantiate("Minigame/Shared/PostMinigameSequenceMenu", true);
				winnerPanelPrefab.GetComponent<PostMinigameSequenceMenuController>().Initialize(rankings, currentPlayerProfiles, (NextSceneState nss) => {
					DoWipe();
					nextSceneState = nss;
				});
			} else {
				GameObject winnerPanelPrefab = ResourceLoader.Instantiate("Minigame/Shared/PostMinigameMenu", true);
				// On the board there is no choice to make, so nextSceneState keeps whatever value
				// it already has, and the board branch of TransitionOutOfScene ignores it anyway.
				winnerPanelPrefab.GetComponent<PostMinigameMenuController>().Initialize(rankings, currentPlayerProfiles, () => {
					DoWipe();
				});
			}
		}

		private void DoWipe() {
			GameObject wipePrefab = ResourceLoader.Instantiate("Shared/SceneTransitions/Wipe", true);
			WipeController wipeController = wipePrefab.GetComponent<WipeController>();
			wipeController.Initialize(TransitionOutOfScene, null);
			wipeController.StartWipe();
			// A new seed is drawn from the current random stream and saved, so a repeat or the
			// next minigame does not replay the same random sequence.
			Game.Instance.Save.saveData.Board.Seed = core.Random.Range(0, int.MaxValue);
			core.Random.SetSeed(Game.Instance.Save.saveData.Board.Seed);
		}
		
		// Do a transition to the next scene in the series.
		// Make sure to override this if your minigame has a special scene flow.
		protected virtual void TransitionOutOfScene() {
			var boardData = Game.Instance.Save.saveData.Board;
			pauseHandler.SuspendPause(false);
			// Pause is unsuspended and the minigame state is cleared before the scene change, so
			// the next scene does not inherit them.
			boardData.SetMinigameState(false, false);
			Rewired.ReInput.ControllerPreDisconnectEvent -= PreControllerDisconnect;
			if (boardData.IsInMinigameOnly()) {
				if (nextSceneState == NextSceneState.Repeat) {
					Game.Instance.SceneChanger.RepeatCurrentScene();
				} else if (nextSceneState == NextSceneState.Continue) {
					Game.Instance.SceneChanger.ReturnToSpecificScene("Scenes/Board/MinigameFreeplay");
				} else {
					Game.Instance.Save.saveData.Board.SetNoMoreMinigameOnlyState();
					// Leaving freeplay reloads the save from file, except for flags, so that
					// freeplay changes are dropped but completion flags are kept.
					Game.Instance.Save.ReloadFromFileExceptFlags();
					Game.Instance.Save.RequestSave();
					Game.Instance.SceneChanger.ReturnToSpecificScene("Scenes/Board/MainMenu");
				}
			} else if (boardData.IsInMinigameSequence()) {
				Game.Instance.Save.RequestSave();

				if (nextSceneState == NextSceneState.Repeat) {
					Game.Instance.SceneChanger.RepeatCurrentScene();
				} else if (nextSceneState == NextSceneState.Continue) {
					Game.Instance.SceneChanger.DoSceneChange(MinigameSequenceRunner.GetNextMinigameScenePath(isFromMainMenu: false), false);
				} else {
					// Going back to the menu still advances the sequence, so the next run from the
					// menu starts on the following minigame.
					MinigameSequenceRunner.IncrementMinigame();
					Game.Instance.SceneChanger.ReturnToSpecificScene("Scenes/Board/MainMenu");
				}
			} else {
				Game.Instance.Save.RequestSave();
				Game.Instance.SceneChanger.ReturnToPreviousScene();
			}
		}

		protected IEnumerator ZoomInOnWinner(GameObject winner) {
			Camera mainCamera = GetComponentInChildren<Camera>();

			// The camera's Animator is disabled so it cannot overwrite the position and size set
			// by hand below.
			if (mainCamera.GetComponent<Animator>() != null) {
				mainCamera.GetComponent<Animator>().enabled = false;
			}
			
			// Move the camera directly over the winner
			Vector3 cameraStartPos = mainCamera.transform.position;
			Vector3 winnerStartPos = winner.transform.position;

			float tMax = 2.0f;
			float	t = tMax;
			float startZoom = mainCamera.orthographic ? mainCamera.orthographicSize : -1f;
			while (t >= 0.0f) {
				t -= time.Time.deltaTime;

				// The lerp only goes halfway over 2 seconds. At t=1 the amount is 0.25, so the
				// camera ends midway between its start and the winner.
				float lerpAmount = (tMax - t)/tMax * 0.5f;
				mainCamera.transform.position = Vector3.Lerp(cameraStartPos, winnerStartPos, lerpAmount);
				if (mainCamera.orthographic) {
					mainCamera.orthographicSize = Mathf.Lerp(startZoom, 0.0f, lerpAmount);
				}

				yield return null;
			}

			// Snaps the camera to the exact midpoint, because the last frame may stop short of
			// 0.5.
			mainCamera.transform.position = Vector3.Lerp(cameraStartPos, winnerStartPos, 0.5f);
		}
		private void PreControllerDisconnect(Rewired.ControllerStatusChangedEventArgs args) {

			for (int i = 0; i < currentPlayerProfiles.Count; i++) {
				// Only human players are matched. The first player who owns the disconnecting
				// controller triggers a pause for that player, then the loop stops.
				if (currentPlayerProfiles[i].rewiredPlayer.controllers.ContainsController(args.controllerType, args.controllerId) && currentPlayerProfiles[i].inputSourceType == PlayerProfile.PlayerType.Human) {
					pauseHandler.MimicPause(currentPlayerProfiles[i].PlayerIndex);
					return;
				}
			}
		}
	}


	// Clean and simple. Displays an image gif and some instructions, with a good default. Reset input as well.
	public class MinigameInstructionDisplayer : InstructionsScreenBase{
		public enum GifDisplayType{
			None,				// Display no gifs, just instructions. (also just a black screen on the side)
			Single,				// Display one gif.
			Double,				// Display two gif, each of the game. Note, if not splitscreen, these gifs will show up next to each other.
			DoubleOneText,		// Display two gifs, but only one set of instructions.
		}

		[SerializeField]
		private Text minigameNameText;
		[SerializeField]
		[Tooltip("If a minigame uses buttons, this will be used to display the conversion guide if different controller types are in use.")]
		private Text inputConversionGuideText;

		string inputConversionGuideA = "INPUTCONFIG_GUIDE_A";
		string inputConversionGuideB = "INPUTCONFIG_GUIDE_B";
		private AudioPlayer myMusicPlayer;
		InstructionsGifDisplayer[] gifDisplayers;

		// usesLanguage: Instead of constructing a date-gif file path from instructions1 and instructions2, just directly load the file from the Minigame folder.
		public void Initialize(IList<PlayerProfile> minigamePlayers, string minigameResourcesDirName, string name, GifDisplayType gifType, bool isSplitscreen, string instructions1, string instructions2, AudioPlayer musicPlayer, Callbacks.Void onInstructionsEnd, bool useLanguage = false){
			minigameNameText.text = name;

			// Add in the gif displayers
			string gifPrefabPath = System.IO.Path.Combine("Minigame/Shared", "InstructionsDisplayGif" + gifType.ToString());
			GameObject instructionsGifPrefab = ResourceLoader.Instantiate(gifPrefabPath, false, transform);
			gifDisplayers = instructionsGifPrefab.GetComponentInChildren<InstructionGifContainer>().gifDisplayers;

			// With two gif displayers the first reads from Instructions/0 and the second from
			// Instructions/1. A single one reads from Instructions.
			string instructions1Dir = System.IO.Path.Combine(System.IO.Path.Combine("Minigame", minigameResourcesDirName), gifDisplayers.Length > 1 ? "Instructions/0" : "Instructions");
			gifDisplayers[0].Initialize(instructions1Dir, instructions1, useLanguage);

			if (gifDisplayers.Length > 1) {
				string instructions2Dir = System.IO.Path.Combine(System.IO.Path.Combine("Minigame", minigameResourcesDirName), "Instructions/1");
				gifDisplayers[1].Initialize(instructions2Dir, instructions2, useLanguage);
			}

			// Parent class Initialize call
			base.Initialize(minigamePlayers, onInstructionsEnd, isSplitscreen);

			// Alt XBox Override
			if (minigameResourcesDirName.Equals("BalloonBrouhaha_alt")) {
				inputConversionGuideA = "INPUTCONFIG_GUIDEXBOX_A";
				inputConversionGuideB = "INPUTCONFIG_GUIDEXBOX_B";
			}

			// Display button mappings if the game uses buttons
			bool doDisplayingAButton = false;
			bool doDisplayingBButton = false;
			for (int i = 0; i < gifDisplayers.Length; i++) {
				doDisplayingAButton |= gifDisplayers[i].DoesUseAButton();
				doDisplayingBButton |= gifDisplayers[i].DoesUseBButton();
			}
			// Shows the A guide, the B guide, both or neither, depending on whether any displayer
			// uses that button.
			inputConversionGuideText.text = (doDisplayingAButton ? inputConversionGuideA : string.Empty) + (doDisplayingBButton ? inputConversionGuideB : string.Empty);

			myMusicPlayer = musicPlayer;
			// musicPlayer may be null. The caller passes instructionsPlayer, which is a
			// serialized field and may be left unset.
			if (myMusicPlayer != null) {
				myMusicPlayer.Play();
			}
		}

		protected override void FadeOut(float duration) {
			base.FadeOut(duration);
			if (myMusicPlayer != null) {
				myMusicPlayer.Stop(false, duration);
			}
		}
	}
	// Simple, resettable button that does not persist. Provide the minigame an on-player-ready callback to handle no more buttons.
	public class MinigameInstructionReadyButton : SelectableBase, IHavePlayerIndex{
		private int myPlayerIndex;
		private Callbacks.VInt onPlayerReady;

		private const float inputTargetHoldTime_c = 0.6f;
		private float inputHeldTime = -1.0f;
		private MenuCursor holdingCursor;

		// While input is held, this will visibly fill until input is held for the intended amount of time. It will immediately empty if input is released.
		[SerializeField]
		[Tooltip("While input is held, this will visibly fill until input is held for the intended amount of time. It will immediately empty if input is released.")]
		private Image holdMeterFill;
		[SerializeField]
		private TextPlus text;
        public int playerIndex {
			get { return myPlayerIndex;}
		}

		public void Initialize(PlayerProfile playerProfile, Callbacks.VInt onPlayerReady){
			myPlayerIndex = playerProfile.PlayerIndex;
			this.onPlayerReady = onPlayerReady;

			text.IsMasculine = playerProfile.IsMasculine;
		}

		public override void OnHighlight(MenuCursor cursorOverThis) {}
		public override void OnUnhighlight(MenuCursor cursorOverThis) {}

		public override void OnSelect(MenuCursor cursorOverThis, params string[] additionalParams) {
			// The button press has already happened (if using single button press), so we can't give
			// this frame's time to the input check, so just initialize it to zero.
			inputHeldTime = 0.0f;
			holdingCursor = cursorOverThis;
			holdingCursor.gameObject.SetActive(true);
			holdingCursor.GetComponentInChildren<PlayerHandAnimator>().SetState(PlayerHandAnimator.AnimationState.IsHoldingPress);
		}

		public override void OnSelectReleased(MenuCursor cursorOverThis) {
			if (holdingCursor!=null) {
				inputHeldTime = -1.0f;
				holdingCursor.GetComponentInChildren<PlayerHandAnimator>().SetState(PlayerHandAnimator.AnimationState.CanPoint);
				holdingCursor = null;
				holdMeterFill.fillAmount = 0.0f;
			}
		}

		public void Update() {
			if (inputHeldTime<0.0f) {
				return;
			}
			// Uses unpaused time so the hold still fills while the game clock is stopped.
			inputHeldTime += time.Time.deltaTimeNoPause;
			holdMeterFill.fillAmount = inputHeldTime / inputTargetHoldTime_c;

			// The hold has to strictly exceed 0.6 seconds. The fill can pass 1 for a single frame
			// before this fires.
			if (inputHeldTime>inputTargetHoldTime_c && holdingCursor != null) {
				onPlayerReady(myPlayerIndex);
				Destroy(holdingCursor);
				inputHeldTime = -1.0f;
				holdingCursor = null;
			}
		}
	}

	/*
	 * Minigame player: This script wraps the two default major animations, but otherwise does nothing else.
	 */
	public abstract class MinigamePlayer : MonoBehaviour, IHavePlayerIndex{
		public int playerIndex{
			get { return playerProfile.PlayerIndex;}
		}
		public PlayerProfile playerProfile{ get; private set; }

		[SerializeField]
		[Tooltip("If this minigame needs an animator for the character object, provide it here. Ignored if not specified.")]
		protected Animator characterAnimator;

		[SerializeField]
		protected AudioPlayer sfxCharacterVoice;

		public abstract void OnGameStart ();

		public abstract void OnGameEnd();

		protected void Initialize(PlayerProfile playerProfile) {
			this.playerProfile = playerProfile;
			
			// Don't let the derived class have to make sure to initialize components, do it here.
			IInitializeMyself[] IInitializeMyselfs = GetComponentsInChildren<IInitializeMyself>();
			foreach (IInitializeMyself initMe in IInitializeMyselfs) {
				initMe.Initialize();
			}

			if (sfxCharacterVoice != null) {
				sfxCharacterVoice.AudioEventPath = "event:/Voice/"+this.playerProfile.CharacterName;
				sfxCharacterVoice.Initialize ();
			}
		}

		public virtual void OnGameWin(bool shouldVoiceBeDelayed) {
			if (characterAnimator != null) {
				characterAnimator.SetTrigger("IsVictorious");
			}
			if (sfxCharacterVoice != null) {
				sfxCharacterVoice.SetParameter("Voice Index", 1);
				if (!shouldVoiceBeDelayed) {
					sfxCharacterVoice.Play();
				} else {
					// The delay separates this win voice from other sounds played at the same
					// moment.
					StartCoroutine(Coroutines.DoIn(0.7f, () => {
						sfxCharacterVoice.Play();
					}));
				}

			}
		}
		public virtual void OnGameLose() {
			if (characterAnimator != null) {
				characterAnimator.SetTrigger("IsDefeated");
			}
			if (sfxCharacterVoice != null) {
				sfxCharacterVoice.SetParameter("Voice Index", 2);
				sfxCharacterVoice.Play();
			}
		}

		public abstract void DisableInput();
		protected abstract void EnableInput();
	}
}
