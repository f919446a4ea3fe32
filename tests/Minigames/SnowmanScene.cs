using System.Collections.Generic;
using System.Linq;
using minigame.common;
using minigame.SnowmanIsAnIsland;
using player;
using shared;
using shared.move;
using ui;
using UnityEngine;
using UnityEngine.UI;

namespace Tests.Minigames
{
    /// <summary>
    /// The Snowman Is An Island scene: its controller with spawn points, score texts, the timer and
    /// the intro camera (whose clip ends with the "Intro ended" event); the player prefab (moving in
    /// the plane with a character model, no body collider) and the snowball prefab (a snowball and
    /// snowman on one rolling sphere, a joint to the player, a visual, a ground centre); the
    /// accessories the list names.
    /// </summary>
    public abstract class SnowmanScene : MinigameWithModelsScene
    {
        public const float Speed = 5f;

        protected SnowmanIsAnIslandController controller;

        protected SnowmanIsAnIslandController Enter(Vector3[] spawns, params PlayerProfile.PlayerType[] types)
        {
            CreateMinigameGame(Mode.Board, types);
            RegisterCharacterModels("SnowmanModel");
            RegisterPlayer();
            RegisterSnowball();
            // The accessories the list names; those worn in the player's colours have a renderer.
            foreach (string accessory in new[] { "Hat", "Nose", "ArmL", "ArmR", "Scarf" })
            {
                GameObject prefab = Host.NewPrefab("Minigame/SnowmanIsAnIsland/Accessories/" + accessory);
                if (accessory == "Hat" || accessory == "Scarf")
                {
                    prefab.AddComponent<MeshRenderer>().sharedMaterial = new Material();
                }
            }
            RegisterInstructionVideos("SnowmanIsAnIsland");
            EnterScene("Scenes/Minigame/SnowmanIsAnIsland", () =>
            {
                SnowmanIsAnIslandController built = BuildController<SnowmanIsAnIslandController>("SnowmanIsAnIsland");
                Transform root = built.transform;
                Set(built, "spawnPositions", spawns.Select((p, i) =>
                {
                    Transform t = Child(root, "Spawn" + i).transform;
                    t.position = p;
                    return t;
                }).ToList());
                Transform canvas = built.GetComponentInChildren<Canvas>().transform;
                List<BoxedValueDisplayer_Double> scores = new List<BoxedValueDisplayer_Double>();
                for (int i = 0; i < 4; i++)
                {
                    GameObject score = Child(canvas, "Score" + i);
                    Text text = score.AddComponent<Text>();
                    BoxedValueDisplayer_Double displayer = score.AddComponent<BoxedValueDisplayer_Double>();
                    Set(displayer, "outputText", text);
                    scores.Add(displayer);
                }
                Set(built, "scoreOutputs", scores);
                Set(built, "timerOutput", Child<Text>(canvas, "Timer"));
                GameObject introCamera = Child(root, "IntroCamera");
                introCamera.AddComponent<Animator>();
                Set(built, "cameraIntroAnimator", introCamera.AddComponent<AnimatorAlerter>());
                Set(built, "sfxIntroWinds", Audio(root, "Winds"));
                Set(built, "sfxCameraWhoosh", Audio(root, "Whoosh"));
            });
            controller = Object.FindObjectOfType<SnowmanIsAnIslandController>();
            return controller;
        }

        static void RegisterPlayer()
        {
            GameObject root = Host.NewPrefab("Minigame/SnowmanIsAnIsland/Player");
            SnowmanIsAnIslandPlayer player = root.AddComponent<SnowmanIsAnIslandPlayer>();
            Rigidbody body = root.AddComponent<Rigidbody>();
            body.useGravity = false;
            Movement2D movement = root.AddComponent<Movement2D>();
            Set(movement, "maxSpeed", Speed);
            Set(player, "movementComponents", new List<MovementComponentBase> { movement });
            Set(player, "myRigidbody", body);
            Set(Child<AddGameObjectForPlayerIndex>(root.transform, "Model"), "gameObjectName", "SnowmanModel");
            Set(player, "gatherParticles", new[] { Child<ParticleSystem>(root.transform, "Gather") });
            Set(player, "onSnowballGatherSFXPlayer", Audio(root.transform, "Gather"));
            Set(player, "onScoreSFXPlayer", Audio(root.transform, "Score"));
        }

