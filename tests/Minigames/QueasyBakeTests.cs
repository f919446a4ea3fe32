/*
 * Tests of the QueasyBake minigame that build its scene by hand, steer human irons with the arrow
 * keys, and check the scores against the saved rankings. Enter must run first. It registers the
 * player, candle, score-text and intro prefabs, wires the controller's fields inside the
 * EnterScene callback, then reads back the controller and its players list, which Play and Scores
 * both use. Play readies everyone and then, on each frame, moves each listed human's iron toward
 * the next point of its SweepPath until winners are declared. The tests then compare Scores with
 * Rankings through Ranks.
 */
using System.Collections.Generic;
using System.Linq;
using minigame.QueasyBake;
using player;
using shared;
using shared.move;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Minigames
{
    /// <summary>
    /// Takes its 0.05-second Step and the Ranks helper from ShortStepMinigameScene.
    /// </summary>
    public class QueasyBakeTests : ShortStepMinigameScene
    {
        /// <summary>
        /// Side in pixels of the cake's top texture and of its mask (64 * 64 = 4096 mask pixels).
        /// </summary>
        private const int textureDim = 64;
        /// <summary>
        /// The cake body's width and depth in world units, so it spans -4 to 4 on x and z around
        /// its centre: exactly the ends SweepPath irons between.
        /// </summary>
        private const float cakeDim = 8f;
        /// <summary>
        /// The body is scaled to twice this height, so a unit box centred at the origin has its top
        /// at y = 3.1, where players spawn.
        /// </summary>
        private const float cakeTop = 3.1f;
        /// <summary>
        /// Given to the iron's Movement2D as its Value.
        /// </summary>
        private const float ironSpeed = 3f;

        /// <summary>
        /// Both set at the end of Enter; players is read from the controller, so players[p] is the
        /// player with index p.
        /// </summary>
        private QueasyBakeController controller;
        private List<QueasyBakePlayer> players;

        /// <summary>
        /// The QueasyBake scene: one cake (8 units square, its top at the candles' height, a
        /// 64-pixel texture, masks that take every pixel), the player prefab (camera, iron with
        /// collider, rigidbody, 2D movement and burner, character, canvas), candles that burn too.
        /// </summary>
        private void Enter(params PlayerProfile.PlayerType[] types)
        {
            CreateMinigameGame(Mode.Board, types);
            RegisterInstructionVideos("QueasyBake", 1f);
            // One physics step per 0.05-second frame, so the iron's rigidbody moves in step with
            // each Host.Frame.
            Time.fixedDeltaTime = Step;

            GameObject playerPrefab = Host.NewPrefab("Minigame/QueasyBake/Player");
            UnityEngine.Camera playerCamera = Child<UnityEngine.Camera>(playerPrefab.transform, "Camera");
            GameObject iron = Child(playerPrefab.transform, "Iron");
            iron.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.5f);
            // Gravity is off so the iron keeps its height instead of falling.
            iron.AddComponent<Rigidbody>().useGravity = false;
            Movement2D movement = iron.AddComponent<Movement2D>();
            movement.Value = ironSpeed;
            QueasyBakeBurner burner = iron.AddComponent<QueasyBakeBurner>();
            // The fields below are set by name, so each string must match a field of the
            // component.
            Set(burner, "myRenderer", iron.AddComponent<MeshRenderer>());
            QueasyBakePlayer player = playerPrefab.AddComponent<QueasyBakePlayer>();
            Set(player, "ironMovement", movement);
            GameObject character = Child(playerPrefab.transform, "Character");
            // The Body animator is created under the character but never passed to the player.
            Child<Animator>(character.transform, "Body");
            Set(player, "playerObject", character);
            Canvas canvas = Child<Canvas>(playerPrefab.transform, "Canvas");
            Child<VerticalLayoutGroup>(canvas.transform, "Breakdown");
            Set(player, "myCanvas", canvas);
            Set(player, "cameraPositionDuringScoreBreakdown", Child(playerPrefab.transform, "BreakdownCamera").transform);
            Set(player, "sfxCharacterVoice", Audio(playerPrefab.transform, "Voice"));

            GameObject candle = Host.NewPrefab("Minigame/QueasyBake/Candle");
            candle.AddComponent<MeshRenderer>();
            candle.AddComponent<Rigidbody>().useGravity = false;
            candle.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.4f, 0.2f);
            // Candles carry a burner as well, so they scorch the cake like irons do.
            candle.AddComponent<QueasyBakeBurner>();
            Host.NewPrefab("Minigame/QueasyBake/ScoreText").AddComponent<Text>();
            Host.NewPrefab("Minigame/QueasyBake/Round/IntroCake");
            // One QueasyBakeIntro prefab is registered under each current player's resources path,
            // matching the gameObjectName the intro objects are given below.
            foreach (PlayerProfile profile in game.CurrentPlayers)
            {
                Host.NewPrefab(profile.ResourcesPath + "/QueasyBakeIntro");
            }

            // The callback runs while the scene is entered and builds the controller's objects
            // before anything reads them.
            EnterScene("Scenes/Minigame/QueasyBake", () =>
            {
                QueasyBakeController built = BuildController<QueasyBakeController>("QueasyBake");
                Transform root = built.transform;
                Transform ui = root.Find("Canvas");
                RectTransform target = Child(ui, "Target").GetComponent<RectTransform>();
                Set(built, "targetVisualContainer", target);
                Set(built, "targetVisual", Child<RawImage>(target, "Visual"));
                Set(built, "timerText", Child<Text>(Child(Child(ui, "TimerPanel").transform, "TimerBox").transform, "Timer"));
                // Four score texts, Score0 to Score3, one per player slot.
                Set(built, "scoreOutputs", Enumerable.Range(0, 4).Select(i => Child<Text>(ui, "Score" + i)).ToList());
                Set(built, "sfxScoreBreakdown", Audio(root, "sfxScoreBreakdown"));
                Set(built, "sfxScoreDrumroll", Audio(root, "sfxScoreDrumroll"));
                Set(built, "sfxIntroShrink", Audio(root, "sfxIntroShrink"));
                Set(built, "sfxDisplayTarget", Audio(root, "sfxDisplayTarget"));
                // A single cake is offered, so every game uses this one.
                Set(built, "possibleCakes", new[] { Cake(root) });
                Set(built, "possibleCandleMats", new[] { new Material(), new Material() });
                Material ironMaterial = new Material();
                ironMaterial.mainTexture = new Texture2D(4, 4);
                Set(built, "ironMaterial", ironMaterial);
                // Four intro objects, with playerIndex 0 to 3, each given an Animator.
                Set(built, "introPlayers", Enumerable.Range(0, 4).Select(i =>
                {
                    AddGameObjectForPlayerIndex intro = Child<AddGameObjectForPlayerIndex>(root, "IntroPlayer" + i);
                    Set(intro, "playerIndex", i);
                    Set(intro, "gameObjectName", "QueasyBakeIntro");
                    intro.gameObject.AddComponent<Animator>();
                    return intro;
                }).ToArray());
                Set(built, "introCakePosition", Child(root, "IntroCake").transform);
                Set(built, "introCamera", Child<UnityEngine.Camera>(root, "IntroCamera"));
                Set(built, "mainCamera", root.GetComponentInChildren<UnityEngine.Camera>());
                Set(built, "screenFadeCover", Child<Image>(ui, "Fade"));
            });
            // Only after EnterScene does the controller exist to be found and its players list to
            // be read.
            controller = Object.FindObjectOfType<QueasyBakeController>();
            players = Get<List<QueasyBakePlayer>>(controller, "players");
        }

        /// <summary>The cake the scene offers, at the origin: its players get copies.</summary>
        private static QueasyBakeCake Cake(Transform parent)
        {
            // The offered cake at the origin, holding a body, a breakdown image and the masks and
            // settings the game reads.
            GameObject cakeRoot = Child(parent, "Cake");
            QueasyBakeCake cake = cakeRoot.AddComponent<QueasyBakeCake>();
            GameObject body = Child(cakeRoot.transform, "CakeObject");
            // 8 x 6.2 x 8: its top face lies at y = cakeTop when centred at the origin.
            body.transform.localScale = new Vector3(cakeDim, 2f * cakeTop, cakeDim);
            body.AddComponent<BoxCollider>();
            MeshRenderer renderer = body.AddComponent<MeshRenderer>();
            Material top = new Material();
            top.mainTexture = new Texture2D(textureDim, textureDim);
            // The second material carries the 64-pixel top texture.
            renderer.materials = new[] { new Material(), top };
            Texture2D mask = new Texture2D(textureDim, textureDim);
            // Every one of the 4096 mask pixels is opaque white, so the whole top counts as cake.
            mask.SetPixels32(Enumerable.Repeat(new Color32(255, 255, 255, 255), textureDim * textureDim).ToArray());
            Set(cake, "cakeResourceName", "Round");
            Set(cake, "cakeRenderer", renderer);
            RawImage breakdown = Child<RawImage>(cakeRoot.transform, "Breakdown");
            breakdown.enabled = false;
            Set(cake, "cakeBreakdownTexture", breakdown);
            Set(cake, "cakeObject", body.transform);
            Set(cake, "cakePixelMask", mask);
            // The same all-white mask serves for candle positions, so a candle may go anywhere.
            Set(cake, "candlePositionMask", mask);
            Set(cake, "playerBurnRadius", 15);
            // Centre of the cake's top.
            Set(cake, "playerSpawnPos", new Vector3(0f, cakeTop, 0f));
            // Three entries at values 0, 0.6 and 1: white, a brown, and black.
            Set(cake, "cakeColors", new[]
            {
                new ColorMaterialByValues.MapEntry(0f, Color.white),
                new ColorMaterialByValues.MapEntry(0.6f, new Color(0.6f, 0.4f, 0.2f)),
                new ColorMaterialByValues.MapEntry(1f, Color.black)
            });
            return cake;
        }

        /// <summary>
        /// Where a human irons: along four lines two units apart across the cake, as many times as
        /// sweeps says, then off it.
        /// </summary>
        private static List<Vector3> SweepPath(int sweeps)
        {
            // Points are offsets from the player's position on x and z only, since Play ignores y.
            List<Vector3> path = new List<Vector3>();
            float[] lines = { -3f, -1f, 1f, 3f };
            for (int sweep = 0; sweep < sweeps; sweep++)
            {
                for (int i = 0; i < lines.Length; i++)
                {
                    // Alternates direction, so the lines form a zigzag: z = -3 from x = -4 to 4, z
                    // = -1 from 4 to -4, and so on. Each sweep adds 8 points; two sweeps make 16
                    // plus the exit point.
                    float from = i % 2 == 0 ? -4f : 4f;
                    path.Add(new Vector3(from, 0f, lines[i]));
                    path.Add(new Vector3(-from, 0f, lines[i]));
                }
            }
            // Exit point 2 units past the edge. Coming from (-4, 0, 3), the iron crosses the z = 3
            // line once more on the way there.
            path.Add(new Vector3(6f, 0f, 3f));
            return path;
        }

        /// <summary>
        /// Runs the game until the winners are declared, each human ironing along the sweep path
        /// from their cake's centre as many times as sweeps says (by player index; 0 leaves the
        /// iron where it starts).
        /// </summary>
        private void Play(params int[] sweeps)
        {
            ReadyAllPlayers(20f, 5f);
            // Only the first sweeps.Length players get paths; a 0 gives an empty path, so that
            // player's delta stays zero and all its keys stay up.
            List<Vector3>[] paths = sweeps.Select(n => n > 0 ? SweepPath(n) : new List<Vector3>()).ToArray();
            // Index of each player's next waypoint.
            int[] next = new int[4];
            for (float t = 0f; !HasDeclaredWinners(); t += Step)
            {
                // Caps the wait at 150 seconds of simulated time.
                Assert.True(t < 150f, "Timed out waiting for the winners");
                for (int p = 0; p < sweeps.Length; p++)
                {
                    List<Vector3> path = paths[p];
                    Transform ironTransform = players[p].GetComponentInChildren<QueasyBakeBurner>().transform;
                    // Target is the player root plus the waypoint offset, and delta runs from the
                    // iron to that target. When the path is done, delta is zero.
                    Vector3 delta = next[p] < path.Count ? players[p].transform.position + path[next[p]] - ironTransform.position : Vector3.zero;
                    const float near = 0.15f;
                    // Within 0.15 on both x and z the waypoint counts as reached. This frame's
                    // keys still use the old, near-zero delta, so all are released, and the next
                    // frame aims at the next point.
                    if (next[p] < path.Count && Mathf.Abs(delta.x) <= near && Mathf.Abs(delta.z) <= near)
                    {
                        next[p]++;
                    }
                    // Keys are pressed only beyond 0.15 units, so the iron doesn't jitter around a
                    // point; x drives right/left and z drives up/down.
                    Host.SetKey(RightKeys[p], delta.x > near);
                    Host.SetKey(LeftKeys[p], delta.x < -near);
                    Host.SetKey(UpKeys[p], delta.z > near);
                    Host.SetKey(DownKeys[p], delta.z < -near);
                }
                Host.Frame(Step);
            }
        }

        /// <summary>
        /// Each player's GetScore, in player-index order.
        /// </summary>
        private int[] Scores()
        {
            return players.Select(p => p.GetScore()).ToArray();
        }

        [Fact]
        public void AHumanWhoIronsTheWholeCakeEvenlyBakesTheBestCake()
        {
            // Only player 0, the human, is steered; the three computer players play on their own.
            Enter(PlayerProfile.PlayerType.Human, PlayerProfile.PlayerType.AI_Easy, PlayerProfile.PlayerType.AI_Medium, PlayerProfile.PlayerType.AI_Hard);

            Play(1);

            int[] scores = Scores();
            // The saved rankings must match what Ranks gives for the scores, and the human must
            // come first with at least 50.
            Assert.Equal(Ranks(scores.Select(s => (double)s).ToList()), Rankings());
            Assert.Equal(1, Rankings()[0]);
            Assert.True(scores[0] >= 50, "The human's cake scored " + string.Join(", ", scores));
        }

        [Fact]
        public void EvenBakingBeatsOverbakingAndCakesLeftAloneTie()
        {
            PlayerProfile.PlayerType human = PlayerProfile.PlayerType.Human;
            // All four are humans, so only the steered irons change the cakes.
            Enter(human, human, human, human);

            // Player 0 irons once, player 1 twice, and players 2 and 3 not at all.
            Play(1, 2, 0, 0);

            int[] scores = Scores();
            Assert.True(scores[0] > scores[1] && scores[1] > scores[2], "Cakes scored " + string.Join(", ", scores));
            Assert.Equal(scores[2], scores[3]);
            // Scores s0 > s1 > s2 = s3 give ranks 1, 2, 3, 3: equal untouched cakes share rank 3.
            Assert.Equal(new[] { 1, 2, 3, 3 }, Rankings());
        }
    }
}
