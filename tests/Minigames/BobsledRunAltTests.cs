using System.Collections.Generic;
using System.Linq;
using minigame;
using minigame.BobsledRunGame;
using minigame.common;
using player;
using shared.move;
using shared.objectWith;
using TMPro;
using ui;
using UnityEngine;
using Xunit;

namespace Tests.Minigames
{
    /// <summary>
    /// BobsledRunAlt: three rounds on three tracks, three laps a round; a lap counts when a rider
    /// crosses the finish line having passed the last checkpoint; each round gives 5, 3, 1 and 0
    /// points to the first to fourth. Here a track is a square: the riders (no gravity; the
    /// physics stand-in pushes nothing apart) run nested square lanes that never cross, steering
    /// from corner to corner; checkpoints span the top, right and bottom sides, the finish line the
    /// left side, and the riders start just past it.
    /// </summary>
    public class BobsledRunAltTests : RankedMinigameScene
    {
        private const float Size = 40f;
        private const float Lane = 4f;
        /// <summary>How far before a corner a rider turns.</summary>
        private const float Turn = 1f;

        private static readonly KeyCode[][] DirectionKeys =
        {
            new[] { KeyCode.UpArrow, KeyCode.RightArrow, KeyCode.DownArrow, KeyCode.LeftArrow },
            new[] { KeyCode.W, KeyCode.D, KeyCode.S, KeyCode.A },
            new[] { KeyCode.I, KeyCode.L, KeyCode.K, KeyCode.J },
            new[] { KeyCode.Keypad8, KeyCode.Keypad6, KeyCode.Keypad5, KeyCode.Keypad4 }
        };

        private static readonly Vector3[] LegDirections = { Vector3.forward, Vector3.right, Vector3.back, Vector3.left };

        private BobsledRunGameAltController controller;

        private void Enter(params PlayerProfile.PlayerType[] types)
        {
            CreateMinigameGame(Mode.Board, types);
            RegisterInstructionVideos("BobsledRunGame_alt");
            RegisterPlayer();
            GameObject[] tracks = Enumerable.Range(0, 3).Select(Track).ToArray();
            EnterScene("Scenes/Minigame/BobsledRunAlt", () => Build(tracks));
            controller = Object.FindObjectOfType<BobsledRunGameAltController>();
        }

        private static void RegisterPlayer()
        {
            GameObject root = Host.NewPrefab("Minigame/BobsledRunGame_alt/Player");
            root.AddComponent<BoxCollider>().size = Vector3.one * 0.5f;
            Rigidbody body = root.AddComponent<Rigidbody>();
            body.useGravity = false;
            body.drag = 4f;
            BobsledRunGameAltPlayer player = root.AddComponent<BobsledRunGameAltPlayer>();
            PropelForward_WithBoost propel = root.AddComponent<PropelForward_WithBoost>();
            Set(propel, "maxSpeed", 10f);
            Set(propel, "timeToMaxSpeed", 0.1f);
            Set(propel, "normalizedInputDefault", 0.5f);
            TurnTowardsInput turn = root.AddComponent<TurnTowardsInput>();
            Set(turn, "myRigidbody", body);
            Set(turn, "axisOfRotation", Vector3.up);
            Set(turn, "forwardDirection", Vector3.forward);
            Set(turn, "verticalInputDirection", Vector3.forward);
            Set(turn, "horizontalInputDirection", Vector3.right);
            Set(turn, "angleTolerance", 1f);
            Set(turn, "angleDeltaPerSecond", 180f);
            root.AddComponent<TrackHighestCollidedCheckpoint>();
            root.AddComponent<TrackMostRecentCollidedCheckpoint>();
            Set(player, "propelBoost", propel);
            Set(player, "sfxCharacterVoice", Audio(root.transform, "Voice"));
            Set(player, "sfxCharge", Audio(root.transform, "Charge"));
            Set(player, "penguinAnimator", Child<Animator>(root.transform, "Penguin"));
        }

        /// <summary>A trigger box of the given centre and size on the track's floor.</summary>
        private static GameObject Box(Transform parent, string name, Vector3 center, Vector3 size)
        {
            GameObject go = Child(parent, name);
            go.transform.localPosition = center;
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.size = size;
            box.isTrigger = true;
            return go;
        }

