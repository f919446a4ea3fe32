using System.Collections.Generic;
using System.Linq;
using minigame.BalloonBrouhaha;
using UnityEngine;
using Xunit;
using static player.PlayerProfile.PlayerType;

namespace Tests.Minigames7
{
    public class BalloonBrouhahaTests : BalloonBrouhahaScene
    {
        /// <summary>Enters the scene, readies everyone and runs until the race starts.</summary>
        private BalloonBrouhahaPlayer[] Start(params player.PlayerProfile.PlayerType[] types)
        {
            BalloonBrouhahaController controller = Enter(types);
            ReadyAllPlayers(15f);
            RunUntil(() => Get<bool>(controller, "hasGameStarted"), 5f, "the start");
            return Object.FindObjectsOfType<BalloonBrouhahaPlayer>().OrderBy(p => p.playerIndex).ToArray();
        }

        [Fact]
        public void BalloonsBurstInOrderOfPumpingAndTheOneNeverPumpedIsLast()
        {
            BalloonBrouhahaPlayer[] players = Start(Human, AI_Hard, AI_Easy, Human);

            List<int> rankings = RunUntilRanked(80f, () => PumpLikeAHuman(players[0], 0));

            Assert.Equal(new[] { 1, 2, 3, 4 }, rankings);
        }

        [Fact]
        public void BalloonsBurstingTogetherShareTheRankAndTheNextRankIsSkipped()
        {
            BalloonBrouhahaPlayer[] players = Start(Human, Human, AI_Hard, Human);

            List<int> rankings = RunUntilRanked(80f, () =>
            {
                PumpLikeAHuman(players[0], 0);
                PumpLikeAHuman(players[1], 1);
            });

            Assert.Equal(new[] { 1, 1, 3, 4 }, rankings);
        }

        [Fact]
        public void AltBalloonsBurstInOrderOfTheAIsSpeedAndTheIdleOneIsLast()
        {
            BalloonBrouhahaAltController controller = EnterAlt(Human, AI_Easy, AI_Hard, AI_Medium);
            ReadyAllPlayers(15f);

            List<int> rankings = RunUntilRanked(150f);

            Assert.Equal(new[] { 4, 3, 1, 2 }, rankings);
        }
    }
}
