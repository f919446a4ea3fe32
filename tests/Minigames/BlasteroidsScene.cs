/*
 * Builds the Blasteroids scene for tests and gives helpers that start the round and read its
 * boxes. Enter makes a board game, registers the ship, shot and box prefabs plus an audio player
 * on the popup's sound prefab, then in the EnterScene callback builds the controller's score
 * texts, timer, containers and intro. The caller's box points become the controller's one spawn
 * layout. RegisterShip is used both for the ship prefab and for the intro ship inside the scene,
 * so both get the same parts. BoxWorths and BoxesLeft read only what sits under the Boxes
 * container.
 */
using System.Collections.Generic;
using minigame.Blasteroids;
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
    /// The Blasteroids scene: its controller with score and timer texts, one layout of box spawn
    /// points, the intro ship, and the prefabs it loads (ship, shot, box with its orb). Ships turn
    /// toward the stick, thrust on A and fire on B, as the first commit's AI drives them.
    /// </summary>
    public abstract class BlasteroidsScene : MinigameWithModelsScene
    {
        /// <summary>
        /// boxPoints is copied into a new list, so later changes to the caller's array do not reach
        /// the layout; with one layout the controller has only these points to place boxes.
        /// </summary>
        protected BlasteroidsController Enter(Vector2[] boxPoints, params PlayerProfile.PlayerType[] types)
        {
            CreateMinigameGame(Mode.Board, types);
            RegisterShip(Host.NewPrefab("Minigame/Blasteroids/Player"));
            RegisterShot();
            RegisterBox();
            // The text popup's sound prefab needs an AudioPlayer to play through.
            Host.NewPrefab(TextPopOutThenFade.Factory.sfxPrefabPath_c).AddComponent<audio.AudioPlayer>();
            RegisterInstructionVideos("Blasteroids");
            EnterScene("Scenes/Minigame/Blasteroids", () =>
            {
                BlasteroidsController controller = BuildController<BlasteroidsController>("Blasteroids");
                Transform canvas = controller.GetComponentInChildren<Canvas>().transform;
                List<BoxedValueDisplayer_Double> scores = new List<BoxedValueDisplayer_Double>();
                for (int i = 0; i < 4; i++)
                {
                    GameObject score = Child(canvas, "Score" + i);
                    Set(score.AddComponent<BoxedValueDisplayer_Double>(), "outputText", score.AddComponent<Text>());
                    scores.Add(score.GetComponent<BoxedValueDisplayer_Double>());
                }
                Set(controller, "scoreOutputs", scores);
                ListOfVectors layout = Child<ListOfVectors>(controller.transform, "Layout");
                layout.vector2s = new List<Vector2>(boxPoints);
                Set(controller, "possibleBoxSpawnPoints", new List<ListOfVectors> { layout });
                Set(controller, "timerText", Child<Text>(canvas, "Timer"));
                Set(controller, "boxContainer", Child(controller.transform, "Boxes").transform);
                Set(controller, "pooledObjectContainer", Child(controller.transform, "Pool").transform);
                GameObject intro = Child(controller.transform, "Intro");
                GameObject introShip = Child(intro.transform, "IntroShip");
                // The intro ship is parked at y = -30 and built like a player ship so the
                // controller can drive it during the intro.
                introShip.transform.position = new Vector3(0f, -30f, 0f);
                RegisterShip(introShip);
                Set(controller, "introPlayer", introShip.GetComponent<BlasteroidsPlayer>());
                Set(controller, "introFade", Child<Image>(canvas, "Fade"));
                Set(controller, "introContainer", intro);
            });
            return Object.FindObjectOfType<BlasteroidsController>();
        }

        /// <summary>A ship: collider and rigidbody, turning and thrust, model, head, shadow, engines, shot point.</summary>
        static void RegisterShip(GameObject root)
        {
            Rigidbody body = root.AddComponent<Rigidbody>();
            body.useGravity = false;
            root.AddComponent<SphereCollider>().radius = 1f;
            BlasteroidsPlayer player = root.AddComponent<BlasteroidsPlayer>();
            TurnTowardsInput turn = root.AddComponent<TurnTowardsInput>();
            Set(turn, "myRigidbody", body);
            // Rotation is about -z with up as the nose; with 360 degrees a second a half turn
            // takes 0.5 s and turning stops within 2 degrees of the stick.
            Set(turn, "axisOfRotation", -Vector3.forward);
            Set(turn, "forwardDirection", Vector3.up);
            Set(turn, "verticalInputDirection", Vector3.up);
            Set(turn, "horizontalInputDirection", Vector3.right);
            Set(turn, "angleTolerance", 2f);
            Set(turn, "angleDeltaPerSecond", 360f);
            PropelForward propel = root.AddComponent<PropelForward>();
            Set(propel, "myRigidbody", body);
            // Thrust pushes along the ship's local up, the same direction it turns to face.
            Set(propel, "localForward", Vector3.up);
            Set(propel, "shouldPropelOnAButton", true);
            Set(player, "turnTowardsInput", turn);
            Set(player, "propelComponent", propel);

            GameObject model = Child(root.transform, "Model");
            model.AddComponent<MeshRenderer>().sharedMaterial = new Material();
            model.AddComponent<Animator>();
            Child<HeadTag>(root.transform, "Head");
            Child<AdjustBlobShadowSize>(root.transform, "Shadow").gameObject.AddComponent<Projector>();
            // Looks up the projector just added on Shadow; it is the only one under this ship.
            Set(root.GetComponentInChildren<AdjustBlobShadowSize>(), "projector", root.GetComponentInChildren<Projector>());
            Transform shotPoint = Child(root.transform, "ShotPoint").transform;
            // The shot point is 1.5 units ahead of the nose, 0.5 units outside the radius-1
            // collider, so a new shot starts clear of its own ship.
            shotPoint.localPosition = new Vector3(0f, 1.5f, 0f);
            Set(player, "shotSpawnPoint", shotPoint);
            BlasteroidsEngineAnimator engines = Child<BlasteroidsEngineAnimator>(root.transform, "Engines");
            Set(engines, "leftEngine", Child(engines.transform, "Left").transform);
            Set(engines, "rightEngine", Child(engines.transform, "Right").transform);
            Set(player, "engineAnimator", engines);
            Set(player, "shotSfx", Audio(root.transform, "ShotSfx"));
        }

        /// <summary>A shot; it flies on through what it hits (the stand-in has no collision response).</summary>
        static void RegisterShot()
        {
            GameObject root = Host.NewPrefab("Minigame/Blasteroids/Shot");
            root.AddComponent<Rigidbody>().useGravity = false;
            root.AddComponent<SphereCollider>().radius = 0.3f;
            // Each shot carries a PlayerIndex.
            root.AddComponent<PlayerIndex>();
            BlasteroidsShot shot = root.AddComponent<BlasteroidsShot>();
            MeshRenderer renderer = Child<MeshRenderer>(root.transform, "Model");
            renderer.sharedMaterial = new Material();
            Set(shot, "rendererWithMaterialToRecolor", renderer);
            Set(shot, "particles", Child<ParticleSystem>(root.transform, "Particles"));
        }

        /// <summary>
        /// A box (2 units wide) holding its orb (a trigger, 1.5 units wide) with a face. The orb
        /// sits 1.5 units to the side of the box's centre, out of the line of the shots that break
        /// the box (they fly on through it here).
        /// </summary>
        static void RegisterBox()
        {
            GameObject root = Host.NewPrefab("Minigame/Blasteroids/Box");
            // A box spans 1 unit either side of its centre; Int holds the worth BoxWorths reads.
            root.AddComponent<BoxCollider>().size = Vector3.one * 2f;
            root.AddComponent<Int>();
            GameObject visual = Child(root.transform, "Visual");
            MeshFilter filter = visual.AddComponent<MeshFilter>();
            visual.AddComponent<MeshRenderer>().sharedMaterial = new Material();
            GameObject orb = Child(root.transform, "Orb");
            // The orb's trigger spans 0.75 to 2.25 units right of centre; a shot of radius 0.3
            // fired down the box's centre line reaches at most 0.3 to the side, so it never meets
            // the orb.
            orb.transform.localPosition = new Vector3(1.5f, 0f, 0f);
            SphereCollider orbCollider = orb.AddComponent<SphereCollider>();
            orbCollider.radius = 0.75f;
            orbCollider.isTrigger = true;
            BlasteroidsOrbAnimator orbAnimator = Child<BlasteroidsOrbAnimator>(orb.transform, "Face");
            MeshRenderer orbRenderer = orbAnimator.gameObject.AddComponent<MeshRenderer>();
            // Two material slots on the face renderer.
            orbRenderer.sharedMaterials = new[] { new Material(), new Material() };
            Set(orbAnimator, "orbRenderer", orbRenderer);
            Set(orbAnimator, "orbFaceSadMat", new Material());
            Set(orbAnimator, "orbShatterSfx", Audio(orb.transform, "Shatter"));
            BlasteroidsBox box = root.AddComponent<BlasteroidsBox>();
            Set(box, "shotsRemainingText", Child<Text>(root.transform, "Remaining"));
            Set(box, "visualObject", filter);
            Set(box, "orbObject", orb);
            // One asteroid mesh, so every box gets the same model.
            Set(box, "asteroidPossibleModels", new[] { new Mesh() });
            Set(box, "onHitSfx", Audio(root.transform, "Hit"));
            Set(box, "onBreakSfx", Audio(root.transform, "Break"));
        }

        /// <summary>Readies everyone through the intro and the instructions, and runs to the start.</summary>
        protected void StartRound(BlasteroidsController controller)
        {
            ReadyAllPlayers(20f);
            // After all players are ready the start must come within 5 seconds, or RunUntil fails
            // with "the start".
            RunUntil(() => Get<bool>(controller, "hasGameStarted"), 5f, "the start");
        }

        /// <summary>What each box placed is worth, by where it stands.</summary>
        protected static Dictionary<Vector2, int> BoxWorths()
        {
            // Keys are positions, so two boxes on the same point keep only the last one's worth.
            Dictionary<Vector2, int> worths = new Dictionary<Vector2, int>();
            foreach (BlasteroidsBox box in Object.FindObjectsOfType<BlasteroidsBox>())
            {
                // Only boxes under a parent named Boxes count; boxes with no parent or under any
                // other parent are skipped.
                if (box.transform.parent != null && box.transform.parent.name == "Boxes")
                {
                    // The cast to Vector2 drops z, so lookups use the x-y spawn points the test
                    // passed in.
                    worths[(Vector2)box.transform.position] = box.GetComponent<Int>().Value;
                }
            }
            return worths;
        }

        protected static int BoxesLeft(BlasteroidsController controller)
        {
            // Counts every child of the box container, whatever it is, as a box left.
            return Get<Transform>(controller, "boxContainer").childCount;
        }
    }
}
