using System.Collections.Generic;
using audio;
using minigame;
using minigame.common;
using minigame.FishBowl;
using player;
using shared;
using shared.move;
using Tests.MinigameFrame;
using UnityEngine;
using UnityEngine.UI;

namespace Tests.Minigames
{
    /// <summary>
    /// FishBowl's scene: the controller with its score displays, timer, camera (whose intro clip
    /// ends when the test says) and the fish spawn bounds (x -12 to 12, z 6 to 20); the prefabs it
    /// loads: a player container (player, character, hold point, retrieval animator), a bowl, the
    /// three fish and the AI detectors. The stand-in has no physics layers: the AI's vision region (in
    /// front of the player, 6 wide) lies above the bowls' path and the fish swimming on the surface,
    /// so it sees only fish leaping out of the water, and never a bowl or a fish that a bowl has
    /// taken (whose trigger leaves without an exit message). It plays the
    /// clips' events the engine stand-in cannot: the camera intro's end and each bowl retrieval's
    /// pause, nearly-ended and ended points.
    /// </summary>
    public abstract class FishBowlScene : MinigameScene
    {
        public const string ScenePath = "Scenes/Minigame/FishBowl";
        /// <summary>Seconds of the retrieval clip at which its events fire.</summary>
        /// <summary>Frames of 1/15 s, one physics step each, keep the 75 s game quick to run.</summary>
        const float FrameStep = 1f / 15f;
        const float RetrievalPause = 0.3f, RetrievalNearlyEnded = 0.6f, RetrievalEnded = 0.9f;

        protected FishBowlController controller;
        readonly Dictionary<FishBowlPlayer, float> retrievalTimes = new Dictionary<FishBowlPlayer, float>();
        bool introEnded;

        protected void StartFishBowl(params PlayerProfile.PlayerType[] types)
        {
            CreateMinigameGame(Mode.Board);
            Time.fixedDeltaTime = FrameStep;
            for (int i = 0; i < types.Length; i++)
            {
                PlayerProfile p = game.CurrentPlayers[i];
                p.SetInputSource(p.inputSource, types[i]);
            }
            RegisterPrefabs();
            EnterScene(ScenePath, Build);
        }

        void Build()
        {
            controller = BuildController<FishBowlController>("FishBowl");
            Transform root = controller.transform;
            List<ui.BoxedValueDisplayer_Double> scores = new List<ui.BoxedValueDisplayer_Double>();
            for (int i = 0; i < 4; i++)
            {
                GameObject display = Child(root, "Score" + i);
                ui.BoxedValueDisplayer_Double displayer = display.AddComponent<ui.BoxedValueDisplayer_Double>();
                Set(displayer, "outputText", display.AddComponent<Text>());
                scores.Add(displayer);
            }
            Set(controller, "scores", scores);
            Set(controller, "timerDisplay", Child<Text>(root, "Timer"));
            GameObject cameraObject = Child(root, "IntroCamera");
            cameraObject.AddComponent<Animator>();
            cameraObject.AddComponent<AnimatorAlerter>();
            Set(controller, "cameraObject", cameraObject);
            Transform frontLeft = Child(root, "SpawnFrontLeft").transform;
            frontLeft.position = new Vector3(-12, 0, 6);
            Transform backRight = Child(root, "SpawnBackRight").transform;
            backRight.position = new Vector3(12, 0, 20);
            Set(controller, "spawnerBoundsFrontLeft", frontLeft);
            Set(controller, "spawnerBoundsBackRight", backRight);
        }

