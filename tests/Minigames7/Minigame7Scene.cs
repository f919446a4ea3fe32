using System;
using System.Collections.Generic;
using System.Linq;
using audio;
using core;
using minigame;
using player;
using shared;
using ui;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Minigames7
{
    /// <summary>
    /// What the minigame scenes of issue 7 share: the game on the board with its four players of
    /// given types, the frame's prefabs up to the winners text (instructions screen, ready-go,
    /// finish text), the controller's object, and running frames until the rankings are saved.
    /// </summary>
    public abstract class Minigame7Scene : Scene
    {
        public static readonly KeyCode[] AKeys = { KeyCode.Z, KeyCode.F, KeyCode.O, KeyCode.Keypad0 };
        public static readonly KeyCode[] BKeys = { KeyCode.X, KeyCode.G, KeyCode.P, KeyCode.KeypadPeriod };
        public const float Step = 1f / 30f;

        protected Game game;

        /// <summary>The game on the board, players given their types, the frame's prefabs registered.</summary>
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

        /// <summary>The scene holds what build makes; it is entered through the scene changer.</summary>
        protected static void EnterScene(string scenePath, Action build)
        {
            Host.RegisterScene(scenePath, build);
            Game.Instance.SceneChanger.DoSceneChange(scenePath);
        }

        /// <summary>The controller's object: a canvas, a camera and its audio players below it.</summary>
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

        /// <summary>A character model for every character: an animator with a face.</summary>
        protected void RegisterCharacterModels(string modelName)
        {
            foreach (PlayerProfile p in game.CurrentPlayers)
            {
                GameObject model = Host.NewPrefab(p.ResourcesPath + "/" + modelName);
                model.AddComponent<Animator>();
                model.AddComponent<PlayerFaceAnimator>();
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

        protected static void RunFor(float seconds)
        {
            Frames(Mathf.CeilToInt(seconds / Step), Step);
        }

        protected static void RunUntil(Func<bool> condition, float maxSeconds, string what, Action eachFrame = null)
        {
            for (float t = 0f; !condition(); t += Step)
            {
                Assert.True(t < maxSeconds, "Timed out waiting for " + what + string.Join("\n", Host.Exceptions));
                if (eachFrame != null)
                {
                    eachFrame();
                }
                Host.Frame(Step);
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
            RunUntil(() => UnityEngine.Object.FindObjectOfType<MinigameInstructionDisplayer>() == null, 3f, "the instructions to close");
        }

        /// <summary>Runs until the minigame has saved its rankings; returns them.</summary>
        protected List<int> RunUntilRanked(float maxSeconds, Action eachFrame = null)
        {
            RunUntil(() => Array.Exists(UnityEngine.Object.FindObjectsOfType<Text>(), t => t.text.StartsWith("WinnerPrefix")), maxSeconds, "the winners", eachFrame);
            board.BoardData boardData = game.Save.saveData.Board;
            Assert.Empty(Host.Exceptions);
            return new List<int>(boardData.GetMinigameRankings());
        }
    }
}
