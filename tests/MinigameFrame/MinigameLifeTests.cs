/*
 * Runs the test minigame scene end to end. Enter prepares a game for the given mode, can turn one
 * player into a computer player, and opens the scene with a TestMinigameController. The tests then
 * ready the players, wait for the start, set rankings and call Finish. The board test follows the
 * results back to the board, PlayToResultsMenu stops on the results menu so the theory can check
 * where each menu choice leads in Freeplay and Sequence modes, and the last test covers a
 * sequence's final turn.
 */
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

        private TestMinigameController Enter(Mode mode, int computerPlayer = -1)
        {
            CreateMinigameGame(mode);
            // The default of -1 leaves every player human. The change goes into the save's board,
            // and ReloadCurrentPlayers rebuilds the profiles from it.
            if (computerPlayer >= 0)
            {
                game.Save.saveData.Board.Players[computerPlayer].InputType = player.PlayerProfile.PlayerType.AI_Medium;
                game.ReloadCurrentPlayers();
            }
            RegisterInstructionVideos("FishBowl");
            EnterScene(ScenePath, () => BuildController<TestMinigameController>("Minigame"));
            return Object.FindObjectOfType<TestMinigameController>();
        }

        [Fact]
        public void OnTheBoardAMinigameRunsFromInstructionsToRankingsAndBackToTheBoard()
        {
            TestMinigameController controller = Enter(Mode.Board, computerPlayer: 3);
            // Before the start, the computer player's input is WaitThenA; the check after the
            // ready-go finds TestAIInput there instead.
            Assert.IsType<input.ai.WaitThenA>(game.CurrentPlayers[3].inputSource);
            MinigameInstructionDisplayer instructions = Object.FindObjectOfType<MinigameInstructionDisplayer>();
            Assert.Equal("FishBowl_name", Get<Text>(instructions, "minigameNameText").text);
            Assert.False(controller.HasStarted);

            // Readying does not start the game at once; the ready-go takes up to 2 s.
            ReadyAllPlayers();
            Assert.False(controller.HasStarted);
            RunUntil(() => controller.HasStarted, 2f, "the ready-go");
            TestAIInput ai = Assert.IsType<TestAIInput>(game.CurrentPlayers[3].inputSource);
            Assert.Equal(1, ai.starts);
            Assert.True(Get<audio.AudioPlayer>(controller, "musicPlayer").IsPlaying);
            RunFor(1f);
            Assert.InRange(controller.Lifetime, 0.9f, 1.1f);

            // Players 1 and 3 share rank 1, so they are the winners and players 0 and 2 the
            // losers. Calling Finish twice still gives one end alert and one AI end, and Lifetime
            // stops advancing.
            controller.rankingsToDeclare = new[] { 2, 1, 3, 1 };
            controller.Finish();
            controller.Finish();
            Assert.Equal(1, controller.endAlerts);
            Assert.Equal(1, ai.ends);
            Assert.False(Get<audio.AudioPlayer>(controller, "musicPlayer").IsPlaying);
            float lifetime = controller.Lifetime;
            RunFor(2.1f);
            Assert.Equal(lifetime, controller.Lifetime);

            Assert.Equal(new[] { 1, 3 }, controller.winners);
            Assert.Equal(new[] { 0, 2 }, controller.losers);
            string winnersText = controller.GetComponentsInChildren<Text>().Single(t => t.text.StartsWith("WinnerPrefix")).text;
            Assert.Contains("WinnerBetween", winnersText);
            // Two winners give the plural suffix, with the between text joining their names.
            Assert.EndsWith("WinnerSuffixPlural", winnersText);
            board.BoardData boardData = game.Save.saveData.Board;
            Assert.Equal(new[] { 2, 1, 3, 1 }, boardData.GetMinigameRankings());
            Assert.Equal(1d, game.Save.saveData.Flags["CompletedMinigame_FishBowl"]);

            RunUntil(() => Object.FindObjectOfType<PostMinigameMenuController>() != null, 5f, "the results menu");
            RunUntil(() => ActiveScene() == "Assets/" + OriginScene(Mode.Board) + ".unity", 15f, "the board");
            // Each rank-1 player gains one point. Each player's rank counts hold a 1 at position
            // rank - 1, so player 2, ranked 3, finds its 1 at index 2.
            Assert.Equal(new[] { 0, 1, 0, 1 }, boardData.Players.Select(p => p.Score));
            Assert.Equal(new[] { 2, 1, 3, 1 }, boardData.Players.Select(p => System.Array.IndexOf(p.CountMinigameRanks.ToArray(), 1) + 1));
            Assert.False(boardData.IsInMinigame());
            Assert.Empty(Host.Exceptions);
        }
    

        /// <summary>
        /// Plays the minigame up to its results menu and lets the menu's intro animation end.
        /// </summary>
        private TestMinigameController PlayToResultsMenu(Mode mode, System.Action beforeFinish = null)
        {
            TestMinigameController controller = Enter(mode);
            // Runs before readying, so any changes it makes to the board are in place before the
            // game starts.
            if (beforeFinish != null)
            {
                beforeFinish();
            }
            ReadyAllPlayers();
            RunUntil(() => controller.HasStarted, 2f, "the ready-go");
            controller.rankingsToDeclare = new[] { 1, 2, 3, 4 };
            controller.Finish();
            RunUntil(() => Object.FindObjectOfType<PostMinigame_MenuController>() != null, 8f, "the results menu");
            shared.AnimatorAlerter introEnd = Get<shared.AnimatorAlerter>(Object.FindObjectOfType<PostMinigame_MenuController>(), "resultsMenuIntroEndAlerter");
            // Waits until the menu has registered on the intro alerter, because an "Intro
            // finished" sent before that would reach no one.
            RunUntil(() => Get<System.Collections.Generic.List<core.IObserver>>(introEnd, "observers").Count > 0, 8f, "the results intro");
            AnimationEvent(introEnd, "Intro finished");
            RunFor(0.2f);
            return controller;
        }

        [Theory]
        [InlineData(Mode.Freeplay, MinigameController.NextSceneState.Repeat)]
        [InlineData(Mode.Freeplay, MinigameController.NextSceneState.Continue)]
        [InlineData(Mode.Freeplay, MinigameController.NextSceneState.MainMenu)]
        [InlineData(Mode.Sequence, MinigameController.NextSceneState.Repeat)]
        [InlineData(Mode.Sequence, MinigameController.NextSceneState.Continue)]
        [InlineData(Mode.Sequence, MinigameController.NextSceneState.MainMenu)]
        public void InFreeplayAndSequencesTheResultsMenuChoiceDecidesTheNextScene(Mode mode, MinigameController.NextSceneState choice)
        {
            TestMinigameController controller = PlayToResultsMenu(mode);
            board.BoardData boardData = game.Save.saveData.Board;

            // The menu's cursor starts on Continue; Repeat is above it, MainMenu below.
            if (choice != MinigameController.NextSceneState.Continue)
            {
                // Continue is the default, so only Repeat and MainMenu need a move.
                Press(choice == MinigameController.NextSceneState.Repeat ? UpKeys[0] : DownKeys[0]);
            }
            Press(AKeys[0]);

            if (choice == MinigameController.NextSceneState.Repeat)
            {
                // Repeat reloads the same scene: the old controller is destroyed and a fresh
                // instruction display appears.
                RunUntil(() => controller == null, 5f, "the scene to be left");
                Assert.Equal("Assets/" + "Scenes/Minigame/Test.unity", ActiveScene());
                Assert.NotNull(Object.FindObjectOfType<MinigameInstructionDisplayer>());
            }
            else if (mode == Mode.Freeplay)
            {
                string expected = choice == MinigameController.NextSceneState.Continue ? "Scenes/Board/MinigameFreeplay" : "Scenes/Board/MainMenu";
                RunUntil(() => ActiveScene() == "Assets/" + expected + ".unity", 5f, expected);
                // In freeplay, Continue keeps the board in its minigame-only state and MainMenu
                // does not; the completed flag is set either way.
                Assert.Equal(choice == MinigameController.NextSceneState.Continue, game.Save.saveData.Board.IsInMinigameOnly());
                Assert.Equal(1d, game.Save.saveData.Flags["CompletedMinigame_FishBowl"]);
            }
            else if (choice == MinigameController.NextSceneState.Continue)
            {
                // The sequence is drawn on first use and goes on to its second minigame.
                RunUntil(() => boardData.CurrentTurn == 2, 5f, "the next turn");
                // The drawn list holds every minigame with a positive selection weight.
                Assert.Equal(game.Save.saveData.MinigameList.Minigames.Count(m => m.SelectionWeight > 0), boardData.Minigames.Count);
                Assert.Equal("Assets/Scenes/Minigame/" + board.MinigameSelector.GetSceneName(boardData.Minigames[1]) + ".unity", ActiveScene());
                // Ranks 1 to 4 give 3, 2, 1 and 0 points.
                Assert.Equal(new[] { 3, 2, 1, 0 }, boardData.Players.Select(p => p.Score));
            }
            else
            {
                RunUntil(() => ActiveScene() == "Assets/Scenes/Board/MainMenu.unity", 5f, "the main menu");
                // Going to the main menu leaves the turn at 1.
                Assert.Equal(1, boardData.CurrentTurn);
            }
            Assert.False(boardData.IsInMinigame());
            Assert.Empty(Host.Exceptions);
        }
    
        [Fact]
        public void AfterTheSequencesLastTurnTheLeaderIsShownAndAnyChoiceEndsTheSequence()
        {
            PlayToResultsMenu(Mode.Sequence, () =>
            {
                // Setting both the turn total and the current turn to 3 makes this minigame the
                // sequence's last.
                game.Save.saveData.Board.TurnTotal = 3;
                game.Save.saveData.Board.CurrentTurn = 3;
            });
            PostMinigameSequenceMenuController menu = Object.FindObjectOfType<PostMinigameSequenceMenuController>();
            Assert.True(Get<IntegerMenu>(menu, "winnerMenu").gameObject.activeSelf);
            Assert.False(Get<IntegerMenu>(menu, "normalMenu").gameObject.activeSelf);
            string winner = Get<TextPlus>(menu, "winnerNameOutput").text;
            Assert.StartsWith("WinnerPrefix<color=#", winner);
            // Player 0 ranked first, so its name appears, coloured, with the singular suffix.
            Assert.EndsWith(">" + game.CurrentPlayers[0].CharacterName + "</color>WinnerSuffixSingular", winner);

            Press(AKeys[0]);

            RunUntil(() => ActiveScene() == "Assets/Scenes/Board/MainMenu.unity", 5f, "the main menu");
            // A single A press on the winner menu is enough to end the sequence.
            Assert.False(game.Save.saveData.Board.IsInMinigameSequence());
            Assert.Empty(Host.Exceptions);
        }
}
}
