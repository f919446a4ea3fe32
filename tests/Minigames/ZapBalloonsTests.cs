using System.Collections.Generic;
using System.Linq;
using minigame.ZapBalloons;
using UnityEngine;
using Xunit;
using static player.PlayerProfile.PlayerType;

namespace Tests.Minigames
{
    public class ZapBalloonsTests : ZapBalloonsScene
    {
        /// <summary>Enters the scene, readies everyone and runs until the round starts.</summary>
        private ZapBalloonsController controller;

        private ZapBalloonsPlayer[] Start(Vector3[] spawns, BisectorSpec[] bisectors, params player.PlayerProfile.PlayerType[] types)
        {
            controller = Enter(spawns, bisectors, types);
            ReadyAllPlayers(15f);
            RunUntil(() => Get<bool>(controller, "hasGameStarted"), 5f, "the start");
            return Players(controller);
        }

        [Fact]
        public void TheComputerPlayersFightUntilTheBisectorsTakeThemAndTheOneOutsideWins()
        {
            // The human stands far outside the arena, which the bisector at 12 s covers whole.
            Vector3[] spawns = { new Vector3(100f, 0f, 0f), new Vector3(-3f, 0f, -3f), new Vector3(3f, 0f, -3f), new Vector3(0f, 0f, 3f) };
            BisectorSpec[] bisectors = { new BisectorSpec { time = 12f, center = Vector3.zero, size = new Vector3(60f, 4f, 60f) } };
            ZapBalloonsPlayer[] players = Start(spawns, bisectors, Human, AI_Hard, AI_Medium, AI_Easy);
            float[] outAt = new float[4];
            float now = 0f;
            int heartsLostToZaps = 0;

            List<int> rankings = RunUntilRanked(40f, () =>
            {
                now += Step;
                if (now < 12f)
                {
                    heartsLostToZaps = HeartsLost(controller);
                }
                for (int i = 0; i < 4; i++)
                {
                    if (outAt[i] == 0f && !players[i].gameObject.activeSelf)
                    {
                        outAt[i] = now;
                    }
                }
            });

            Assert.True(heartsLostToZaps > 0, "the computer players never zapped one another");
            Assert.Equal(1, rankings[0]);
            Assert.Equal(0f, outAt[0]);
            for (int i = 1; i < 4; i++)
            {
                Assert.NotEqual(0f, outAt[i]);
                for (int j = 1; j < 4; j++)
                {
                    // Whoever dropped out later (by more than the half-second tie window) ranks better.
                    if (outAt[i] > outAt[j] + 0.5f)
                    {
                        Assert.True(rankings[i] < rankings[j], string.Join(",", rankings) + " / " + string.Join(",", outAt));
                    }
                }
            }
        }
    
        [Fact]
        public void AHardComputerPlayerTurnsToAnOpponentBehindItAndZapsIt()
        {
            // The computer player faces +z; the humans stand behind it to the left, within reach.
            Vector3[] spawns = { new Vector3(-3f, 0f, -3f), Vector3.zero, new Vector3(-3.5f, 0f, -3f), new Vector3(-3f, 0f, -3.5f) };
            Start(spawns, new BisectorSpec[0], Human, AI_Hard, Human, Human);

            RunFor(8f);

            Assert.True(HeartsLost(controller) > 0, "the hard computer player never zapped an opponent");
        }

        [Fact]
        public void AZapReachesFurtherWithMoreChargeThreeHitsKnockOutTogetherOutIsTiedAndOwnZapsDoNotHurt()
        {
            // Players 1 and 2 stand side by side 3 ahead of player 0 (who faces them), player 3 is 12 ahead.
            Vector3[] spawns = { Vector3.zero, new Vector3(-0.2f, 0f, 3f), new Vector3(0.2f, 0f, 3f), new Vector3(0f, 0f, 12f) };
            ZapBalloonsPlayer[] players = Start(spawns, new BisectorSpec[0], Human, Human, Human, Human);

            // One charge reaches about 5.6: players 1 and 2 lose a heart a zap, player 3 none.
            for (int zap = 0; zap < Hearts; zap++)
            {
                Press(BKeys[0], 2);
                Assert.Equal(1, players[0].GetCurrentCharge());
                Press(AKeys[0], 2);
                Assert.Equal(0, players[0].GetCurrentCharge());
                RunFor(1.6f);
            }
            Assert.False(players[1].gameObject.activeSelf);
            Assert.False(players[2].gameObject.activeSelf);
            Assert.True(players[3].gameObject.activeSelf);
            Assert.Equal(2 * Hearts, HeartsLost(controller));

            // Twelve charges reach past 12.
            List<int> rankings = null;
            for (int zap = 0; zap < Hearts; zap++)
            {
                for (int c = 0; c < 12; c++)
                {
                    Press(BKeys[0], 2);
                }
                Press(AKeys[0], 2);
                if (zap < Hearts - 1)
                {
                    RunFor(1.6f);
                }
            }
            rankings = RunUntilRanked(10f);

            Assert.Equal(3 * Hearts, HeartsLost(controller));
            Assert.Equal(new[] { 1, 3, 3, 2 }, rankings);
        }
}
}
