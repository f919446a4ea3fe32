/*
 * Runs a three-round bobsled race in which each player's Scorer total carries across rounds and
 * decides the winners. Initialize picks three distinct tracks, spawns the first one and starts the
 * camera intro, whose end leads to StartMinigame and StartRound. The active track reports each
 * player's finish to OnPlayerFinishRound. A fresh RankByFinish each round then calls
 * OnAllPlayersFinishRound, which awards points and fades into AdvanceRound, and AdvanceRound
 * either spawns the next track or declares winners. Global physics gravity is scaled up in
 * Initialize and scaled back in OnSceneExit.
 */
namespace minigame.BobsledRunGame
{
	using core;
	using rand = core.Random;
	using input;
	using shared;
	using common;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	using TMPro;
	using System.Linq;
	using input.ai;
	using time;
	using audio;

	public class BobsledRunGameAltController : MinigameController
	{
		[SerializeField]
		private Camera mainCamera                 = null;
		[SerializeField]
		private Transform cameraPostIntroTarget   = null;
		[SerializeField, Tooltip("Start with the easy tracks, to ensure that the first one is an easy one.")]
		private GameObject[] possibleTracks_all   = null;
		[SerializeField]
		private int easyTrackCount                = 0;

		private BobsledRunGameAltTrack currentTrack = null;

		// Used to determine how many rounds to play before the game is over.
		private const int numRounds_c = 3;
		/// <summary>
		/// Holds indices into possibleTracks_all for the tracks not yet spawned, with one dequeued
		/// per SpawnNextTrack_base call. Once the first track is spawned the queue is empty only
		/// during the last round.
		/// </summary>
		private Queue<int> selectedTrackIndices = new Queue<int>();

		[SerializeField, Tooltip("The container object for the timer output, which should begin disabled.")]
		private GameObject timerContainer = null;
		private ui.TimerDisplay timer     = null;

		private List<BobsledRunGameAltPlayer> players    = new List<BobsledRunGameAltPlayer>();
		private List<BobsledRunGameAltAI> aiPlayers      = new List<BobsledRunGameAltAI>();
		private Scorer scorer                            = null;
		private RankByFinish roundRanker                 = null;
		/// <summary>
		/// Indexed like players. It lets OnPlayerFinishRound ignore repeated finish reports within
		/// a round.
		/// </summary>
		private List<bool> hasPlayerFinished             = new List<bool>();
		[SerializeField]
		private ui.BoxedValueDisplayer_Double[] playerScoreOutputs = null;

		[SerializeField, Tooltip("Used for intro sequence.")]
		private AudioPlayer sfxIntroWind        = null;
		[SerializeField, Tooltip("Used for intro sequence.")]
		private AudioPlayer sfxCameraWhoosh     = null;
		[SerializeField]
		private CanvasGroup fadeGroup = null;

		/// <summary>
		/// Physics.gravity is global, so the multiply in Initialize and the divide in OnSceneExit
		/// must stay paired or the scaling carries into later scenes.
		/// </summary>
		private const float gravityMultiplier_c = 2f;

		protected override void Initialize(IList<player.PlayerProfile> currentPlayers)
		{
			base.Initialize(currentPlayers);

			this.scorer = new Scorer();

			// Initialize players.
			for (int i = 0; i < currentPlayers.Count; i++)
			{
				GameObject penguin       = ResourceLoader.Instantiate("Minigame/BobsledRunGame_alt/Player");
				BobsledRunGameAltPlayer player = penguin.GetComponentInChildrenOrThrow<BobsledRunGameAltPlayer>();
				player.Initialize(currentPlayers[i]);
				this.players.Add(player);

				// Score slot i, playerScoreOutputs[i] and players[i] all refer to the same player,
				// so playerScoreOutputs needs at least as many entries as there are players.
				this.scorer.CreateScoreFor(i, 0f, this.playerScoreOutputs[i]);
				this.playerScoreOutputs[i].gameObject.SetActive(false);

				this.hasPlayerFinished.Add(false);
			}

			// Instantiate the game object.
			selectedTrackIndices.Enqueue(rand.Range(0, easyTrackCount));
			// Duplicates are rejected, so this loop ends only if possibleTracks_all holds at least
			// numRounds_c distinct entries.
			while (selectedTrackIndices.Count < numRounds_c)
			{
				int nextIdx = rand.Range(0, possibleTracks_all.Length);
				if (!selectedTrackIndices.Contains(nextIdx))
				{
					selectedTrackIndices.Enqueue(nextIdx);
				}
			}
			// The first track is spawned here so that its CameraIntroPos exists before the camera
			// is placed.
			this.SpawnNextTrack_base();

			this.mainCamera.transform.position = this.currentTrack.CameraIntroPos.position;
			this.mainCamera.transform.rotation = this.currentTrack.CameraIntroPos.rotation;

			UnityEngine.Physics.gravity *= gravityMultiplier_c;

			this.DoIntro();

			autolog = new AutoLog("Penguins_alt");
		}

