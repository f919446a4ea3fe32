/*
 * Tracks one game session: the chosen board, turn counters, the minigame list, players, and one
 * packed unsigned integer of state flags. Bits 0–3 hold the board, minigame, minigame-only and
 * minigame-sequence flags. Bits 4–11 hold four 2-bit fields, one per player, each storing the
 * player's minigame rank minus one. The setters and queries below all read and rewrite that one
 * integer.
 */
using System;
using System.Collections.Generic;
using player;


namespace board
{
    public class BoardData
    {
        /// <summary>
        /// Both lists are created here and have private setters, so they are never null after
        /// construction.
        /// </summary>
        public BoardData()
        {
            if (Minigames == null)
                Minigames = new List<string>();

            if (Players == null)
                Players = new List<PlayerData>();
        }

        private const uint boardBit_c = 1u;
        private const uint minigameBit_c = 2u;
        private const uint minigameOnlyBit_c = 4u;
        private const uint minigameSequenceBit_c = 8u;
        /// <summary>
        /// Each player's rank field is two bits wide, so these low bits sit two positions apart.
        /// </summary>
        private const uint minigameRankLowBitP1_c = 16u;
        private const uint minigameRankLowBitP2_c = 64u;
        private const uint minigameRankLowBitP3_c = 256u;
        private const uint minigameRankLowBitP4_c = 1024u;

        public int Index { get; set; }
        public string SelectedBoard { get; set; }

        public short CurrentTurn { get; set; }
        public short TurnTotal { get; set; }

        public uint GameState { get; private set; }

        public int MonsterMax { get; set; }
        public int Seed { get; set; }

        public List<string> Minigames { get; private set; }
        public List<PlayerData> Players { get; private set; }

        /// <summary>
        /// Only the flags, rankings and turn counter are cleared; the lists, Seed and Index are
        /// kept.
        /// </summary>
        public void Reset()
        {
            GameState = 0u;
            CurrentTurn = 0;
        }

        public bool IsInMinigame() { return (GameState & minigameBit_c) != 0; }
        public bool IsInBoard() { return (GameState & boardBit_c) != 0; }
        public bool IsInMinigameOnly() { return (GameState & minigameOnlyBit_c) != 0; }
        public bool IsInMinigameSequence() { return (GameState & minigameSequenceBit_c) != 0; }

        /// <summary>
        /// Treats CurrentTurn as 1-based: turn 1 reads Minigames[0].
        /// </summary>
        public string GetCurrentMinigame() { return Minigames[CurrentTurn - 1]; }
        /// <summary>
        /// With TurnTotal 10, the game is over once CurrentTurn reaches 11.
        /// </summary>
        public bool IsGameOver() { return CurrentTurn > TurnTotal; }

        public void SetMinigameState(bool isOn, bool shouldClearAllState = false)
        {
            GameState = isOn ? GameState | minigameBit_c : GameState & ~minigameBit_c;

            // If application decides to leave the minigame without player(s) having finished it yet (e.g. exit out to main menu), they want to clear the minigame rankings, too.
            if (shouldClearAllState)
                GameState &= ~((minigameRankLowBitP1_c | minigameRankLowBitP2_c | minigameRankLowBitP3_c | minigameRankLowBitP4_c) * 3);
        }

        /// <summary>
        /// Assigns rather than ORs, so rankings and any other flags are wiped.
        /// </summary>
        public void SetInitialBoardState() { GameState = boardBit_c | minigameBit_c; }

        public void SetInitialMinigameOnlyState() { GameState |= minigameOnlyBit_c; }
        public void SetNoMoreMinigameOnlyState() { GameState &= ~minigameOnlyBit_c; }

        /// <summary>
        /// Also assigns, dropping the board and minigame flags.
        /// </summary>
        public void SetInitialMinigameSequenceState() { GameState = minigameSequenceBit_c; }
        public void SetNoMoreMinigameSequenceState() { GameState &= ~minigameSequenceBit_c; }

        public void SetMinigameRankings(IList<int> rankings)
        {
            // Fewer than four rankings is allowed; players beyond the list keep their stored
            // field.
            if (rankings.Count > 4)
                throw new ArgumentException(string.Format("{0} is more rankings than the expected 4 players.", rankings.Count));

            for (int i = 0; i < rankings.Count; ++i)
            {
                if (rankings[i] > 4 || rankings[i] < 1)
                    throw new ArgumentException(string.Format("Invalid ranking of {0} for player {1}.", rankings[i], i+1));

                uint playerLowBit = BitForPlayer(i);
                uint clearBitMask = (playerLowBit * 3);             // Quick hack for a mask of all bits this player uses (low and high bit).
                // Player 2 (i=1) with rank 3 gives 64 * 2 = 128, setting only the high bit of that
                // field.
                uint updateBitMask = (playerLowBit * (uint)(rankings[i] - 1));
                GameState = (GameState & ~clearBitMask) | updateBitMask;
            }
        }

        public IList<int> GetMinigameRankings()
        {
            List<int> rankings = new List<int>();
            for(int i = 0; i < 4; ++i)
            {
                // For player 2 the low bit is 64, giving shift position 6.
                int bitPos = (int)Math.Log(BitForPlayer(i), 2);
                int ranking = (int)((GameState >> bitPos)) & 3;
                // A field that was never set reads 0 and comes back as rank 1.
                rankings.Add(ranking + 1);
            }
            return rankings;
        }

        private static uint BitForPlayer(int index)
        {
            // Any index above 2 maps to player 4's bit.
            return (uint)(index == 0 ? minigameRankLowBitP1_c : index == 1 ? minigameRankLowBitP2_c : index == 2 ? minigameRankLowBitP3_c : minigameRankLowBitP4_c);
        }
    }

}
