using System.Collections.Generic;
using System.Linq;
using minigame.BelowTheBelt;
using UnityEngine;
using Xunit;
using static player.PlayerProfile.PlayerType;

namespace Tests.Minigames
{
    public class BelowTheBeltAltTests : BelowTheBeltAltScene
    {
        /// <summary>
        /// Player 0 runs right the whole race and crosses the finish line at the end of the nine
        /// segments; players 1 and 2 run for a while and stop, player 3 stays put. When the
        /// 75 seconds run out the unfinished are ranked by how far right they got.
        /// </summary>
        [Fact]
        public void TheFinisherWinsAndTheTimerRanksTheRestByHowFarTheyGot()
        {
            BelowTheBeltAltController controller = Enter(Human, Human, Human, Human);
            ReadyAllPlayers(20f);
            RunUntil(() => Object.FindObjectOfType<ui.TimerDisplay>() != null, 5f, "the start");
            Host.SetKey(RightKeys[0], true);
            Host.SetKey(RightKeys[1], true);
            Host.SetKey(RightKeys[2], true);
            RunFor(2f);
            Host.SetKey(RightKeys[2], false);
            RunFor(2f);
            Host.SetKey(RightKeys[1], false);

            List<int> rankings = RunUntilRanked(90f);

            Assert.Equal(new[] { true, false, false, false }, Get<List<bool>>(controller, "hasPlayerFinished"));
            Assert.Equal(new[] { 1, 2, 3, 4 }, rankings);
        }

        /// <summary>
        /// A racer who drops onto the kill plane is not out: after a pause it is put back on the
        /// track at the checkpoint after the highest one it touched (the kill plane's rule), still
        /// and able to run on; its progress is kept.
        /// </summary>
        [Fact]
        public void ARacerOnTheKillPlaneIsPutBackAtACheckpointAndRunsOn()
        {
            Enter(Human, Human, Human, Human);
            ReadyAllPlayers(20f);
            RunUntil(() => Object.FindObjectOfType<ui.TimerDisplay>() != null, 5f, "the start");
            BelowTheBeltAltPlayer racer = Object.FindObjectsOfType<BelowTheBeltAltPlayer>().First(p => p.playerIndex == 1);
            Host.SetKey(RightKeys[1], true);
            RunUntil(() => racer.transform.position.x > SegmentLength / 2f + 1f, 10f, "the first checkpoint");
            Host.SetKey(RightKeys[1], false);
            float farthest = racer.farthestXPos;

            racer.transform.position = new Vector3(racer.transform.position.x, -50f, racer.transform.position.z);
            RunFor(0.5f);
            Assert.True(racer.IsInRespawnSequence);
            RunUntil(() => !racer.IsInRespawnSequence, 5f, "the respawn");

            Assert.Equal(SegmentLength * 1.5f, racer.transform.position.x, 3);
            Assert.Equal(0f, racer.transform.position.y, 3);
            Assert.False(racer.MyRigidbody.isKinematic);
            Assert.True(racer.farthestXPos >= farthest);
            Host.SetKey(RightKeys[1], true);
            RunFor(1f);
            Assert.True(racer.transform.position.x > SegmentLength * 1.5f + 1f);
        }
    }
}
