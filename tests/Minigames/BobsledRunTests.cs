using System.Collections.Generic;
using System.Linq;
using minigame.BobsledRunGame;
using minigame.common;
using player;
using shared;
using shared.move;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Minigames
{
    /// <summary>
    /// BobsledRun: the riders slide down a track built from segments; finishers rank by order
    /// over the line, and when the 150 s timer runs out the rest rank by how far down they got.
    /// The track here is straight, sloping down along +z; the sleds have no gravity (the physics
    /// stand-in pushes nothing apart) and slide along their pitched forward.
    /// </summary>
    public class BobsledRunTests : RankedMinigameScene
    {
        private const float Slope = 5f;
        private const float TileLength = 10f;
        private const float SegmentLength = 40f;
        private static readonly float Drop = (float)System.Math.Tan(Slope * System.Math.PI / 180.0);

        private BobsledRunController controller;

        private static Vector3 OnPath(float z, float x = 0f)
        {
            return new Vector3(x, -z * Drop, z);
        }

        private void Enter(params PlayerProfile.PlayerType[] types)
        {
            CreateMinigameGame(Mode.Board, types);
            RegisterInstructionVideos("BobsledRunGame");
            RegisterPlayer();
            Segment("Start", false);
            Segment("Middle/Straight", false);
            Segment("Finish", true);
            GameObject icon = Host.NewPrefab("Test/BobsledRun/ProgressIcon");
            icon.AddComponent<RectTransform>();
            icon.AddComponent<RawImage>();
            icon.AddComponent<SetImageForPlayerIndex>();
            EnterScene("Scenes/Minigame/BobsledRun", Build);
            controller = Object.FindObjectOfType<BobsledRunController>();
        }

        /// <summary>The rider: a sled body without gravity, propelled forward, steered about its up axis, a penguin and a trailing camera.</summary>
        private static void RegisterPlayer()
        {
            GameObject root = Host.NewPrefab("Minigame/BobsledRunGame/Player");
            root.transform.rotation = Quaternion.AngleAxis(Slope, Vector3.right);
            root.AddComponent<BoxCollider>().size = Vector3.one * 0.5f;
            root.AddComponent<Rigidbody>().useGravity = false;
            BobsledRunPlayer player = root.AddComponent<BobsledRunPlayer>();
            Set(root.AddComponent<PropelForward>(), "maxSpeed", 10f);
            Steer steer = root.AddComponent<Steer>();
            Set(steer, "rotationAxis", Vector3.up);
            Set(steer, "angleDelta", 90f);
            Set(player, "sfxCharacterVoice", Audio(root.transform, "Voice"));
            Set(player, "penguinAnimator", Child<Animator>(root.transform, "Penguin"));
            GameObject rig = Child(root.transform, "CameraRig");
            Camera camera = rig.AddComponent<Camera>();
            Child<CanvasGroup>(rig.transform, "Fade");
            CameraDriftyTrack tracker = rig.AddComponent<CameraDriftyTrack>();
            Set(tracker, "minDistance", 3f);
            Set(tracker, "maxDistance", 6f);
            Set(tracker, "timeDelay", 0.3f);
            Set(tracker, "myCameraContainer", rig.transform);
            Set(tracker, "target", root.transform);
            Set(player, "myCamera", camera);
            Set(player, "cameraTracker", tracker);
        }

        /// <summary>
        /// A straight segment: flat ground tiles stepping down under the path, a checkpoint at its top, two AI nodes
        /// down its middle (the finish's last past the line), its End at the bottom, and for the
        /// finish the line across the track near its end.
        /// </summary>
        private static void Segment(string name, bool isFinish)
        {
            GameObject root = Host.NewPrefab(BobsledRunTrackBuilder.segmentFolder_c + name);
            root.AddComponent<GroundTag>();
            for (float z = TileLength / 2f; z < SegmentLength; z += TileLength)
            {
                GameObject tile = Child(root.transform, "Ground");
                tile.transform.localPosition = OnPath(z) + Vector3.down * 1f;
                tile.AddComponent<BoxCollider>().size = new Vector3(30f, 0.2f, TileLength);
            }
            Child(root.transform, "End").transform.localPosition = OnPath(SegmentLength);

            Quaternion downhill = Quaternion.AngleAxis(Slope, Vector3.right);
            BobsledRunAINode[] nodes = new BobsledRunAINode[2];
            for (int i = 0; i < 2; i++)
            {
                GameObject node = Child(root.transform, "Node" + i);
                node.transform.localPosition = OnPath(isFinish && i == 1 ? SegmentLength + 5f : SegmentLength * (i + 1) / 3f);
                node.transform.localRotation = downhill;
                nodes[i] = node.AddComponent<BobsledRunAINode>();
                Set(nodes[i], "proximityThreshold", 3f);
                Set(nodes[i], "positionVariance", 1f);
                Set(nodes[i], "nextNodes", new BobsledRunAINode[0]);
            }
            Set(nodes[0], "nextNodes", new[] { nodes[1] });
            BobsledRunAINodeContainer nodeContainer = root.AddComponent<BobsledRunAINodeContainer>();
            Set(nodeContainer, "firstNode", nodes[0]);
            Set(nodeContainer, "lastNode", nodes[1]);

            GameObject checkpointObject = Child(root.transform, "Checkpoint");
            checkpointObject.transform.localPosition = OnPath(1f);
            BobsledRunCheckpoint checkpoint = checkpointObject.AddComponent<BobsledRunCheckpoint>();
            Set(checkpoint, "respawnTransforms", new[] { checkpointObject.transform });
            Set(checkpoint, "nextAINode", nodes[0]);
            Set(root.AddComponent<BobsledRunCheckpointContainer>(), "lastCheckpoint", checkpoint);

            if (isFinish)
            {
                GameObject line = Child(root.transform, "FinishLine");
                line.transform.localPosition = OnPath(SegmentLength - 3f);
                BoxCollider lineCollider = line.AddComponent<BoxCollider>();
                lineCollider.size = new Vector3(30f, 10f, 1f);
                lineCollider.isTrigger = true;
                line.AddComponent<FinishLine>();
            }
        }

        private static void Build()
        {
            BobsledRunController c = BuildController<BobsledRunController>("BobsledRun");
            Transform root = c.transform;
            Set(c, "startPositions", Enumerable.Range(0, 4).Select(i =>
            {
                Transform start = Child(root, "Start" + i).transform;
                start.position = OnPath(0f, 3f * i - 4.5f);
                return start;
            }).ToArray());
            Set(c, "checkpointManager", Child<RespawnToCheckpoints>(root, "Track"));
            GameObject timer = Child(root, "Timer");
            Child<TextMeshProUGUI>(timer.transform, "Text");
            timer.SetActive(false);
            Set(c, "timerContainer", timer);
            Set(c, "playerProgressOutput", Child(root, "Progress").GetComponent<RectTransform>());
            Set(c, "playerProgressIconResourcesPath", "Test/BobsledRun/ProgressIcon");
            Set(c, "sfxIntroWind", Audio(root, "Wind"));
            Set(c, "sfxCameraWhoosh", Audio(root, "Whoosh"));
        }

        private List<BobsledRunPlayer> Riders
        {
            get { return Get<List<BobsledRunPlayer>>(controller, "players"); }
        }

        /// <summary>Records the order the riders cross the finish line in.</summary>
        private System.Action RecordFinishes(List<int> order)
        {
            return () =>
            {
                List<BobsledRunPlayer> riders = Riders;
                for (int i = 0; i < riders.Count; i++)
                {
                    if (!order.Contains(i) && Get<bool>(riders[i], "hasFinished"))
                    {
                        order.Add(i);
                    }
                }
            };
        }

        [Fact]
        public void TheHumanSleddingFlatOutBeatsTheComputerPlayers()
        {
            Enter(PlayerProfile.PlayerType.Human, PlayerProfile.PlayerType.AI_Medium, PlayerProfile.PlayerType.AI_Easy, PlayerProfile.PlayerType.AI_Easy);
            ReadyAllPlayers(10f, 6f);
            Host.SetKey(UpKeys[0], true);
            List<int> order = new List<int>();
            List<int> rankings = RunUntilRanked(100f, RecordFinishes(order), 0.05f);
            Assert.Equal(new[] { 0, 1 }, order.Take(2));
            Assert.Equal(new[] { 1, 2 }, rankings.Take(2));
            Assert.DoesNotContain(1, rankings.Skip(1));
            Assert.DoesNotContain(2, rankings.Skip(2));
        }

        /// <summary>
        /// With one rider over the line when the 150 s run out, the finisher is first and the rest
        /// rank by how far down the track they got: player 3 rides to the end, player 0 for 4 s,
        /// player 1 for 2 s, player 2 not at all.
        /// </summary>
        [Fact]
        public void WhenTheTimeRunsOutTheRidersStillOnTheTrackRankByProgress()
        {
            Enter(PlayerProfile.PlayerType.Human, PlayerProfile.PlayerType.Human, PlayerProfile.PlayerType.Human, PlayerProfile.PlayerType.Human);
            ReadyAllPlayers(10f, 6f);
            RunUntil(() => Get<bool>(controller, "hasGameStarted"), 5f, "the start");
            Host.SetKey(UpKeys[3], true);
            Host.SetKey(UpKeys[0], true);
            Host.SetKey(UpKeys[1], true);
            RunFor(2f);
            Host.SetKey(UpKeys[1], false);
            RunFor(2f);
            Host.SetKey(UpKeys[0], false);
            float start = Time.time;
            List<int> rankings = RunUntilRanked(160f, null, 0.05f);
            Assert.True(Time.time - start > 140f, "ended before the timer ran out");
            Assert.Equal(new[] { 2, 3, 4, 1 }, rankings);
        }
    }
}
