/*
 * Builds what a minigame test runs against: a game in board, freeplay or sequence mode with chosen
 * player types, a prefab for each path the minigame frame loads, and a controller object with a
 * canvas, a blurred camera and audio players. A derived test calls CreateMinigameGame first. That
 * call loads the main menu, resets the board for the mode, reloads players, moves to the origin
 * scene and registers the frame prefabs. The test then calls EnterScene with a builder that uses
 * BuildController, and drives simulated time with RunFor, RunUntil, Press and ReadyAllPlayers. The
 * protected game field that CreateMinigameGame sets is what Rankings reads, so that call has to
 * come first.
 */
using System;
using System.Collections;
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

namespace Tests.MinigameFrame
{
    /// <summary>
    /// What every minigame scene needs beyond its own objects: the game object in the mode the
    /// minigame is played in (board, freeplay, sequence), the shared prefabs the minigame frame
    /// instantiates by path (instructions screen, ready cursor, ready-go, finish and winner texts,
    /// pause screens, post-minigame menus, the wipe), the controller's own object (canvas,
    /// camera with blur, audio players), and the input a player gives (keyboard keys per player).
    /// Tests of the real minigames derive from it as well.
    /// </summary>
    public abstract class MinigameScene : Scene
    {
        /// <summary>
        /// Picks which initial board state CreateMinigameGame sets and which scene OriginScene
        /// returns.
        /// </summary>
        public enum Mode
        {
            Board,
            Freeplay,
            Sequence
        }

        /// <summary>The A, B and pause keys of players 0 to 3 (the stand-in's default keyboard maps).</summary>
        public static readonly KeyCode[] AKeys = { KeyCode.Z, KeyCode.F, KeyCode.O, KeyCode.Keypad0 };
        public static readonly KeyCode[] BKeys = { KeyCode.X, KeyCode.G, KeyCode.P, KeyCode.KeypadPeriod };
        public static readonly KeyCode[] PauseKeys = { KeyCode.Return, KeyCode.Tab, KeyCode.Backspace, KeyCode.KeypadEnter };
        /// <summary>
        /// The direction keys, indexed by player number like the arrays above: player 0 uses the
        /// arrows, player 3 the keypad.
        /// </summary>
        public static readonly KeyCode[] UpKeys = { KeyCode.UpArrow, KeyCode.W, KeyCode.I, KeyCode.Keypad8 };
        public static readonly KeyCode[] DownKeys = { KeyCode.DownArrow, KeyCode.S, KeyCode.K, KeyCode.Keypad5 };
        public static readonly KeyCode[] LeftKeys = { KeyCode.LeftArrow, KeyCode.A, KeyCode.J, KeyCode.Keypad4 };
        public static readonly KeyCode[] RightKeys = { KeyCode.RightArrow, KeyCode.D, KeyCode.L, KeyCode.Keypad6 };

        /// <summary>
        /// The default frame length of 1/30 s; at this length RunFor(0.5f) comes to ceil(0.5 /
        /// Step) = 15 frames.
        /// </summary>
        public const float Step = 1f / 30f;

        /// <summary>The seconds a frame of RunFor, RunUntil and ReadyAllPlayers lasts.</summary>
        protected virtual float FrameSeconds
        {
            get { return Step; }
        }

        /// <summary>The scene each mode starts a minigame from, and returns to.</summary>
        public static string OriginScene(Mode mode)
        {
            // Any mode other than Board or Freeplay maps to the main menu, which is why
            // CreateMinigameGame changes no scene for Sequence.
            return mode == Mode.Board ? "Scenes/Board/Board" : mode == Mode.Freeplay ? "Scenes/Board/MinigameFreeplay" : "Scenes/Board/MainMenu";
        }

        /// <summary>
        /// Null until CreateMinigameGame runs; Rankings reads the save through it.
        /// </summary>
        protected Game game;