        static void RegisterPrefabs()
        {
            RegisterInstructionVideos("FishBowl");

            GameObject container = Host.NewPrefab("Minigame/FishBowl/PlayerContainer");
            GameObject playerObject = Child(container.transform, "Player");
            FishBowlPlayer player = playerObject.AddComponent<FishBowlPlayer>();
            GameObject character = Child(playerObject.transform, "Character");
            character.AddComponent<shared.integrationTest.InitializeWithPlayerProfileNoOp>();
            Animator characterAnimator = character.AddComponent<Animator>();
            character.AddComponent<PlayerFaceAnimator>();
            Child<HoldObjectContainerTag>(character.transform, "Hold").transform.localPosition = new Vector3(0, 0.5f, 0.5f);
            Set(player, "characterAnimator", characterAnimator);
            Set(player, "sfxCharacterVoice", Child<AudioPlayer>(playerObject.transform, "Voice"));
            Animator retrieval = Child<Animator>(container.transform, "Retrieval");
            retrieval.enabled = false;
            retrieval.gameObject.AddComponent<AnimatorAlerter>();
            Set(player, "retrievalAnimator", retrieval);
            Set(player, "cursorObject", Child(playerObject.transform, "Cursor"));
            Set(player, "throwSpeed", 12f);
            Set(player, "bowlsRemainingIcon", Child<Image>(container.transform, "BowlIcon"));
            Set(player, "bowlsRemainingOutput", Child<Text>(container.transform, "BowlsLeft"));

            GameObject bowl = Host.NewPrefab("Minigame/FishBowl/Bowl");
            Rigidbody body = bowl.AddComponent<Rigidbody>();
            body.useGravity = false;
            bowl.AddComponent<BoxCollider>().size = Vector3.one * 1.2f;
            bowl.AddComponent<ScoreOnCollision>();
            GameObject ball = Child(bowl.transform, "Ball");
            RollByDistanceTraveled roll = ball.AddComponent<RollByDistanceTraveled>();
            Material material = new Material();
            material.mainTexture = new Texture2D(8, 8);
            ball.AddComponent<MeshRenderer>().sharedMaterial = material;
            GameObject aftertouch = Child(bowl.transform, "Aftertouch");
            Steer steer = aftertouch.AddComponent<Steer>();
            Set(steer, "myRigidbody", body);
            Set(steer, "rotationAxis", Vector3.up);
            Set(steer, "angleDelta", 30f);
            Canvas arrows = Child<Canvas>(aftertouch.transform, "Arrows");
            arrows.enabled = false;
            FishBowlBowl bowlBowl = bowl.AddComponent<FishBowlBowl>();
            Set(bowlBowl, "myRigidbody", body);
            Set(bowlBowl, "rollByDistanceTraveled", roll);
            Set(bowlBowl, "leftArrow", Child<Image>(arrows.transform, "Left"));
            Set(bowlBowl, "rightArrow", Child<Image>(arrows.transform, "Right"));

            RegisterFish("1", FishBowlFish.FishType.Bad, 1);
            RegisterFish("3", FishBowlFish.FishType.Mid, 3);
            RegisterFish("6", FishBowlFish.FishType.Good, 6);

            foreach (string difficulty in new[] { "Easy", "Medium", "Hard" })
            {
                GameObject detectors = Host.NewPrefab("Minigame/FishBowl/FishAIDetectors_" + difficulty);
                GameObject vision = Child(detectors.transform, "Vision");
                vision.transform.localPosition = new Vector3(0, 2.2f, 13);
                BoxCollider region = vision.AddComponent<BoxCollider>();
                region.isTrigger = true;
                region.size = new Vector3(6, 2, 16);
                AIDetectorData data = detectors.AddComponent<AIDetectorData>();
                data.visionRegion = vision.AddComponent<CollisionProxy>();
                data.delayTimeMin = 0.1f;
                data.delayTimeMax = 0.4f;
            }
        }

