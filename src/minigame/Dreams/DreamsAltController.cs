/*
 * Runs the alternate dreams minigame. Initialize creates one player per profile with a score of
 * 100, and a mistake callback takes one point away. It also picks a random target sequence. The
 * intro fades and the cloud animation end in an "Intro ended" alert, which shows instructions,
 * then a ready-go display, then StartMinigame. Each round flows through AdvanceRound,
 * DisplayTargets, timer expiry, StopDisplayingTargets and SpawnFruits, which tells the AIs about
 * each fruit and then calls AdvanceRound again. After round eight, FinishMinigame runs and
 * rankings come from the scorer.
 */
using core;
using minigame.common;
using player;
using shared;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ui;
using Random = core.Random;

namespace minigame.Dreams {
	public class DreamsAltController : MinigameController, IObserver {
		List<DreamsAltPlayer> players;

		[SerializeField]
		private Vector3[] wakingSpawnPositions;

		private Scorer scorer;

		/// <summary>
		/// Also bounds the fruit count. With 8 rounds, the last round needs 8*2+2 = 18 entries in
		/// targetFruits, since SpawnFruits reads selectedSequence up to index NumFruits-1.
		/// </summary>
		const int numRounds_c = 8; // Officially 8, though you can raise this up for debug testing.
		int currentRound = 0;
		const int displayTime_c = 6;

		[SerializeField]
		private GameObject wakingDodgeBaseObject;
		[SerializeField]
		[Tooltip("This will be filled with instances of the target fruits, displayed and hidden each round.")]
		private DreamsAltFruit[] targetFruits;
		[SerializeField]
		private Transform targetFruitsContainer;

		[SerializeField]
		private Text targetDisplayTimer;
		private TimerDisplay timerDisplay;

		[SerializeField]
		[Tooltip("The fruits should all use shared materials, rather than cloning new ones every time. Order is red apple, green apple, plum, apricot.")]
		private Material[] fruitWakingMaterials_outside;
		[SerializeField]
		[Tooltip("The fruits should all use shared materials, rather than cloning new ones every time. Order is red apple, green apple, plum, apricot.")]
		private Material[] fruitWakingMaterials_inside;

		[SerializeField]
		[Tooltip("Animator that controls the rustling of tree branches when fruits are spawned.")]
		private Animator treeRustleAnimator;

		private List<DreamsFruit.FruitType> selectedSequence = new List<DreamsFruit.FruitType>();

		[SerializeField]
		[Tooltip("Animator for the clouds surrounding the dream view, for animating the intro and outro sequences.")]
		private Animator cloudIntroAnimator;
		[SerializeField]
		[Tooltip("Used to detect the end of the intro sequence.")]
		private AnimatorAlerter animatorAlerter;

		[SerializeField]
		private Image screenFadeCover;
		[SerializeField]
		private Transform wakingCamera;
		[SerializeField]
		private Transform wakingCameraPostIntroTarget;

		[SerializeField]
		[Tooltip("These SFX will be played as soon as the intro begins.")]
		private audio.AudioPlayer[] ambienceSFXPlayers;
		[SerializeField]
		[Tooltip("Players will output here when they make mistakes.")]
		private Text[] playerScoreOutputs;

		/// <summary>
		/// Round 1 shows 4 fruits, round 2 shows 6, and round 8 shows 18.
		/// </summary>
		int NumFruits { get { return currentRound * 2 + 2; } }

		protected override bool shouldPauseScreenObscureGame { get { return true; } }

		// -- INITIALIZE

		protected override void Initialize(IList<PlayerProfile> currentPlayers) {
			base.Initialize(currentPlayers);

			this.scorer = new Scorer();
			this.players = new List<DreamsAltPlayer>();

			// Setup for each player.
			for (int i = 0; i < currentPlayers.Count; i++) {
				// Create player object from prefab.
				GameObject newPlayerObj = ResourceLoader.Instantiate("Minigame/Dreams_alt/Player", false, transform, false, null);
				DreamsAltPlayer newPlayer = newPlayerObj.GetComponent<DreamsAltPlayer>();
				newPlayer.Initialize(
					currentPlayers[i],
					wakingSpawnPositions[i],
					playerScoreOutputs[i],
					pi => {
						// pi is the index of the player reporting a mistake, so that player's
						// score drops by one.
						scorer.GetScore(pi).Value -= 1;
					}
				);
				players.Add(newPlayer); // Save the player instance.

				// Create a score to keep track of the player's points.
				scorer.CreateScoreFor(i, 100d);
			}

			StartCoroutine(Coroutines.DoIn(0.001f, DoIntro));

			autolog = new AutoLog("Snoozy Smoothies alt");

			// Fill the targets...
			var prevType = DreamsFruit.FruitType.End;
			int consecSameType = 0;
			for (int i = 0; i < targetFruits.Length; i++) {
				var sample = (DreamsFruit.FruitType)Random.Range(0, 4);
				// This limits runs of one type to three. For A, A, A, the counter reaches 3, so a
				// fourth A is rejected and i -= 1 retries the same slot.
				if (prevType == sample) {
					if (consecSameType >= 3) {
						i -= 1;
						continue;
					} else { consecSameType++; }
				} else {
					prevType = sample; consecSameType = 1;
				}
				selectedSequence.Add(sample);

				// Each target is built with zero rotation and then hidden until DisplayTargets
				// reveals the slice for the current round.
				targetFruits[i].Initialize(sample, 0f, true, fruitWakingMaterials_outside, fruitWakingMaterials_inside);
				targetFruits[i].gameObject.SetActive(false);
			}
		}