        /// <summary>
        /// The game object with the base save, its board set to the mode, standing in the mode's
        /// origin scene (reached from the main menu), and every frame prefab registered. Players
        /// 0 to types.Length - 1 get the given types.
        /// </summary>
        protected Game CreateMinigameGame(Mode mode, params PlayerProfile.PlayerType[] types)
        {
            // The main menu is loaded before the game is created, and Frames(1) runs one frame
            // before the board data is read and reset.
            SceneManager.LoadScene("Scenes/Board/MainMenu");
            game = CreateGame();
            Frames(1);
            board.BoardData boardData = game.Save.saveData.Board;
            // Each mode writes its own initial state over the loaded save's board, so the player
            // types below must be set after this reset or they would be overwritten.
            if (mode == Mode.Board)
            {
                boardData.SetInitialBoardState();
            }
            else if (mode == Mode.Freeplay)
            {
                boardData.SetInitialMinigameOnlyState();
            }
            else
            {
                boardData.SetInitialMinigameSequenceState();
            }
            // Players are reloaded only when types are given; types must not outnumber the board's
            // Players, or the indexing below goes out of range.
            if (types.Length > 0)
            {
                for (int i = 0; i < types.Length; i++)
                {
                    boardData.Players[i].InputType = types[i];
                }
                game.ReloadCurrentPlayers();
            }
            // Sequence stays in the main menu that was loaded above, which is already its origin
            // scene.
            if (mode != Mode.Sequence)
            {
                game.SceneChanger.DoSceneChange(OriginScene(mode));
            }
            // The frame prefabs are registered last, once the game and its scene exist.
            RegisterFramePrefabs();
            return game;
        }

        /// <summary>
        /// Registers scenePath as holding what build makes, and changes to it through the scene
        /// changer, as the board and the menus do (the entry point's OnSceneEnter runs).
        /// </summary>
        protected static void EnterScene(string scenePath, Action build)
        {
            // The builder is registered before the change, because the change that follows enters
            // scenePath.
            Host.RegisterScene(scenePath, build);
            Game.Instance.SceneChanger.DoSceneChange(scenePath);
        }

        /// <summary>
        /// The controller's object as a minigame scene holds it: a canvas and a camera (with the
        /// blur the post-minigame menus fade in) below it, and an audio player for each of its
        /// audio fields.
        /// </summary>
        public static T BuildController<T>(string name) where T : MinigameController
        {
            // The root carries the controller component; the canvas, the camera and the five audio
            // players are its children.
            GameObject root = new GameObject(name);
            Child(root.transform, "Canvas").AddComponent<Canvas>();
            GameObject cameraObject = new GameObject("Camera");
            cameraObject.transform.SetParent(root.transform, false);
            cameraObject.AddComponent<Camera>();
            // The blur starts disabled, so only the post-minigame menus' fade turns it on.
            cameraObject.AddComponent<BlurOptimized>().enabled = false;
            T controller = root.AddComponent<T>();
            // Each audio field gets its own child AudioPlayer named after the field, with the
            // event "event:/Test/" plus that name.
            foreach (string field in new[] { "musicPlayer", "readyGoAudioPlayer", "finishPlayer", "victoryPlayer", "instructionsPlayer" })
            {
                Set(controller, field, Audio(root.transform, field, "event:/Test/" + field));
            }
            return controller;
        }

