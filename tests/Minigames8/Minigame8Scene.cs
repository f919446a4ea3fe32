using System;
using System.Collections.Generic;
using audio;
using core;
using minigame;
using player;
using ui;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Minigames8
{
    /// <summary>
    /// What the minigame scenes of issue 8 share: the game on the board with four players of given
    /// types, the frame's prefabs up to the winners text (instructions screen, ready-go, finish and
    /// winners texts), the controller's object, and running frames until the rankings are saved.
    /// </summary>
    public abstract class Minigame8Scene : Scene
    {
        public static readonly KeyCode[] AKeys = { KeyCode.Z, KeyCode.F, KeyCode.O, KeyCode.Keypad0 };
        public static readonly KeyCode[] UpKeys = { KeyCode.UpArrow, KeyCode.W, KeyCode.I, KeyCode.Keypad8 };
        public const float Step = 1f / 30f;

        protected Game game;

        protected void CreateBoardGame(params PlayerProfile.PlayerType[] types)
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene("Scenes/Board/Board");
            game = CreateGame();
            Frames(1);
            game.Save.saveData.Board.SetInitialBoardState();
            for (int i = 0; i < types.Length; i++)
            {
                PlayerProfile p = game.CurrentPlayers[i];
                p.SetInputSource(p.inputSource, types[i]);
            }
            RegisterFramePrefabs();
        }

        /// <summary>The instructions video of a minigame's resources folder (also the current language's).</summary>
        protected static void RegisterInstructionVideo(string minigameResourcesDirName)
        {
            foreach (string suffix in new[] { "", TextByLanguage.CurrentLanguage.ToString() })
            {
                MovieTexture video = new MovieTexture();
                video.duration = 3f;
                Host.RegisterResource("Minigame/" + minigameResourcesDirName + "/Instructions/InstructionsVideo" + suffix, video);
            }
        }

        /// <summary>The scene holds what build makes; it is entered through the scene changer.</summary>
        protected static void EnterScene(string scenePath, Action build)
        {
            Host.RegisterScene(scenePath, build);
            Game.Instance.SceneChanger.DoSceneChange(scenePath);
        }

        /// <summary>The controller's object: a canvas and a camera below it, and its audio players.</summary>
        public static T BuildController<T>(string name) where T : MinigameController
        {
            GameObject root = new GameObject(name);
            Child(root.transform, "Canvas").AddComponent<Canvas>();
            Child(root.transform, "Camera").AddComponent<Camera>();
            T controller = root.AddComponent<T>();
            foreach (string field in new[] { "musicPlayer", "readyGoAudioPlayer", "finishPlayer", "victoryPlayer", "instructionsPlayer" })
            {
                Set(controller, field, Audio(root.transform, field));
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

        public static AudioPlayer Audio(Transform parent, string name)
        {
            return Child<AudioPlayer>(parent, name);
        }

        /// <summary>Score displays as a scene holds them: a Text with a BoxedValueDisplayer_Double.</summary>
        public static BoxedValueDisplayer_Double[] ScoreDisplays(Transform parent, int count)
        {
            BoxedValueDisplayer_Double[] displays = new BoxedValueDisplayer_Double[count];
            for (int i = 0; i < count; i++)
            {
                GameObject go = Child(parent, "Score" + i);
                Text text = go.AddComponent<Text>();
                displays[i] = go.AddComponent<BoxedValueDisplayer_Double>();
                Set(displays[i], "outputText", text);
            }
            return displays;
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

            GameObject gifs = Host.NewPrefab("Minigame/Shared/InstructionsDisplayGifSingle");
            GameObject gif = Child(gifs.transform, "Gif");
            InstructionsGifDisplayer gifDisplayer = gif.AddComponent<InstructionsGifDisplayer>();
            Set(gifDisplayer, "myRectTransform", gif.GetComponent<RectTransform>());
            Set(gifDisplayer, "gifOutput", Child<RawImage>(gif.transform, "Video"));
            Set(gifDisplayer, "instructionsText", Child<Text>(gif.transform, "Instructions"));
            gifs.AddComponent<InstructionGifContainer>().gifDisplayers = new[] { gifDisplayer };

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

        protected static void RunFor(float seconds, float step = Step)
        {
            Frames(Mathf.CeilToInt(seconds / step), step);
        }

        protected static void RunUntil(Func<bool> condition, float maxSeconds, string what, Action eachFrame = null, float step = Step)
        {
            for (float t = 0f; !condition(); t += step)
            {
                Assert.True(t < maxSeconds, "Timed out waiting for " + what + string.Concat(System.Linq.Enumerable.Select(Host.Exceptions, e => "\n" + e)));
                if (eachFrame != null)
                {
                    eachFrame();
                }
                Host.Frame(step);
            }
        }

        /// <summary>Every human holds A on the instructions screen until it closes.</summary>
        protected static void SkipInstructions(float maxSeconds)
        {
            RunUntil(() => UnityEngine.Object.FindObjectOfType<MinigameInstructionDisplayer>() != null, maxSeconds, "the instructions");
            RunFor(0.2f);
            foreach (KeyCode key in AKeys)
            {
                Host.SetKey(key, true);
            }
            RunFor(1f);
            foreach (KeyCode key in AKeys)
            {
                Host.SetKey(key, false);
            }
            RunUntil(() => UnityEngine.Object.FindObjectOfType<MinigameInstructionDisplayer>() == null, 6f, "the instructions to close");
        }

        /// <summary>Runs until the minigame has saved its rankings; returns them.</summary>
        protected List<int> RunUntilRanked(float maxSeconds, Action eachFrame = null, float step = Step)
        {
            RunUntil(() => Array.Exists(UnityEngine.Object.FindObjectsOfType<Text>(), t => t.text.StartsWith("WinnerPrefix")), maxSeconds, "the winners", eachFrame, step);
            Assert.Empty(Host.Exceptions);
            return new List<int>(game.Save.saveData.Board.GetMinigameRankings());
        }
    }
}