		protected override void SetInputSourcesOnSceneEnter(IEnumerable<PlayerProfile> playerProfiles) {
			foreach (var p in playerProfiles) {
				if (p.inputSourceType != PlayerProfile.PlayerType.Human) {
					// The constructor also adds the AI to the static list that
					// InputShouldHappenSoon walks.
					var ai = new DreamsAltAI(p.inputSourceType);
					p.SetInputSource(ai, p.inputSourceType, false);
				}
			}
		}

		// -- COUNTDOWN

		protected override void DoIntro() {
			// Registered so that Alert receives the animator's "Intro ended" message.
			animatorAlerter.AddObserver(this);
			// The steps run in order: fade in from black over 0.7 seconds, wait 2.2 seconds, fade
			// to white while moving the camera, then fade the white out and start the cloud
			// animation.
			StartCoroutine(Coroutines.DoCoroutineSequence(
				Coroutines.LerpArbitrary(
					f => { screenFadeCover.color = new Color(0f, 0f, 0f, f); },
					1f, 0f, true, 0.7f, CoroutineLerps.Linear
				),
				Coroutines.DoIn(2.2f, () => {
				}),
				Coroutines.LerpArbitrary(
					f => { screenFadeCover.color = new Color(1f, 1f, 1f, f); },
					0 ,1f, true, 0.7f, CoroutineLerps.Linear,
					TransitionCamera
				),
				Coroutines.LerpArbitrary(
					f => { screenFadeCover.color = new Color(1f, 1f, 1f, f); },
					1, 0f, true, 0.7f, CoroutineLerps.Linear,
					() => { cloudIntroAnimator.SetTrigger("Play"); }
				)
			));

			for (int i = 0; i < ambienceSFXPlayers.Length; i++) {
				ambienceSFXPlayers[i].Play();
			}
		}

		private void TransitionCamera() {
			wakingCamera.position = wakingCameraPostIntroTarget.position;
			wakingCamera.rotation = wakingCameraPostIntroTarget.rotation;
			wakingCamera.GetComponent<Camera>().orthographic = true;
		}

		public void Alert(IObservable observee, string message) {
			if (observee.Equals(animatorAlerter) && message.Equals("Intro ended")) {
				ShowInstructions(
					"Dreams_alt", "Dreams_alt_name", MinigameInstructionDisplayer.GifDisplayType.Single, false,
					"Dreams_alt_instructions1", "Dreams_alt_instructions1",
					() => { new ReadyGoDisplayer(StartMinigame, mainCanvas.GetComponent<RectTransform>(), "Get ready...", 30, "Get ready...", 30, false); }
				);

				// Removed after the first intro end, so the instructions and countdown appear only
				// once.
				animatorAlerter.RemoveObserver(this);
			}
		}

		// -- PLAYING

		protected override void StartMinigame() {
			base.StartMinigame();
			hasGameStarted = true;

			// Give control to players.
			for (int i = 0; i < players.Count; i++) {
				players[i].OnGameStart();
			}

			AdvanceRound();
		}

		void AdvanceRound() {
			// The pre-increment makes the first call from StartMinigame round 1. The call after
			// round 8 ends the game instead of starting round 9.
			if (++currentRound > numRounds_c) {
				FinishMinigame();
				return;
			}

			StartCoroutine(DisplayTargets());
		}

