/*
 * Drives the A button for computer players in the alternate dreams minigame. Every live instance
 * sits in one static list, kept in sync by the constructor, Dispose and Undispose. The controller
 * calls InputShouldHappenSoon once per spawned fruit, and each AI rolls against its accuracy to
 * decide whether to schedule a press. OnUpdate then counts down to the press and afterwards to the
 * release.
 */
using core;
using input;
using player;
using System.Collections.Generic;
using UnityEngine;
using Random = core.Random;

namespace minigame.Dreams {
	public class DreamsAltAI : InputSourceWithStatesBase {
		// Store a list of references to all AIs, so when we know the correct input, we can immediately tell them to look out for it.
		static List<DreamsAltAI> activeAIs_s = new List<DreamsAltAI>();

		PlayerProfile.PlayerType aiType;
		float timeToInputHold = -1f;
		float timeToInputRelease = -1f;

		private DreamsAltAI() : base(true) { }

		public DreamsAltAI(PlayerProfile.PlayerType aiType) : base(true) {
			activeAIs_s.Add(this);
			this.aiType = aiType;
		}

		public override void Dispose() {
			base.Dispose();
			activeAIs_s.Remove(this);
		}
		public override void Undispose() {
			base.Undispose();
			activeAIs_s.Add(this);
		}

		public static void InputShouldHappenSoon(bool isCorrect, float howSoon) {
			for (int i = 0; i < activeAIs_s.Count; i++) {
				// AI_Hard gets 0.915, AI_Medium 0.8 and any other type 0.6.
				double accuracy = activeAIs_s[i].aiType == PlayerProfile.PlayerType.AI_Hard ? 0.915d :
					(activeAIs_s[i].aiType == PlayerProfile.PlayerType.AI_Medium ? 0.8d : 0.6d);
				var checkAgainst = Random.Range(0d, 1d) < accuracy;
				// This presses exactly when the roll result differs from isCorrect. For example,
				// an AI_Hard with isCorrect false presses about 91.5% of the time, and with
				// isCorrect true only about 8.5%.
				if (checkAgainst && !isCorrect ||
						!checkAgainst && isCorrect) {
					// With the controller's 0.45 seconds, the press lands 0.36 to 0.54 seconds
					// later.
					activeAIs_s[i].timeToInputHold = howSoon * Random.Range(0.8f, 1.2f);
				}
			}
		}

		protected override void OnUpdate(float dt) {
			// Captured before any change this frame, so the previous and current values can differ
			// for exactly one frame on a press or release.
			isAButtonPrev = isAButtonHit;

			if (timeToInputHold >= 0f) {
				timeToInputHold -= dt;
				if (timeToInputHold < 0f) {
					isAButtonHit = true;
					// The hold lasts 0.32 to 0.48 seconds. It only counts down once the hold timer
					// has gone negative, because of the else-if below.
					timeToInputRelease = 0.4f * Random.Range(0.8f, 1.2f);
				}
			}
			else if (timeToInputRelease >= 0f) {
				timeToInputRelease -= dt;
				if (timeToInputRelease < 0f) {
					isAButtonHit = false;
				}
			}
		}
	}
}
