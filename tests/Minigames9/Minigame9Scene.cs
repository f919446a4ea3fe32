using System;
using System.Collections.Generic;
using audio;
using core;
using minigame;
using player;
using shared;
using ui;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Minigames9
{
    /// <summary>
    /// What the scenes of issue 9's minigames share: the game on the board with four players of
    /// given types, the minigame frame's prefabs, the controller's object, and frames run until
    /// the rankings are saved.
    /// </summary>
    public abstract class Minigame9Scene : Scene
    {
        public static readonly KeyCode[] AKeys = { KeyCode.Z, KeyCode.F, KeyCode.O, KeyCode.Keypad0 };
        public const float Step = 1f / 30f;

        protected Game game;

        protected void CreateBoardGame(params PlayerProfile.PlayerType[] types)
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene("Scenes/Board/Board");
            game = CreateGame();
            // One physics step a frame keeps the long minigames quick to run.
            Time.fixedDeltaTime = Step;
            Frames(1);
            game.Save.saveData.Board.SetInitialBoardState();
            for (int i = 0; i < types.Length; i++)
            {
                PlayerProfile p = game.CurrentPlayers[i];
                p.SetInputSource(p.inputSource, types[i]);
            }
            RegisterFramePrefabs();
        }

        /// <summary>The scene holds what build makes; it is entered through the scene changer.</summary>
        protected static void EnterScene(string scenePath, Action build)
        {
            Host.RegisterScene(scenePath, build);
            Game.Instance.SceneChanger.DoSceneChange(scenePath);
        }

        /// <summary>The instructions videos of a minigame's resources folder.</summary>
        protected static void RegisterInstructionVideos(string minigameResourcesDirName)
        {
            foreach (string dir in new[] { "Instructions", "Instructions/0", "Instructions/1" })
            {
                MovieTexture video = new MovieTexture();
                video.duration = 3f;
                Host.RegisterResource("Minigame/" + minigameResourcesDirName + "/" + dir + "/InstructionsVideo", video);
            }
        }

        /// <summary>The controller's object, with its canvas and audio players.</summary>
        public static T BuildController<T>(string name) where T : MinigameController
        {
            GameObject root = new GameObject(name);
            Child(root.transform, "Canvas").AddComponent<Canvas>();
            T controller = root.AddComponent<T>();
            foreach (string field in new[] { "musicPlayer", "readyGoAudioPlayer", "finishPlayer", "victoryPlayer", "instructionsPlayer" })
            {
                Set(controller, field, Child<AudioPlayer>(root.transform, field));
            }
            return controller;
        }

        public static GameObject Child(Transform parent, string name)
        {
            GameObject go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            return go;
        }

        public static T Child<T>(Transform parent, string name) where T : Component
        {
            return Child(parent, name).AddComponent<T>();
        }

        /// <summary>Four score displays under parent.</summary>
        public static List<BoxedValueDisplayer_Double> ScoreDisplays(Transform parent)
        {
            List<BoxedValueDisplayer_Double> displays = new List<BoxedValueDisplayer_Double>();
            for (int i = 0; i < 4; i++)
            {
                GameObject display = Child(parent, "Score" + i);
                BoxedValueDisplayer_Double displayer = display.AddComponent<BoxedValueDisplayer_Double>();
                Set(displayer, "outputText", display.AddComponent<Text>());
                displays.Add(displayer);
            }
            return displays;
        }

        /// <summary>A character model: an animator with a face, animator alerter and hold point.</summary>
        public static Animator Character(Transform parent)
        {
            GameObject model = Child(parent, "Character");
            Animator animator = model.AddComponent<Animator>();
            model.AddComponent<PlayerFaceAnimator>();
            model.AddComponent<AnimatorAlerter>();
            return animator;
        }

        /// <summary>
        /// Plays an animation's end event: every animator with the trigger set has it used up and
        /// its alerter tells "Animation ended".
        /// </summary>
        public static void EndAnimations(string trigger)
        {
            foreach (Animator animator in UnityEngine.Object.FindObjectsOfType<Animator>())
            {
                if (animator.GetBool(trigger))
                {
                    animator.ResetTrigger(trigger);
                    animator.GetComponent<AnimatorAlerter>().AlertObservers("Animation ended");
                }
            }
        }

        static void RegisterFramePrefabs()
        {
            GameObject root = Host.NewPrefab("Minigame/Shared/InstructionsDisplayBase");
            MinigameInstructionDisplayer displayer = root.AddComponent<MinigameInstructionDisplayer>();
            Set(displayer, "canvasGroup", root.AddComponent<CanvasGroup>());
            Set(displayer, "minigameNameText", Child<Text>(root.transform, "Name"));
            Set(displayer, "inputConversionGuideText", Child<Text>(root.transform, "Guide"));
            List<MinigameInstructionReadyButton> buttons = new List<MinigameInstructionReadyButton>();
            for (int i = 0; i < 4; i++)
            {
                GameObject button = Child(Child(root.transform, "Panel" + i).transform, "Ready");
                MinigameInstructionReadyButton ready = button.AddComponent<MinigameInstructionReadyButton>();
                Set(ready, "holdMeterFill", Child<Image>(button.transform, "Fill"));
                Set(ready, "text", Child<TextPlus>(button.transform, "Text"));
                buttons.Add(ready);
            }
            Set(displayer, "readyPerPlayerButtons", buttons);

            foreach (string type in new[] { "Single", "Double" })
            {
                GameObject gifs = Host.NewPrefab("Minigame/Shared/InstructionsDisplayGif" + type);
                InstructionsGifDisplayer[] displayers = new InstructionsGifDisplayer[type == "Double" ? 2 : 1];
                for (int i = 0; i < displayers.Length; i++)
                {
                    GameObject gif = Child(gifs.transform, "Gif" + i);
                    displayers[i] = gif.AddComponent<InstructionsGifDisplayer>();
                    Set(displayers[i], "myRectTransform", gif.GetComponent<RectTransform>());
                    Set(displayers[i], "gifOutput", Child<RawImage>(gif.transform, "Video"));
                    Set(displayers[i], "instructionsText", Child<Text>(gif.transform, "Instructions"));
                }
                gifs.AddComponent<InstructionGifContainer>().gifDisplayers = displayers;
            }

            GameObject cursor = Host.NewPrefab("Minigame/Shared/ReadyCursor");
            cursor.AddComponent<MenuCursor>();
            GameObject hand = Child(cursor.transform, "Hand");
            hand.AddComponent<Animator>();
            hand.AddComponent<PlayerHandAnimator>();

            GameObject readyGo = Host.NewPrefab("Minigame/Shared/ReadyGo");
            readyGo.AddComponent<Text>();
            readyGo.AddComponent<Animator>();
            readyGo.AddComponent<CanvasGroup>();
            Host.NewPrefab("Minigame/Shared/FinishText").AddComponent<Text>();
            Host.NewPrefab("Minigame/Shared/WinnersText").AddComponent<Text>();
        }

        protected static void RunFor(float seconds, Action eachFrame = null)
        {
            for (float t = 0f; t < seconds; t += Step)
            {
                if (eachFrame != null)
                {
                    eachFrame();
                }
                Host.Frame(Step);
            }
        }

        protected static void RunUntil(Func<bool> condition, float maxSeconds, string what, Action eachFrame = null)
        {
            for (float t = 0f; !condition(); t += Step)
            {
                Assert.True(t < maxSeconds, "Timed out waiting for " + what + "\n" + string.Join("\n----\n", Host.Exceptions));
                if (eachFrame != null)
                {
                    eachFrame();
                }
                Host.Frame(Step);
            }
        }

        /// <summary>Every human holds A on the instructions screen until it closes.</summary>
        protected static void SkipInstructions(float maxSeconds, Action eachFrame = null)
        {
            RunUntil(() => UnityEngine.Object.FindObjectOfType<MinigameInstructionDisplayer>() != null, maxSeconds, "the instructions", eachFrame);
            RunFor(0.2f, eachFrame);
            foreach (KeyCode key in AKeys)
            {
                Host.SetKey(key, true);
            }
            RunFor(1f, eachFrame);
            foreach (KeyCode key in AKeys)
            {
                Host.SetKey(key, false);
            }
            RunUntil(() => UnityEngine.Object.FindObjectOfType<MinigameInstructionDisplayer>() == null, 4f, "the instructions to close", eachFrame);
        }

        /// <summary>Runs until the minigame has saved its rankings; returns them.</summary>
        protected List<int> RunUntilRanked(float maxSeconds, Action eachFrame = null)
        {
            RunUntil(() => Array.Exists(UnityEngine.Object.FindObjectsOfType<Text>(), t => t.text != null && t.text.StartsWith("WinnerPrefix")), maxSeconds, "the winners", eachFrame);
            Assert.Empty(Host.Exceptions);
            return new List<int>(game.Save.saveData.Board.GetMinigameRankings());
        }
    }
}