        private static GameObject Track(int index)
        {
            GameObject root = Host.NewPrefab("Test/BobsledRunAlt/Track" + index);
            BobsledRunGameAltTrack track = root.AddComponent<BobsledRunGameAltTrack>();
            float band = 4f * Lane + 6f;
            GameObject line = Box(root.transform, "FinishLine", new Vector3(band / 2f - 6f, 0f, Size / 2f), new Vector3(band, 4f, 0.5f));
            Set(track, "finishLine", line.AddComponent<FinishLine>());
            // The riders' checkpoint tracker reads an Int from everything it touches (the stand-in
            // has no layers to keep the line from it): -1 leaves its count as it is.
            Set(line.AddComponent<Int>(), "value", -1);
            Transform checkpoints = Child(root.transform, "Checkpoints").transform;
            Vector3[] centers = { new Vector3(Size / 2f, 0f, Size - band / 2f + 6f), new Vector3(Size - band / 2f + 6f, 0f, Size / 2f), new Vector3(Size / 2f, 0f, band / 2f - 6f) };
            Vector3[] sizes = { new Vector3(0.5f, 4f, band), new Vector3(band, 4f, 0.5f), new Vector3(0.5f, 4f, band) };
            for (int i = 0; i < 3; i++)
            {
                Set(Box(checkpoints, "Checkpoint" + i, centers[i], sizes[i]).AddComponent<Int>(), "value", i);
            }
            Set(track, "checkpointsContainer", checkpoints);
            Set(track, "cameraIntroPos", Child(root.transform, "CameraIntro").transform);
            Set(track, "startPositions", Enumerable.Range(0, 4).Select(i =>
            {
                Transform start = Child(root.transform, "Start" + i).transform;
                start.localPosition = new Vector3(Lane * i, 0f, Size / 2f + 2f);
                return start;
            }).ToArray());
            // Easy and medium computer riders go round lane 2, hard ones round lane 3.
            Set(track, "initialAINodes", new[] { 2, 2, 3 }.Select(lane => Nodes(root.transform, lane)).ToArray());
            return root;
        }

        private static void Build(GameObject[] tracks)
        {
            BobsledRunGameAltController c = BuildController<BobsledRunGameAltController>("BobsledRunAlt");
            Transform root = c.transform;
            Set(c, "mainCamera", root.GetComponentInChildren<UnityEngine.Camera>());
            Set(c, "cameraPostIntroTarget", Child(root, "CameraTarget").transform);
            Set(c, "possibleTracks_all", tracks);
            Set(c, "easyTrackCount", 1);
            GameObject timer = Child(root, "Timer");
            Child<TextMeshProUGUI>(timer.transform, "Text");
            timer.SetActive(false);
            Set(c, "timerContainer", timer);
            Set(c, "playerScoreOutputs", ScoreDisplays(root, 4));
            Set(c, "sfxIntroWind", Audio(root, "Wind"));
            Set(c, "sfxCameraWhoosh", Audio(root, "Whoosh"));
            Set(c, "fadeGroup", Child<CanvasGroup>(root, "Fade"));
        }

        /// <summary>
        /// A loop of AI nodes round a lane's square (corners and midpoints), each facing the next,
        /// tied to no checkpoint; returns the top left corner.
        /// </summary>
        private static BobsledRunAINode Nodes(Transform track, int lane)
        {
            Rect r = Lanes(lane);
            Vector2[] points = { new Vector2(r.xMin, r.yMax), new Vector2(r.center.x, r.yMax), new Vector2(r.xMax, r.yMax), new Vector2(r.xMax, r.center.y),
                new Vector2(r.xMax, r.yMin), new Vector2(r.center.x, r.yMin), new Vector2(r.xMin, r.yMin), new Vector2(r.xMin, r.center.y) };
            BobsledRunAINode[] nodes = points.Select(p => Child<BobsledRunAINode>(track, "Node")).ToArray();
            for (int k = 0; k < nodes.Length; k++)
            {
                Vector2 next = points[(k + 1) % nodes.Length];
                nodes[k].transform.localPosition = new Vector3(points[k].x, 0f, points[k].y);
                nodes[k].transform.localRotation = Quaternion.LookRotation(new Vector3(next.x - points[k].x, 0f, next.y - points[k].y));
                Set(nodes[k], "nextNodes", new[] { nodes[(k + 1) % nodes.Length] });
                Set(nodes[k], "checkpointIndex", -1);
                Set(nodes[k], "proximityThreshold", 2f);
                Set(nodes[k], "positionVariance", 0f);
            }
            return nodes[0];
        }

        /// <summary>Rider i's own lane: the square inset by i lanes (x and z from and to).</summary>
        private static Rect Lanes(int i)
        {
            return new Rect(Lane * i, Lane * i, Size - 2f * Lane * i, Size - 2f * Lane * i);
        }

