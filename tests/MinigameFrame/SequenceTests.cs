/*
 * Tests the minigame order in sequence mode. The first call from the main menu fills the board's
 * list with each minigame whose selection weight is positive, each exactly once. Later calls walk
 * that list and wrap back to its start, and CurrentTurn stays at 1 throughout. From the main menu
 * the current entry is returned again rather than the next one.
 */
using System.Linq;
using board;
using minigame.common;
using Xunit;

namespace Tests.MinigameFrame
{
    public class SequenceTests : MinigameScene
    {
        [Fact]
        public void TheSequenceWalksTheChosenMinigamesAndComesRoundAgain()
        {
            CreateMinigameGame(Mode.Sequence);
            BoardData boardData = game.Save.saveData.Board;

            string first = MinigameSequenceRunner.GetNextMinigameScenePath(isFromMainMenu: true);

            // Only minigames with a positive weight belong in the sequence, and the two asserts
            // below check that there are as many entries as distinct ones, so none repeats.
            int count = game.Save.saveData.MinigameList.Minigames.Count(m => m.SelectionWeight > 0);
            Assert.Equal(count, boardData.Minigames.Distinct().Count());
            Assert.Equal(count, boardData.Minigames.Count);
            Assert.Equal(1, boardData.CurrentTurn);
            Assert.Equal("Scenes/Minigame/" + MinigameSelector.GetSceneName(boardData.Minigames[0]), first);
            for (int i = 1; i < count; i++)
            {
                Assert.Equal("Scenes/Minigame/" + MinigameSelector.GetSceneName(boardData.Minigames[i]), MinigameSequenceRunner.GetNextMinigameScenePath(false));
            }
            // One call past the last entry wraps round to the first.
            Assert.Equal(first, MinigameSequenceRunner.GetNextMinigameScenePath(false));
            Assert.Equal(1, boardData.CurrentTurn);

            // From the main menu the current minigame is played again, not the next one.
            MinigameSequenceRunner.IncrementMinigame();
            // Two calls from the main menu return the same path, so neither of them advances; only
            // IncrementMinigame moves CurrentTurn to 2.
            Assert.Equal(MinigameSequenceRunner.GetNextMinigameScenePath(true), MinigameSequenceRunner.GetNextMinigameScenePath(true));
            Assert.Equal(2, boardData.CurrentTurn);
        }
    }
}
