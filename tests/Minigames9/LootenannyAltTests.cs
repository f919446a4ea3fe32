using System.Collections.Generic;
using minigame;
using minigame.Lootenanny;
using player;
using Xunit;

namespace Tests.Minigames9
{
    public class LootenannyAltTests : LootenannyAltScene
    {
        [Fact]
        public void ComputerPlayersBuildBurgersOverFourRoundsAndOutscoreAnIdleHuman()
        {
            StartLootenannyAlt(PlayerProfile.PlayerType.Human, PlayerProfile.PlayerType.AI_Hard, PlayerProfile.PlayerType.AI_Medium, PlayerProfile.PlayerType.AI_Easy);
            RunWhile(() => UnityEngine.Object.FindObjectOfType<MinigameInstructionDisplayer>() == null, 15f, "the intro's burger");
            ReadyAllPlayers();
            List<int> rankings = RunUntilRanked(300f);

            Assert.Equal(LootenannyAltController.numRounds_c, Get<int>(controller, "currentRound"));
            Assert.Equal(0, Score(0));
            for (int i = 1; i < 4; i++)
            {
                Assert.True(Score(i) > 0, "player " + i + " scored nothing");
                Assert.True(rankings[i] < rankings[0]);
            }
            Assert.Equal(4, rankings[0]);
        }

        [Fact]
        public void RoundsLeftUnfinishedEndOnTheTimerAndEqualScoresShareFirstPlace()
        {
            StartLootenannyAlt(PlayerProfile.PlayerType.Human, PlayerProfile.PlayerType.Human, PlayerProfile.PlayerType.Human, PlayerProfile.PlayerType.Human);
            RunWhile(() => UnityEngine.Object.FindObjectOfType<MinigameInstructionDisplayer>() == null, 15f, "the intro's burger");
            ReadyAllPlayers();
            float start = UnityEngine.Time.time;
            List<int> rankings = RunUntilRanked(300f);

            // No one takes a bun, so only the 30 s timer ends each of the four rounds.
            Assert.Equal(LootenannyAltController.numRounds_c, Get<int>(controller, "currentRound"));
            Assert.True(UnityEngine.Time.time - start >= LootenannyAltController.numRounds_c * 30f);
            for (int i = 0; i < 4; i++)
            {
                Assert.Equal(0, Score(i));
                Assert.Equal(1, rankings[i]);
            }
        }
    }
}
