/*
 * Checks once, after a delay, that the referenced save object holds exactly the expected board
 * data. That means fixed header values, two named minigames, one player with index, input type and
 * score, and two monsters with their happiness, goals and visited locations. Run returns false at
 * the first mismatch, and its result goes into didPass for an assertion component to read.
 */
using player;
using UnityEngine;

namespace shared.integrationTest
{
	public class SaveTester : MonoBehaviour
	{
		/// <summary>
		/// This gets loaded from the referenced Save object.
		/// The save data here must match the expected contents of the Test_SaveLoad.yml file:
		/// Index: 321
		/// GameState: 12345
		/// CurrentTurn: 1
		/// TotalTurn: 2
		/// Minigames: ["TestMinigame1", "TestMinigame2"]
		/// MonsterMax: 42
		/// Seed: 54321
		/// Players: 
		///		- "Testy McTesterson":
		///			PlayerIndex: 1
		///			InputType:	Human
		///			Score:		123
		///			Monsters: 
		///				- "Owlgebra":
		///					CurrentHappiness: 42
		///					GoalsMet: [true, false]
		///					VisitedLocations: ["TheCoolSpot"]
		///				- "Chinchilly":
		///					CurrentHappiness: 9
		///					GoalsMet: []
		///					VisitedLocations: []
		/// </summary>
		[SerializeField]
		[Tooltip("See SaveTester for the expected contents of this save file.")]
		private Save save;

		/// <summary>
		/// Exposed so that an AssertionComponent can pick up on it.
		/// </summary>
		[Tooltip("Exposed so that an AssertionComponent can pick up on it.")]
		public bool didPass;

		[SerializeField]
		private float delayTime;
		private bool hasRun = false;

		public void Update()
		{
			delayTime -= time.Time.deltaTime;
			// hasRun makes the check run only once. With delayTime 0.5 and deltaTime 0.2, the
			// value goes 0.3, then 0.1, then -0.1, so the check runs on the third frame.
			if (delayTime < 0 && !hasRun)
			{
				hasRun = true;
				didPass = Run();
			}
		}

		bool Run()
		{
			// Each list's count is checked before its items are indexed, so a shorter list returns
			// false instead of throwing an out-of-range exception.
			if (save.saveData.Board.Index != 321)
			{
				return false;
			}
			if (save.saveData.Board.GameState != 12345)
			{
				return false;
			}
			if (save.saveData.Board.CurrentTurn != 1)
			{
				return false;
			}
			if (save.saveData.Board.TurnTotal != 2)
			{
				return false;
			}
			if (save.saveData.Board.MonsterMax != 42)
			{
				return false;
			}
			if (save.saveData.Board.Seed != 54321)
			{
				return false;
			}

			if (save.saveData.Board.Minigames.Count != 2)
			{
				return false;
			}
			// CompareTo is culture-sensitive; only a result of 0 counts as a match.
			if (save.saveData.Board.Minigames[0].CompareTo("TestMinigame1") != 0)
			{
				return false;
			}
			if (save.saveData.Board.Minigames[1].CompareTo("TestMinigame2") != 0)
			{
				return false;
			}

			// The count must be exactly one, so an extra player fails even if the first player
			// matches.
			if (save.saveData.Board.Players.Count != 1)
			{
				return false;
			}
			if (save.saveData.Board.Players[0].Character.CompareTo("Testy McTesterson") != 0)
			{
				return false;
			}
			if (save.saveData.Board.Players[0].PlayerIndex != 1)
			{
				return false;
			}
			if (save.saveData.Board.Players[0].InputType != PlayerProfile.PlayerType.Human)
			{
				return false;
			}
			if (save.saveData.Board.Players[0].Score != 123)
			{
				return false;
			}

			// A count of exactly 2 guarantees that index 1 is valid further down.
			if (save.saveData.Board.Players[0].Monsters.Count != 2)
			{
				return false;
			}
			if (save.saveData.Board.Players[0].Monsters[0].Name.CompareTo("Owlgebra") != 0)
			{
				return false;
			}
			if (save.saveData.Board.Players[0].Monsters[0].CurrentHappiness != 42)
			{
				return false;
			}
			// GoalsMet must be exactly [true, false], in that order.
			if (save.saveData.Board.Players[0].Monsters[0].GoalsMet.Count != 2)
			{
				return false;
			}
			if (save.saveData.Board.Players[0].Monsters[0].GoalsMet[0] != true)
			{
				return false;
			}
			if (save.saveData.Board.Players[0].Monsters[0].GoalsMet[1] != false)
			{
				return false;
			}
			if (save.saveData.Board.Players[0].Monsters[0].VisitedLocations.Count != 1)
			{
				return false;
			}
			if (save.saveData.Board.Players[0].Monsters[0].VisitedLocations[0].Equals("TheCoolSpot") != true)
			{
				return false;
			}
			if (save.saveData.Board.Players[0].Monsters[1].Name.CompareTo("Chinchilly") != 0)
			{
				return false;
			}
			if (save.saveData.Board.Players[0].Monsters[1].CurrentHappiness != 9)
			{
				return false;
			}
			// The second monster must have empty goal and location lists, so any entries there
			// fail the check.
			if (save.saveData.Board.Players[0].Monsters[1].GoalsMet.Count != 0)
			{
				return false;
			}
			if (save.saveData.Board.Players[0].Monsters[1].VisitedLocations.Count != 0)
			{
				return false;
			}

			// This is reached only when every field matches.
			return true;
		}
	}
}
