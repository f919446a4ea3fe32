using System;
using System.Collections.Generic;
using System.Linq;
using core;

namespace board {
    /// <summary>
    /// Picks the minigames a game will play, and finds their scenes.
    /// </summary>
    public static class MinigameSelector {
        /// <summary>
        /// Draws turnTotal minigame names at random, each with a chance in proportion to its SelectionWeight (0 leaves it
        /// out); a negative turnTotal draws every minigame with a weight once each, and more up to the saved board's
        /// TurnTotal when there are fewer. Without CanDuplicateSelections a
        /// minigame is drawn again only after every other one has been. Draws from minigameDataSet, or from the saved
        /// list when it is null.
        /// </summary>
        public static List<string> Select(int turnTotal, MinigameDataSet minigameDataSet = null) {
            if (minigameDataSet == null) {
                minigameDataSet = Game.Instance.Save.saveData.MinigameList;
            }
            List<MinigameDataSet.MinigameDataEntry> selectable = minigameDataSet.Minigames.Where(m => m.SelectionWeight > 0).ToList();
            if (turnTotal < 0) {
                turnTotal = Math.Max(selectable.Count, Game.Instance.Save.saveData.GetDefaultBoard().TurnTotal);
            }

            List<string> selected = new List<string>();
            List<MinigameDataSet.MinigameDataEntry> pool = new List<MinigameDataSet.MinigameDataEntry>();
            while (selected.Count < turnTotal && selectable.Count > 0) {
                if (pool.Count == 0) {
                    pool.AddRange(selectable);
                }
                MinigameDataSet.MinigameDataEntry drawn = DrawByWeight(pool);
                selected.Add(drawn.Name);
                if (!minigameDataSet.CanDuplicateSelections) {
                    pool.Remove(drawn);
                }
            }
            return selected;
        }

        /// <summary>
        /// Throws an ArgumentException if no minigame has that name.
        /// </summary>
        public static string GetSceneName(string name) {
            MinigameDataSet.MinigameDataEntry entry = Game.Instance.Save.saveData.MinigameList.Minigames.FirstOrDefault(m => m.Name == name);
            if (entry == null) {
                throw new ArgumentException(string.Format("No minigame is named {0}.", name));
            }
            return entry.SceneName;
        }

        private static MinigameDataSet.MinigameDataEntry DrawByWeight(List<MinigameDataSet.MinigameDataEntry> pool) {
            float roll = core.Random.Range(0f, pool.Sum(m => m.SelectionWeight));
            for (int i = 0; i < pool.Count; i++) {
                roll -= pool[i].SelectionWeight;
                if (roll < 0) {
                    return pool[i];
                }
            }
            return pool[pool.Count - 1];
        }
    }
}
