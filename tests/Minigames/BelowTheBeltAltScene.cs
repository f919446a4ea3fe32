using System.Collections.Generic;
using minigame.BelowTheBelt;
using minigame.BobsledRunGame;
using minigame.common;
using player;
using shared;
using shared.move;
using shared.objectWith;
using TMPro;
using UnityEngine;

namespace Tests.Minigames
{
    /// <summary>
    /// The Below the Belt alt scene: its controller with the track's segment prefabs (a first one
    /// with its intro box, eight to pick from, and an end one with the finish line and the places
    /// finishers walk to), each 20 units long with a checkpoint halfway, the kill plane, the timer,
    /// the progress icons, the intro camera, fade and target, the back wall, and the player prefab.
    /// The track has no ground: the stand-in has no collision response, so nobody could stand on
    /// it, and the player prefab's body is kept off gravity so the racers run along at their spawn
    /// height (the ground and pit raycasts of the computer players then find nothing; the tests
    /// have human players only). The stand-in has no layer collision matrix either, so each racer
    /// runs in its own lane along z, where the engine's layers keep racers from touching.
    /// </summary>
    public abstract class BelowTheBeltAltScene : MinigameWithModelsScene
    {
        public const float SegmentLength = 20f;

        protected BelowTheBeltAltController Enter(params PlayerProfile.PlayerType[] types)
        {
            CreateMinigameGame(Mode.Board, types);
            RegisterCharacterModels("ProgressIcon");
            RegisterPlayer();
            RegisterInstructionVideos("BelowTheBelt_alt");
            GameObject first = Segment("First", false);
            Child(first.transform, "Intro");
            List<GameObject> possible = new List<GameObject>();
            for (int i = 0; i < 8; i++)
            {
                possible.Add(Segment("Segment" + i, false));
            }
            GameObject last = Segment("Last", true);
            EnterScene("Scenes/Minigame/BelowTheBelt_alt", () =>
            {
                BelowTheBeltAltController controller = BuildController<BelowTheBeltAltController>("BelowTheBelt_alt");
                Transform root = controller.transform;
                Transform canvas = controller.GetComponentInChildren<Canvas>().transform;
                Set(controller, "playerSpawnPositions", new[] { new Vector3(0f, 2f, 0f), new Vector3(-1f, 2f, 3f), new Vector3(-2f, 2f, 6f), new Vector3(-3f, 2f, 9f) });
                GameObject killPlane = Child(root, "KillPlane");
                killPlane.transform.position = new Vector3(0f, -50f, 0f);
                BoxCollider killCollider = killPlane.AddComponent<BoxCollider>();
                killCollider.size = new Vector3(1000f, 1f, 100f);
                killCollider.isTrigger = true;
                killPlane.AddComponent<Int>(); // see the finish line
                Set(controller, "killPlane", killPlane.AddComponent<BelowTheBeltAltKillPlane>());
                Set(killPlane.GetComponent<BelowTheBeltAltKillPlane>(), "ignoreObjectsNamed", new List<string>());
                Set(controller, "trackContainer", Child(root, "Track").transform);
                GameObject timer = Child(canvas, "Timer");
                Child<TextMeshProUGUI>(timer.transform, "Text");
                timer.SetActive(false);
                Set(controller, "timerContainer", timer);
                RectTransform progress = Child(canvas, "Progress").GetComponent<RectTransform>();
                progress.sizeDelta = new Vector2(400f, 20f);
                Set(controller, "playerProgressOutputContainer", progress);
                AddGameObjectForPlayerIndex[] icons = new AddGameObjectForPlayerIndex[4];
                for (int i = 0; i < 4; i++)
                {
                    icons[i] = Child<AddGameObjectForPlayerIndex>(progress, "Icon" + i);
                    Set(icons[i], "gameObjectName", "ProgressIcon");
                }
                Set(controller, "playerProgressIconContainers", icons);
                Transform introTarget = Child(root, "IntroTarget").transform;
                introTarget.position = new Vector3(5f, 2f, 0f);
                Set(controller, "introMovementTarget", introTarget);
                Set(controller, "introCamera", Child<UnityEngine.Camera>(root, "IntroCamera"));
                Set(controller, "introFadeCover", Child<CanvasGroup>(canvas, "Fade"));
                Set(controller, "backWall", Child(root, "BackWall"));
                Set(controller, "possibleSegments", possible);
                Set(controller, "segmentEasyCount", 1);
                Set(controller, "firstSegment", first);
                Set(controller, "lastSegment", last);
            });
            return Object.FindObjectOfType<BelowTheBeltAltController>();
        }

