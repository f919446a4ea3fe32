/*
 * Drives computer players by faking A-button presses near each round's target time. The
 * constructor claims a slot in shared four-entry tables by player index and plans one score per
 * remaining round. StartCounting turns each registered AI's next planned score into a timing
 * offset, and UpdateAll, called every counting frame, raises the press when that offset moment
 * passes. Dispose and Undispose clear and restore the slot so idle AIs are skipped.
 */
using input;
using player;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace minigame.CountOnIt {
	public class CountAltAI : InputSourceWithStatesBase {
		/// <summary>
		/// Slots are indexed by player index; a null slot means no active AI for that player, and
		/// StartCounting and UpdateAll skip it.
		/// </summary>
		private static List<CountAltAI> activeAIs_s = new List<CountAltAI>() { null, null, null, null };
		private static List<float> selectedDeltas_s = new List<float>() { 0, 0, 0, 0 };
		private static List<Queue<int>> targetScores_s = new List<Queue<int>>() { null, null, null, null };
		private static float timeToTarget_s = float.MaxValue;
		private const int maxScore_c = 50;
		private PlayerProfile.PlayerType aiType;
		private int playerIndex;
		CountAltAI() : base(true) { }
		public CountAltAI(PlayerProfile.PlayerType aiType, int playerIndex, int currRound, int numRounds) : base(true) {
			activeAIs_s[playerIndex] = this;

			this.aiType = aiType;
			this.playerIndex = playerIndex;

			// Averages two random draws from a difficulty-dependent range, then scales by rounds
			// left: with 5 rounds starting at round 3, the factor is 3/5.
			int targetTotal = (int)((aiType == PlayerProfile.PlayerType.AI_Hard ? (core.Random.Range(140, 200) + core.Random.Range(140, 200)) / 2 :
									 aiType == PlayerProfile.PlayerType.AI_Medium ? (core.Random.Range(80, 150) + core.Random.Range(80, 150)) / 2 :
																								(core.Random.Range(40, 90) + core.Random.Range(40, 90)) / 2) // Lowest
							* (numRounds - currRound + 1.0d) / numRounds); // Scaled by the rounds remaining
			// Splits the total across the remaining rounds, each share capped at 50, with the last
			// round taking what is left; the whole plan is redrawn until the total is used up.
			while (true) {
				float totalSoFar = targetTotal;
				Queue<int> scores = new Queue<int>();
				for (int i = 0; i <= (numRounds - currRound); i++) { // currRound doesn't start at 0
					// Give it to next round, if last round, give the rest
					int givenScore = i == (numRounds - currRound) ? Math.Min(maxScore_c, (int)totalSoFar) : core.Random.Range(0, Math.Min(maxScore_c, (int)totalSoFar) + 1);
					totalSoFar -= givenScore;
					scores.Enqueue(givenScore);
				}

				if (totalSoFar <= 0f) {
					targetScores_s[playerIndex] = scores;
					break;
				} // Only break once we have a valid result
			}
		}

		public override void Dispose() {
			if (!hasBeenDisposed) {
				activeAIs_s[playerIndex] = null;
			}
			base.Dispose();
		}
		public override void Undispose() {
			if (hasBeenDisposed) {
				activeAIs_s[playerIndex] = this;
			}
			base.Undispose();
		}

		/// <summary>
		/// Calculates all the deltas.
		/// </summary>
		public static void StartCounting(float targetTime, int roundsLeft) {
			timeToTarget_s = targetTime;

			for (int i = 0; i < activeAIs_s.Count; i++) {
				if (activeAIs_s[i] != null) {
					int score = targetScores_s[i].Dequeue();
					// Lower target scores press further away from the target time, either early or late.
					selectedDeltas_s[i] = ((maxScore_c - score) * 0.01f) * core.Random.Sign();
				}
			}
		}
		public static void UpdateAll(float dt) {
			for (int i = 0; i < selectedDeltas_s.Count; i++) {
				// Fires only on the frame the shifted countdown crosses from positive to zero or
				// below, so each AI presses once per countdown.
				if (activeAIs_s[i] != null && (timeToTarget_s + selectedDeltas_s[i]) > 0f && (timeToTarget_s + selectedDeltas_s[i] - dt) <= 0f) {
					activeAIs_s[i].isAButtonHit = true;
				}
			}
			timeToTarget_s -= dt;
		}
		protected override void OnUpdate(float dt) {
			// Keeps a press for a single update, then clears it.
			this.isAButtonPrev = this.isAButtonHit;
			isAButtonHit = false;
		}
	}
}
