/*
 * Turns a looping, 1-based turn counter over the default board's minigame list into a scene path,
 * filling an empty list on first use. Each advance of the counter requests a save.
 */
using board;
using core;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace minigame.common {
	public static class MinigameSequenceRunner {
		public static string GetNextMinigameScenePath(bool isFromMainMenu) {
			board.BoardData boardData = Game.Instance.Save.saveData.GetDefaultBoard();
			if (boardData.Minigames.Count == 0) {
				boardData.Minigames.AddRange(MinigameSelector.Select(-1, null));
				boardData.CurrentTurn = 1;
			}

			if (!isFromMainMenu) {
				IncrementMinigame();
			}

			// CurrentTurn is 1-based: with three minigames, turns 1 to 3 read indexes 0 to 2, and
			// IncrementMinigame wraps turn 4 back to 1.
			string scene = MinigameSelector.GetSceneName(boardData.Minigames[boardData.CurrentTurn - 1]);
			return "Scenes/Minigame/" + scene;
		}
		public static void IncrementMinigame() {
			board.BoardData boardData = Game.Instance.Save.saveData.GetDefaultBoard();
			boardData.CurrentTurn++;

			// Just loop around.
			if (boardData.CurrentTurn > boardData.Minigames.Count) {
				boardData.CurrentTurn = 1;
			}
			Game.Instance.Save.RequestSave();
		}
	}
}
