/*
 * Handles one player's button in the timing minigame. OnRoundStart subscribes a pausable command
 * to the profile's A-button event; the first press plays the push animation and voice, reports the
 * player index through the callback given to Initialize, and unsubscribes, so a round takes one
 * press. OnGameEnd, also called from OnDestroy, unsubscribes too.
 */
using core.command;
using static core.Callbacks;
using player;
using shared;
using System.Collections;
using UnityEngine;

namespace minigame.CountOnIt {
	public class CountAltPlayer : MinigamePlayer {
		[SerializeField, Tooltip("Just the button part of the button, to be pushed down slightly when input is given.")]
		Transform buttonTransform = default;
		PlayerFaceAnimator faceAnimator;
		ICommand inputCommand;
		VInt onInputGiven;

		public void Initialize(PlayerProfile playerProfile, Animator characterAnimator, VInt onInputGiven) {
			Initialize(playerProfile);
			this.characterAnimator = characterAnimator;
			// Keeping one command instance lets EnableInput and DisableInput add and remove the
			// same object.
			inputCommand = new ExecuteCommandPausable(new ExecuteCommand.DoOnInput(DoInput));
			this.onInputGiven = onInputGiven;
		}
		public void OnDestroy() {
			OnGameEnd();
		}

		public override void OnGameStart() { }
		public void OnRoundStart() {
			EnableInput();
			characterAnimator.SetTrigger("BalloonBrouhaha_Enter");
		}
		public void OnRoundEnd() {
			DisableInput();
		}
		public override void OnGameEnd() {
			DisableInput();
			characterAnimator.SetTrigger("IsIdle");
		}

		protected override void EnableInput() {
			playerProfile.OnAButtonHit.Add(inputCommand);
		}
		public override void DisableInput() {
			playerProfile.OnAButtonHit.Remove(inputCommand);
		}

		void DoInput() {
			StartCoroutine(DoButtonPushAnimation());
			onInputGiven(playerIndex);
			sfxCharacterVoice.SetParameter("Voice Index", 7);
			sfxCharacterVoice.Play();
			DisableInput();
		}
		IEnumerator DoButtonPushAnimation() {
			characterAnimator.SetFloat("Zero", 2);
			// Moves the button toward Vector3.down / 8 over 0.1 seconds, then back to zero over
			// 0.2 seconds, updating the animator's Zero value at each stage.
			yield return StartCoroutine(Coroutines.LerpPosition(buttonTransform, Vector3.down / 8f, true, 0.1f, true));
			characterAnimator.SetFloat("Zero", -1);
			yield return StartCoroutine(Coroutines.LerpPosition(buttonTransform, Vector3.zero, true, 0.2f, true));
			characterAnimator.SetFloat("Zero", 0);
			characterAnimator.SetTrigger("IsIdle");
		}

		public void OnScoreDisplayed(bool isHappy) {
			// Happy when the round score was above zero.
			characterAnimator.SetTrigger(isHappy ? "IsVictoriousMinor" : "IsDefeatedMinor");
			sfxCharacterVoice.SetParameter("Voice Index", isHappy ? 4 : 5);
			sfxCharacterVoice.Play();
		}
	}
}
