/*
 * Tests the Lumbersmack minigame from start to finish. Each test creates a four-player board game
 * and registers the player, log, log spawner and AI detector prefabs. It then enters the scene,
 * with Build wiring the controller's private fields by name, and runs frames until the rankings
 * are saved. A per-frame action cuts the smacking animation short. The checks read the
 * controller's scorer and private fields by name. One test sets an idle human against three AI
 * players, and the other has four humans of whom only one presses.
 */
using System.Collections.Generic;
using minigame;
using minigame.Lumbersmack;
using player;
using shared;
using shared.initialize;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Minigames
{
    public class LumbersmackTests : BoardMinigameScene
    {
        const string ScenePath = "Scenes/Minigame/Lumbersmack";

        LumbersmackController controller;

        /// <summary>
        /// The scene: the controller with its score displays, logs-left text, the log spawners'
        /// container 10 units right of the players and the skybox; the prefabs it loads: a player
        /// (character, a hand at its centre, a log detector 4 units right of it), a log (3 units
        /// long, textured, moving on a rigidbody), a log spawner and the AI's log detector 6 units
        /// right of the player.
        /// </summary>
        void Build()
        {
            controller = BuildController<LumbersmackController>("Lumbersmack");
            Transform root = controller.transform;
            // Four score displays, one for each player index from 0 to 3.
            Set(controller, "scoreDisplayers", new List<ui.BoxedValueDisplayer_Double>(ScoreDisplays(root, 4)));
            Set(controller, "logsRemainingDisplay", Child<Text>(Child(root, "LogsLeft").transform, "Text"));
            Set(controller, "distanceBetweenPlayers", new Vector3(0, 3, 0));
            GameObject container = Child(root, "LogSpawners");
            container.transform.position = new Vector3(10, 0, 0);
            Set(controller, "logSpawnerContainer", container.AddComponent<LumbersmackLogSpawnerContainer>());
            GameObject sky = Child(root, "Sky");
            // The sky's body has no gravity, so the velocity ApplyVelocityOnStart gives it is not
            // pulled down. Its myRigidbody is wired to this same body.
            Rigidbody skyBody = sky.AddComponent<Rigidbody>();
            skyBody.useGravity = false;
            ApplyVelocityOnStart skyMovement = sky.AddComponent<ApplyVelocityOnStart>();
            Set(skyMovement, "myRigidbody", skyBody);
            Set(controller, "skyboxMovement", skyMovement);
        }

        static void RegisterPrefabs()
        {
            RegisterInstructionVideos("Lumbersmack");
            GameObject player = Host.NewPrefab("Minigame/Lumbersmack/Player");
            LumbersmackPlayer lumberjack = player.AddComponent<LumbersmackPlayer>();
            Animator character = Character(player.transform);
            character.gameObject.AddComponent<shared.integrationTest.InitializeWithPlayerProfileNoOp>();
            GameObject hand = Child(player.transform, "Hand");
            BoxCollider handCollider = hand.AddComponent<BoxCollider>();
            handCollider.isTrigger = true;
            // A trigger only 0.02 units thin along x, so the hand notices logs by overlap and does
            // not push them.
            handCollider.size = new Vector3(0.02f, 1, 1);
            LumbersmackHand lumberHand = hand.AddComponent<LumbersmackHand>();
            Set(lumberHand, "sfxSmack", hand.AddComponent<audio.AudioPlayer>());
            Set(lumberjack, "handObject", lumberHand);
            GameObject detector = Child(player.transform, "LogDetector");
            // Four units along x from the player, on the same side as the log spawners' container
            // at x = 10.
            detector.transform.localPosition = new Vector3(4, 0, 0);
            BoxCollider detectorCollider = detector.AddComponent<BoxCollider>();
            detectorCollider.isTrigger = true;
            detectorCollider.size = new Vector3(0.2f, 1, 1);
            Set(lumberjack, "logDetectorObject", detector);

            GameObject log = Host.NewPrefab("Minigame/Lumbersmack/Log");
            Rigidbody logBody = log.AddComponent<Rigidbody>();
            // The log moves only by its rigidbody's velocity, and without gravity it keeps its
            // height.
            logBody.useGravity = false;
            log.AddComponent<BoxCollider>().size = new Vector3(3, 0.6f, 0.6f);
            Mesh mesh = new Mesh();
            // These two opposite corners give the mesh bounds of 3 × 0.6 × 0.6, the same size as
            // the box collider above.
            mesh.vertices = new[] { new Vector3(-1.5f, -0.3f, -0.3f), new Vector3(1.5f, 0.3f, 0.3f) };
            log.AddComponent<MeshFilter>().sharedMesh = mesh;
            Material material = new Material();
            material.mainTexture = new Texture2D(8, 64);
            log.AddComponent<MeshRenderer>().sharedMaterial = material;
            log.AddComponent<CollisionProxy>();
            log.AddComponent<LumbersmackLog>();

            Host.NewPrefab("Minigame/Lumbersmack/LogSpawner");

            GameObject aiDetector = Host.NewPrefab("Minigame/Lumbersmack/AILogDetector");
            // Six units along x, which is 2 units further out than a player's own log detector at
            // 4.
            aiDetector.transform.position = new Vector3(6, 0, 0);
            aiDetector.AddComponent<BoxCollider>().isTrigger = true;
            aiDetector.AddComponent<CollisionProxy>();
        }

        /// <summary>
        /// Reads the controller's private scorer for a player index from 0 to 3.
        /// </summary>
        double Score(int playerIndex)
        {
            return Get<Scorer>(controller, "scorer").GetScore(playerIndex).Value;
        }

        [Fact]
        public void AIPlayersSmackTheLogsAndOutscoreAnIdleHuman()
        {
            // Player 0 is the human, and players 1 to 3 are AI from hard to easy.
            CreateBoardGame(PlayerProfile.PlayerType.Human, PlayerProfile.PlayerType.AI_Hard, PlayerProfile.PlayerType.AI_Medium, PlayerProfile.PlayerType.AI_Easy);
            // The prefabs are registered before the scene is entered, so they exist when the scene
            // loads them by path.
            RegisterPrefabs();
            EnterScene(ScenePath, Build);

            // Run on every frame so that smack animations end at once instead of playing out.
            System.Action smackAnimation = () => EndAnimations("Lumbersmack_IsSmacking");
            ReadyAllPlayers(10f, 4f, smackAnimation);
            List<int> rankings = RunUntilRanked(120f, smackAnimation);

            // The human never presses a key, so its score stays exactly 0.
            Assert.Equal(0, Score(0));
            for (int i = 1; i < 4; i++)
            {
                Assert.True(Score(i) > 0, "player " + i + " scored nothing");
                // A smaller ranking is better, so every AI player must rank above the human.
                Assert.True(rankings[i] < rankings[0]);
            }
            // With three AI players ranked above it, the human comes last at 4.
            Assert.Equal(4, rankings[0]);
        }
    
        [Fact]
        public void TheGameEndsOnceEveryLogHasPassedAndIdlePlayersTie()
        {
            CreateBoardGame(PlayerProfile.PlayerType.Human, PlayerProfile.PlayerType.Human, PlayerProfile.PlayerType.Human, PlayerProfile.PlayerType.Human);
            RegisterPrefabs();
            EnterScene(ScenePath, Build);

            int frame = 0;
            System.Action smackAnimation = () => EndAnimations("Lumbersmack_IsSmacking");
            ReadyAllPlayers(10f, 4f, smackAnimation);
            // Player 2 presses A every other frame; the others stay idle.
            List<int> rankings = RunUntilRanked(120f, () =>
            {
                smackAnimation();
                // Alternating true and false makes the key go down afresh every second frame
                // instead of staying held.
                Host.SetKey(AKeys[2], frame++ % 2 == 0);
            });

            // The game must have ended with no logs left.
            Assert.Equal(0, Get<int>(controller, "numLogsRemaining"));
            Assert.True(Score(2) > 0, "the smacking player scored nothing");
            // Player 2 ranks 1. The three idle players tie and all share rank 2, not 4.
            Assert.Equal(new[] { 2, 2, 1, 2 }, rankings);
        }
}
}
