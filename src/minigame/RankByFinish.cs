using core;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using time;

namespace minigame {
	/*
	 * RankByFinish: This class handles the simple, but common, rank by finish scenario, in which
	 * every player has a distinct finish time.
	 */
	public class RankByFinish {
		public List<int> playerRankings{ get; private set; }		// Note: The lower the ranking, the better! Probably read in order.

		private List<float> playerTimes;							// The time each player finished at.
		private List<int>		playersWhoJustReported = new List<int>();

		private int				currentUnusedRanking;
		private bool			isEarlierBetter;
		private Callbacks.Void	onEnoughPlayersFinished;
		private Callbacks.VInt		onPlayerFinished;

		private bool		isEnabled;

		private float		tieBufferMax;
		private float		tieBufferCurrent;

		// numPlayers: How many players to rank. isEarlierBetter: if true, the ranking cursor starts at 1 and "better" playerRankings indicate a lower number. If false: cursor starts and so on.
		// tieBuffer: If higher than zero, tie finishes will affect all finishes within tieBuffer seconds of each other. Ignores isEarlierBetter ordering.
		// onEnoughPlayersFinished: This callback gets called when everyone has reported and everybody has been ranked.
		// onPlayerFinish: This callback is called when a player is ranked, giving their index as argument.
		public RankByFinish(int numPlayers, bool isEarlierBetter, float tieBuffer, Callbacks.Void onEnoughPlayersFinished, Callbacks.VInt onPlayerFinished = null){
			// Rankings are handed out from a cursor. It counts up from 1 when an earlier finish is
			// better, otherwise it counts down from numPlayers.
			currentUnusedRanking = isEarlierBetter ? 1 : numPlayers;
			playerRankings = new List<int>();
			playerTimes = new List<float>();
			for (int i=0; i<numPlayers; ++i) {
				// -1 marks an unranked player or an unreported time.
				playerRankings.Add(-1);
				playerTimes.Add(-1.0f);
			}

			this.isEarlierBetter = isEarlierBetter;

			tieBufferMax = tieBuffer;
			tieBufferCurrent = -1.0f;

			this.onEnoughPlayersFinished = onEnoughPlayersFinished;
			this.onPlayerFinished = onPlayerFinished;

			isEnabled = true;
		}

		// Should be notified by an outside mechanism when a player has finished the minigame.
		public void ReportFinish(int playerIndex, float currentTime) {
			if (isEnabled) {
				// The update hook is registered only when no tie window is open. Each new finish
				// restarts the full window.
				if (tieBufferCurrent < 0) {
					Game.Instance.Updater.RegisterForUpdate(UpdateTieTimes);
				}
				tieBufferCurrent = tieBufferMax;
				playersWhoJustReported.Add(playerIndex);
				// playerIndex must be in range 0 to numPlayers-1. Reports that arrive after
				// ranking has ended are ignored.
				playerTimes[playerIndex] = currentTime;
			}
		}

		// Any finish still in the tie buffer (or otherwise), begin their ranking.
		// Example usage: If you have still unranked players who are not included in the finish metric (eg, people who don't start the game but are still counted as a player), you might rank
		// them here since they will not be included when finishers are ranked.
		public void ForceReportIfUnfinished(int playerIndex) {
			// Players already ranked are skipped, so forcing never moves the cursor twice for the
			// same player.
			if (playerRankings[playerIndex] >= 0) {
				return;
			}
			playerRankings[playerIndex] = currentUnusedRanking;
			currentUnusedRanking += isEarlierBetter ? 1 : -1;
		}

		private void UpdateTieTimes(float t) {
			tieBufferCurrent -= t;

			if (tieBufferCurrent < 0) {
				Game.Instance.Updater.UnregisterForUpdate(UpdateTieTimes);

				// We've waited enough! Finalize scoring.
				// Remember - lower == better. E.g., if we're ranking lower to greater, a lower number would be better (so reporters report backwards).
				int playerIndexRanking = currentUnusedRanking + (isEarlierBetter ? 0 : -1) * (playersWhoJustReported.Count - 1);

				for (int i = 0; i < playersWhoJustReported.Count; ++i) {
					int playerIndex = playersWhoJustReported[i];

					// Only pay attention between ranks if needed.
					if (playerRankings[playerIndex] < 0) {
						playerRankings[playerIndex] = playerIndexRanking;

						if (onPlayerFinished != null) {
							onPlayerFinished(playerIndex);
						}

						currentUnusedRanking += isEarlierBetter ? 1 : -1;
					}
				}

				playersWhoJustReported.Clear();

				if (HaveEnoughReported()) {
					// Anyone still unranked once enough players have reported gets the worst rank:
					// the player count, or 1 when counting down.
					int lastIndex = isEarlierBetter ? playerRankings.Count : 1;
					// Give any player still unranked the remaining ranking.
					for (int i = 0; i < playerRankings.Count; ++i) {
						if (playerRankings[i] < 0) {
							playerRankings[i] = lastIndex;
						}
					}

					onEnoughPlayersFinished();
					// After the callback, further reports and timers are ignored.
					isEnabled = false;
					MessageOnEnoughReported();
				}

			}
		}

		private bool HaveEnoughReported() {
			// Counting up, this is already true once the cursor reaches the player count, so the
			// last player can be left for the fill-in above.
			return (isEarlierBetter && (currentUnusedRanking >= playerRankings.Count))
				|| !isEarlierBetter && (currentUnusedRanking <= 1);
		}

		private void MessageOnEnoughReported() {
			StringBuilder timesBuilder = new StringBuilder();
			for (int i = 0; i < playerTimes.Count; ++i) {
				timesBuilder.Append(" " + playerTimes[i].ToString("###0.0#"));
			}

			Game.Instance.Messenger.SendMessage("RankByFinish reports finish with times:" + timesBuilder);
		}
	}
}
