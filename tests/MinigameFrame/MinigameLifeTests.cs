using System.Linq;
using minigame;
using ui;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.MinigameFrame
{
    public class MinigameLifeTests : MinigameScene
    {
        private const string ScenePath = "Scenes/Minigame/Test";

        private TestMinigameController Enter(Mode mode)
        {
            CreateMinigameGame(mode);
            RegisterInstructionVideos("FishBowl");
            EnterScene(ScenePath, () => BuildController<TestMinigameController>("Minigame"));
            return Object.FindObjectOfType<TestMinigameController>();
        }

        [Fact]
        public void OnTheBoardAMinigameRunsFromInstructionsToRankingsAndBackToTheBoard()
        {
            TestMinigameController controller = Enter(Mode.Board);
            MinigameInstructionDisplayer instructions = Object.FindObjectOfType<MinigameInstructionDisplayer>();
            Assert.Equal("FishBowl_name", Get<Text>(instructions, "minigameNameText").text);
            Assert.False(controller.HasStarted);

            ReadyAllPlayers();
            Assert.False(controller.HasStarted);
            RunUntil(() => controller.HasStarted, 2f, "the ready-go");
            Assert.True(Get<audio.AudioPlayer>(controller, "musicPlayer").IsPlaying);
            RunFor(1f);
            Assert.InRange(controller.Lifetime, 0.9f, 1.1f);

            controller.rankingsToDeclare = new[] { 2, 1, 3, 1 };
            controller.Finish();
            controller.Finish();
            Assert.Equal(1, controller.endAlerts);
            Assert.False(Get<audio.AudioPlayer>(controller, "musicPlayer").IsPlaying);
            float lifetime = controller.Lifetime;
            RunFor(2.1f);
            Assert.Equal(lifetime, controller.Lifetime);

            Assert.Equal(new[] { 1, 3 }, controller.winners);
            Assert.Equal(new[] { 0, 2 }, controller.losers);
            string winnersText = controller.GetComponentsInChildren<Text>().Single(t => t.text.StartsWith("WinnerPrefix")).text;
            Assert.Contains("WinnerBetween", winnersText);
            Assert.EndsWith("WinnerSuffixPlural", winnersText);
            board.BoardData boardData = game.Save.saveData.Board;
            Assert.Equal(new[] { 2, 1, 3, 1 }, boardData.GetMinigameRankings());
            Assert.Equal(1d, game.Save.saveData.Flags["CompletedMinigame_FishBowl"]);

            RunUntil(() => Object.FindObjectOfType<PostMinigameMenuController>() != null, 5f, "the results menu");
            RunUntil(() => ActiveScene() == "Assets/" + OriginScene(Mode.Board) + ".unity", 15f, "the board");
            Assert.Equal(new[] { 0, 1, 0, 1 }, boardData.Players.Select(p => p.Score));
            Assert.Equal(new[] { 2, 1, 3, 1 }, boardData.Players.Select(p => System.Array.IndexOf(p.CountMinigameRanks.ToArray(), 1) + 1));
            Assert.False(boardData.IsInMinigame());
            Assert.Empty(Host.Exceptions);
        }
    }
}
