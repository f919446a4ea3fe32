using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace minigame.common {
	/// <summary>
	/// Writes a game's results to the log as they come, so a play session leaves a record without
	/// anyone typing at a console. Finishes are gathered and written by Output; scores are written
	/// at once.
	/// </summary>
	public class AutoLog {
		private readonly string gameName;
		private readonly List<string> finishes = new List<string>();

		public AutoLog(string gameName) {
			this.gameName = gameName;
		}

		public void ReportPlayerFinish(int playerIndex, float time) {
			finishes.Add(string.Format("P{0}: {1:0.00}s", playerIndex, time));
		}

		/// <summary>
		/// Writes the finishes reported so far, in the order they were reported.
		/// </summary>
		public void Output() {
			Write("finishes " + string.Join(", ", finishes));
		}

		/// <summary>
		/// Writes the score of each player the scorer holds one for, from player 0 up.
		/// </summary>
		public void LogScorerScores(Scorer scorer) {
			List<double> scores = new List<double>();
			for (int i = 0; scorer.HasScoreFor(i); i++) {
				scores.Add(scorer.GetScore(i).Value);
			}
			LogScorerScores(scores);
		}

		/// <summary>
		/// Writes the given scores, indexed by player.
		/// </summary>
		public void LogScorerScores<T>(IList<T> scores) {
			StringBuilder text = new StringBuilder("scores");
			for (int i = 0; i < scores.Count; i++) {
				text.Append(i == 0 ? " " : ", ").Append("P").Append(i).Append(": ").Append(scores[i]);
			}
			Write(text.ToString());
		}

		private void Write(string message) {
			Debug.Log("[AutoLog] " + gameName + ": " + message);
		}
	}
}
