/*
 * Keeps one boxed score per player index, and wires each box so that any change runs
 * OnScoreChanged. OnScoreChanged tells every registered callback whether its player currently
 * holds the top score. Rankings come from the static GetRankings, which ranks each score by its
 * place in a descending copy. CreateScoreFor must run for a player before
 * AddCallbackOnceWinningFor is called for that player.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using core;
using static core.Callbacks;
using ui;
using UnityEngine;

namespace minigame {
  public class Scorer {
		/// <summary>
		/// Tied scores share the better rank, and the next rank is skipped: [5, 8, 5] sorts to [8,
		/// 5, 5] and gives ranks [2, 1, 2]. An empty input gives an empty list.
		/// </summary>
		public static IList<int> GetRankings(IList<double> scores) {
			List<int> returnThis = new List<int>();
			List<double> toSort = new List<double>(scores);
			toSort.Sort();
			toSort.Reverse();
			for(int i=0; i<scores.Count; i++) {
				returnThis.Add(toSort.IndexOf(scores[i])+1);
			}
			StringBuilder sb=new StringBuilder();
			for(int i=0; i<scores.Count; i++) {
				sb.Append(" "+scores[i].ToString("####0.0#"));
			}
			Game.Instance.Messenger.SendMessage("Scorer reports rankings for scores:"+sb.ToString());
			return returnThis;
		}

		private List<Score> scores = new List<Score>();
		private Dictionary<int,VBool> callbacksOnceWinning = new Dictionary<int,VBool>();

		/// <summary>
		/// Matches the stored playerIndex rather than the list position. An unknown index logs a
		/// warning and returns null.
		/// </summary>
		public Box<double> GetScore(int playerIndex) {
			Score found = scores.Where(score => score.playerIndex==playerIndex).FirstOrDefault();
			if(found==null) {
				core.Logger.Warning("Scorer could not GetScore for a playerIndex of "+playerIndex+".");
				return null;
			}
			return found.score;
		}

		public bool HasScoreFor(int playerIndex) {
			Score found = scores.Where(score => score.playerIndex==playerIndex).FirstOrDefault();
			return found!=null;
		}

		public Box<double> CreateScoreFor(int playerIndex, double initialScore, BoxedValueDisplayer<double> scoreOutput = null) {
			Score s = new Score(playerIndex, scoreOutput, initialScore, () => OnScoreChanged(playerIndex));
			scores.Add(s);
			if(scoreOutput!=null) scoreOutput.SetDisplayedObject(s.score);
			return s.score;
		}

		public void AddCallbackOnceWinningFor(int playerIndex, VBool callback) {
			if(!scores.Select(s => s.playerIndex).Contains(playerIndex)) {
				throw new ArgumentException("Scorer doesn't have a playerIndex of "+playerIndex);
			}
			// Dictionary.Add throws if this player already has a callback. The following call
			// reports the current winning state straight away.
			callbacksOnceWinning.Add(playerIndex, callback);
			OnScoreChanged(playerIndex);
		}

		public IList<int> GetRankings() { return GetRankings(scores.Select(s => s.score.Value).ToList()); }

		public double GetProportionOfWinner(int playerIndex) {
			double highest = scores.Select(s => s.score.Value).Max();
			// Unlike GetScore, this indexes scores by list position. When the top score is 0 or
			// below, every player gets 1. Otherwise, scores of 4 and 8 give 0.5 for the first.
			return highest <= 0 ? 1 : (double)scores[playerIndex].score/(double)highest;
		}

		private void OnScoreChanged(int playerIndex) {
			if(callbacksOnceWinning.Count==0) return;
			double highest = scores.Select(s => s.score.Value).Max();
			// While the top score is 0 or negative no callback runs, so nobody counts as winning
			// at the start. On a tie, every tied player is told true.
			if(highest <= 0) return;
			for(int i=0; i<scores.Count; i++) {
				if(callbacksOnceWinning.ContainsKey(scores[i].playerIndex)) {
					callbacksOnceWinning[scores[i].playerIndex].Invoke(scores[i].score.Value==highest);
				}
			}
		}

		/// <summary>
		/// Pairs a player index with its score box. The display binding itself is made in
		/// CreateScoreFor.
		/// </summary>
		private class Score {
			public int playerIndex;
			public BoxedValueDisplayer<double> scoreOutput;
			public Box<double> score;
			public Score(int playerIndex, BoxedValueDisplayer<double> scoreOutput, double initialScore, Box<double>.OnChanged onChanged) {
				this.playerIndex = playerIndex;
				this.scoreOutput = scoreOutput;
				this.score = new Box<double>(initialScore);
				this.score.onChanged += onChanged;
			}
		}
	}

	
}
