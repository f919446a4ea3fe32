using System.Collections.Generic;
using System.Linq;
using minigame.SnowmanIsAnIsland;
using UnityEngine;
using Xunit;
using static player.PlayerProfile.PlayerType;

namespace Tests.Minigames
{
    public class SnowmanTests : SnowmanScene
    {
        // Far apart, so nobody meets another's snowballs.
        static readonly Vector3[] Spawns = { new Vector3(-20f, 0f, 0f), new Vector3(20f, 0f, 0f), new Vector3(-20f, 0f, 40f), new Vector3(20f, 0f, 40f) };

        /// <summary>
        /// Bottom rolled about 26 units (mass 27, past the bottom's cap of 10), middle to 0.76 of
        /// it (no penalty), top to 0.89 of the middle (0.15 off): ceil(10 * 0.85) = 9 points.
        /// </summary>
        const double SnowmanScore = 9;

        void BuildNinePointSnowman(SnowmanIsAnIslandPlayer player)
        {
            BuildSnowman(player, 5.2f, 1.2f, 0.7f);
        }

        [Fact]
        public void TwoWellProportionedSnowmenBeatTheComputerPlayersAndTheIdlePlayerIsLast()
        {
            SnowmanIsAnIslandPlayer[] players = Start(Spawns, Human, Human, AI_Hard, AI_Easy);
            BuildNinePointSnowman(players[0]);
            // The finished snowman flies off before the next one is started where it stood.
            RunFor(1.5f);
            BuildNinePointSnowman(players[0]);

            List<int> rankings = RunUntilRanked(100f);

            double[] scores = Enumerable.Range(0, 4).Select(Score).ToArray();
            Assert.Equal(2 * SnowmanScore, scores[0]);
            Assert.Equal(0, scores[1]);
            Assert.True(scores[2] > 0 && scores[3] > 0, "the computer players built no snowman: " + string.Join(",", scores));
            Assert.Equal(1, rankings[0]);
            Assert.Equal(4, rankings[1]);
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    Assert.True(scores[i] <= scores[j] || rankings[i] < rankings[j], string.Join(",", rankings) + " / " + string.Join(",", scores));
                }
            }
        }

        [Fact]
        public void EqualSnowmenTieAndTheRoundEndsWhenTheNinetySecondsRunOut()
        {
            SnowmanIsAnIslandPlayer[] players = Start(Spawns, Human, Human, Human, Human);
            // Players 0 and 1 build the same snowman, one after the other.
            BuildNinePointSnowman(players[0]);
            BuildNinePointSnowman(players[1]);

            RunUntil(() => Get<float>(controller, "gameLifetime") >= 89.5f, 100f, "89.5 s of play");
            Assert.False(Get<bool>(controller, "hasGameEnded"));
            RunFor(1f);
            Assert.True(Get<bool>(controller, "hasGameEnded"));
            List<int> rankings = RunUntilRanked(10f);

            Assert.Equal(SnowmanScore, Score(0));
            Assert.Equal(SnowmanScore, Score(1));
            Assert.Equal(new[] { 1, 1, 3, 3 }, rankings);
        }

        [Fact]
        public void HardComputerPlayersPlayARoundWithoutAnErrorWhenASnowmanLosesItsLastBall()
        {
            // Their heavier balls knock others' lone balls off; the snowman left empty goes only at the frame's end.
            Start(Spawns, AI_Hard, AI_Hard, AI_Hard, AI_Hard);
            RunUntilRanked(100f);
        }

        [Fact]
        public void AHeavierBallKnocksALighterOneOffAndTheSnowmanScoresForWhoeverToppedIt()
        {
            Vector3[] spawns = { new Vector3(-20f, 0f, 0f), Vector3.zero, new Vector3(-20f, 0f, 40f), new Vector3(20f, 0f, 40f) };
            SnowmanIsAnIslandPlayer[] players = Start(spawns, Human, Human, Human, Human);
            // Player 0 stacks a middle ball of mass about 16 on a bottom of 27.
            SnowmanIsAnIslandSnowball[] stack = BuildSnowman(players[0], 5.2f, 1.2f);
            Assert.InRange(stack[1].CurrentMass, 15f, 17f);

            // Player 1 rolls a ball of about 17 into it: the middle ball is crushed, the new one takes its place.
            SnowmanIsAnIslandSnowball middle = AddBall(players[1], 0.73f);
            Assert.InRange(middle.CurrentMass, stack[1].CurrentMass + 0.5f, stack[0].CurrentMass);
            RunFor(1f);
            Assert.True(stack[1] == null, "the lighter middle ball was not knocked off");

            // Player 1's top ball (about 13) completes the snowman: 10 points, all player 1's.
            AddBall(players[1], 0.6f);
            List<int> rankings = RunUntilRanked(100f);

            Assert.Equal(0, Score(0));
            Assert.Equal(10, Score(1));
            Assert.Equal(new[] { 2, 1, 2, 2 }, rankings);
        }
    }
}