		/// <summary>
		/// Only non-human profiles get an AI, starting at node 0. When no track exists yet the
		/// initial node is left unset, and SpawnNextTrack assigns it.
		/// </summary>
		protected override void SetInputSourcesOnSceneEnter(IEnumerable<player.PlayerProfile> playerProfiles)
		{
			foreach (player.PlayerProfile profile in playerProfiles)
			{
				if (profile.inputSourceType != player.PlayerProfile.PlayerType.Human)
				{
					this.SetInputSource(profile, 0);
				}
			}
		}

		/// <summary>
		/// Any old AI state for the player is dropped, and a new one resumes one node past the
		/// highest checkpoint hit. For example, checkpoint 4 gives nextNode 5, and a tracker reset
		/// to -1 gives nextNode 0, which is the initial node.
		/// </summary>
		protected override void ChangeAIInputSourcesMidGame(params player.PlayerProfile[] updatedPlayers)
		{
			foreach (player.PlayerProfile profile in updatedPlayers)
			{
				BobsledRunGameAltAI aiPlayer = this.aiPlayers.Where(ai => ai.CorrespondingPlayer.playerIndex == profile.PlayerIndex).FirstOrDefault();
				if (aiPlayer != null)
				{
					this.aiPlayers.Remove(aiPlayer);
				}

				int idxNextNode = this.players[profile.PlayerIndex].GetComponent<TrackHighestCollidedCheckpoint>().HighestCollidedCheckpointIndex;
				this.SetInputSource(profile, idxNextNode + 1);
			}
		}

		private void SetInputSource(player.PlayerProfile playerProfile, int nextNode)
		{
			BobsledRunAINode initialNode = this.currentTrack != null ? this.currentTrack.InitialAINode(playerProfile.inputSourceType) : null;

			// Walks nextNode steps along the path chosen for this profile's difficulty.
			for (int i = 0; i < nextNode; i++)
			{
				initialNode = initialNode.GetNextNode(playerProfile.inputSourceType);
			}

			BobsledRunGameAltAI aiState  = new BobsledRunGameAltAI(
				this.players[playerProfile.PlayerIndex].gameObject.GetComponentOrThrow<Rigidbody>(),
				this.players[playerProfile.PlayerIndex].transform,
				this.players[playerProfile.PlayerIndex],
				playerProfile.inputSourceType
			);
			StateMachine stateMachine = new StateMachine(aiState, playerProfile, playerProfile.inputSourceType);
			playerProfile.SetInputSource(stateMachine, playerProfile.inputSourceType);

			this.minigameStateWanters.Add(stateMachine);

			if (this.currentTrack != null) { aiState.SetInitialNode(initialNode); }
			this.aiPlayers.Add(aiState);
		}

		private void SpawnNextTrack_base()
		{
			this.SpawnNextTrack(this.possibleTracks_all[this.selectedTrackIndices.Dequeue()]);
		}

		/// <summary>
		/// The previous track is deactivated rather than destroyed. The new clone is parented to
		/// this controller, players are moved to its start positions with their animations reset,
		/// and every AI is pointed at the new track's initial node for its difficulty.
		/// </summary>
		private void SpawnNextTrack(GameObject prefabToSpawn)
		{
			if (this.currentTrack != null)
			{
				this.currentTrack.gameObject.SetActive(false);
			}

			GameObject go   = ResourceLoader.Clone(prefabToSpawn, this.transform);
			this.currentTrack = go.GetComponentInChildren<BobsledRunGameAltTrack>();

			this.PrepPlayersForRound(true);

			for (int i = 0; i < this.aiPlayers.Count; i++)
			{
				this.aiPlayers[i].SetInitialNode(this.currentTrack.InitialAINode(this.aiPlayers[i].AIType));
			}
		}

		/// <summary>
		/// currentTrack.startPositions needs an entry for each player. At game end this runs with
		/// false so that the finish animations are kept.
		/// </summary>
		private void PrepPlayersForRound(bool shouldResetAnims)
		{
			for (int i = 0; i < this.players.Count; i++)
			{
				this.players[i].transform.position = this.currentTrack.startPositions[i].position;
				this.players[i].transform.rotation = this.currentTrack.startPositions[i].rotation;

				if (shouldResetAnims)
				{
					this.players[i].ResetForNewRound();
				}
			}
		}

