using System.Collections.Generic;
using minigame.BelowTheBelt;
using UnityEngine;
using Xunit;
using static player.PlayerProfile.PlayerType;

namespace Tests.Minigames
{
    public class BelowTheBeltTests : BelowTheBeltScene
    {
        /// <summary>
        /// Blocks from the chance file drop every 2 to 3 seconds into the bin under the spawner,
        /// which scores for the player the shuffle gave it; the player whose cursor starts on the
        /// conveyor flips it with A. The round runs 75 seconds, waits for the blocks, and ranks the
        /// bin's owner first, the others sharing second.
        /// </summary>
        [Fact]
        public void BlocksScoreForTheBinTheyLandInAndAPressFlipsTheConveyor()
        {
            BelowTheBeltController controller = Enter(Human, Human, Human, Human);
            ReadyAllPlayers(15f);
            ConveyorController conveyor = Object.FindObjectOfType<ConveyorController>();
            RunUntil(() => Object.FindObjectOfType<ui.TimerDisplay>() != null, 5f, "the start");
            Assert.True(conveyor.CurrentSpeed > 0f);

            Host.SetKey(AKeys[0], true);
            RunFor(1f);
            Host.SetKey(AKeys[0], false);
            Assert.Equal(-4f, conveyor.CurrentSpeed, 3);

            int owner = OwnerOfBinUnderSpawner();
            List<int> rankings = RunUntilRanked(90f);

            double blocks = double.Parse(GameObject.Find("Score" + owner).GetComponent<UnityEngine.UI.Text>().text);
            Assert.InRange(blocks, 25, 40);
            for (int i = 0; i < 4; i++)
            {
                Assert.Equal(i == owner ? 1 : 2, rankings[i]);
            }
        }

        /// <summary>
        /// The computer player whose bin the detector watches walks its cursor to the conveyor and
        /// presses until the belt runs toward its bin (left); the others have no belt to turn, and
        /// it stays that way.
        /// </summary>
        [Fact]
        public void TheAIWhoseBinTheBeltFeedsTurnsTheBeltItsWay()
        {
            BelowTheBeltController controller = Enter(AI_Hard, AI_Hard, AI_Medium, AI_Easy);
            ReadyAllPlayers(15f);
            RunUntil(() => Object.FindObjectOfType<ui.TimerDisplay>() != null, 5f, "the start");
            ConveyorController conveyor = Object.FindObjectOfType<ConveyorController>();
            Assert.Equal(4f, conveyor.CurrentSpeed, 3);

            RunFor(10f);

            Assert.Equal(-4f, conveyor.CurrentSpeed, 3);
        }
    }
}