        /// <summary>An audio player under parent; its event is "event:/Test/" + name unless given.</summary>
        public static AudioPlayer Audio(Transform parent, string name, string eventPath = null)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent, false);
            AudioPlayer player = go.AddComponent<AudioPlayer>();
            // The ?? replaces only null, so an empty eventPath stays empty, as the sequence menu's
            // voice players at the end of RegisterPostMinigameChoiceMenu get.
            player.AudioEventPath = eventPath ?? "event:/Test/" + name;
            return player;
        }

        /// <summary>A UI object (with a RectTransform) under parent.</summary>
        public static GameObject Child(Transform parent, string name)
        {
            // Passing the RectTransform to the constructor gives the object one from the start,
            // which the GetComponent<RectTransform> calls below rely on. SetParent with false
            // keeps its local values.
            GameObject go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            return go;
        }

        public static T Child<T>(Transform parent, string name) where T : Component
        {
            // Returns the added component; callers reach the new object through its transform.
            return Child(parent, name).AddComponent<T>();
        }

        /// <summary>Score displays as a scene holds them: a Text with a BoxedValueDisplayer_Double.</summary>
        public static BoxedValueDisplayer_Double[] ScoreDisplays(Transform parent, int count)
        {
            // A count of 0 gives an empty array.
            BoxedValueDisplayer_Double[] displays = new BoxedValueDisplayer_Double[count];
            for (int i = 0; i < count; i++)
            {
                GameObject go = Child(parent, "Score" + i);
                Text text = go.AddComponent<Text>();
                displays[i] = go.AddComponent<BoxedValueDisplayer_Double>();
                // Each displayer writes into the Text on its own object.
                Set(displays[i], "outputText", text);
            }
            return displays;
        }

        /// <summary>
        /// The instructions video of a minigame's resources folder (for one and for two gifs), also
        /// under the current language's name.
        /// </summary>
        public static void RegisterInstructionVideos(string minigameResourcesDirName, float duration = 3f)
        {
            // Three folders times two suffixes make six MovieTextures of the given duration. For
            // "FishBowl", for example, the paths include
            // "Minigame/FishBowl/Instructions/0/InstructionsVideo" and the same path with the
            // current language's name appended.
            foreach (string dir in new[] { "Instructions", "Instructions/0", "Instructions/1" })
            {
                foreach (string suffix in new[] { string.Empty, TextByLanguage.CurrentLanguage.ToString() })
                {
                    MovieTexture video = new MovieTexture();
                    video.duration = duration;
                    Host.RegisterResource("Minigame/" + minigameResourcesDirName + "/" + dir + "/InstructionsVideo" + suffix, video);
                }
            }
        }

        /// <summary>Every prefab the minigame frame instantiates by path.</summary>
        public static void RegisterFramePrefabs()
        {
            RegisterInstructionsScreen();
            // One gif container is registered per GifDisplayType value, so an added value gets a
            // prefab without a change here.
            foreach (MinigameInstructionDisplayer.GifDisplayType type in Enum.GetValues(typeof(MinigameInstructionDisplayer.GifDisplayType)))
            {
                RegisterGifDisplay(type);
            }
            RegisterReadyCursor();

            // ReadyGo holds its Text, Animator and CanvasGroup on a single object.
            GameObject readyGo = Host.NewPrefab("Minigame/Shared/ReadyGo");
            readyGo.AddComponent<Text>();
            readyGo.AddComponent<Animator>();
            readyGo.AddComponent<CanvasGroup>();
            Host.NewPrefab("Minigame/Shared/FinishText").AddComponent<Text>();
            Host.NewPrefab("Minigame/Shared/WinnersText").AddComponent<Text>();
            // The CantPause prefab gets a RawImage child; PauseTests detects the prompt through a
            // RawImage's texture name.
            Child<RawImage>(Host.NewPrefab("Shared/UI/CantPause").transform, "Image");

            // The board and freeplay pause screens are built with the same layout under their two
            // paths.
            RegisterPauseScreen("Minigame/Shared/PauseScreen");
            RegisterPauseScreen("Minigame/Shared/PauseScreen_Freeplay");
            RegisterPostMinigameMenu();
            RegisterPostMinigameChoiceMenu<PostMinigameFreeplayMenuController>("Minigame/Shared/PostMinigameFreeplayMenu");
            RegisterPostMinigameChoiceMenu<PostMinigameSequenceMenuController>("Minigame/Shared/PostMinigameSequenceMenu");
            RegisterWipe();
        }

        static void RegisterInstructionsScreen()
        {
            // Builds the instructions screen: a displayer with a canvas group, name and guide
            // texts, and four ready buttons.
            GameObject root = Host.NewPrefab("Minigame/Shared/InstructionsDisplayBase");
            MinigameInstructionDisplayer displayer = root.AddComponent<MinigameInstructionDisplayer>();
            Set(displayer, "canvasGroup", root.AddComponent<CanvasGroup>());
            Set(displayer, "minigameNameText", Child<Text>(root.transform, "Name"));
            Set(displayer, "inputConversionGuideText", Child<Text>(root.transform, "Guide"));
            List<MinigameInstructionReadyButton> buttons = new List<MinigameInstructionReadyButton>();
            // There are four panels, and a button's index in the list is the number of the player
            // it belongs to.
            for (int i = 0; i < 4; i++)
            {
                GameObject panel = Child(root.transform, "ReadyPanel" + i);
                GameObject buttonObject = Child(panel.transform, "ReadyButton");
                MinigameInstructionReadyButton button = buttonObject.AddComponent<MinigameInstructionReadyButton>();
                Set(button, "holdMeterFill", Child<Image>(buttonObject.transform, "Fill"));
                Set(button, "text", Child<TextPlus>(buttonObject.transform, "Text"));
                buttons.Add(button);
            }
            Set(displayer, "readyPerPlayerButtons", buttons);
        }

        static void RegisterGifDisplay(MinigameInstructionDisplayer.GifDisplayType type)
        {
            GameObject root = Host.NewPrefab("Minigame/Shared/InstructionsDisplayGif" + type);
            // Double and DoubleOneText get two gif slots; every other type gets one.
            int count = type == MinigameInstructionDisplayer.GifDisplayType.Double || type == MinigameInstructionDisplayer.GifDisplayType.DoubleOneText ? 2 : 1;
            InstructionsGifDisplayer[] displayers = new InstructionsGifDisplayer[count];
            for (int i = 0; i < count; i++)
            {
                GameObject gif = Child(root.transform, "Gif" + i);
                InstructionsGifDisplayer displayer = gif.AddComponent<InstructionsGifDisplayer>();
                RectTransform rect = gif.GetComponent<RectTransform>();
                rect.sizeDelta = new Vector2(270f, 270f);
                Set(displayer, "myRectTransform", rect);
                Set(displayer, "gifOutput", Child<RawImage>(gif.transform, "Video"));
                Set(displayer, "instructionsText", Child<Text>(gif.transform, "Instructions"));
                displayers[i] = displayer;
            }
            // The container lists its displayers in Gif0, Gif1 order.
            root.AddComponent<InstructionGifContainer>().gifDisplayers = displayers;
        }

        static void RegisterReadyCursor()
        {
            GameObject root = Host.NewPrefab("Minigame/Shared/ReadyCursor");
            // The ready cursor is a MenuCursor with a Hand child carrying the Animator and
            // PlayerHandAnimator.
            root.AddComponent<MenuCursor>();
            GameObject hand = Child(root.transform, "Hand");
            hand.AddComponent<Animator>();
            hand.AddComponent<PlayerHandAnimator>();
        }

        static void RegisterPauseScreen(string path)
        {
            GameObject root = Host.NewPrefab(path);
            PauseScreenController pause = root.AddComponent<PauseScreenController>();
            Set(pause, "backgroundObscuringGame", Child(root.transform, "Background"));
            Set(pause, "reassignMenuContainer", Child(root.transform, "ReassignMenu").GetComponent<RectTransform>());
            Set(pause, "controllingPlayerName", Child<Text>(root.transform, "PlayerName"));
            Set(pause, "displayIfAutoSaveIsDisabled", Child<Text>(root.transform, "AutoSaveDisabled"));
            Set(pause, "reassignPlayerButtonText", Child<TextPlus>(root.transform, "ReassignText"));
            Set(pause, "handCursors", new[] { Child<RawImage>(root.transform, "Hand0"), Child<RawImage>(root.transform, "Hand1") });
            // ReassignRows is given the container read back with Get, so reassignMenuContainer has
            // to be set earlier in this method.
            ReassignRows(pause, Get<RectTransform>(pause, "reassignMenuContainer"));
            GameObject options = Child(root.transform, "Options");
            // The four pause options are SelectablePlain children of Options, each named after the
            // field it fills.
            foreach (string field in new[] { "resumeGame", "reassignMenuOpen", "quitToMenu", "restartGame" })
            {
                Set(pause, field, Child<SelectablePlain>(options.transform, field));
            }
            Set(pause, "mainMenuCursor", Child<MenuCursor>(options.transform, "Cursor"));
            Set(pause, "reassignMenuCursor", Child<MenuCursor>(root.transform, "ReassignCursor"));
        }

        /// <summary>
        /// The pause screen's reassign panel: a player type row and a controller row per player,
        /// the types above the controllers.
        /// </summary>
        public static void ReassignRows(PauseScreenController pause, Transform reassign)
        {
            // There are four type rows and four controller rows, one of each per player.
            PauseScreenPlayerReassign[] players = new PauseScreenPlayerReassign[4];
            PauseScreenControllerReassign[] controllers = new PauseScreenControllerReassign[4];
            for (int i = 0; i < 4; i++)
            {
                players[i] = Child<PauseScreenPlayerReassign>(reassign, "PlayerType" + i);
                controllers[i] = Child<PauseScreenControllerReassign>(reassign, "Controller" + i);
                players[i].selectablePlayerType = Child<SelectableCallback>(players[i].transform, "Select");
                // A player type row sits at y 100 and its controller row at y 0, with x = i * 100.
                // Player 2's rows, for example, are at (200, 100) and (200, 0), which puts the
                // types above the controllers.
                players[i].selectablePlayerType.transform.position = new Vector3(i * 100, 100, 0);
                controllers[i].mySelectable = Child<SelectableCallback>(controllers[i].transform, "Select");
                controllers[i].mySelectable.transform.position = new Vector3(i * 100, 0, 0);
                Set(players[i], "playerTypeOutput", Child<Text>(players[i].transform, "Type"));
                Set(controllers[i], "controllerNameOutput", Child<Text>(controllers[i].transform, "Name"));
                Set(controllers[i], "controllerTypeOutput", Child<RawImage>(controllers[i].transform, "Type"));
                // Both rows of a player share the player index and get their own left and right
                // arrow images.
                foreach (MonoBehaviour row in new MonoBehaviour[] { players[i], controllers[i] })
                {
                    Set(row, "playerIndex", i);
                    Set(row, "arrowTypeLeft", Child<Image>(row.transform, "Left"));
                    Set(row, "arrowTypeRight", Child<Image>(row.transform, "Right"));
                }
            }
            Set(pause, "pauseScreenPlayerReassigns", players);
            Set(pause, "pauseScreenControllerReassigns", controllers);
        }

        /// <summary>The results panels every post-minigame menu has, one per player.</summary>
        static void FillPlayerPanels(Post_MenuController menu, Transform root, string draftField)
        {
            // Four regions under PlayerRegions, each with an icon, a background, a score and a
            // draft output, filled into parallel arrays indexed by player.
            RectTransform regions = Child(root, "PlayerRegions").GetComponent<RectTransform>();
            Set(menu, "headerAnimator", Child<Animator>(root, "Header"));
            Set(menu, "playerRegionsContainer", regions);
            SetImageForPlayerIndex[] icons = new SetImageForPlayerIndex[4];
            Image[] backgrounds = new Image[4];
            TextPlus[] scores = new TextPlus[4];
            TextPlus[] drafts = new TextPlus[4];
            for (int i = 0; i < 4; i++)
            {
                GameObject region = Child(regions, "Region" + i);
                GameObject icon = Child(region.transform, "Icon");
                icon.AddComponent<RawImage>();
                icons[i] = icon.AddComponent<SetImageForPlayerIndex>();
                backgrounds[i] = Child<Image>(region.transform, "Background");
                scores[i] = Child<TextPlus>(region.transform, "Score");
                drafts[i] = Child<TextPlus>(region.transform, "Draft");
            }
            Set(menu, "playerIcons", icons);
            Set(menu, "playerBackgrounds", backgrounds);
            Set(menu, "playerScoreOutputs", scores);
            // The caller names the draft field; both callers pass "playerDraftOutputs".
            Set(menu, draftField, drafts);
        }

        static void RegisterPostMinigameMenu()
        {
            GameObject root = Host.NewPrefab("Minigame/Shared/PostMinigameMenu");
            PostMinigameMenuController menu = root.AddComponent<PostMinigameMenuController>();
            FillPlayerPanels(menu, root.transform, "playerDraftOutputs");
            // The results menu's four text sound fields each get a child AudioPlayer named after
            // the field.
            foreach (string field in new[] { "sfxTextAppear1st", "sfxTextAppearRest", "sfxTextDestroy1st", "sfxTextDestroyRest" })
            {
                Set(menu, field, Audio(root.transform, field, "event:/Test/" + field));
            }
        }

        /// <summary>An IntegerMenu with its (inactive) cursor template and option entries.</summary>
        static IntegerMenu Menu(Transform parent, string name, int optionCount, out SelectableBase[] options)
        {
            // The cursor template is kept inactive and handed to the menu as its menuCursorBase.
            GameObject menuObject = Child(parent, name);
            IntegerMenu menu = menuObject.AddComponent<IntegerMenu>();
            GameObject cursor = Child(menuObject.transform, "CursorTemplate");
            cursor.AddComponent<MenuCursor>();
            cursor.SetActive(false);
            Set(menu, "menuCursorBase", cursor.GetComponent<MenuCursor>());
            // The options are returned through out and are not set on the menu here; callers
            // assign them. An optionCount of 0 gives an empty array.
            options = new SelectableBase[optionCount];
            for (int i = 0; i < optionCount; i++)
            {
                options[i] = Child<SelectablePlain>(menuObject.transform, "Option" + i);
            }
            return menu;
        }

        /// <summary>
        /// The freeplay and sequence results menus: their options are in NextSceneState order
        /// (repeat, continue, main menu).
        /// </summary>
        static void RegisterPostMinigameChoiceMenu<T>(string path) where T : PostMinigame_MenuController
        {
            GameObject root = Host.NewPrefab(path);
            T menu = root.AddComponent<T>();
            FillPlayerPanels(menu, root.transform, "playerDraftOutputs");
            Set(menu, "resultsMenuIntroAnimator", Child<Animator>(root.transform, "Intro"));
            Set(menu, "resultsMenuIntroEndAlerter", Child<AnimatorAlerter>(root.transform, "IntroAlerter"));
            Set(menu, "handCursors", new[] { Child<RawImage>(root.transform, "Hand0"), Child<RawImage>(root.transform, "Hand1") });
            SelectableBase[] options;
            // The three normal options, which the menu uses in NextSceneState order.
            IntegerMenu normal = Menu(root.transform, "NormalMenu", 3, out options);
            Set(menu, "resultsMenu", normal);
            Set(menu, "resultsMenuOptions", options);
            // Only the sequence menu gets the extra fields. The same normal menu is set both as
            // resultsMenu and as normalMenu, and the winner menu has one option.
            if (menu is PostMinigameSequenceMenuController)
            {
                SelectableBase[] winnerOptions;
                Set(menu, "normalMenu", normal);
                Set(menu, "winnerMenu", Menu(root.transform, "WinnerMenu", 1, out winnerOptions));
                Set(menu, "turnsLeftOutput", Child<TextPlus>(root.transform, "TurnsLeft"));
                Set(menu, "winnerNameOutput", Child<TextPlus>(root.transform, "WinnerName"));
                Set(menu, "sfxTextAppear", Audio(root.transform, "sfxTextAppear", "event:/Test/sfxTextAppear"));
                Set(menu, "sfxTextDestroy", Audio(root.transform, "sfxTextDestroy", "event:/Test/sfxTextDestroy"));
                AudioPlayer[] voices = new AudioPlayer[4];
                for (int i = 0; i < 4; i++)
                {
                    // The voice players get an empty event path, which Audio keeps, since ??
                    // replaces only null.
                    voices[i] = Audio(root.transform, "Voice" + i, string.Empty);
                }
                Set(menu, "sfxVoices", voices);
            }
        }

        static void RegisterWipe()
        {
            // The wipe prefab gets a mesh child, a depth material, in and out durations of 0.5 s,
            // and one possible wipe.
            GameObject root = Host.NewPrefab("Shared/SceneTransitions/Wipe");
            WipeController wipe = root.AddComponent<WipeController>();
            GameObject meshObject = new GameObject("WipeMesh");
            meshObject.transform.SetParent(root.transform, false);
            MeshFilter filter = meshObject.AddComponent<MeshFilter>();
            meshObject.AddComponent<MeshRenderer>();
            Set(wipe, "wipeMeshFilter", filter);
            Set(wipe, "depthOnly", new Material());
            Set(wipe, "wipeDurationOut", 0.5f);
            Set(wipe, "wipeDurationIn", 0.5f);
            // WipeType is a non-public nested type, so a List<WipeType> is made with
            // MakeGenericType. Its one entry is created with nonPublic true and filled by name.
            Type wipeType = typeof(WipeController).GetNestedType("WipeType", System.Reflection.BindingFlags.NonPublic);
            IList wipes = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(wipeType));
            object only = Activator.CreateInstance(wipeType, true);
            Set(only, "mesh", new Mesh());
            Set(only, "initialLocalScale", Vector3.one);
            Set(only, "odds", 1f);
            wipes.Add(only);
            Set(wipe, "possibleWipes", wipes);
        }

        /// <summary>Runs frames of FrameSeconds for about that long, calling eachFrame before each.</summary>
        protected void RunFor(float seconds, Action eachFrame = null)
        {
            // The frame count is ceil(seconds / FrameSeconds), and a seconds value of 0 or less
            // runs no frame. eachFrame runs before each Host.Frame, so input it sets is present in
            // that frame.
            for (int i = Mathf.CeilToInt(seconds / FrameSeconds); i > 0; i--)
            {
                if (eachFrame != null)
                {
                    eachFrame();
                }
                Host.Frame(FrameSeconds);
            }
        }

        /// <summary>Runs frames (of step seconds, FrameSeconds unless given) until the condition holds, failing after maxSeconds.</summary>
        protected void RunUntil(Func<bool> condition, float maxSeconds, string what, Action eachFrame = null, float? step = null)
        {
            // The step override holds for this call only.
            float frame = step ?? FrameSeconds;
            // The condition is checked before every frame, so one that already holds returns
            // without running a frame. t counts simulated seconds, and the assert fails once t
            // reaches maxSeconds: a maxSeconds of 2 at 1/30 s allows about 60 frames. Its message
            // appends Host.Exceptions joined by a separator line.
            for (float t = 0f; !condition(); t += frame)
            {
                Assert.True(t < maxSeconds, "Timed out waiting for " + what + (Host.Exceptions.Count > 0 ? "; errors:\n" + string.Join("\n----\n", Host.Exceptions) : string.Empty));
                if (eachFrame != null)
                {
                    eachFrame();
                }
                Host.Frame(frame);
            }
        }

        /// <summary>A key held for frames frames (one unless given), then released for as many.</summary>
        protected void Press(KeyCode key, int frames = 1)
        {
            // The key is held for frames frames and then released for as many, so the default
            // Press takes two frames in all.
            Host.SetKey(key, true);
            Frames(frames, FrameSeconds);
            Host.SetKey(key, false);
            Frames(frames, FrameSeconds);
        }

        /// <summary>
        /// Every player holds A on the instructions screen until their ready meter fills, then lets
        /// go (computer players ready by themselves); runs until the screen has faded out and gone.
        /// </summary>
        protected void ReadyAllPlayers(float appearSeconds = 5f, float closeSeconds = 3f, Action eachFrame = null)
        {
            // The helper first waits for the instructions displayer to exist, lets 0.2 s pass, and
            // then holds every player's A key together.
            RunUntil(() => UnityEngine.Object.FindObjectOfType<MinigameInstructionDisplayer>() != null, appearSeconds, "the instructions screen", eachFrame);
            RunFor(0.2f, eachFrame);
            foreach (KeyCode key in AKeys)
            {
                Host.SetKey(key, true);
            }
            // The meters must fill within this one second of holding; if they take longer, the
            // closing wait below fails after closeSeconds.
            RunFor(1f, eachFrame);
            foreach (KeyCode key in AKeys)
            {
                Host.SetKey(key, false);
            }
            RunUntil(() => UnityEngine.Object.FindObjectOfType<MinigameInstructionDisplayer>() == null, closeSeconds, "the instructions screen to close", eachFrame);
        }

        /// <summary>Whether the minigame has declared its winners (and saved the rankings).</summary>
        protected static bool HasDeclaredWinners()
        {
            // FindObjectsOfType covers only active objects, so this checks whether any active Text
            // currently begins with "WinnerPrefix".
            return Array.Exists(UnityEngine.Object.FindObjectsOfType<Text>(), t => t.text != null && t.text.StartsWith("WinnerPrefix"));
        }

        /// <summary>The rankings the minigame saved.</summary>
        protected IList<int> Rankings()
        {
            // The rankings are read through game, so CreateMinigameGame must have run before this
            // call.
            return game.Save.saveData.Board.GetMinigameRankings();
        }

        /// <summary>What a clip's animation event does: alerts the alerter's observers.</summary>
        protected static void AnimationEvent(AnimatorAlerter alerter, string message)
        {
            // Calls AlertObservers directly, so a test can fire what a clip event would without
            // playing the animation.
            alerter.AlertObservers(message);
        }

        protected static string ActiveScene()
        {
            return SceneManager.GetActiveScene().path;
        }
    }
}