        /// <summary>A segment prefab: a checkpoint halfway (a tall trigger), the end 20 units on.</summary>
        static GameObject Segment(string name, bool isLast)
        {
            GameObject root = Host.NewPrefab("Test/BelowTheBelt_alt/" + name);
            BelowTheBeltTrackSegment segment = isLast ? root.AddComponent<BelowTheBeltTrackSegment_End>() : root.AddComponent<BelowTheBeltTrackSegment>();
            Set(segment, "endPos", new Vector3(SegmentLength, 0f, 0f));
            Set(segment, "difficultyValues", new BelowTheBeltTrackSegment.DifficultiesList[0]);
            Set(segment, "attributes", new BelowTheBeltAltSegmentAttributeWatcher.Attribute[0]);
            GameObject checkpoint = Child(root.transform, "Checkpoint");
            checkpoint.transform.localPosition = new Vector3(SegmentLength / 2f, 0f, 0f);
            BoxCollider checkpointCollider = checkpoint.AddComponent<BoxCollider>();
            checkpointCollider.size = new Vector3(1f, 40f, 30f);
            checkpointCollider.isTrigger = true;
            segment.Checkpoints = new[] { checkpoint.AddComponent<Int>() };
            if (isLast)
            {
                GameObject finish = Child(root.transform, "Finish");
                finish.transform.localPosition = new Vector3(SegmentLength / 2f + 2f, 0f, 0f);
                BoxCollider finishCollider = finish.AddComponent<BoxCollider>();
                finishCollider.size = new Vector3(1f, 40f, 30f);
                finishCollider.isTrigger = true;
                finish.AddComponent<FinishLine>();
                // Counts as checkpoint 0 for the racers' checkpoint trackers, which take every
                // trigger they meet for a checkpoint (layers keep the others apart in the engine);
                // 0 never raises the highest checkpoint touched.
                finish.AddComponent<Int>();
                Transform[] places = new Transform[4];
                for (int i = 0; i < 4; i++)
                {
                    places[i] = Child(root.transform, "Place" + i).transform;
                    places[i].localPosition = new Vector3(SegmentLength / 2f + 4f + i, 0f, 0f);
                }
                Set(segment, "moveToTargets", places);
            }
            return root;
        }

        /// <summary>A racer: its body (kept off gravity, see above), moving, turning and jumping, a camera to follow it, its model parts and sounds.</summary>
        static void RegisterPlayer()
        {
            GameObject root = Host.NewPrefab("Minigame/BelowTheBelt_alt/Player");
            Rigidbody body = root.AddComponent<Rigidbody>();
            body.useGravity = false;
            root.AddComponent<SphereCollider>().radius = 0.5f;
            BelowTheBeltAltPlayer player = root.AddComponent<BelowTheBeltAltPlayer>();
            root.AddComponent<TrackHighestCollidedCheckpoint>();
            Movement2D movement = root.AddComponent<Movement2D>();
            Set(movement, "verticalAxis", Vector3.zero);
            Jumper jumper = root.AddComponent<Jumper>();
            Set(jumper, "myRigidbody", body);
            Set(jumper, "jumpSpeed", 10f);
            Set(jumper, "jumpHoldTime", 0.2f);
            BelowTheBeltAltSegmentAttributeWatcher watcher = root.AddComponent<BelowTheBeltAltSegmentAttributeWatcher>();
            GameObject model = Child(root.transform, "Model");
            OrientTowardsInput orient = model.AddComponent<OrientTowardsInput>();
            Set(orient, "axisOfRotation", Vector3.up);
            Set(orient, "verticalInputDirection", Vector3.forward);
            Set(orient, "horizontalInputDirection", Vector3.right);
            Set(player, "movementComponents", new MovementComponentBase[] { movement, orient });
            Set(player, "jumper", jumper);
            Set(player, "attributeWatcher", watcher);
            model.AddComponent<Animator>();
            model.AddComponent<PlayerFaceAnimator>();
            Child<SkinnedMeshRenderer>(model.transform, "Mesh");
            Child<Projector>(root.transform, "Shadow");
            GameObject cameraContainer = Child(root.transform, "CameraContainer");
            Child<UnityEngine.Camera>(cameraContainer.transform, "Camera");
            Set(player, "myCameraContainer", cameraContainer);
            Set(player, "sfxCharacterVoice", Audio(root.transform, "Voice"));
            Set(player, "sfxLanding_metal", Audio(root.transform, "LandingMetal"));
            Set(player, "sfxLanding_wood", Audio(root.transform, "LandingWood"));
        }
    }
}
