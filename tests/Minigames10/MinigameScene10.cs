using System;
using System.Collections.Generic;
using audio;
using core;
using minigame;
using player;
using shared;
using ui;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Xunit;

namespace Tests.Minigames10
{
    /// <summary>
    /// What a minigame scene of issue 10 needs beyond its own objects: the game on the board, the
    /// frame's prefabs up to the rankings (instructions screen, ready cursor, ready-go, finish and
    /// winner texts), the controller's object with canvas, camera and audio players, and keys.
    /// </summary>
    public abstract class MinigameScene10 : Scene
    {
        public static readonly KeyCode[] AKeys = { KeyCode.Z, KeyCode.F, KeyCode.O, KeyCode.Keypad0 };
        public static readonly KeyCode[] LeftKeys = { KeyCode.LeftArrow, KeyCode.A, KeyCode.J, KeyCode.Keypad4 };
        public static readonly KeyCode[] RightKeys = { KeyCode.RightArrow, KeyCode.D, KeyCode.L, KeyCode.Keypad6 };
        public static readonly KeyCode[] UpKeys = { KeyCode.UpArrow, KeyCode.W, KeyCode.I, KeyCode.Keypad8 };
        public static readonly KeyCode[] DownKeys = { KeyCode.DownArrow, KeyCode.S, KeyCode.K, KeyCode.Keypad5 };

        public const float Step = 0.05f;

        protected Game game;

        /// <summary>
        /// The game on the board (reached from the main menu), its players of the given types, and
        /// the frame's prefabs registered.
        /// </summary>
        protected Game CreateBoardGame(params PlayerProfile.PlayerType[] types)
        {
            SceneManager.LoadScene("Scenes/Board/MainMenu");
            game = CreateGame();
            Frames(1);
            board.BoardData boardData = game.Save.saveData.Board;
            boardData.SetInitialBoardState();
            for (int i = 0; i < types.Length; i++)
            {
                boardData.Players[i].InputType = types[i];
            }
            game.ReloadCurrentPlayers();
            game.SceneChanger.DoSceneChange("Scenes/Board/Board");
            RegisterFramePrefabs();
            return game;
        }

        /// <summary>Changes to the minigame's scene, holding what build makes, as the board does.</summary>
        protected static void EnterScene(string scenePath, Action build)
        {
            Host.RegisterScene(scenePath, build);
            Game.Instance.SceneChanger.DoSceneChange(scenePath);
        }

        /// <summary>The controller's object: a canvas and a camera below it, an audio player per audio field.</summary>
        public static T BuildController<T>(string name) where T : MinigameController
        {
            GameObject root = new GameObject(name);
            Child(root.transform, "Canvas").AddComponent<Canvas>();
            GameObject cameraObject = Child(root.transform, "Camera");
            cameraObject.AddComponent<Camera>();
            cameraObject.AddComponent<BlurOptimized>().enabled = false;
            T controller = root.AddComponent<T>();
            foreach (string field in new[] { "musicPlayer", "readyGoAudioPlayer", "finishPlayer", "victoryPlayer", "instructionsPlayer" })
            {
                Set(controller, field, Audio(root.transform, field));
            }
            return controller;
        }

        public static AudioPlayer Audio(Transform parent, string name)
        {
            AudioPlayer player = Child(parent, name).AddComponent<AudioPlayer>();
            player.AudioEventPath = "event:/Test/" + name;
            return player;
        }

        /// <summary>A UI object (with a RectTransform) under parent, which may be null.</summary>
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

