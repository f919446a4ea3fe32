/*
 * Tests of the alternate Smartography variant, entered through SmartographyScene with alt set to
 * true. The first test plays all ten rounds, steering player 0 to the nearest unclaimed region. It
 * records the order in which the players' didMakeChoice flags turn true, and on each rising edge
 * of isRoundEnding awards 4, 3, then 2 to build expected scores, which are compared with the
 * Scorer. The second test scripts four humans: round one has three claims in turn, in round two
 * everyone presses off the regions, and the remaining rounds are made to time out by setting the
 * timer.
 */
using System.Collections.Generic;
using System.Linq;
using minigame.Smartography;
using player;
using UnityEngine;
using Xunit;

namespace Tests.Minigames
{
    public class SmartographyAltTests : SmartographyScene
    {
        /// <summary>
        /// A region is claimed once its SmartographyCorrectRegion has hasInteracted set.
        /// </summary>
        private static bool IsClaimed(GameObject region)
        {
            return Get<bool>(region.GetComponent<SmartographyCorrectRegion>(), "hasInteracted");
        }

        /// <summary>
        /// Reads the Bool component RegisterCursor gives alt cursors.
        /// </summary>
        private bool MadeChoice(int p)
        {
            return Get<shared.objectWith.Bool>(players[p], "didMakeChoice").Value;
        }

        private bool RoundOn()
        {
            // A round is on while it isn't ending and non-null regions exist.
            return !Get<bool>(controller, "isRoundEnding") && Regions().Count > 0;
        }

        [Fact]
        public void AHumanWhoClaimsTheNearestRegionFirstEachRoundWinsTheTenRounds()
        {
            Enter<SmartographyAltController>(true, PlayerProfile.PlayerType.Human, PlayerProfile.PlayerType.AI_Easy, PlayerProfile.PlayerType.AI_Medium, PlayerProfile.PlayerType.AI_Hard);
            ReadyAllPlayers(20f, 5f);

            // What the players did: in each round the first three to find a region get 4, 3 and 2.
            double[] expected = new double[4];
            List<int> claimOrder = new List<int>();
            bool[] hadChosen = new bool[4];
            bool wasEnding = false;
            for (float t = 0f; !Get<bool>(controller, "hasGameEnded"); t += Step)
            {
                Assert.True(t < 300f, "Timed out waiting for the ten rounds");
                // The nearest unclaimed region by squared distance, or null between rounds, which
                // makes SteerAndPress release every key.
                GameObject nearest = RoundOn() ? Regions().Where(r => !IsClaimed(r)).OrderBy(r => (r.transform.position - players[0].transform.position).sqrMagnitude).FirstOrDefault() : null;
                SteerAndPress(0, nearest != null ? nearest.transform.position : (Vector3?)null);
                Host.Frame(Step);
                for (int i = 0; i < 4; i++)
                {
                    // Records a player only on the frame its flag turns from false to true.
                    if (MadeChoice(i) && !hadChosen[i])
                    {
                        claimOrder.Add(i);
                    }
                    hadChosen[i] = MadeChoice(i);
                }
                bool ending = Get<bool>(controller, "isRoundEnding");
                // Tallies once per round, on the frame the round starts ending.
                if (ending && !wasEnding)
                {
                    for (int c = 0; c < claimOrder.Count; c++)
                    {
                        // For claimOrder [2, 0, 1], player 2 gets 4, player 0 gets 3 and player 1
                        // gets 2; any claimer after the second gets 2.
                        expected[claimOrder[c]] += c == 0 ? 4 : c == 1 ? 3 : 2;
                    }
                    claimOrder.Clear();
                }
                wasEnding = ending;
            }
            // Winners are declared after hasGameEnded, so up to 3 seconds more are allowed.
            RunUntil(HasDeclaredWinners, 3f, "the winners");

            Assert.Equal(expected, Scores());
            Assert.Equal(Ranks(expected), Rankings());
            Assert.Equal(1, Rankings()[0]);
            Assert.True(expected[0] >= 30, "The human scored " + expected[0]);
        }

        [Fact]
        public void ClaimsScoreByOrderAndARoundEndsWhenAllHaveChosenOrTheTimeRunsOut()
        {
            PlayerProfile.PlayerType human = PlayerProfile.PlayerType.Human;
            Enter<SmartographyAltController>(true, human, human, human, human);
            ReadyAllPlayers(20f, 5f);
            RunUntil(RoundOn, 5f, "the first round");

            // Round one: player 2 presses beside the regions, then players 0, 1 and 3 claim one each, in turn.
            List<GameObject> regions = Regions();
            // Three regions are expected in a round.
            Assert.Equal(3, regions.Count);
            // Player 2 presses where it stands, away from the regions.
            PressHere(2);
            for (float t = 0f; !Get<bool>(controller, "isRoundEnding"); t += Step)
            {
                Assert.True(t < 15f, "Timed out waiting for the three claims");
                SteerAndPress(0, regions[0].transform.position);
                // Player 1 presses only once player 0 has chosen, and player 3 only once player 1
                // has, so the order is 0, 1, 3, scoring 4, 3, 2, with player 2 on 0.
                SteerAndPress(1, regions[1].transform.position, MadeChoice(0));
                SteerAndPress(3, regions[2].transform.position, MadeChoice(1));
                Host.Frame(Step);
            }
            for (int p = 0; p < 4; p++)
            {
                Release(p);
            }
            Assert.Equal(new double[] { 4, 3, 0, 2 }, Scores());

            // Round two: everyone presses beside the regions, which ends the round at once.
            RunUntil(RoundOn, 6f, "round 2");
            for (int p = 0; p < 4; p++)
            {
                PressHere(p);
            }
            // 0.1 seconds is two frames; the single PressHere left A down for each player.
            RunFor(0.1f);
            Assert.True(Get<bool>(controller, "isRoundEnding"));
            // The timer still reads above 10, unlike the 0.1 set below to run rounds out.
            Assert.True(Timer().TimeElapsed > 10f);
            for (int p = 0; p < 4; p++)
            {
                Release(p);
            }

            // The other eight rounds: nobody presses and the time runs out.
            for (int round = 3; round <= 10; round++)
            {
                RunUntil(RoundOn, 6f, "round " + round);
                // Setting the timer to 0.1 lets the round run out within the following second.
                Timer().TimeElapsed = 0.1f;
                RunUntil(() => Get<bool>(controller, "isRoundEnding"), 1f, "round " + round + " to time out");
            }
            RunUntil(HasDeclaredWinners, 8f, "the winners");

            // No later round changed a score, so scores 4, 3, 0, 2 rank 1, 2, 4, 3.
            Assert.Equal(new double[] { 4, 3, 0, 2 }, Scores());
            Assert.Equal(new[] { 1, 2, 4, 3 }, Rankings());
        }
    }
}
