using System;
using core;
using static core.Util;
using System.Collections.Generic;

namespace minigame.Lootenanny {

	/// <summary>
	/// Breadth-first search outward from the start cell that scores every cell it can reach and
	/// returns the best one found.
	/// </summary>
	public static class AIChooseBestFromGrid<T> {
		/// Arguments:
		/// grid: The grid to search for the best item in. For most efficient use-cases, will likely have
		///       been initialized to `grid.LoadFromHeights(goldToSwing, silverToSwing)` before being passed in.
		/// howToEvalute: Function used to evaluate an item -> return a score.
		///               Delegate<int>(grid, itemRowIndex, itemColumnIndex).
		/// succeedImmediatelyThreshold: As soon as we evaluate an item with a score this high, we stop processing.
		/// startRow, startCol: Where in the `grid` to start from.
		///
		/// Returns:
		/// A `GridPos` with the item's position in the grid.
		public static GridPos ChooseBest (
			List<List<T>> grid,
			EvaluateT howToEvalute,
			double succeedImmediatelyThreshold,
			int startRow,
			int startCol,
			out int bestScore
		) {
			// Ensure starting point is valid.
			if (startRow < 0 || startRow >= grid.Count || startCol < 0 || startCol >= grid[0].Count) {
				throw new IndexOutOfRangeException(
					string.Format("Start position of [{0},{1}] is invalid. Max is [{2},{3}].", startRow, startCol, grid.Count - 1, grid[0].Count - 1));
			}

			// Prepare to search the grid (score matrix, and queue to process).
			int?[][] scores = new int?[grid.Count][]; // grid = index 0 is row, index 1 is col; [row][col]
			for (int i = 0; i < scores.Length; i++) {
				scores[i] = new int?[grid[i].Count];
				for (int j = 0; j < scores[i].Length; j++) {
					scores[i][j] = null;
				}
			}
			var bestPos = new GridPos(startRow, startCol);
			bestScore = int.MinValue;
			var nextPositions = new Queue<GridPos>();
			nextPositions.Enqueue(bestPos);

			// For every item in `grid` not yet evaluated (= `null`), process each item.
			while (nextPositions.Count > 0) {
				var pos = nextPositions.Dequeue();

				int score = howToEvalute(grid, pos.row, pos.col);
				// Ties keep the earlier cell, so the cell nearest the start wins among equal
				// scores.
				if (score > bestScore) {
					bestPos = pos;
					bestScore = score;
					// Once a cell meets the threshold the search stops at once, and out bestScore
					// holds that cell's score.
					if (score >= succeedImmediatelyThreshold) {
						return pos;
					}
				}

				// A cell is marked only when it is taken from the queue, so the same cell can be
				// queued and scored more than once. That is harmless because the score comparison
				// is strict.
				scores[pos.row][pos.col] = score;
				if (pos.row > 0 && !scores[pos.row - 1][pos.col].HasValue) {
					nextPositions.Enqueue(new GridPos(pos.row - 1, pos.col));
				}
				if (pos.row < scores.Length - 1 && !scores[pos.row + 1][pos.col].HasValue) {
					nextPositions.Enqueue(new GridPos(pos.row + 1, pos.col));
				}
				if (pos.col > 0 && !scores[pos.row][pos.col - 1].HasValue) {
					nextPositions.Enqueue(new GridPos(pos.row, pos.col - 1));
				}
				// The right-edge test uses the width of row 0, which again assumes rows of equal
				// length.
				if (pos.col < scores[0].Length - 1 && !scores[pos.row][pos.col + 1].HasValue) {
					nextPositions.Enqueue(new GridPos(pos.row, pos.col + 1));
				}
			}

			return bestPos;
		}
		public delegate int EvaluateT (List<List<T>> grid, int itemGridRow, int itemGridCol);
	}

}