        static void RegisterSnowball()
        {
            GameObject root = Host.NewPrefab("Minigame/SnowmanIsAnIsland/Snowball");
            root.transform.localPosition = new Vector3(0f, 0.5f, 1.2f);
            // The visual is the first child: the topping animation moves it.
            GameObject visual = Child(root.transform, "Visual");
            Set(visual.AddComponent<RollByDistanceTraveled>(), "localRotationAxis", Vector3.right);
            GameObject groundCenter = Child(root.transform, "GroundCenter");
            groundCenter.transform.localPosition = new Vector3(0f, -0.5f, 0f);
            SnowmanIsAnIslandSnowball snowball = root.AddComponent<SnowmanIsAnIslandSnowball>();
            SnowmanIsAnIslandSnowman snowman = root.AddComponent<SnowmanIsAnIslandSnowman>();
            Set(snowman, "groundCenter", groundCenter.transform);
            root.AddComponent<Rigidbody>().useGravity = false;
            root.AddComponent<SphereCollider>();
            root.AddComponent<AccumulateDistanceTraveled>();
            Set(snowball, "jointToPlayer", root.AddComponent<Joint>());
            Set(snowball, "crushParticles", Child<ParticleSystem>(root.transform, "Crush"));
            Set(snowball, "rollParticles", Child(root.transform, "Roll"));
            Set(snowball, "rollingSFXPlayer", Audio(root.transform, "Rolling"));
            Set(snowball, "crushSFXPlayer", Audio(root.transform, "Crush"));
            Set(snowball, "placeSFXPlayer", Audio(root.transform, "Place"));
            Set(snowball, "visualObject", visual.transform);
            Set(snowball, "groundCenter", groundCenter.transform);
        }

        /// <summary>Enters, readies everyone, ends the intro camera's clip and runs until the round starts.</summary>
        protected SnowmanIsAnIslandPlayer[] Start(Vector3[] spawns, params PlayerProfile.PlayerType[] types)
        {
            Enter(spawns, types);
            RunFor(1f);
            Get<AnimatorAlerter>(controller, "cameraIntroAnimator").AlertObservers("Intro ended");
            ReadyAllPlayers(15f);
            RunUntil(() => Get<bool>(controller, "hasGameStarted"), 5f, "the start");
            return Get<List<SnowmanIsAnIslandPlayer>>(controller, "players").ToArray();
        }

        protected double Score(int playerIndex)
        {
            return Get<minigame.Scorer>(controller, "scorer").GetScore(playerIndex).Value;
        }

        /// <summary>Holds keys for the given seconds.</summary>
        protected void Hold(float seconds, params KeyCode[] keys)
        {
            foreach (KeyCode key in keys)
            {
                Host.SetKey(key, true);
            }
            RunFor(seconds);
            foreach (KeyCode key in keys)
            {
                Host.SetKey(key, false);
            }
            RunFor(0.2f);
        }
            /// <summary>
        /// Player p builds a snowman as a player would, moving along x only: gathers a ball, rolls
        /// it right for bottomSeconds and drops it; then adds a ball for each of awaySeconds.
        /// Returns the balls, bottom first.
        /// </summary>
        protected SnowmanIsAnIslandSnowball[] BuildSnowman(SnowmanIsAnIslandPlayer player, float bottomSeconds, params float[] awaySeconds)
        {
            int p = player.playerIndex;
            List<SnowmanIsAnIslandSnowball> balls = new List<SnowmanIsAnIslandSnowball> { Gather(player) };
            Hold(bottomSeconds, RightKeys[p]);
            Press(AKeys[p], 2);
            foreach (float away in awaySeconds)
            {
                balls.Add(AddBall(player, away));
            }
            return balls.ToArray();
        }

        /// <summary>
        /// Player p walks left 6, gathers a ball, rolls it left for awaySeconds and back right
        /// until it lands on the snowman there.
        /// </summary>
        protected SnowmanIsAnIslandSnowball AddBall(SnowmanIsAnIslandPlayer player, float awaySeconds)
        {
            int p = player.playerIndex;
            Hold(1.2f, LeftKeys[p]);
            SnowmanIsAnIslandSnowball ball = Gather(player);
            Hold(awaySeconds, LeftKeys[p]);
            Host.SetKey(RightKeys[p], true);
            RunUntil(() => player.GetFlag("HasSnowball") as bool? == false, 10f, "the ball to land");
            Host.SetKey(RightKeys[p], false);
            RunFor(0.2f);
            return ball;
        }

        SnowmanIsAnIslandSnowball Gather(SnowmanIsAnIslandPlayer player)
        {
            Press(AKeys[player.playerIndex], 2);
            RunUntil(() => player.GetFlag("HasSnowball") as bool? == true, 2f, "the snowball");
            return player.GetComponentInChildren<SnowmanIsAnIslandSnowball>();
        }
    }
}
