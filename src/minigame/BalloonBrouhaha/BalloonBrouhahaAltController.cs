/*
 * Sets up the alternate balloon minigame: one input chooser builds the sequence list, then a
 * player object is spawned per profile and handed that chooser and the controller's callbacks.
 * Computer players get an AI state machine fed by their own player's next-input method. The intro
 * runs the first player's intro sequence, returns the camera to its start pose, shows
 * instructions, then a ready/go prompt that starts the game.
 */
using audio;
using core;
using minigame.common;
using player;
using shared;
using UnityEngine;

namespace minigame.BalloonBrouhaha {
	public class BalloonBrouhahaAltController:BalloonBrouhahaControllerBase {
		private const int inputsMinCount_c = 175;

		private BalloonBrouhahaAltInputsChooser inputsChooser = new BalloonBrouhahaAltInputsChooser();

		protected override bool shouldPauseScreenObscureGame {
			get {
				return true;
			}
		}

		protected override void Initialize(System.Collections.Generic.IList<PlayerProfile> currentPlayers) {
			base.Initialize(currentPlayers);

			// Runs before the players are created, so every player receives the same
			// already-filled sequences totalling at least 175 inputs.
			inputsChooser.TryChoose(inputsMinCount_c);

			for (int i = 0; i < currentPlayers.Count; i++) {
				// Players sit 12 units apart starting at x = -18: -18, -6, 6 and 18 for four
				// players.
				Vector3 position = new Vector3(-18 + (12 * i), 0, 0);
				GameObject newObject = ResourceLoader.Instantiate("Minigame/BalloonBrouhaha_alt/Player", false, transform, position);
				BalloonBrouhahaAltPlayer newPlayer = newObject.GetComponentOrThrow<BalloonBrouhahaAltPlayer>();
				// The balloon is shifted sideways by the same offset as its player.
				newPlayer.BalloonObject.transform.position = newPlayer.BalloonObject.transform.position.AddTo(x: position.x);
				newPlayer.Initialize(currentPlayers[i], inputsChooser, ReportNormalizedPumpState, ReportPlayerFinish, balloonBrouhahaExplode);
				players.Add(newPlayer);
			}
			DoIntro();

			autolog = new AutoLog("Balloon Brouhaha Alt");
		}

		protected override void SetInputSourcesOnSceneEnter(System.Collections.Generic.IEnumerable<PlayerProfile> playerProfiles) {
			foreach (PlayerProfile playerProfile in playerProfiles) {
				if (playerProfile.inputSourceType != PlayerProfile.PlayerType.Human) {
					// Indexes players by PlayerIndex, which relies on Initialize having added them
					// in profile order.
					BalloonBrouhahaAltPlayer playerController = players[playerProfile.PlayerIndex] as BalloonBrouhahaAltPlayer;
					var ai = new BalloonBrouhahaAltAI(playerProfile.inputSourceType, playerController.GetNextInput);
					var stateMachine = new input.ai.StateMachine(ai, playerProfile, playerProfile.inputSourceType);
					playerProfile.SetInputSource(stateMachine, playerProfile.inputSourceType);
					minigameStateWanters.Add(stateMachine);
				}
			}
		}

		protected override void DoIntro() {
			StartCoroutine((players[0] as BalloonBrouhahaAltPlayer).DoIntroSequence(DoIntro_Camera));
		}

		private void DoIntro_Camera() {
			StartCoroutine(Coroutines.LerpPosition(mainCamera.transform, mainCameraInitial.position, lerpFunc: CoroutineLerps.SmoothStep));
			StartCoroutine(Coroutines.LerpRotation(mainCamera.transform, mainCameraInitial.rotation, lerpFunc: CoroutineLerps.SmoothStep));
			// Instructions appear 1.6 s after the camera lerps start; the ready/go display then
			// calls StartMinigame.
			StartCoroutine(Coroutines.DoIn(1.6f, () => {
				ShowInstructions("BalloonBrouhaha_alt", "BalloonBrouhaha_alt_name", MinigameInstructionDisplayer.GifDisplayType.Double, false,
					"BalloonBrouhaha_alt_instructions1", "BalloonBrouhaha_alt_instructions2", () => {
						new ReadyGoDisplayer(
							StartMinigame,
							mainCanvas.GetComponent<RectTransform>(), "Ready...", readyFontSize: 30, "GO!", goFontSize: 42, shouldUseAlternate: false);
					});
			}));
		}
	}
}
