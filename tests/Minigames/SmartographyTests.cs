using System.Linq;
using minigame.Smartography;
using player;
using UnityEngine;
using Xunit;

namespace Tests.Minigames
{
    public class SmartographyTests : SmartographyScene
    {
        [Fact]
        public void AHumanWhoGoesStraightToEachRegionOutscoresTheComputerPlayersUntilTheTimerRunsOut()
        {
            // Player 0 is the only human, against one computer player of each difficulty.
            Enter<SmartographyController>(false, PlayerProfile.PlayerType.Human, PlayerProfile.PlayerType.AI_Easy, PlayerProfile.PlayerType.AI_Medium, PlayerProfile.PlayerType.AI_Hard);
            ReadyAllPlayers(20f, 5f);

            // What the players did: +5 for each region found first, -1 (not below 0) for each press beside it.
            double[] expected = new double[4];
            bool[] wasRight = new bool[4];
            bool[] wasWrong = new bool[4];
            // t counts simulated seconds, one Step per frame. The 1200 s limit is only a guard.
            for (float t = 0f; !Get<bool>(controller, "hasGameEnded"); t += Step)
            {
                Assert.True(t < 1200f, "Timed out waiting for the timer to run out");
                // Between rounds the target is null, which releases player 0's keys.
                bool roundOn = !Get<bool>(controller, "isRoundEnding") && Regions().Count > 0;
                SteerAndPress(0, roundOn ? Regions()[0].transform.position : (Vector3?)null);
                Host.Frame(Step);
                for (int i = 0; i < 4; i++)
                {
                    bool right = players[i].RightRegionDisplay.activeSelf;
                    bool wrong = Get<GameObject>(players[i], "wrongRegionDisplay").activeSelf;
                    // A change counts on the frame a display turns on, not on every frame it stays
                    // on.
                    expected[i] = right && !wasRight[i] ? expected[i] + 5 : wrong && !wasWrong[i] ? System.Math.Max(0, expected[i] - 1) : expected[i];
                    wasRight[i] = right;
                    wasWrong[i] = wrong;
                }
            }
            RunUntil(HasDeclaredWinners, 3f, "the winners");

            // The timer has run down to 0.
            Assert.Equal(0f, Timer().TimeElapsed);
            Assert.Equal(expected, Scores());
            Assert.Equal(Ranks(expected), Rankings());
            Assert.Equal(1, Rankings()[0]);
            // 5 * 20 means at least 20 regions found first.
            Assert.True(expected[0] >= 5 * 20, "The human found " + expected[0] / 5 + " regions");
        }

        [Fact]
        public void APressBesideTheRegionCostsAPointButNeverGoesBelowZero()
        {
            PlayerProfile.PlayerType human = PlayerProfile.PlayerType.Human;
            Enter<SmartographyController>(false, human, human, human, human);
            ReadyAllPlayers(20f, 5f);
            RunUntil(() => Regions().Count > 0, 5f, "the first region");

            // Round one: player 1 presses beside the region (at its start) while player 0 finds it.
            GameObject first = Regions()[0];
            for (float t = 0f; !Get<bool>(controller, "isRoundEnding"); t += Step)
            {
                Assert.True(t < 20f, "Timed out waiting for player 0 to find the region");
                SteerAndPress(0, first.transform.position);
                // Player 1 presses every other frame wherever its cursor sits, away from the
                // region.
                PressHere(1);
                Host.Frame(Step);
            }
            Release(0);
            Release(1);
            // Player 1's misses cost nothing from 0.
            Assert.Equal(new double[] { 5, 0, 0, 0 }, Scores());

            // Round two: player 0 presses beside the region twice, then the time runs out.
            RunUntil(() => Regions().Count > 0 && !Get<bool>(controller, "isRoundEnding"), 6f, "the second region");
            for (int press = 0; press < 2; press++)
            {
                PressHere(0);
                RunFor(0.05f);
                Release(0);
                RunFor(1.3f);
            }
            // TimeElapsed counts down to 0, so 0.1 ends the round a tenth of a second later.
            Timer().TimeElapsed = 0.1f;
            RunUntil(HasDeclaredWinners, 5f, "the winners");

            // 5, less two misses.
            Assert.Equal(new double[] { 3, 0, 0, 0 }, Scores());
            // Players 1 to 3 tie on 0 and share second place.
            Assert.Equal(new[] { 1, 2, 2, 2 }, Rankings());
        }
    }
}
