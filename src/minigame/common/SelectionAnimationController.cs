/*
 * Drives a character's animator triggers, face states and voice for a selection sequence: turning
 * around, thinking, confirming and reacting to results. Apart from these references it keeps no
 * state, so the caller chooses the order of calls. Coroutines run on the parent MonoBehaviour,
 * whose transform is the one that turns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static core.Callbacks;
using shared;
using ui;
using player;
using audio;
using minigame.common;

namespace minigame.common {
	public class SelectionAnimationController {
		private Animator characterAnimator;
		private float turnAroundWalkAnimationRatio;
		private PlayerFaceAnimator faceAnimator;
		private MonoBehaviour parent;
		private AudioPlayer sfxCharacterVoice; 
		public SelectionAnimationController(MonoBehaviour parent, PlayerProfile playerProfile, Animator characterAnimator, PlayerFaceAnimator faceAnimator, AudioPlayer sfxCharacterVoice) {
			this.parent = parent;
			this.turnAroundWalkAnimationRatio = playerProfile.TurnAroundWalkAnimationRatio;
			this.characterAnimator = characterAnimator;
			this.faceAnimator = faceAnimator;
			this.sfxCharacterVoice = sfxCharacterVoice;
		}
		/// <summary>
		/// As an iterator, this body does nothing until the caller runs it as a coroutine.
		/// </summary>
		public IEnumerator TurnAround(bool isTurningToFaceCamera, core.Callbacks.Void onComplete) {

			// The walk animation plays at the profile's ratio during the turn and is set back to 0
			// afterwards.
			characterAnimator.SetFloat("Move_Speed", turnAroundWalkAnimationRatio);

			yield return parent.StartCoroutine(Coroutines.LerpRotation(
				transform: parent.transform, 
				targetRotation: Quaternion.LookRotation(-parent.transform.forward, parent.transform.up),
				isClockwise: true,
				turnSpeed: 0.9f,
				shouldForceFinish: false,
				lerpFunction: CoroutineLerps.Linear,
				onComplete: null
			));

			characterAnimator.SetFloat("Move_Speed", 0);
			if(isTurningToFaceCamera) {
				characterAnimator.SetTrigger("HalvesCount_Enter");
			}
			if(onComplete!=null) onComplete();
		}

		public void StartThinkingWithoutTurnAround() {
			characterAnimator.SetTrigger("HalvesCount_Enter");
		}

		public void OnSelection() {
			characterAnimator.SetTrigger("HalvesCount_Confirm");
			faceAnimator.ChangeFace("HalvesCount_Select");
			sfxCharacterVoice.SetParameter("Voice Index", 7);
			sfxCharacterVoice.Play();
		}

		public void OnResultsDisplayed(bool isHappyWithResult, float delayBeforeCharacterReaction, core.Callbacks.Void onComplete) {
			characterAnimator.SetTrigger("HalvesCount_Display");
			// Until the reaction runs, an unhappy result shows the "incorrect" face tag, and the
			// reaction sets it back to "default".
			faceAnimator.ChangeTag(isHappyWithResult ? "default" : "incorrect");
			faceAnimator.ChangeFace("HalvesCount_Select");

			// DoCoroutineSequence gets the reaction step, delayed by delayBeforeCharacterReaction,
			// and then the completion step, delayed by 2.
			parent.StartCoroutine(
				Coroutines.DoCoroutineSequence(
					Coroutines.DoIn(
						delayBeforeCharacterReaction,
						() => {
							faceAnimator.ChangeTag("default");
							characterAnimator.SetTrigger(isHappyWithResult ? "IsVictoriousMinor" : "IsDefeatedMinor");
							sfxCharacterVoice.SetParameter("Voice Index", isHappyWithResult ? 4 : 5);
							sfxCharacterVoice.Play();
						}),
					Coroutines.DoIn(
						2f,
						() => {
							if(onComplete!=null) onComplete();
						}
					)
				)
			);
		}
	}
}
