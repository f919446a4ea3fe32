using System.Collections.Generic;
using System.Linq;
using minigame.ZapBalloons;
using player;
using shared.move;
using UnityEngine;
using UnityEngine.UI;

namespace Tests.Minigames
{
    /// <summary>
    /// The Zap Balloons scene: its controller with spawn points, three-heart icons, the bisectors
    /// (each a hurt box on the "AI" layer that covers a given box once live), the camera points and
    /// the scrolling wall; the player prefab (body on "DefaultPlayer", moving in the plane, a Visual
    /// turning toward the input) and the zap hurt boxes.
    /// </summary>
    public abstract class ZapBalloonsScene : MinigameWithModelsScene
    {
        /// <summary>
        /// Hearts per player. Each icon gets this many Heart children.
        /// </summary>
        public const int Hearts = 3;

        /// <summary>A bisector going live at a time, covering bounds (centre, size) once live.</summary>
        public struct BisectorSpec
        {
            /// <summary>
            /// When the bisector goes live. All times go to the controller in spec order.
            /// </summary>
            public float time;
            public Vector3 center;
            public Vector3 size;
        }

        protected ZapBalloonsController Enter(Vector3[] spawns, BisectorSpec[] bisectorSpecs, params PlayerProfile.PlayerType[] types)
        {
            CreateMinigameGame(Mode.Board, types);
            RegisterPlayer();
            RegisterHurtBox("Minigame/ZapBalloons/HurtBox_Player");
            RegisterHurtBox("Minigame/ZapBalloons/HurtBox_Bonus");
            RegisterInstructionVideos("ZapBalloons");
            EnterScene("Scenes/Minigame/ZapBalloons", () =>
            {
                ZapBalloonsController controller = BuildController<ZapBalloonsController>("ZapBalloons");
                Transform root = controller.transform;
                Set(controller, "playerSpawnPoints", spawns.Select((p, i) =>
                {
                    Transform t = Child(root, "Spawn" + i).transform;
                    t.position = p;
                    return t;
                }).ToList());
                Transform canvas = controller.GetComponentInChildren<Canvas>().transform;
                List<RawImage> hearts = new List<RawImage>();
                for (int i = 0; i < 4; i++)
                {
                    RawImage icon = Child<RawImage>(canvas, "Hearts" + i);
                    for (int h = 0; h < Hearts; h++)
                    {
                        // HeartsLost counts these children when they are inactive.
                        Child<RawImage>(icon.transform, "Heart" + h);
                    }
                    hearts.Add(icon);
                }
                Set(controller, "heartIcons", hearts);
                List<ZapBalloonsBisector> bisectors = new List<ZapBalloonsBisector>();
                // One bisector per spec, so list index i matches spec i's time below.
                foreach (BisectorSpec spec in bisectorSpecs)
                {
                    ZapBalloonsBisector bisector = Child<ZapBalloonsBisector>(root, "Bisector");
                    Set(bisector, "sparkEffectObjects", new[] { Child(bisector.transform, "Sparks") });
                    GameObject hurtBox = Child(bisector.transform, "HurtBox");
                    GameObject zap = Child(hurtBox.transform, "Zap");
                    BoxCollider box = zap.AddComponent<BoxCollider>();
                    box.isTrigger = true;
                    // The zap box covers the spec's bounds relative to the Zap object.
                    box.center = spec.center;
                    box.size = spec.size;
                    // On the AI layer, like the hurt box prefabs.
                    zap.layer = LayerMask.NameToLayer("AI");
                    zap.SetActive(false);
                    // The zap and the hurt box start inactive, so nothing is hurt before the
                    // bisector goes live.
                    hurtBox.SetActive(false);
                    Set(bisector, "hurtBox", hurtBox);
                    Set(bisector, "arenaSFX", Audio(bisector.transform, "Sfx"));
                    bisectors.Add(bisector);
                }
                Set(controller, "bisectors", bisectors);
                // Same order as the bisectors, so time i belongs to bisector i.
                Set(controller, "bisectionTimes", bisectorSpecs.Select(s => s.time).ToList());
                Set(controller, "mainCamera", controller.GetComponentInChildren<Camera>());
                Set(controller, "mainCameraPosition", Child(root, "CameraMain").transform);
                Set(controller, "intermediateCameraPosition", Child(root, "CameraIntermediate").transform);
                Rigidbody wall = Child<Rigidbody>(root, "Walls");
                wall.useGravity = false;
                Set(controller, "wallRigidbody", wall);
                Set(controller, "sfxIntroAmbience", Audio(root, "Ambience"));
                Set(controller, "sfxIntroWoosh", Audio(root, "Woosh"));
            });
            return Object.FindObjectOfType<ZapBalloonsController>();
        }

        static void RegisterPlayer()
        {
            GameObject root = Host.NewPrefab("Minigame/ZapBalloons/Player");
            // Players are on DefaultPlayer and hurt boxes are on AI.
            root.layer = LayerMask.NameToLayer("DefaultPlayer");
            ZapBalloonsPlayer player = root.AddComponent<ZapBalloonsPlayer>();
            Rigidbody body = root.AddComponent<Rigidbody>();
            body.useGravity = false;
            root.AddComponent<BoxCollider>();
            Movement2D movement = root.AddComponent<Movement2D>();
            GameObject visual = Child(root.transform, "Visual");
            TurnTowardsInput turn = visual.AddComponent<TurnTowardsInput>();
            // The Visual turns about y to face the input. Up and down map to ±z, left and right to
            // ±x.
            Set(turn, "axisOfRotation", Vector3.up);
            Set(turn, "forwardDirection", Vector3.forward);
            Set(turn, "verticalInputDirection", Vector3.forward);
            Set(turn, "horizontalInputDirection", Vector3.right);
            Set(turn, "angleTolerance", 1f);
            // At 720 degrees a second a half turn takes 0.25 s. Within 1 degree of the target, it
            // stops turning.
            Set(turn, "angleDeltaPerSecond", 720f);
            Set(player, "movementComponents", new List<MovementComponentBase> { movement, turn });
            Set(player, "visual", visual.transform);
            Set(player, "myRigidbody", body);
        }

        static void RegisterHurtBox(string path)
        {
            GameObject hurtBox = Host.NewPrefab(path);
            hurtBox.layer = LayerMask.NameToLayer("AI");
            // As triggers, the hurt boxes overlap players without pushing them.
            hurtBox.AddComponent<BoxCollider>().isTrigger = true;
        }

        /// <summary>The players in player order (knocked-out ones too).</summary>
        protected static ZapBalloonsPlayer[] Players(ZapBalloonsController controller)
        {
            // Indexed by player number.
            return Get<List<ZapBalloonsPlayer>>(controller, "players").ToArray();
        }

        /// <summary>Hearts gone from all heart icons.</summary>
        protected static int HeartsLost(ZapBalloonsController controller)
        {
            int lost = 0;
            foreach (RawImage icon in Get<List<RawImage>>(controller, "heartIcons"))
            {
                for (int h = 0; h < icon.transform.childCount; h++)
                {
                    // Each inactive Heart child counts once. One player hit twice adds 2, and the
                    // most over four players is 12.
                    lost += icon.transform.GetChild(h).gameObject.activeSelf ? 0 : 1;
                }
            }
            return lost;
        }
    }
}
