using System.Collections.Generic;
using player;
using Xunit;

namespace Tests.Minigames9
{
    public class FishBowlTests : FishBowlScene
    {
        [Fact]
        public void ComputerPlayersBowlFishAndOutscoreAnIdleHumanWhenTheTimeRunsOut()
        {
            StartFishBowl(PlayerProfile.PlayerType.Human, PlayerProfile.PlayerType.AI_Hard, PlayerProfile.PlayerType.AI_Medium, PlayerProfile.PlayerType.AI_Easy);
            SkipInstructions();
            List<int> rankings = RunUntilRanked(100f);

            Assert.Equal(0, Score(0));
            for (int i = 1; i < 4; i++)
            {
                Assert.True(Score(i) > 0, "player " + i + " scored nothing");
                Assert.True(rankings[i] < rankings[0]);
            }
            Assert.Equal(4, rankings[0]);
        }
    }
}
