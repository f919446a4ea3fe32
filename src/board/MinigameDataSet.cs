using System.Collections.Generic;

namespace board {
    /// <summary>
    /// The minigames the game offers, saved with it: the board draws from them by their weights.
    /// </summary>
    public class MinigameDataSet {
        public class MinigameDataEntry {
            public MinigameDataEntry() {
            }

            public MinigameDataEntry(string sceneName, string displayName, string freeplayName, string name,
                                     float selectionWeight, bool isVariation, bool isTutorial) {
                SceneName = sceneName;
                DisplayName = displayName;
                FreeplayName = freeplayName;
                Name = name;
                SelectionWeight = selectionWeight;
                IsVariation = isVariation;
                IsTutorial = isTutorial;
            }

            /// <summary>
            /// The scene under Scenes/Minigame/.
            /// </summary>
            public string SceneName { get; set; }
            /// <summary>
            /// Language keys for the minigame's name and its freeplay brochure.
            /// </summary>
            public string DisplayName { get; set; }
            public string FreeplayName { get; set; }
            /// <summary>
            /// What the board's list of minigames holds.
            /// </summary>
            public string Name { get; set; }
            /// <summary>
            /// 0 leaves the minigame out of a board's selection.
            /// </summary>
            public float SelectionWeight { get; set; }
            public bool IsVariation { get; set; }
            public bool IsTutorial { get; set; }
        }

        public MinigameDataSet() {
            Minigames = new List<MinigameDataEntry>();
        }

        public List<MinigameDataEntry> Minigames { get; private set; }
        public bool CanDuplicateSelections { get; set; }
    }
}
