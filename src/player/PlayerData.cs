/*
 * Holds one player's game state: identity and input type, score, board space, owned and scored
 * monsters, minigame rank counts, visited locations and per-turn scores. Clone takes a snapshot
 * and RevertToClone restores one, so callers can save a player's state and roll back to it.
 */
using System.Collections.Generic;
using UnityEngine;
using board;
using board.monster;

namespace player {
	/// <summary>
	/// These represent the game achievements (i.e. overall) for a player.
	/// </summary>
	public class PlayerData
	{
		public string Character { get; set; }
		public int CharacterIndex { get; set; }
		public int PlayerIndex { get; set; }
		public PlayerProfile.PlayerType InputType { get; set; }

		public int Score { get; set; }
		public int CurrentSpace { get; set; }
		public List<MonsterInstanceData> Monsters { get; private set; }
		public List<BoardAI.TargetSpace> TargetSpaces { get; set; }
		public List<int> CountMinigameRanks { get; private set; }
		public List<MonsterInstanceData.IconTuple> ScoredMonsters { get; private set; }
		public List<string> VisitedLocations { get; private set; }
		public List<int> ScoreByTurn { get; set; }

		/// <summary>
		/// Every list starts empty except CountMinigameRanks, which starts as four zeros, so no
		/// list property is null on a new object.
		/// </summary>
		public PlayerData()
		{
			if (Monsters == null){
				Monsters = new List<MonsterInstanceData>();
			}
			if (TargetSpaces == null){
				TargetSpaces = new List<BoardAI.TargetSpace>();
			}
			if (CountMinigameRanks == null || CountMinigameRanks.Count < 4){ // Ranks are max 4, so make a max
				CountMinigameRanks = new List<int>(new int[4]);
			}
			if (ScoredMonsters == null){
				ScoredMonsters = new List<MonsterInstanceData.IconTuple>();
			}
			if (VisitedLocations == null){
				VisitedLocations = new List<string>();
			}
			if (ScoreByTurn == null){
				ScoreByTurn = new List<int>();
			}
		}

		/// <summary>
		/// Monsters are cloned one by one, so the copy owns its own monster objects; the other
		/// lists are new lists holding the same elements.
		/// </summary>
		public PlayerData Clone()
		{
			PlayerData clone = new PlayerData();
			clone.Character = this.Character;
			clone.CharacterIndex = this.CharacterIndex;
			clone.PlayerIndex = this.PlayerIndex;
			clone.InputType = this.InputType;

			clone.Score = this.Score;
			clone.CurrentSpace = this.CurrentSpace;
			clone.Monsters = new List<MonsterInstanceData>();
			for (int i = 0; i < this.Monsters.Count; ++i){
				clone.Monsters.Add(this.Monsters[i].Clone());
			}
			clone.TargetSpaces = new List<BoardAI.TargetSpace>(this.TargetSpaces);
			clone.CountMinigameRanks = new List<int>(this.CountMinigameRanks);
			clone.ScoredMonsters = new List<MonsterInstanceData.IconTuple>(this.ScoredMonsters);
			clone.VisitedLocations = new List<string>(this.VisitedLocations);
			clone.ScoreByTurn = new List<int>(this.ScoreByTurn);
			return clone;
		}

		/// <summary>
		/// Monsters is cleared and refilled in place, so existing references to that list see the
		/// restored contents. The other lists are replaced, so old references keep the pre-revert
		/// data. Monsters are cloned again, which leaves the snapshot intact so it can be restored
		/// more than once.
		/// </summary>
		public void RevertToClone(PlayerData clone)
		{
			Character = clone.Character;
			CharacterIndex = clone.CharacterIndex;
			PlayerIndex = clone.PlayerIndex;
			InputType = clone.InputType;

			Score = clone.Score;
			CurrentSpace = clone.CurrentSpace;
			Monsters.Clear();
			for (int i = 0; i < clone.Monsters.Count; ++i){
				Monsters.Add(clone.Monsters[i].Clone());
			}
			TargetSpaces = new List<BoardAI.TargetSpace>(clone.TargetSpaces);
			CountMinigameRanks = new List<int>(clone.CountMinigameRanks);
			ScoredMonsters = new List<MonsterInstanceData.IconTuple>(clone.ScoredMonsters);
			VisitedLocations = new List<string>(clone.VisitedLocations);
			ScoreByTurn = new List<int>(clone.ScoreByTurn);
		}
	}
}