        /// <summary>A fish worth value: its parent, and the fish (a trigger, a rigidbody, ripples, a splash) with a model child.</summary>
        static void RegisterFish(string name, FishBowlFish.FishType type, double value)
        {
            GameObject root = Host.NewPrefab("Minigame/FishBowl/" + name);
            GameObject fishObject = Child(root.transform, "Fish");
            Rigidbody body = fishObject.AddComponent<Rigidbody>();
            body.useGravity = false;
            BoxCollider collider = fishObject.AddComponent<BoxCollider>();
            collider.isTrigger = true;
            collider.size = new Vector3(1, 2.4f, 1);
            Child(fishObject.transform, "Model");
            FishBowlFish fish = fishObject.AddComponent<FishBowlFish>();
            fishObject.GetComponent<shared.objectWith.Double>().Value = value;
            Set(fish, "fishType", type);
            Set(fish, "myRigidbody", body);
            Set(fish, "rippleAnimator", Child<Animator>(fishObject.transform, "Ripples"));
            Set(fish, "surfaceSplash", Child<ParticleSystem>(fishObject.transform, "Splash"));
            Set(fish, "sfxSplash", Child<AudioPlayer>(fishObject.transform, "SplashSfx"));
        }

        protected FishBowlPlayer Player(int index)
        {
            return Get<List<FishBowlPlayer>>(controller, "players")[index];
        }

        protected double Score(int index)
        {
            return Get<Scorer>(controller, "scorer").GetScore(index).Value;
        }

        /// <summary>
        /// One frame, with the clips' events played: the camera intro ends once asked to play, and a
        /// retrieval animator, while enabled, reaches its events as its seconds pass.
        /// </summary>
        protected void Frame()
        {
            GameObject cameraObject = Get<GameObject>(controller, "cameraObject");
            if (!introEnded && cameraObject.GetComponent<Animator>().GetBool("shouldPlay"))
            {
                introEnded = true;
                cameraObject.GetComponent<AnimatorAlerter>().AlertObservers("CameraAnimationEnded");
            }
            foreach (FishBowlPlayer player in Get<List<FishBowlPlayer>>(controller, "players"))
            {
                Animator retrieval = Get<Animator>(player, "retrievalAnimator");
                if (!retrieval.enabled)
                {
                    retrievalTimes.Remove(player);
                    continue;
                }
                float before;
                retrievalTimes.TryGetValue(player, out before);
                float after = before + FrameStep;
                retrievalTimes[player] = after;
                AnimatorAlerter alerter = retrieval.GetComponent<AnimatorAlerter>();
                if (before < RetrievalPause && after >= RetrievalPause)
                {
                    alerter.AlertObservers("RetrievalAnim_shouldPause");
                }
                if (before < RetrievalNearlyEnded && after >= RetrievalNearlyEnded)
                {
                    alerter.AlertObservers("RetrievalAnim_nearlyEnded");
                }
                if (before < RetrievalEnded && after >= RetrievalEnded)
                {
                    alerter.AlertObservers("RetrievalAnim_ended");
                }
            }
            Host.Frame(FrameStep);
        }

        protected void RunWhile(System.Func<bool> condition, float maxSeconds, string what)
        {
            for (float t = 0f; condition(); t += FrameStep)
            {
                Xunit.Assert.True(t < maxSeconds, "Timed out waiting for " + what + "\n" + string.Join("\n----\n", Host.Exceptions));
                Frame();
            }
        }

        /// <summary>Every player holds A on the instructions screen until it closes.</summary>
        protected void SkipInstructions()
        {
            RunWhile(() => Object.FindObjectOfType<MinigameInstructionDisplayer>() == null, 10f, "the instructions");
            for (int i = 0; i < 3; i++)
            {
                Frame();
            }
            foreach (KeyCode key in AKeys)
            {
                Host.SetKey(key, true);
            }
            for (int i = 0; i < 15; i++)
            {
                Frame();
            }
            foreach (KeyCode key in AKeys)
            {
                Host.SetKey(key, false);
            }
            RunWhile(() => Object.FindObjectOfType<MinigameInstructionDisplayer>() != null, 4f, "the instructions to close");
        }

        /// <summary>Runs until the minigame has saved its rankings; returns them.</summary>
        protected List<int> RunUntilRanked(float maxSeconds)
        {
            RunWhile(() => !System.Array.Exists(Object.FindObjectsOfType<Text>(), t => t.text != null && t.text.StartsWith("WinnerPrefix")), maxSeconds, "the winners");
            return new List<int>(game.Save.saveData.Board.GetMinigameRankings());
        }
    }
}
