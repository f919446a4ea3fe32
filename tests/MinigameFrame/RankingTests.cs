/*
 * Tests how the minigame frame ranks players. The first test ranks by trigger crossings at a
 * finish line, with a tie buffer. The second calls RankByFinish directly and ranks downwards. The
 * third scores by collision and then ranks by score with a Scorer. The last checks that a
 * controller refuses rankings of the wrong length. Each test builds its objects by hand on top of
 * the MinigameScene helpers, then steps frames with Step, Frames or RunFor before asserting, so
 * the order of crossings and waits is what produces the ranks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using core;
using minigame;
using minigame.integrationTest;
using ui;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.MinigameFrame
{
    public class RankingTests : MinigameScene
    {
        /// <summary>A moving body far from everything, found by collisions as the player of that index.</summary>
        private static GameObject Runner(int playerIndex)
        {
            GameObject runner = new GameObject("Runner" + playerIndex);
            // Runner 0 sits at x=100 and runner 4 at x=140, 10 apart. Their default unit boxes
            // therefore never touch each other or the finish line at the origin until Cross moves
            // them.
            runner.transform.position = new Vector3(100f + 10f * playerIndex, 0f, 0f);
            runner.AddComponent<BoxCollider>();
            // Without gravity a runner stays where it is put, so only Cross can bring it into the
            // trigger.
            runner.AddComponent<Rigidbody>().useGravity = false;
            runner.AddComponent<shared.objectWith.PlayerIndex>().playerIndex = playerIndex;
            return runner;
        }

        /// <summary>
        /// Teleports the runners onto the finish line and runs exactly one frame, so every runner
        /// passed in one call crosses in that same frame.
        /// </summary>
        private static void Cross(params GameObject[] runners)
        {
            foreach (GameObject runner in runners)
            {
                runner.transform.position = Vector3.zero;
            }
            Host.Frame(Step);
        }

        [Fact]
        public void FinishersAreRankedInOrderAndThoseWithinTheTieBufferShareARank()
        {
            CreateGame();
            GameObject line = new GameObject("FinishLine");
            // The line stays inactive while its components are added and tieBuffer is set, so the
            // tester is already configured when activation runs its callbacks.
            line.SetActive(false);
            line.AddComponent<BoxCollider>().isTrigger = true;
            RankByFinishTester tester = line.AddComponent<RankByFinishTester>();
            Set(tester, "tieBuffer", 0.1f);
            line.SetActive(true);
            GameObject[] runners = Enumerable.Range(0, 5).Select(Runner).ToArray();
            // Two frames let the physics register the five bodies before anything crosses.
            Frames(2, Step);

            // Trace: runner 2 is first (rank 1); 0.3 later runner 0 is second (rank 2); runner 4
            // follows one frame later, inside the 0.1 buffer, and shares rank 2; runner 1 comes
            // 0.3 later and gets rank 4, because two players hold rank 2.
            Cross(runners[2]);
            RunFor(0.3f);
            Cross(runners[0]);
            Host.Frame(Step);
            Cross(runners[4]);
            RunFor(0.3f);
            // Three finishers out of five are not yet enough; the fourth crossing flips the flag.
            Assert.False(tester.haveEnoughPlayersFinished);
            Cross(runners[1]);
            RunFor(0.3f);

            // Player 3 never crossed: once the others are ranked it is given the last place.
            Assert.True(tester.haveEnoughPlayersFinished);
            Assert.Equal(new[] { 2, 4, 1, 5, 2 }, new[] { tester.ranking0, tester.ranking1, tester.ranking2, tester.ranking3, tester.ranking4 });
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void RankingDownwardsGivesTheFirstFinishersTheWorstRanks()
        {
            CreateGame();
            Frames(1);
            int finished = 0;
            List<int> order = new List<int>();
            // The arguments are 4 players, false (the downward ranking the assertions check), no
            // tie buffer, a callback counted into finished, and one appending each finisher's
            // index to order.
            RankByFinish ranks = new RankByFinish(4, false, 0f, () => finished++, order.Add);

            // Player 3 reports at time 1, players 0 and 1 together at time 2, and player 2 at time
            // 3. Downwards this gives 4 to the first finisher, a shared 2 to the pair, and 1 to
            // the last.
            ranks.ReportFinish(3, 1f);
            RunFor(0.1f);
            ranks.ReportFinish(0, 2f);
            ranks.ReportFinish(1, 2f);
            RunFor(0.1f);
            ranks.ReportFinish(2, 3f);
            RunFor(0.1f);

            Assert.Equal(new[] { 2, 2, 1, 4 }, ranks.playerRankings);
            // Player 2, the last to report, does not reach the order callback, and the completion
            // callback runs once.
            Assert.Equal(new[] { 3, 0, 1 }, order);
            Assert.Equal(1, finished);
            // Player 2 is already ranked, so forcing a report leaves its rank at 1.
            ranks.ForceReportIfUnfinished(2);
            Assert.Equal(1, ranks.playerRankings[2]);
        }

        [Fact]
        public void CollisionsAddToTheScoreAndEqualScoresShareARank()
        {
            CreateGame();
            GameObject basket = new GameObject("Basket");
            // The basket stays inactive until the setup's references are set, as with the finish
            // line above.
            basket.SetActive(false);
            basket.AddComponent<BoxCollider>().isTrigger = true;
            ScoreOnCollision scoreOnCollision = basket.AddComponent<ScoreOnCollision>();
            GameObject display = MinigameScene.Child(basket.transform, "Score");
            BoxedValueDisplayer_Double output = display.AddComponent<BoxedValueDisplayer_Double>();
            Set(output, "outputText", display.AddComponent<Text>());
            ScoreOnCollisionSetup setup = basket.AddComponent<ScoreOnCollisionSetup>();
            Set(setup, "scoreOnCollision", scoreOnCollision);
            Set(setup, "scoreOutput", output);
            basket.SetActive(true);
            Frames(1, Step);

            GameObject fish = new GameObject("Fish");
            // The fish starts 50 units away and is given one frame to exist before it is moved
            // into the basket, so its entry is seen as a new contact.
            fish.transform.position = new Vector3(50f, 0f, 0f);
            fish.AddComponent<BoxCollider>();
            fish.AddComponent<Rigidbody>().useGravity = false;
            fish.AddComponent<shared.objectWith.Double>().Value = 3;
            Frames(1, Step);
            fish.transform.position = Vector3.zero;
            Frames(2, Step);

            // The fish's Double value of 3 becomes the score; the text shows it with two digits as
            // "03", and the fish is destroyed or deactivated.
            Assert.Equal(3d, output.valueToDisplay.Value);
            Assert.Equal("03", display.GetComponent<Text>().text);
            Assert.True(fish == null || !fish.activeSelf);

            Scorer scorer = new Scorer();
            List<bool> isPlayer1Winning = new List<bool>();
            for (int i = 0; i < 3; i++)
            {
                scorer.CreateScoreFor(i, 0);
            }
            // The callback receives whether player 1 is winning on each of the four score changes
            // below: 5,0,0 gives false; 5,9,0 gives true; 5,9,5 gives true; 5,4,5 gives false.
            scorer.AddCallbackOnceWinningFor(1, isPlayer1Winning.Add);
            scorer.GetScore(0).Value = 5;
            scorer.GetScore(1).Value = 9;
            scorer.GetScore(2).Value = 5;
            scorer.GetScore(1).Value = 4;

            // Scores 5, 4 and 5 give the tied leaders rank 1 and player 1 rank 3; player 1's
            // proportion is 4/5 = 0.8.
            Assert.Equal(new[] { 1, 3, 1 }, scorer.GetRankings());
            Assert.Equal(new[] { false, true, true, false }, isPlayer1Winning);
            Assert.Equal(0.8, scorer.GetProportionOfWinner(1), 6);
        }

        [Fact]
        public void RankingsWithoutOneEntryPerPlayerAreRefused()
        {
            CreateMinigameGame(Mode.Board);
            RegisterInstructionVideos("FishBowl");
            EnterScene("Scenes/Minigame/Test", () => BuildController<TestMinigameController>("Minigame"));
            TestMinigameController controller = UnityEngine.Object.FindObjectOfType<TestMinigameController>();
            ReadyAllPlayers();
            RunUntil(() => controller.HasStarted, 2f, "the ready-go");

            // Three rankings for a four-player game must be refused.
            controller.rankingsToDeclare = new[] { 1, 2, 3 };
            controller.Finish();
            // 2.5 seconds gives the finish time to run its ranking step, where the error is
            // raised.
            RunFor(2.5f);

            Assert.IsType<ArgumentException>(TakeFrameError());
            Assert.Empty(controller.winners);
            // The board keeps its all-1 rankings and no completion flag is saved, so a refused
            // ranking changes nothing in the save.
            Assert.Equal(new[] { 1, 1, 1, 1 }, game.Save.saveData.Board.GetMinigameRankings());
            Assert.False(game.Save.saveData.Flags.ContainsKey("CompletedMinigame_FishBowl"));
        }
    }
}