		/// <summary>
		/// The intro plays the wind sound, waits 1.5 s for the whoosh, moves the camera to
		/// cameraPostIntroTarget over 1.9 s, and fades both sounds over 0.5 s. After 0.6 s more it
		/// shows the instructions, whose callback starts ReadyGo, which in turn calls
		/// StartMinigame.
		/// </summary>
		protected override void DoIntro()
		{
			this.sfxIntroWind.Play(0.15f);

			this.sfxCameraWhoosh.SetParameter("Speed", 0.2f);
			this.StartCoroutine(
				Coroutines.DoCoroutineSequence(
					Coroutines.DoIn(1.5f, () => { this.sfxCameraWhoosh.Play(); }),
					Coroutines.LerpPosRot(this.mainCamera.transform, this.cameraPostIntroTarget, 1.9f),
					Coroutines.DoIn(0.15f, () =>
						{
							this.sfxIntroWind.Stop(false, 0.5f);
							this.sfxCameraWhoosh.Stop(false, 0.5f);
						}
					),
					Coroutines.DoIn(0.6f,
						                () =>
						{
							ShowInstructions("BobsledRunGame_alt", "BobsledRun_alt_name",
								MinigameInstructionDisplayer.GifDisplayType.Single, true,
								"BobsledRun_alt_instructions1", "BobsledRun_alt_instructions2",
								() =>
									{
										new ReadyGoDisplayer(this.StartMinigame, this.mainCanvas.GetComponent<RectTransform>());

										for (int i = 0; i < this.players.Count; i++)
										{
											this.players[i].OnGameAboutToStart();
										}
									},
								false, false
								);
							}
						)
					)
				);
		}

		protected override void StartMinigame()
		{
			base.StartMinigame();

			foreach (var player in this.players)
			{
				player.OnGameStart();
			}

			this.StartRound();
		}

		/// <summary>
		/// Runs for the first round from StartMinigame and for later rounds from the ReadyGo in
		/// AdvanceRound. Each round's track is a new clone, so Initialize wires that clone's finish
		/// callback.
		/// </summary>
		private void StartRound()
		{
			this.currentTrack.Initialize(this.players, this.OnPlayerFinishRound);

			foreach (var aiPlayer in this.aiPlayers)
			{
				aiPlayer.Refresh();
			}

			for (int i = 0; i < this.players.Count; i++)
			{
				this.players[i].OnRoundStart();
				this.hasPlayerFinished[i] = false;
				this.playerScoreOutputs[i].gameObject.SetActive(false);
			}

			this.timerContainer.SetActive(true);
			var timerText = this.timerContainer.GetComponentInChildren<TextMeshProUGUI>();
			// The timer display is created on the first round only and reset on later ones. The
			// mspace tag gives the digits fixed width so the readout does not shift.
			if (this.timer != null)
			{
				this.timer.Reset();
			}
			else
			{
				this.timer = ui.TimerDisplay.AddTo(
					timerText.gameObject, str => timerText.text = str, 0f, false,
						time => "<mspace=1.4em>" + ui.TimerDisplay.Time_FiveDigits(time) + "</mspace>");
			}

			// A fresh ranker each round; it calls OnAllPlayersFinishRound once every player but
			// the last has finished.
			this.roundRanker = new RankByFinish(this.players.Count, true, 0.05f, this.OnAllPlayersFinishRound);
		}

		private void OnPlayerFinishRound(int playerIndex)
		{
			if (this.hasPlayerFinished[playerIndex]) { return; }

			// Every finish time is read from the one shared timer that started in StartRound.
			float finishTime     = this.timer.TimeElapsed;
			this.hasPlayerFinished[playerIndex] = true;
			this.players[playerIndex].OnHitFinishLine();

			this.roundRanker.ReportFinish(playerIndex, finishTime);
		}

