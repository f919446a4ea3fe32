/*
 * Runs a five-round minigame in which each player presses A once per round as close as possible to
 * a target time. Each round goes AdvanceRound, DoAdvanceRound, a ready-go display, StartCounting,
 * then OnInputGiven from the players until the pending-input mask is empty;
 * ScoreAndDisplayPlayerTimes then scores, reveals results and calls AdvanceRound again. The
 * players, timeDisplayers and playerInputTimes lists share one index order. CountAltAI's static
 * methods are driven from StartCounting and OnUpdate so computer players aim at the same target
 * and clock.
 */
using audio;
using static core.Callbacks;
using input;
using player;
using shared;
using shared.initialize;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace minigame.CountOnIt {
	public class CountAltController : MinigameController {
		Scorer scorer = new Scorer();
		List<CountAltPlayer> players = new List<CountAltPlayer>();
		[SerializeField]
		List<CountAltPlayerTimeDisplayer> timeDisplayers = default;

		/// <summary>
		/// Stays negative until the first round sets it; DoAdvanceRound uses the sign to choose
		/// between an opening target and an increment.
		/// </summary>
		float currRoundTarget = -1f;
		float currRoundTime = -1f;

		int roundNum = 0;
		const int numRounds_c = 5;
		const float timerFadeByTime_c = 3f;

		List<float> playerInputTimes = new List<float>();

		[SerializeField]
		Text roundDisplay = default;
		[SerializeField]
		Text timerDisplay = default;
		/// <summary>
		/// Bit mask of players who still owe a press this round: bit n is set until player n
		/// presses.
		/// </summary>
		short playerInputsRemaining = 0;

		bool isCounting = false;

		[SerializeField]
		Color[] timerColors = default;
		[SerializeField, Tooltip("Player objects in order.")]
		CountAltPlayer[] playerObjects = default;
		[SerializeField]
		RectTransform roundMenuContainer = default;
		[SerializeField, Tooltip("Shown in the round menu, this TV static object will appear briefly between questions.")]
		RectTransform roundMenuStatic = default;
		[SerializeField, Tooltip("SFX played on round menu animations.")]
		AudioPlayer roundMenuStaticSFX = default;
		[SerializeField, Tooltip("SFX played on round menu animations.")]
		AudioPlayer roundMenuBloopSFX = default;

		[SerializeField]
		Camera mainCamera = default;
		[SerializeField, Tooltip("Camera position after the intro.")]
		Transform cameraNeutralPosition = default;

		[SerializeField, Tooltip("Displayed at the start of the intro sequence, and disabled thereafter.")]
		RectTransform[] introElements = default;
		[SerializeField, Tooltip("This title image needs to be swapped out for the current language.")]
		RawImage introTitleImage = default;
		[SerializeField]
		AudioPlayer sfxIntro = default;

		[SerializeField]
		AudioPlayer sfxTicking = default;
		[SerializeField]
		Animator introAnimator = default;

		/// <summary>
		/// Starts at 0 and moves one unit per second: down toward 0.4 while counting, up toward 1
		/// otherwise.
		/// </summary>
		float musicVolume;

		protected override void Initialize(IList<PlayerProfile> currentPlayers) {
			base.Initialize(currentPlayers);
			// Binds scene objects by position: playerObjects[i] and timeDisplayers[i] serve
			// currentPlayers[i], so both need at least as many entries as there are players.
			for (int i = 0; i < currentPlayers.Count; i++) {
				CountAltPlayer minigamePlayer = playerObjects[i];

				IInitializeWithPlayerProfile[] monoBehavioursWithPlayerProfileInitialize = minigamePlayer.GetComponentsInChildren<IInitializeWithPlayerProfile>();
				for (int j = 0; j < monoBehavioursWithPlayerProfileInitialize.Length; j++) {
					monoBehavioursWithPlayerProfileInitialize[j].Initialize(currentPlayers[i]);
				}

				scorer.CreateScoreFor(currentPlayers[i].PlayerIndex, 0);
				playerInputTimes.Add(0f);

				minigamePlayer.Initialize(currentPlayers[i], minigamePlayer.gameObject.GetComponentInChildrenOrThrow<Animator>(), OnInputGiven);
				players.Add(minigamePlayer);
				timeDisplayers[i].Initialize(currentPlayers[i]);
			}

			IInitializeMyself[] myselfInitialize = GetComponentsInChildren<IInitializeMyself>();
			foreach (IInitializeMyself iinitialize in myselfInitialize) {
				iinitialize.Initialize();
			}
			DoIntro();
			autolog = new common.AutoLog("Count_alt");
		}
		protected override void SetInputSourcesOnSceneEnter(IEnumerable<PlayerProfile> currentPlayers) {
			foreach (PlayerProfile playerProfile in currentPlayers) {
				if (playerProfile.inputSourceType != PlayerProfile.PlayerType.Human) {
					// roundNum is still 0 here, so the AI is told it starts at round 1 and plans
					// scores for all five rounds.
					CountAltAI ai = new CountAltAI(playerProfile.inputSourceType, playerProfile.PlayerIndex, roundNum <= 0 ? 1 : roundNum, numRounds_c);
					playerProfile.SetInputSource(ai, playerProfile.inputSourceType, false);
				}
			}
		}

		protected override void DoIntro() {
			introTitleImage.texture = ResourceLoader.Get<Texture>($"Minigame/CountOnIt/BG/consoleTitleAlt_{core.TextByLanguage.CurrentLanguage}");
			// Steps run in order: intro sound after 0.5 seconds, a 1.9-second pause, a 1.2-second
			// camera pan, then the instructions, which are handed StartMinigame to continue.
			this.StartCoroutineSequence(
				Coroutines.DoIn(0.5f, () => {
					sfxIntro.Play();
					introAnimator.SetFloat("speed", 1f);
				}),
				Coroutines.DoIn(1.9f),
				// Pan camera into place
				Coroutines.LerpPosition(mainCamera.transform, cameraNeutralPosition.position, false, 1.2f, false,
					customLerpFunction: CoroutineLerps.SmoothStep),
				Coroutines.DoIn(0.3f, () => {
					ShowInstructions(
						"CountOnIt_alt", 
						"CountOnIt_alt_name",
						MinigameInstructionDisplayer.GifDisplayType.Single,
						false,
						"CountOnIt_alt_instructions1",
						"CountOnIt_alt_instructions1",
						StartMinigame,
						false,
						true);
				})
			);
		}
		protected override void StartMinigame() {
			base.StartMinigame();

			timerDisplay.color = timerColors[0];
			timerDisplay.text = "0.00";

			roundDisplay.gameObject.SetActive(true);
			AdvanceRound();

			for (int i = 0; i < introElements.Length; i++) {
				introElements[i].gameObject.SetActive(false);
			}
		}
		void DoAdvanceRound() {
			// Post-increment means the check sees the round just finished, so rounds 1 through 5
			// play and the sixth call ends the game.
			if (roundNum++ >= numRounds_c) {
				FinishMinigame();
				AnimateOutRoundMenu();
				return;
			}
			if (currRoundTarget < 0f) {
				// The first target is 3 plus half a random draw, for example 4 gives 5.00 seconds;
				// each later round adds a quarter of another draw, for example 6 adds 1.50.
				currRoundTarget = core.Random.Range(3, 6) / 2f + 3;
			} else {
				currRoundTarget += core.Random.Range(4, 9) / 4f;
			}
			roundMenuStatic.gameObject.SetActive(false);
			roundMenuStaticSFX.Stop(true, 0.4f);
			roundMenuBloopSFX.Play();
			roundDisplay.text = $"<size=32>RoundFull {roundNum}/{numRounds_c}</size>\nCountOnIt_altTimeText0{currRoundTarget.ToString("00.00")}CountOnIt_altTimeText1";
			timerDisplay.color = timerColors[0];
			timerDisplay.text = "0.00";
			// One bit per player: with four players 2^4 - 1 = 15, binary 1111.
			playerInputsRemaining = (short)(Mathf.Pow(2, players.Count) - 1);

			StartCoroutine(Coroutines.DoIn(1.5f, () => {
				// The ready-go display is handed StartCounting, so the clock and AI timing begin
				// from it rather than from here.
				new ReadyGoDisplayer(StartCounting, mainCanvas.GetComponent<RectTransform>(), "Get ready...", 30, "Get ready...", 30, true);
				if (readyGoAudioPlayer != null) {
					readyGoAudioPlayer.Play();
				}
			}));
			StartCoroutine(Coroutines.DoIn(timerFadeByTime_c - 0.25f, () => {
				sfxTicking.Play();
			}));
		}
		void AdvanceRound() {
			// Use static instead because we already have an "enter" animation and need to use its exact frame as much as possible to leave it hidden with no flicker between it
			if (roundNum <= 0) {
				roundMenuContainer.gameObject.SetActive(true);
				Animator animator = roundMenuContainer.GetComponent<Animator>();
				animator.SetFloat("speed", 1f);
				animator.Play(0, 0, 0f);
				roundMenuStaticSFX.Play(0.3f);
			} else {
				roundMenuStatic.gameObject.SetActive(true);
				roundMenuStaticSFX.SetPlaybackPosition(0f);
				roundMenuStaticSFX.Play();
			}
			StartCoroutine(Coroutines.DoIn(0.6f, DoAdvanceRound));
		}
		void AnimateOutRoundMenu() {
			Animator animator = roundMenuContainer.GetComponent<Animator>();
			// Plays the menu animation backwards to hide it.
			animator.SetFloat("speed", -1f);
			roundMenuStaticSFX.Stop(false, 0.3f);
		}

		void StartCounting() {
			for (int i = 0; i < players.Count; i++) {
				players[i].OnRoundStart();
				timeDisplayers[i].OnRoundStart();
			}
			isCounting = true;
			currRoundTime = 0f;
			timerDisplay.color = timerColors[0];
			CountAltAI.StartCounting(currRoundTarget, numRounds_c - roundNum + 1);
		}
		void OnInputGiven(int playerIndex) {
			// A clear bit means the player already pressed: with mask 1011, player 2 tests bit
			// value 4, finds it clear and the call is ignored.
			bool inputAlreadyGiven = (playerInputsRemaining & (int)Mathf.Pow(2, playerIndex)) == 0;
			if (inputAlreadyGiven) {
				return;
			}
			playerInputsRemaining = (short)(playerInputsRemaining & ~(int)Mathf.Pow(2, playerIndex));
			playerInputTimes[playerIndex] = currRoundTime;
			timeDisplayers[playerIndex].OnInputGiven();
			// The last pending press stops the clock and starts scoring.
			if (playerInputsRemaining == 0) {
				isCounting = false;
				StartCoroutine(ScoreAndDisplayPlayerTimes());
			}
		}
		IEnumerator ScoreAndDisplayPlayerTimes() {
			yield return new WaitForSeconds(0.7f);
			List<int> currentScores = new List<int>();
			const int maxScore = 50;
			for (int i = 0; i < playerInputTimes.Count; i++) {
				// "Percentage" scoring
				int score = maxScore - Mathf.RoundToInt(Mathf.Abs(currRoundTarget - playerInputTimes[i]) * 100);
				if (score < 0) score = 0;

				scorer.GetScore(i).Value += score;
				currentScores.Add(score);
			}
			// Reveals times one at a time, 0.6 seconds apart, before all round scores appear
			// together.
			for (int i = 0; i < timeDisplayers.Count; i++) {
				timeDisplayers[i].ShowTime(playerInputTimes[i]);
				yield return new WaitForSeconds(0.6f);
			}

			yield return new WaitForSeconds(2f);

			for (int i = 0; i < timeDisplayers.Count; i++) {
				timeDisplayers[i].ShowScore(currentScores[i], false);
				players[i].OnScoreDisplayed(currentScores[i] > 0);
			}
			yield return new WaitForSeconds(3f);
			AdvanceRound();
		}

		protected override void OnUpdate(float dt) {
			base.OnUpdate(dt);
			if (isCounting) {
				currRoundTime += dt;
				timerDisplay.text = currRoundTime.ToString("0.00");
				// Steps the color every half second, clamped to the last entry; the 0.02 nudge
				// moves it slightly early, so 0.48 already gives index 1.
				int timerColorIndex = Mathf.Min(timerColors.Length - 1, (int)((currRoundTime + 0.02f) * 2f));
				timerDisplay.color = timerColors[timerColorIndex];

				// Runs after currRoundTime advances, so AI presses use the same frame step as the
				// shown clock.
				CountAltAI.UpdateAll(dt);

				musicVolume = Mathf.Max(0.4f, musicVolume - dt);
				musicPlayer.SetParameter("Volume", musicVolume);
			} else if (!hasGameEnded) {
				musicVolume = Mathf.Min(1f, musicVolume + dt);
				musicPlayer.SetParameter("Volume", musicVolume);
			}
		}
		protected override void AlertPlayersOfMinigameEnd() {
			for (int i = 0; i < players.Count; i++) {
				players[i].OnGameEnd();
				// At game end each panel shows the running total instead of a round score.
				timeDisplayers[i].ShowScore((int)scorer.GetScore(i).Value, true);
			}
		}
		protected override void DetermineRankings() {
			DeclareWinners(scorer.GetRankings());

			autolog.LogScorerScores(scorer);
		}
		protected override void OnPlayerWin(int playerIndex) {
			players[playerIndex].OnGameWin(true);
		}
		protected override void OnPlayerLose(int playerIndex) {
			players[playerIndex].OnGameLose();
		}
	}
}
