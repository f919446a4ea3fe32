using System.Collections.Generic;
using minigame.Blasteroids;
using UnityEngine;
using Xunit;
using static player.PlayerProfile.PlayerType;

namespace Tests.Minigames
{
    public class BlasteroidsTests : BlasteroidsScene
    {
        // Player 0's ship starts at (-17, 10) and player 1's at (17, 10), both facing down.
        static readonly Vector2 Box0 = new Vector2(-17f, 5f);
        static readonly Vector2 Box1 = new Vector2(17f, 5f);

        /// <summary>
        /// Players 0 and 1 shoot the box below them while it stands, then thrust into its orb;
        /// the others idle. Once every box and orb is gone the round ends early (its timer runs
        /// 75 seconds), ranked by what the orbs were worth; the idle players share the last rank.
        /// </summary>
        [Fact]
        public void ShipsScoreTheOrbsTheyCollectAndTheRoundEndsWhenAllAreGone()
        {
            BlasteroidsController controller = Enter(new[] { Box0, Box1 }, Human, Human, Human, Human);
            StartRound(controller);
            Dictionary<Vector2, int> worths = BoxWorths();
            float started = Time.time;

            List<int> rankings = RunUntilRanked(60f, () =>
            {
                ShootThenCollect(0, Box0);
                ShootThenCollect(1, Box1);
            });

            Assert.True(Time.time - started < 30f, "the round ended before its 75 seconds");
            Assert.Equal(new[] { worths[Box0].ToString("00"), worths[Box1].ToString("00"), "00", "00" }, ScoreTexts());
            int first = worths[Box0] > worths[Box1] ? 0 : 1;
            Assert.Equal(1, rankings[first]);
            Assert.Equal(2, rankings[1 - first]);
            Assert.Equal(new[] { 3, 3 }, new[] { rankings[2], rankings[3] });
        }

        /// <summary>
        /// Nobody shoots: the box stands, the round runs its 75 seconds, and the four equal scores
        /// share the first rank.
        /// </summary>
        [Fact]
        public void WithBoxesLeftTheTimerEndsTheRoundAndEqualScoresShareTheRank()
        {
            BlasteroidsController controller = Enter(new[] { Box0 }, Human, Human, Human, Human);
            StartRound(controller);
            float started = Time.time;

            List<int> rankings = RunUntilRanked(90f);

            Assert.InRange(Time.time - started, 75f, 80f);
            Assert.Equal(1, BoxesLeft(controller));
            Assert.Equal(new[] { 1, 1, 1, 1 }, rankings);
        }

        /// <summary>
        /// A computer ship searches with its rays, turns to the box, and shoots it down (the
        /// orb's fate is left out: here shots fly on through the box and may meet the orb).
        /// </summary>
        [Fact]
        public void AComputerShipFindsTheBoxAndShootsItDown()
        {
            BlasteroidsController controller = Enter(new[] { new Vector2(0f, -3f) }, Human, AI_Hard, Human, Human);
            StartRound(controller);
            Assert.Single(BoxWorths());

            RunUntil(() => BoxWorths().Count == 0, 20f, "the box to break");
        }

        /// <summary>Holds B while the box at point stands, then A (thrust) to fly into its orb.</summary>
        static void ShootThenCollect(int player, Vector2 point)
        {
            bool boxStands = System.Array.Exists(Object.FindObjectsOfType<BlasteroidsBox>(), b => (Vector2)b.transform.position == point && b.transform.parent.name == "Boxes");
            Host.SetKey(BKeys[player], boxStands);
            Host.SetKey(AKeys[player], !boxStands);
        }

        static string[] ScoreTexts()
        {
            string[] texts = new string[4];
            for (int i = 0; i < 4; i++)
            {
                texts[i] = GameObject.Find("Score" + i).GetComponent<UnityEngine.UI.Text>().text;
            }
            return texts;
        }
    }
}
