/*
 * Builds the Below the Belt scene for tests and reads who owns the bin under the spawner. Enter
 * makes a board game and registers the cursor and block prefabs before EnterScene, whose callback
 * builds the controller's parts and hands each to its fields. The spawner, the conveyor and bin 0
 * share x = -6, stacked at y 10, 5 and 0, so dropped blocks pass the belt's column and meet bin
 * 0's trigger. BuildConveyor runs before BuildAI, which looks the new conveyor up among the
 * Conveyors children. OwnerOfBinUnderSpawner reads the index marker under Bin0, so it is only
 * usable after Enter.
 */
using System.Collections.Generic;
using minigame;
using minigame.BelowTheBelt;
using player;
using shared;
using shared.move;
using shared.objectWith;
using ui;
using UnityEngine;
using UnityEngine.UI;

namespace Tests.Minigames
{
    /// <summary>
    /// The Below the Belt scene: its controller with score and timer texts, one block spawner
    /// above the first of four bins (each with its player index marker below it), a conveyor, the
    /// camera's intro track, the AI's detector on the first bin's marker, and the prefabs it
    /// loads (the cursor, and the block its chance file names). Blocks fall straight into the bin
    /// below the spawner: the stand-in has no collision response, so nothing rests on a conveyor.
    /// </summary>
    public abstract class BelowTheBeltScene : MinigameWithModelsScene
    {
        /// <summary>
        /// The spawner's column at x = -6 is the same as bin 0's and the conveyor's, so a block
        /// falls from y 10 through y 5 onto the bin at y 0.
        /// </summary>
        public static readonly Vector3 SpawnerPosition = new Vector3(-6f, 10f, 0f);
        public static readonly Vector3 ConveyorPosition = new Vector3(-6f, 5f, 0f);

        /// <summary>
        /// Returns the controller that the scene callback built; the prefabs must be registered
        /// before EnterScene, which is why they come first.
        /// </summary>
        protected BelowTheBeltController Enter(params PlayerProfile.PlayerType[] types)
        {
            CreateMinigameGame(Mode.Board, types);
            RegisterCursor();
            GameObject block = Host.NewPrefab("Minigame/BelowTheBelt/Block");
            // A block carries a Double of 1.0, so each block landing adds one to the score text;
            // at one block every 2 to 3 seconds over 75 seconds that is about 25 to 37.
            block.AddComponent<Rigidbody>();
            block.AddComponent<BoxCollider>();
            Set(block.AddComponent<Double>(), "value", 1.0);
            RegisterInstructionVideos("BelowTheBelt");
            EnterScene("Scenes/Minigame/BelowTheBelt", () =>
            {
                BelowTheBeltController controller = BuildController<BelowTheBeltController>("BelowTheBelt");
                Transform root = controller.transform;
                Transform canvas = controller.GetComponentInChildren<Canvas>().transform;
                // The camera's intro track is added here; without a camera under the controller,
                // GetComponentInChildren returns null and this line throws.
                controller.GetComponentInChildren<UnityEngine.Camera>().gameObject.AddComponent<CameraTrackUntilDestroyed>();
                Transform spawner = Child(root, "Spawner").transform;
                spawner.position = SpawnerPosition;
                // A single spawner, so every block comes from one point and only bin 0 is fed.
                Set(controller, "spawnerObjects", new List<Transform> { spawner });
                List<Transform> cursorPoints = new List<Transform>();
                List<ScoreOnCollision.ListOf> bins = new List<ScoreOnCollision.ListOf>();
                List<BoxedValueDisplayer_Double> scores = new List<BoxedValueDisplayer_Double>();
                for (int i = 0; i < 4; i++)
                {
                    Transform point = Child(root, "CursorPoint" + i).transform;
                    // Cursor 0 starts on the conveyor so player 0 can press it at once; the others
                    // start under their bins, e.g. i = 2 gives (2, -10, 0).
                    point.position = i == 0 ? ConveyorPosition : new Vector3(-6f + 4f * i, -10f, 0f);
                    cursorPoints.Add(point);
                    GameObject bin = Child(root, "Bin" + i);
                    // Bins stand at x = -6, -2, 2 and 6; each trigger is 3 units wide, leaving a
                    // 1-unit gap between neighbours.
                    bin.transform.position = new Vector3(-6f + 4f * i, 0f, 0f);
                    BoxCollider binCollider = bin.AddComponent<BoxCollider>();
                    binCollider.size = new Vector3(3f, 1f, 1f);
                    binCollider.isTrigger = true;
                    Child<MeshRenderer>(bin.transform, "Model").sharedMaterial = new Material();
                    // The marker sits 3 units below its bin, so bin 0's is at (-6, -3, 0), the
                    // point where BuildAI places the AI's detector region.
                    BoxCollider index = Child<PlayerIndex>(bin.transform, "Index").gameObject.AddComponent<BoxCollider>();
                    index.isTrigger = true;
                    index.transform.localPosition = new Vector3(0f, -3f, 0f);
                    // Each player's list holds one ScoreOnCollision, the one on that player's bin.
                    ScoreOnCollision.ListOf list = new ScoreOnCollision.ListOf();
                    list.scoreOnCollisions.Add(bin.AddComponent<ScoreOnCollision>());
                    bins.Add(list);
                    GameObject score = Child(canvas, "Score" + i);
                    Set(score.AddComponent<BoxedValueDisplayer_Double>(), "outputText", score.AddComponent<Text>());
                    scores.Add(score.GetComponent<BoxedValueDisplayer_Double>());
                }
                Set(controller, "cursorSpawnPoints", cursorPoints);
                Set(controller, "scoreObjectsPerPlayer", bins);
                Set(controller, "scoreOutputs", scores);
                GameObject conveyors = Child(root, "Conveyors");
                BuildConveyor(conveyors.transform);
                Set(controller, "conveyorContainer", conveyors);
                // Built after BuildConveyor so the detector gets this belt; the lookup returns the
                // first ConveyorController under Conveyors.
                Set(controller, "aiController", BuildAI(root, conveyors.GetComponentInChildren<ConveyorController>()));
                Set(controller, "timerOutput", Child<Text>(canvas, "Timer"));
                Set(controller, "sfxCharacterVoice", Audio(root, "Voice"));
                Set(controller, "otherwiseEndlessMovements", new Rigidbody[0]);
            });
            return Object.FindObjectOfType<BelowTheBeltController>();
        }

