/*
 * Two end-to-end FishBowl games run through FishBowlScene's frame loop. In the first, three
 * computer players face a human who never presses anything, and the test runs until the rankings
 * are saved. In the second, four humans all pulse A until the controller flags the game as ended,
 * and the final ranks must follow the scores.
 */
using System.Collections.Generic;
using player;
using Xunit;

namespace Tests.Minigames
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
                // Each computer player's bowl count must have dropped below 14, so it kept
                // bowling.
                Assert.True(Get<int>(Player(i), "numBowls") < 14, "player " + i + " stopped bowling");
                Assert.True(rankings[i] < rankings[0]);
            }
            // The idle human scored 0 and finishes last, with rank 4.
            Assert.Equal(4, rankings[0]);
        }
    

        [Fact]
        public void TheGameEndsOnceEveryPlayerHasThrownTheirSixteenBowlsAndRanksByScore()
        {
            StartFishBowl(PlayerProfile.PlayerType.Human, PlayerProfile.PlayerType.Human, PlayerProfile.PlayerType.Human, PlayerProfile.PlayerType.Human);
            SkipInstructions();
            UnityEngine.UI.Text timer = Get<UnityEngine.UI.Text>(controller, "timerDisplay");
            float played = 0f;
            // Every player presses A every half second; each bowl comes back after its retrieval.
            RunWhile(() =>
            {
                // RunWhile checks the condition once per frame, so this counts frames at
                // FrameStep.
                played += 1f / 15f;
                // This makes A held for half a second and then released for half a second: at 0.3
                // s, (int)0.6 is 0 so A is pressed; at 0.6 s, (int)1.2 is 1 so it is released.
                bool press = (int)(played * 2f) % 2 == 0;
                foreach (UnityEngine.KeyCode key in AKeys)
                {
                    UnityEngine.Host.SetKey(key, press);
                }
                return !Get<bool>(controller, "hasGameEnded");
            }, 70f, "every bowl thrown");
            Assert.True(played < 60f);
            Assert.True(timer == null, "the timer was not taken away");
            List<int> rankings = RunUntilRanked(20f);
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    // For every pair of players, a higher score must give a better (lower) rank,
                    // and equal scores must give equal ranks.
                    Assert.Equal(Score(i) > Score(j), rankings[i] < rankings[j]);
                }
            }
        }
    }
}