        /// <summary>The instructions video of a minigame's resources folder (for one and for two gifs).</summary>
        public static void RegisterInstructionVideos(string minigameResourcesDirName)
        {
            foreach (string dir in new[] { "Instructions", "Instructions/0", "Instructions/1" })
            {
                MovieTexture video = new MovieTexture();
                video.duration = 1f;
                Host.RegisterResource("Minigame/" + minigameResourcesDirName + "/" + dir + "/InstructionsVideo", video);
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
                GameObject buttonObject = Child(Child(root.transform, "ReadyPanel" + i).transform, "ReadyButton");
                MinigameInstructionReadyButton button = buttonObject.AddComponent<MinigameInstructionReadyButton>();
                Set(button, "holdMeterFill", Child<Image>(buttonObject.transform, "Fill"));
                Set(button, "text", Child<TextPlus>(buttonObject.transform, "Text"));
                buttons.Add(button);
            }
            Set(displayer, "readyPerPlayerButtons", buttons);

            foreach (MinigameInstructionDisplayer.GifDisplayType type in Enum.GetValues(typeof(MinigameInstructionDisplayer.GifDisplayType)))
            {
                GameObject gifRoot = Host.NewPrefab("Minigame/Shared/InstructionsDisplayGif" + type);
                int count = type == MinigameInstructionDisplayer.GifDisplayType.Double || type == MinigameInstructionDisplayer.GifDisplayType.DoubleOneText ? 2 : 1;
                InstructionsGifDisplayer[] displayers = new InstructionsGifDisplayer[count];
                for (int i = 0; i < count; i++)
                {
                    GameObject gif = Child(gifRoot.transform, "Gif" + i);
                    InstructionsGifDisplayer gifDisplayer = gif.AddComponent<InstructionsGifDisplayer>();
                    RectTransform rect = gif.GetComponent<RectTransform>();
                    rect.sizeDelta = new Vector2(270f, 270f);
                    Set(gifDisplayer, "myRectTransform", rect);
                    Set(gifDisplayer, "gifOutput", Child<RawImage>(gif.transform, "Video"));
                    Set(gifDisplayer, "instructionsText", Child<Text>(gif.transform, "Instructions"));
                    displayers[i] = gifDisplayer;
                }
                gifRoot.AddComponent<InstructionGifContainer>().gifDisplayers = displayers;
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

        /// <summary>Runs frames until the condition holds, failing after maxSeconds.</summary>
        protected static void RunUntil(Func<bool> condition, float maxSeconds, string what)
        {
            for (float t = 0f; !condition(); t += Step)
            {
                Assert.True(t < maxSeconds, "Timed out waiting for " + what + (Host.Exceptions.Count > 0 ? "; first error: " + Host.Exceptions[0] : string.Empty));
                Host.Frame(Step);
            }
        }

        protected static void RunFor(float seconds)
        {
            Frames(Mathf.CeilToInt(seconds / Step), Step);
        }

        /// <summary>
        /// Every human holds A on the instructions screen until ready (computer players ready by
        /// themselves); runs until the screen is gone.
        /// </summary>
        protected static void ReadyAllPlayers()
        {
            RunUntil(() => UnityEngine.Object.FindObjectOfType<MinigameInstructionDisplayer>() != null, 20f, "the instructions screen");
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
            RunUntil(() => UnityEngine.Object.FindObjectOfType<MinigameInstructionDisplayer>() == null, 5f, "the instructions screen to close");
        }

        /// <summary>Whether the minigame has declared its winners (and saved the rankings).</summary>
        protected static bool HasDeclaredWinners()
        {
            foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>())
            {
                if (text.text != null && text.text.StartsWith("WinnerPrefix"))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>The rankings the minigame saved.</summary>
        protected IList<int> Rankings()
        {
            return game.Save.saveData.Board.GetMinigameRankings();
        }

        /// <summary>Ranks as Scorer gives them: 1 for the highest; equal values share a rank.</summary>
        protected static int[] Ranks(IList<double> values)
        {
            int[] ranks = new int[values.Count];
            for (int i = 0; i < values.Count; i++)
            {
                ranks[i] = 1;
                for (int j = 0; j < values.Count; j++)
                {
                    if (values[j] > values[i])
                    {
                        ranks[i]++;
                    }
                }
            }
            return ranks;
        }
    }
}
