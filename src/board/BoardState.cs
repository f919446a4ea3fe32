namespace board {
    /// <summary>
    /// What a game in progress is.
    /// </summary>
    public class BoardState {
        /// <summary>
        /// The setup menu's "Mode" choice, in its order: a board game, a sequence of minigames, or free play of single
        /// minigames.
        /// </summary>
        public enum Modes {
            Board = 0,
            MinigameSequence = 1,
            MinigameFreePlay = 2
        }
    }
}
