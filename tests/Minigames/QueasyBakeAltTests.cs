/*
 * Tests the alternate QueasyBake minigame, played on a nine by nine grid of cakes where players
 * hop between cakes and fire fireballs that take over the cakes they pass. Enter registers the
 * cake, fireball and body prefabs and builds four players. Their ovens' Jump and Attack animation
 * events are replayed by OvenClips. Enter also surrounds the grid with walls and keeps the
 * controller and its cake grid. Gain and Decide read the grid and a player's state to choose a
 * greedy human's key each frame. One test runs that human against three AI players. The other
 * presses scripted keys and checks which cakes each player owns before the time runs out.
 */
using System.Collections.Generic;
using System.Linq;
using core;
using minigame.QueasyBake;
using player;
using shared;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Minigames
{
    public class QueasyBakeAltTests : ShortStepMinigameScene
    {
        /// <summary>
        /// What the oven's jump and attack clips do: their animation events, at the clips' times,
        /// once the player's code sets the trigger (the stand-in's Animator plays no clips).
        /// </summary>
        public class OvenClips : MonoBehaviour
        {
            /// <summary>
            /// Events waiting to fire, each paired with the clock time at which it is due.
            /// </summary>
            private readonly List<KeyValuePair<float, string>> pending = new List<KeyValuePair<float, string>>();
            /// <summary>
            /// Seconds summed from frame deltas since this component began updating.
            /// </summary>
            private float clock;

            /// <summary>
            /// Each frame this advances the clock, queues the events of any newly set trigger, then
            /// fires every event now due. Events queued in a frame are due after the current clock,
            /// so they fire on later frames.
            /// </summary>
            public void Update()
            {
                clock += UnityEngine.Time.deltaTime;
                // For example, Jump set when the clock reads 2.0 queues In air at 2.25, Landed at
                // 2.5 and Jump end at 2.8.
                Queue("Jump", new[] { 0.25f, 0.5f, 0.8f }, new[] { "In air", "Landed", "Jump end" });
                Queue("Attack", new[] { 0.15f, 0.4f }, new[] { "Attack fire", "Attack end" });
                // The due events are copied with ToList so they can be removed from pending inside
                // the loop.
                foreach (KeyValuePair<float, string> clipEvent in pending.Where(e => e.Key <= clock).ToList())
                {
                    pending.Remove(clipEvent);
                    // This alerter sits on the same oven object that the player's animatorAlerter
                    // field points to.
                    GetComponent<AnimatorAlerter>().AlertObservers(clipEvent.Value);
                }
            }

            private void Queue(string trigger, float[] times, string[] events)
            {
                Animator oven = GetComponent<Animator>();
                // Resetting the trigger once its events are queued means each trigger that is set
                // queues one set of events.
                if (oven.GetBool(trigger))
                {
                    oven.ResetTrigger(trigger);
                    for (int i = 0; i < times.Length; i++)
                    {
                        // times and events are parallel arrays, and each time is an offset from
                        // the frame on which the trigger was seen.
                        pending.Add(new KeyValuePair<float, string>(clock + times[i], events[i]));
                    }
                }
            }
        }

        /// <summary>Where the players start, as (column, 0, row), facing Left, Right, Up and Down in order.</summary>
        private static readonly Vector3[] starts = { new Vector3(8f, 0f, 0f), new Vector3(0f, 0f, 8f), new Vector3(2f, 0f, 1f), new Vector3(5f, 0f, 8f) };

        private QueasyBakeAltController controller;
        /// <summary>
        /// The controller's grid, indexed [row][column].
        /// </summary>
        private List<List<QueasyBakeAltCake>> cakes;

        /// <summary>
        /// The QueasyBake alt scene: four ovens (turned to their start facing, their clips' events
        /// played by OvenClips), the cake and fireball prefabs, walls around the nine by nine grid.
        /// </summary>
        private void Enter(params PlayerProfile.PlayerType[] types)
        {
            CreateMinigameGame(Mode.Board, types);
            RegisterInstructionVideos("QueasyBake_alt", 1f);
            // One physics step a frame: a fireball (15 units a second, 0.75 a step) is wide enough to touch every cake it passes.
            Time.fixedDeltaTime = Step;

            GameObject cake = Host.NewPrefab("Minigame/QueasyBake_alt/Cake");
            // Just under one unit wide, so the boxes of cakes placed one unit apart do not
            // overlap.
            cake.AddComponent<BoxCollider>().size = new Vector3(0.98f, 0.8f, 0.98f);
            QueasyBakeAltCake cakeScript = cake.AddComponent<QueasyBakeAltCake>();
            GameObject flames = Child(cake.transform, "Flames");
            MeshRenderer flame = flames.AddComponent<MeshRenderer>();
            flame.sharedMaterial = new Material();
            flame.sharedMaterial.mainTexture = new Texture2D(2, 2);
            Set(cakeScript, "flameContainer", flames);
            Set(cakeScript, "recolorThese", new Renderer[] { flame });
            MeshRenderer body = Child<MeshRenderer>(cake.transform, "Body");
            body.materials = new[] { new Material(), new Material() };
            Set(cakeScript, "cakeRenderer", body);

            GameObject fireball = Host.NewPrefab("Minigame/QueasyBake_alt/Fireball");
            fireball.AddComponent<Rigidbody>().useGravity = false;
            fireball.AddComponent<BoxCollider>().size = new Vector3(0.6f, 0.3f, 0.6f);
            QueasyBakeAltFireball fireballScript = fireball.AddComponent<QueasyBakeAltFireball>();
            MeshRenderer ball = fireball.AddComponent<MeshRenderer>();
            ball.sharedMaterial = new Material();
            Set(fireballScript, "mainRenderer", ball);
            Set(fireballScript, "mainParticles", Child<ParticleSystem>(fireball.transform, "Main"));
            Set(fireballScript, "burstParticles", Child<ParticleSystem>(fireball.transform, "Burst"));
            Set(fireballScript, "sfxSizzle", Audio(fireball.transform, "Sizzle"));
            foreach (PlayerProfile profile in game.CurrentPlayers)
            {
                // Each current player gets a body prefab and an intro prefab under its resources
                // path. They are found by the names set on the Character and IntroPlayer
                // containers below.
                Child<Animator>(Host.NewPrefab(profile.ResourcesPath + "/QueasyBakeAltBody").transform, "Body");
                Host.NewPrefab(profile.ResourcesPath + "/QueasyBakeAltIntro");
            }

            EnterScene("Scenes/Minigame/QueasyBake_alt", () =>
            {
                QueasyBakeAltController built = BuildController<QueasyBakeAltController>("QueasyBakeAlt");
                Transform root = built.transform;
                Transform ui = root.Find("Canvas");
                // Facings for players 0 to 3: Left, Right, forward (Up) and turned around (Down),
                // in the order the starts list gives.
                Quaternion[] facings = { Quaternion.FromToRotation(Vector3.forward, Vector3.left), Quaternion.FromToRotation(Vector3.forward, Vector3.right), Quaternion.identity, Quaternion.Euler(0f, 180f, 0f) };
                List<QueasyBakeAltPlayer> players = new List<QueasyBakeAltPlayer>();
                for (int i = 0; i < 4; i++)
                {
                    QueasyBakeAltPlayer player = Child<QueasyBakeAltPlayer>(root, "Player" + i);
                    GameObject rotate = Child(player.transform, "Rotate");
                    rotate.transform.rotation = facings[i];
                    Set(player, "rotateMe", rotate);
                    GameObject oven = Child(rotate.transform, "Oven");
                    MeshRenderer ovenRenderer = oven.AddComponent<MeshRenderer>();
                    ovenRenderer.sharedMaterial = new Material();
                    Set(player, "ovenAnimator", oven.AddComponent<Animator>());
                    Set(player, "animatorAlerter", oven.AddComponent<AnimatorAlerter>());
                    // OvenClips sits on the same object as the Animator and the AnimatorAlerter,
                    // so its GetComponent calls find both.
                    oven.AddComponent<OvenClips>();
                    AddGameObjectForPlayerIndex character = Child<AddGameObjectForPlayerIndex>(player.transform, "Character");
                    Set(character, "gameObjectName", "QueasyBakeAltBody");
                    foreach (string sfx in new[] { "sfxAttack", "sfxJumpStart", "sfxJumpEnd", "sfxCharacterVoice" })
                    {
                        Set(player, sfx, Audio(player.transform, sfx));
                    }
                    players.Add(player);
                }
                Set(built, "players", players);
                Set(built, "introCamera", Child<UnityEngine.Camera>(root, "IntroCamera"));
                Set(built, "mainCamera", root.GetComponentInChildren<UnityEngine.Camera>());
                Set(built, "sfxIntroShrink", Audio(root, "sfxIntroShrink"));
                Set(built, "introVoice", Audio(root, "introVoice"));
                Set(built, "sfxIntroFootstep", Audio(root, "sfxIntroFootstep"));
                Set(built, "screenFadeCover", Child<Image>(ui, "Fade"));
                AddGameObjectForPlayerIndex introPlayer = Child<AddGameObjectForPlayerIndex>(root, "IntroPlayer");
                Set(introPlayer, "gameObjectName", "QueasyBakeAltIntro");
                Transform introBody = Child(introPlayer.transform, "Body").transform;
                introBody.gameObject.AddComponent<Animator>();
                introBody.gameObject.AddComponent<PlayerFaceAnimator>();
                Child<HeadTag>(introBody, "Head");
                Set(built, "introPlayerContainer", introPlayer);
                Animator introOven = Child<Animator>(root, "IntroOven");
                introOven.gameObject.AddComponent<MeshRenderer>();
                Set(built, "introOvenAnimator", introOven);
                Set(built, "particlesOpen", Child<ParticleSystem>(root, "ParticlesOpen"));
                Set(built, "particlesClose", Child<ParticleSystem>(root, "ParticlesClose"));
                Set(built, "cakesContainer", Child(root, "Cakes").transform);
                foreach (string field in new[] { "startPositions0", "startPositions1", "startPositions2" })
                {
                    // All three start position lists get the same four cells.
                    Set(built, field, starts.ToList());
                }
                Set(built, "timerOutput", Child<Text>(ui, "Timer"));
                Set(built, "scoreOutputs", ScoreDisplays(ui, 4).ToList());
                // Walls around the grid stop the fireballs.
                Vector3[] wallCentres = { new Vector3(-1.5f, 0f, 4f), new Vector3(9.5f, 0f, 4f), new Vector3(4f, 0f, -1.5f), new Vector3(4f, 0f, 9.5f) };
                for (int i = 0; i < 4; i++)
                {
                    BoxCollider wall = Child<BoxCollider>(root, "Wall" + i);
                    wall.transform.position = wallCentres[i];
                    wall.size = i < 2 ? new Vector3(1f, 2f, 13f) : new Vector3(13f, 2f, 1f);
                }
            });
            controller = Object.FindObjectOfType<QueasyBakeAltController>();
            cakes = Get<List<List<QueasyBakeAltCake>>>(controller, "cakes");
        }

        private double[] Scores()
        {
            minigame.Scorer scorer = Get<minigame.Scorer>(controller, "scorer");
            return Enumerable.Range(0, 4).Select(i => scorer.GetScore(i).Value).ToArray();
        }

        /// <summary>
        /// Cells are given as (column, row), while the grid is indexed row first.
        /// </summary>
        private QueasyBakeAltCake CakeAt(int column, int row)
        {
            return cakes[row][column];
        }

        private static readonly Util.FaceDir[] directions = { Util.FaceDir.Left, Util.FaceDir.Right, Util.FaceDir.Up, Util.FaceDir.Down };

        /// <summary>
        /// Up is +y, the next row, which matches the +z forward facing of player 2's start.
        /// </summary>
        private static Vector2 Step2(Util.FaceDir dir)
        {
            return dir == Util.FaceDir.Left ? Vector2.left : dir == Util.FaceDir.Right ? Vector2.right : dir == Util.FaceDir.Up ? Vector2.up : Vector2.down;
        }

        /// <summary>
        /// Cells run from 0 to 8 on both axes.
        /// </summary>
        private static bool OnGrid(Vector2 cell)
        {
            return cell.x >= 0 && cell.x <= 8 && cell.y >= 0 && cell.y <= 8;
        }

        /// <summary>Cakes a fireball from cell toward dir would take from others (it flies until the walls).</summary>
        private int Gain(int p, Vector2 cell, Util.FaceDir dir)
        {
            // The start cell itself is not counted. For example, from (8, 0) facing Left it checks
            // (7, 0) down to (0, 0), and if none of those is owned by p the gain is 8.
            int gain = 0;
            for (Vector2 c = cell + Step2(dir); OnGrid(c); c += Step2(dir))
            {
                gain += CakeAt((int)c.x, (int)c.y).CurrentBurningPlayer != p ? 1 : 0;
            }
            return gain;
        }

        /// <summary>
        /// A greedy human: fires when the line it faces holds cakes it does not own yet, otherwise
        /// hops to the free neighbouring cake from which (facing the way it hopped) the most
        /// would be taken. Returns the key to press this frame, if any.
        /// </summary>
        private KeyCode? Decide(int p, QueasyBakeAltPlayer.State state)
        {
            // No key is pressed while a jump, a shot or an interrupted jump is under way.
            if (state.isJumping || state.isShooting || state.isJumpInterrupted)
            {
                return null;
            }
            // How many cakes firing now, along the current facing, would take.
            int here = Gain(p, state.currSpace, state.faceDir);
            Util.FaceDir? best = null;
            // Starting below 0 lets any free neighbour be chosen, even one from which nothing
            // would be taken.
            int bestGain = -1;
            foreach (Util.FaceDir dir in directions)
            {
                Vector2 next = state.currSpace + Step2(dir);
                // A neighbour qualifies only if it is on the grid and nobody stands on it
                // (PlayerOnMe < 0). The strict > keeps the first direction, in the order Left,
                // Right, Up, Down, when gains tie.
                if (OnGrid(next) && CakeAt((int)next.x, (int)next.y).PlayerOnMe < 0 && Gain(p, next, dir) > bestGain)
                {
                    best = dir;
                    bestGain = Gain(p, next, dir);
                }
            }
            // The player fires when at least 2 cakes would be taken. It also fires when no
            // neighbour is free, even if fewer would be taken.
            if (here >= 2 || best == null)
            {
                return AKeys[p];
            }
            Util.FaceDir move = best.Value;
            return move == Util.FaceDir.Left ? LeftKeys[p] : move == Util.FaceDir.Right ? RightKeys[p] : move == Util.FaceDir.Up ? UpKeys[p] : DownKeys[p];
        }

        [Fact]
        public void AHumanWhoKeepsTakingTheMostCakesOutscoresTheComputerPlayers()
        {
            Enter(PlayerProfile.PlayerType.Human, PlayerProfile.PlayerType.AI_Easy, PlayerProfile.PlayerType.AI_Medium, PlayerProfile.PlayerType.AI_Hard);
            ReadyAllPlayers(20f, 5f);
            // Player 0's component, whose myState is read on every frame.
            QueasyBakeAltPlayer human = Get<List<QueasyBakeAltPlayer>>(controller, "players")[0];

            for (float t = 0f; !HasDeclaredWinners(); t += Step)
            {
                Assert.True(t < 90f, "Timed out waiting for the winners");
                // Decide is consulted only after the game has started, and no key is pressed
                // before then.
                KeyCode? key = Get<bool>(controller, "hasGameStarted") ? Decide(0, human.myState) : null;
                if (key.HasValue)
                {
                    Press(key.Value);
                    // Each press adds one more Step to the time counted toward the timeout.
                    t += Step;
                }
                Host.Frame(Step);
            }

            double[] scores = Scores();
            Assert.Equal(Ranks(scores), Rankings());
            Assert.True(scores[0] > 1000, "Scores " + string.Join(", ", scores));
            Assert.Equal(1, Rankings()[0]);
        }

        [Fact]
        public void AFireballTakesOverCakesALandingPutsOneOutAndIdlePlayersTie()
        {
            PlayerProfile.PlayerType human = PlayerProfile.PlayerType.Human;
            Enter(human, human, human, human);
            ReadyAllPlayers(20f, 5f);
            // Waits up to 5 seconds for the controller's hasGameStarted.
            RunUntil(() => Get<bool>(controller, "hasGameStarted"), 5f, "the start");

            // Player 0 fires left along row 0, player 3 then down column 5 (across row 0), then
            // player 2 jumps down onto row 0.
            Press(AKeys[0]);
            RunFor(1f);
            // Player 0 starts at (8, 0) facing Left, so its fireball takes columns 0 to 7 of row
            // 0. Its own cell is not among them.
            Assert.All(Enumerable.Range(0, 8), c => Assert.Equal(0, CakeAt(c, 0).CurrentBurningPlayer));
            // Player 3 starts at (5, 8) facing Down.
            Press(AKeys[3]);
            RunFor(1f);
            // Player 2 starts at (2, 1), so pressing Down hops it onto (2, 0).
            Press(DownKeys[2]);
            RunFor(1.5f);

            // Player 3's fireball down column 5 took (5, 0) from player 0.
            Assert.Equal(3, CakeAt(5, 0).CurrentBurningPlayer);
            // The cake player 2 landed on burns for nobody, and player 2 stands on it.
            Assert.Equal(-1, CakeAt(2, 0).CurrentBurningPlayer);
            Assert.Equal(2, CakeAt(2, 0).PlayerOnMe);
            // Of the eight cakes player 0 took, (5, 0) and (2, 0) are gone: 8 − 2 = 6.
            Assert.Equal(6, Enumerable.Range(0, 9).Count(c => CakeAt(c, 0).CurrentBurningPlayer == 0));
            // Rows 0 to 7 of column 5 are the eight cakes between player 3's row 8 and the wall.
            Assert.Equal(8, Enumerable.Range(0, 8).Count(r => CakeAt(5, r).CurrentBurningPlayer == 3));

            // The time runs out some seconds later: player 3's eight cakes have then outscored player 0's head start.
            RunFor(6f);
            // The timer display's TimeElapsed is set to 0.1 before waiting up to 10 seconds for
            // the winners.
            Get<Text>(controller, "timerOutput").GetComponent<ui.TimerDisplay>().TimeElapsed = 0.1f;
            RunUntil(HasDeclaredWinners, 10f, "the winners");
            double[] scores = Scores();
            Assert.True(scores[3] > scores[0] && scores[0] > 0, "Scores " + string.Join(", ", scores));
            Assert.Equal(0, scores[1]);
            Assert.Equal(0, scores[2]);
            // Player 3 ranks first and player 0 second, while players 1 and 2, who scored nothing,
            // tie at 3.
            Assert.Equal(new[] { 2, 3, 3, 1 }, Rankings());
        }
    }
}