        /// <summary>
        /// Each human rider i steers round its rectangle (x, z) from corner to corner: up the left
        /// side, right along the top, down the right side, left along the bottom. A new track puts
        /// the riders back on the left side.
        /// </summary>
        private System.Action Drive(params Rect[] rectangles)
        {
            int[] legs = new int[4];
            return () =>
            {
                List<BobsledRunGameAltPlayer> riders = Get<List<BobsledRunGameAltPlayer>>(controller, "players");
                for (int i = 0; i < riders.Count; i++)
                {
                    Vector3 p = riders[i].transform.localPosition;
                    Rect r = rectangles[i];
                    if (p.x < r.xMin + 1f && p.z < r.yMax - 1f && p.z > Size / 2f - 1f)
                    {
                        legs[i] = 0;
                    }
                    if (legs[i] == 0 && p.z >= r.yMax - Turn)
                    {
                        legs[i] = 1;
                    }
                    else if (legs[i] == 1 && p.x >= r.xMax - Turn)
                    {
                        legs[i] = 2;
                    }
                    else if (legs[i] == 2 && p.z <= r.yMin + Turn)
                    {
                        legs[i] = 3;
                    }
                    else if (legs[i] == 3 && p.x <= r.xMin + Turn)
                    {
                        legs[i] = 0;
                    }
                    // Turns to the leg's direction, then lets go and coasts at the default speed.
                    bool isTurning = Vector3.Angle(riders[i].transform.forward, LegDirections[legs[i]]) > 2f;
                    for (int d = 0; d < 4; d++)
                    {
                        Host.SetKey(DirectionKeys[i][d], isTurning && d == legs[i]);
                    }
                }
            };
        }

        /// <summary>
        /// The inner lanes are shorter: player 3 finishes every round first (5 points), player 2
        /// second (3), player 1 third (1), player 0 last (0).
        /// </summary>
        [Fact]
        public void TheRidersOnTheShorterLanesWinEveryRound()
        {
            Enter();
            ReadyAllPlayers(10f, 6f);
            List<int> rankings = RunUntilRanked(500f, Drive(Lanes(0), Lanes(1), Lanes(2), Lanes(3)), 0.05f);
            Scorer scorer = Get<Scorer>(controller, "scorer");
            Assert.Equal(new[] { 0d, 3d, 9d, 15d }, Enumerable.Range(0, 4).Select(i => scorer.GetScore(i).Value));
            Assert.Equal(new[] { 4, 3, 2, 1 }, rankings);
        }

        /// <summary>
        /// Two computer riders (easy, hard) go round their lanes at the default speed whichever
        /// way they point, and finish first and second: the round ends with its points.
        /// </summary>
        [Fact]
        public void ARoundWithTwoComputerRidersEnds()
        {
            Enter(PlayerProfile.PlayerType.Human, PlayerProfile.PlayerType.Human, PlayerProfile.PlayerType.AI_Easy, PlayerProfile.PlayerType.AI_Hard);
            ReadyAllPlayers(10f, 6f);
            Scorer scorer = Get<Scorer>(controller, "scorer");
            RunUntil(() => scorer.GetScore(1).Value > 0, 200f, "the first round's points", Drive(Lanes(0), Lanes(1), Lanes(2), Lanes(3)), 0.05f);
            Assert.Equal(new[] { 0d, 1d, 3d, 5d }, Enumerable.Range(0, 4).Select(i => scorer.GetScore(i).Value));
        }

        /// <summary>
        /// A lap counts only when the rider has passed the last checkpoint: player 3 loops fast
        /// over the finish line and the top checkpoint only, and never completes one. The round
        /// ends when the other three have done their three laps, and gives 5, 3, 1 and 0.
        /// </summary>
        [Fact]
        public void ALapCountsOnlyPastTheLastCheckpoint()
        {
            Enter();
            ReadyAllPlayers(10f, 6f);
            Scorer scorer = Get<Scorer>(controller, "scorer");
            Rect shortcut = new Rect(3f * Lane, Size / 2f - 2f, Size / 2f + 2f - 3f * Lane, Size / 2f + 2f - 3f * Lane);
            RunUntil(() => scorer.GetScore(2).Value > 0, 200f, "the first round's points", Drive(Lanes(0), Lanes(1), Lanes(2), shortcut), 0.05f);
            BobsledRunGameAltTrack track = Get<BobsledRunGameAltTrack>(controller, "currentTrack");
            Assert.Equal(new[] { 3, 3, 3, 0 }, Get<List<int>>(track, "playerLapIndex"));
            Assert.Equal(new[] { 1d, 3d, 5d, 0d }, Enumerable.Range(0, 4).Select(i => scorer.GetScore(i).Value));
        }
    }
}