		IEnumerator DisplayTargets() {
			targetDisplayTimer.enabled = true;
			// This shows "06" before the timer exists, because the timer is added with
			// shouldDisplayStartingTime false.
			targetDisplayTimer.text = displayTime_c.ToString("00");

			yield return new WaitForSeconds(0.7f);
			for (int i = 0; i < targetFruits.Length; i++) {
				// Only the first NumFruits targets become visible, for example indices 0 to 3 in
				// round 1.
				targetFruits[i].gameObject.SetActive(i < NumFruits);
			}

			// The timer is created once and reset in later rounds. Its expiry calls
			// StopDisplayingTargets, which carries the round forward.
			if (timerDisplay == null) {
				timerDisplay = TimerDisplay.AddTo(
					timedText: targetDisplayTimer,
					startingTime: displayTime_c,
					shouldInflateWhenTimeExpired: true,
					displayFormatter: TimerDisplay.NoDecimal_TwoDigits_Ceil,
					onTimeExpired: StopDisplayingTargets,
					shouldDisplayStartingTime: false
				);
			} else { timerDisplay.Reset(); }

			// The container rises 2 units over 0.4 seconds. StopDisplayingTargets lowers it by the
			// same 2 units, so each round starts from the same place.
			StartCoroutine(Coroutines.LerpPosition(
				targetFruitsContainer, targetFruitsContainer.localPosition + Vector3.up * 2f, true,
				0.4f, true
			));
		}

		void StopDisplayingTargets() {
			StartCoroutine(Coroutines.LerpPosition(
				targetFruitsContainer, targetFruitsContainer.localPosition - Vector3.up * 2f, true,
				0.4f, true
			));
			StartCoroutine(SpawnFruits());

			timerDisplay.Stop();
			targetDisplayTimer.enabled = false;
		}

		IEnumerator SpawnFruits() {
			yield return new WaitForSeconds(1.7f);
			// Fruits spawn in the displayed order, 0.95 seconds apart. The AIs are told after each
			// wait, expecting input about 0.45 seconds later.
			for (int i = 0; i < NumFruits; i++) {
				var isCorrect = SpawnFruit(selectedSequence[i]);
				yield return new WaitForSeconds(0.95f);
				DreamsAltAI.InputShouldHappenSoon(isCorrect, 0.45f);
			}
			yield return new WaitForSeconds(2.4f);

			AdvanceRound();
		}

		/// <summary>Returns true if shouldn't-chop</summary>
		bool SpawnFruit(DreamsFruit.FruitType actualType) {
			// When Random.Range(0, 4) gives 0, the type is rerolled until it differs from the
			// target. In that case the return value is false.
			var type = actualType; bool shouldSpawnSame = Random.Range(0, 4) == 0;
			if (shouldSpawnSame) {
				do {
					type = (DreamsFruit.FruitType)Random.Range(0, 4);
				} while (type == actualType);
			}

			var go = Instantiate(wakingDodgeBaseObject, transform);
			// Every rigidbody in the spawned object starts moving upward at 3 units per second.
			var newVel = Vector3.up * 3f;
			var bodies = go.GetComponentsInChildren<Rigidbody>();
			for (int i = 0; i < bodies.Length; i++) {
				bodies[i].velocity = newVel;
			}

			var fruits = go.GetComponentsInChildren<DreamsAltFruit>();
			// A spin of 20 to 180 degrees with a random sign, shared by all fruits in this object.
			var rotation = Random.Range(20f, 180f) * Random.Sign();
			for (int i = 0; i < fruits.Length; i++) {
				fruits[i].Initialize(type, rotation, !shouldSpawnSame, fruitWakingMaterials_outside, fruitWakingMaterials_inside);
			}

			treeRustleAnimator.SetTrigger("Play");

			return !shouldSpawnSame;
		}

		protected override void OnPlayerWin(int playerIndex) {
			players[playerIndex].OnGameWin(false);
		}

		protected override void OnPlayerLose(int playerIndex) {
			players[playerIndex].OnGameLose();
		}

		// -- OUTRO

		protected override void AlertPlayersOfMinigameEnd() {
			for (int i = 0; i < players.Count; i++) {
				players[i].OnGameEnd();
			}

			// Blocks every DreamsFruit in the scene, not only those spawned this round.
			var fruits = FindObjectsOfType<DreamsFruit>();
			for (int i = 0; i < fruits.Length; i++) {
				fruits[i].Block(); // stop players from bounce-in-no-mans-land
			}

			StartCoroutine(Coroutines.DoIn(0.5f, () => {
				cloudIntroAnimator.SetTrigger("Finish");
			}));
		}

		protected override void DetermineRankings() {
			DeclareWinners(scorer.GetRankings());
			// The canvas is switched to render through the waking camera at 6 units, so the
			// ranking display appears in that camera's view.
			mainCanvas.renderMode = RenderMode.ScreenSpaceCamera;
			mainCanvas.worldCamera = wakingCamera.gameObject.GetComponentOrThrow<Camera>();
			mainCanvas.planeDistance = 6f;
			
			autolog.Output();
		}
	}
}