		/// <summary>
		/// Stops the timer and marks everyone finished. Each player still on the course is
		/// force-reported so that playerRankings covers all players.
		/// </summary>
		private void OnAllPlayersFinishRound()
		{
			this.timer.Stop();

			for (int i = 0; i < this.players.Count; i++)
			{
				this.players[i].OnHitFinishLine();
				this.roundRanker.ForceReportIfUnfinished(i);
				this.hasPlayerFinished[i] = true;
			}

			List<int> playerRanks = this.roundRanker.playerRankings;
			for (int i = 0; i < playerRanks.Count; i++)
			{
				// Points are max(7 - 2 × rank, 0): rank 0 earns 7, rank 1 earns 5, rank 3 earns 1,
				// and rank 4 or higher earns 0.
				int pointsEarned      = System.Math.Max(7 - (2 * playerRanks[i]), 0);
				this.scorer.GetScore(i).Value += pointsEarned;
				this.playerScoreOutputs[i].gameObject.SetActive(true);

				if (pointsEarned > 0)
				{
					RectTransform displayParent = this.playerScoreOutputs[i].GetComponent<RectTransform>();
					ui.TextPopOutThenFade fadeout = ui.TextPopOutThenFade.Factory.CreateUI(displayParent, Vector3.down, Vector2.down * 2f, 2f, "+" + pointsEarned,
						new ui.TextPopOutThenFade.Factory.ColorText(this.players[i].playerProfile.GetPrimaryColorLighter()),
						new ui.TextPopOutThenFade.Factory.ScaleForRectTransformParent(6f),
						new ui.TextPopOutThenFade.Factory.ApplyDrag(2f));
					// NoZ2D keeps the popup's local z at zero while it drifts.
					fadeout.gameObject.AddComponent<NoZ2D>();
				}
			}

			this.roundRanker = null;
			// After the last round FinishMinigame is called here, yet the fade below still runs,
			// so AdvanceRound's else branch is what later declares the winners.
			if (selectedTrackIndices.Count == 0)
			{
				this.FinishMinigame();
			}

			 // After 1.8 s the screen fades in over 0.8 s with AdvanceRound as the callback, so
			 // the track swap is covered before the fade out.
			 this.StartCoroutineSequence(
			 	Coroutines.DoIn(1.8f),
			 	Coroutines.LerpCanvasAlpha(this.fadeGroup, 1f, true, 0.8f, this.AdvanceRound),
			 	Coroutines.LerpCanvasAlpha(this.fadeGroup, 0f, true, 0.8f)
			 	);
		}

		/// <summary>
		/// When tracks remain, the timer is reset and stopped so it stays idle through the 1.5 s
		/// before ReadyGo calls StartRound. Otherwise the camera returns to the last track's intro
		/// view, players are lined up without an animation reset, and winners are declared 1.5 s
		/// later.
		/// </summary>
		private void AdvanceRound()
		{
			if (selectedTrackIndices.Count > 0)
			{
				this.SpawnNextTrack_base();

				this.timer.Reset();
				this.timer.Stop();

				this.StartCoroutine(Coroutines.DoIn(1.5f,
					                                   () =>
						{
							new ReadyGoDisplayer(this.StartRound, this.mainCanvas.GetComponent<RectTransform>());
							if (this.readyGoAudioPlayer != null)
								this.readyGoAudioPlayer.Play();

							for (int i = 0; i < this.players.Count; i++)
							{
								this.players[i].OnGameAboutToStart();
							}
						}
					)
				);
			}
			else
			{
				this.timer.Stop();
				this.mainCamera.transform.position = this.currentTrack.CameraIntroPos.position;
				this.mainCamera.transform.rotation = this.currentTrack.CameraIntroPos.rotation;
				this.PrepPlayersForRound(false);

				this.StartCoroutine(Coroutines.DoIn(1.5f, () => { this.ActuallyDeclareWinners(); }));
			}
		}

		/// <summary>
		/// The timer is null if the game ends before the first round has started.
		/// </summary>
		protected override void AlertPlayersOfMinigameEnd()
		{
			if (this.timer != null)
				this.timer.Stop();

			this.hasGameEnded = true;
			for (int i = 0; i < this.players.Count; i++)
			{
				this.players[i].OnGameEnd();
			}
		}

		/// <summary>
		/// Left empty because final rankings come from Scorer totals in ActuallyDeclareWinners.
		/// </summary>
		protected override void DetermineRankings()
		{
		}

		private void ActuallyDeclareWinners()
		{
			this.DeclareWinners(this.scorer.GetRankings());
			this.autolog.Output();
		}

		protected override void OnPlayerWin(int playerIndex)
		{
			this.players[playerIndex].OnGameWin(true);
		}

		protected override void OnPlayerLose(int playerIndex)
		{
			this.players[playerIndex].OnGameLose();
		}

		/// <summary>
		/// Undoes the gravity scaling applied in Initialize.
		/// </summary>
		public override void OnSceneExit()
		{
			UnityEngine.Physics.gravity /= gravityMultiplier_c;

			base.OnSceneExit();
		}
	}
}