        /// <summary>
        /// The AI's detector on the first bin's marker (the bin under the spawner): the conveyor
        /// running left sends the blocks there. Only markers reach it (the detector throws on
        /// anything without a player index).
        /// </summary>
        static AIController BuildAI(Transform parent, ConveyorController conveyor)
        {
            AIController ai = Child<AIController>(parent, "AI");
            AIController.Detector detector = new AIController.Detector();
            // The detector's id matches the proxy's args set below; the two strings tie the
            // region's collisions to this detector.
            detector.collisionProxyID = "Bin0";
            // isLeft marks that running the belt left sends blocks to the bin this detector
            // watches.
            detector.conveyors = new List<AIController.Conveyor> { new AIController.Conveyor { conveyor = conveyor, isLeft = true } };
            Set(ai, "detectors", new List<AIController.Detector> { detector });
            GameObject region = Child(ai.transform, "Detector");
            // Placed where bin 0's index marker sits so only that marker overlaps the trigger
            // region.
            region.transform.position = new Vector3(-6f, -3f, 0f);
            region.AddComponent<BoxCollider>().isTrigger = true;
            CollisionProxy proxy = region.AddComponent<CollisionProxy>();
            Set(proxy, "handlers", new List<MonoBehaviour> { ai });
            Set(proxy, "args", "Bin0");
            return ai;
        }

        static void BuildConveyor(Transform parent)
        {
            GameObject go = Child(parent, "Conveyor");
            go.transform.position = ConveyorPosition;
            // The belt is 4 units wide, centred on the spawner's column at (-6, 5).
            go.AddComponent<BoxCollider>().size = new Vector3(4f, 1f, 1f);
            ConveyorController conveyor = go.AddComponent<ConveyorController>();
            // Tests read CurrentSpeed as +4 at the start (rightward, the positive direction) and
            // -4 after a press flips it; reaching full speed takes 0.5 seconds.
            Set(conveyor, "maxSpeed", 4f);
            Set(conveyor, "positiveDirection", Vector3.right);
            Set(conveyor, "timeToReachSpeed", 0.5f);
            ConveyorAnimator animator = Child<ConveyorAnimator>(go.transform, "Visual");
            Set(animator, "conveyorAnimator", animator.gameObject.AddComponent<Animator>());
            Set(animator, "arrowSpriteFill", Child<Image>(animator.transform, "Fill"));
            Set(animator, "arrowSpriteOverlay", Child<Image>(animator.transform, "Overlay"));
            Set(animator, "arrowSpriteOverlaySpeedUp", Child<Image>(animator.transform, "OverlaySpeedUp"));
            Set(animator, "recolors", new SpriteRenderer[0]);
            Set(conveyor, "conveyorAnimators", new[] { animator });
            // Carried objects are parented under a child of the conveyor itself.
            Set(conveyor, "carrierObjectContainer", Child(go.transform, "Carried"));
            Set(conveyor, "flipSfxPlayer", Audio(go.transform, "Flip"));
        }

        /// <summary>A cursor: moves with the stick, presses on what its proxy overlaps, a hand and a crown.</summary>
        static void RegisterCursor()
        {
            GameObject root = Host.NewPrefab("Minigame/BelowTheBelt/Cursor");
            // Gravity is off so the cursor floats; Movement2D moves it in the x-y plane with up as
            // its vertical axis.
            root.AddComponent<Rigidbody>().useGravity = false;
            Movement2D movement = root.AddComponent<Movement2D>();
            Set(movement, "verticalAxis", Vector3.up);
            Interactor interactor = root.AddComponent<Interactor>();
            Set(interactor, "shouldUsePressA", true);
            BelowTheBeltCursorAnimator animator = root.AddComponent<BelowTheBeltCursorAnimator>();
            GameObject hand = Child(root.transform, "Hand");
            hand.AddComponent<Animator>();
            hand.AddComponent<PlayerHandAnimator>();
            Set(animator, "cursorAnimatorContainer", hand);
            Child<SpriteRenderer>(root.transform, "Crown").gameObject.SetActive(false);
            GameObject proxyObject = Child(root.transform, "Proxy");
            proxyObject.AddComponent<BoxCollider>().isTrigger = true;
            CollisionProxy proxy = proxyObject.AddComponent<CollisionProxy>();
            // Both the interactor and the cursor animator hear the proxy's overlaps; the
            // interactor also keeps the proxy so a press acts on what it overlaps.
            Set(proxy, "handlers", new List<MonoBehaviour> { interactor, animator });
            Set(interactor, "collisionProxy", proxy);
        }

        /// <summary>The player whose bin (after the shuffle) stands under the spawner.</summary>
        protected static int OwnerOfBinUnderSpawner()
        {
            // GameObject.Find matches by name, so there must be exactly one object called Bin0; if
            // none exists it returns null and this line throws.
            return GameObject.Find("Bin0").GetComponentInChildren<PlayerIndex>().playerIndex;
        }
    }
}
