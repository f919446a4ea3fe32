using System;
using System.Collections.Generic;
using System.Linq;
using audio;
using board;
using board.monster;
using player;
using shared;
using Tests.MinigameFrame;
using ui;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using GameBoard = board.Board;

namespace Tests.Board
{
    /// <summary>
    /// What the board scene and the prefabs it loads hold, built as the scene files would, and the
    /// ways a test drives its players.
    /// </summary>
    public abstract class BoardScene : Scene
    {
        /// <summary>
        /// These are the paths handed to the scene changer. The active scene's path holds the full
        /// asset form, Assets/&lt;path&gt;.unity, which is what FinishMinigame compares against.
        /// </summary>
        public const string BoardScenePath = "Scenes/Board/Board";
        public const string MainMenuScenePath = "Scenes/Board/MainMenu";

        /// <summary>
        /// Boot creates this again on every call. Data reads through it on each access, so after a
        /// second Boot it gives the save that was just reloaded.
        /// </summary>
        protected core.Game game;

        /// <summary>
        /// xUnit makes a new instance for each fact, so every test starts from its own fresh boot.
        /// </summary>
        protected BoardScene()
        {
            Boot();
        }

        /// <summary>
        /// The program starting at the main menu, its save read from the save folder (the base
        /// save when there is none yet).
        /// </summary>
        protected void Boot()
        {
            Host.Reset();
            Rewired.HostInput.Reset(4);
            ResourceLoader.ClearCache();
            SceneManager.LoadScene(MainMenuScenePath);
            // The game is created only once the main menu is loading, and one frame is run before
            // prefabs and scenes are registered.
            game = CreateGame();
            Frames(1);
            // The registrations come after the reset, so each Boot makes them again.
            RegisterPrefabs();
            Host.RegisterScene(BoardScenePath, BuildBoardScene);
            // The board end scene is registered under a bare name, unlike the board's asset path.
            Host.RegisterScene("BoardEnd", BuildBoardEndScene);
            MinigameScene.RegisterFramePrefabs();
            MinigameScene.RegisterInstructionVideos("FishBowl");
            // Every minigame in the save's list maps to the same builder, so whichever one the
            // board picks loads a TestMinigameController named Minigame.
            foreach (MinigameDataSet.MinigameDataEntry minigame in game.Save.saveData.MinigameList.Minigames)
            {
                Host.RegisterScene(minigame.SceneName, () => MinigameScene.BuildController<TestMinigameController>("Minigame"));
            }
        }

        /// <summary>
        /// Plays the board's current minigame (the frame's test minigame) to its start, declares
        /// these rankings and runs its results menu until it is back on the board.
        /// </summary>
        protected void FinishMinigame(params int[] rankings)
        {
            // This finds the controller that the registered minigame builder made.
            TestMinigameController controller = UnityEngine.Object.FindObjectOfType<TestMinigameController>();
            // This waits up to 10 seconds, which is about 200 frames of 0.05 seconds.
            Xunit.Assert.True(RunUntil(() => controller.HasStarted, 10f), "the minigame did not start");
            // The rankings are set before Finish so that the controller declares these rankings.
            controller.rankingsToDeclare = rankings;
            controller.Finish();
            // This allows up to 600 frames of 0.05 seconds for the results menu and the change
            // back to the board scene.
            Xunit.Assert.True(RunUntil(() => ActiveScene == "Assets/" + BoardScenePath + ".unity", 30f), "the minigame did not return to the board");
        }

        protected BoardData Data
        {
            // This is read anew from the save each time, so it follows a reboot or a reload.
            get { return game.Save.saveData.GetDefaultBoard(); }
        }

        protected GameBoard TheBoard
        {
            // The board is looked up on each access rather than kept, so it always refers to the
            // board scene that is currently loaded.
            get { return UnityEngine.Object.FindObjectOfType<GameBoard>(); }
        }

        protected static string ActiveScene
        {
            get { return SceneManager.GetActiveScene().path; }
        }

        /// <summary>
        /// A board under way: back from the given turn's minigame with these rankings, players of
        /// these input types.
        /// </summary>
        protected void SetUpBoard(short turn, short turnTotal, int[] rankings, params PlayerProfile.PlayerType[] types)
        {
            // The minigame state is cleared so that the board opens as though it were back from
            // the turn's minigame.
            Data.SetInitialBoardState();
            Data.SetMinigameState(false);
            Data.CurrentTurn = turn;
            Data.TurnTotal = turnTotal;
            // A fixed seed, so that the board's random choices repeat from run to run.
            Data.Seed = 7;
            Data.Minigames.Clear();
            // The list alternates starting with FishBowl; for a turnTotal of 5 it reads FishBowl,
            // Lootenanny, FishBowl, Lootenanny, FishBowl.
            for (int i = 0; i < turnTotal; i++)
            {
                Data.Minigames.Add(i % 2 == 0 ? "FishBowl" : "Lootenanny");
            }
            // A null leaves the rankings as SetInitialBoardState left them.
            if (rankings != null)
            {
                Data.SetMinigameRankings(rankings);
            }
            for (int i = 0; i < types.Length; i++)
            {
                // One entry per given type, so passing fewer types leaves the remaining players
                // untouched.
                Data.Players[i].InputType = types[i];
                // After the first turn the start space is gone and everyone stands where they
                // ended their last turn.
                Data.Players[i].CurrentSpace = turn > 1 ? 2 + i : -1;
            }
            // This is called after the input types are written, because DraftAll checks for humans
            // through game.CurrentPlayers rather than through Data.
            game.ReloadCurrentPlayers();
        }

        /// <summary>
        /// Goes from the main menu to the board scene, as the menu does.
        /// </summary>
        protected GameBoard EnterBoard()
        {
            // The menu's scene changer loads the board scene by path, which runs BuildBoardScene.
            game.SceneChanger.DoSceneChange(BoardScenePath);
            return TheBoard;
        }

        protected BoardPlayer Player(int index)
        {
            // This reads the board's own players list, from the field named players, and indexes
            // it by player.
            return Get<IList<BoardPlayer>>(TheBoard, "players")[index];
        }

        protected int[] Rankings
        {
            // The board's minigameRankings are copied into an array, so that a test compares a
            // snapshot of them.
            get { return Get<IList<int>>(TheBoard, "minigameRankings").ToArray(); }
        }

        /// <summary>
        /// Runs frames until the condition holds; false if it did not within the time.
        /// </summary>
        protected static bool RunUntil(Func<bool> condition, float seconds = 30f, float step = 0.05f)
        {
            // The condition is checked before each frame, so a condition that already holds costs
            // no frame. With the defaults of 30 seconds and a 0.05 second step, about 600 frames
            // run.
            for (float t = 0; t < seconds; t += step)
            {
                if (condition())
                {
                    return true;
                }
                Host.Frame(step);
            }
            // One last check after the final frame catches a condition that frame made true.
            return condition();
        }

        // Each player's keyboard map: left, right, up, down, A, B.
        private static readonly KeyCode[][] keys =
        {
            new[] { KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.Z, KeyCode.X },
            new[] { KeyCode.A, KeyCode.D, KeyCode.W, KeyCode.S, KeyCode.F, KeyCode.G },
            new[] { KeyCode.J, KeyCode.L, KeyCode.I, KeyCode.K, KeyCode.O, KeyCode.P },
            new[] { KeyCode.Keypad4, KeyCode.Keypad6, KeyCode.Keypad8, KeyCode.Keypad5, KeyCode.Keypad0, KeyCode.KeypadPeriod }
        };

        /// <summary>
        /// A key pressed for one frame and released for one.
        /// </summary>
        protected static void Press(KeyCode key)
        {
            // The key is down for one 0.05 second frame and up for the next, so the following
            // Press starts from a released key.
            Host.SetKey(key, true);
            Host.Frame(0.05f);
            Host.SetKey(key, false);
            Host.Frame(0.05f);
        }

        protected static void PressA(int player)
        {
            Press(keys[player][4]);
        }

        protected static void PressB(int player)
        {
            Press(keys[player][5]);
        }

        /// <summary>
        /// Pushes the player's stick towards this angle (degrees from +x, as neighbours are given).
        /// </summary>
        protected static void Push(int player, float angle)
        {
            // The angle is rounded to a quarter turn and wrapped into the range 0 to 3. For
            // example, 350 degrees gives Round(3.89), which is 4, and Repeat wraps that to 0, so
            // right is pressed. An angle of -90 gives -1, which wraps to 3, so down is pressed.
            int quarter = (int)Mathf.Repeat(Mathf.Round(angle / 90f), 4f);
            // Quarter 0 maps to right (index 1), 1 to up (2), 2 to left (0) and 3 to down (3),
            // following the key order of each row.
            Press(keys[player][quarter == 0 ? 1 : quarter == 1 ? 2 : quarter == 2 ? 0 : 3]);
        }

        /// <summary>
        /// The player moves onto the neighbour of this name and waits to arrive.
        /// </summary>
        protected void Walk(int player, string neighbourName)
        {
            BoardPlayer boardPlayer = Player(player);
            // First throws when no neighbour of the current space has that name.
            SpaceBase.NeighborSpace neighbour = boardPlayer.CurrentlyOverSpace.NeighborSpaces.First(n => n.neighbor.name == neighbourName);
            Push(player, neighbour.angleToNeighbor);
            // The walk fails the test if the player is not over that neighbour within 5 seconds,
            // about 100 frames.
            Xunit.Assert.True(RunUntil(() => boardPlayer.CurrentlyOverSpace == neighbour.neighbor, 5f), "did not reach " + neighbourName);
        }

        /// <summary>
        /// The draft as the players see it: whenever a draft cursor waits for a human, that human
        /// presses A. Gives the players in the order they drafted.
        /// </summary>
        protected List<int> DraftAll()
        {
            List<int> order = new List<int>();
            Xunit.Assert.True(RunUntil(() =>
            {
                // Only the first cursor that belongs to a player (playerIndex of 0 or more) is
                // looked at.
                MenuCursor cursor = UnityEngine.Object.FindObjectsOfType<MenuCursor>().FirstOrDefault(c => c.playerIndex >= 0);
                // A press is made only when the board's drafting player owns that cursor and is
                // human. AI players draft by themselves and never appear in the order.
                if (cursor != null && TheBoard.CurrentDraftingPlayer == cursor.playerIndex
                    && game.CurrentPlayers[cursor.playerIndex].inputSourceType == PlayerProfile.PlayerType.Human)
                {
                    // Four frames run before the press and before the player is recorded.
                    Frames(4);
                    order.Add(cursor.playerIndex);
                    PressA(cursor.playerIndex);
                }
                // The draft counts as over once the board's playersStillMoving becomes nonzero;
                // until then RunUntil keeps stepping, for up to 30 seconds.
                return Get<short>(TheBoard, "playersStillMoving") != 0;
            }), "the draft did not end: " + string.Join(",", order) + " " + string.Join("\n", Host.Exceptions));
            return order;
        }

        protected static SpaceBase Space(string name)
        {
            // Matches on the object's name and throws when no space has that name.
            return UnityEngine.Object.FindObjectsOfType<SpaceBase>().First(s => s.name == name);
        }

        #region Scene
        /// <summary>
        /// The board scene: its entry point and what the scene file wires into it.
        /// </summary>
        protected virtual void BuildBoardScene()
        {
            GameObject camera = new GameObject("Main Camera");
            camera.AddComponent<Camera>();
            // The blur component is present but disabled.
            camera.AddComponent<UnityStandardAssets.ImageEffects.BlurOptimized>().enabled = false;

            // A null parent makes the canvas a root object.
            GameObject canvas = Rect(null, "Canvas");
            canvas.AddComponent<Canvas>();
            GameObject draftRegion = Rect(canvas, "DraftRegion");
            GameObject draftMenu = Rect(draftRegion, "DraftMenu");
            draftMenu.AddComponent<HorizontalLayoutGroup>();
            // The draft menu starts inactive.
            draftMenu.SetActive(false);

            GameObject boardObject = new GameObject("Board");
            GameBoard theBoard = boardObject.AddComponent<GameBoard>();
            GameObject spaces = new GameObject("Spaces");
            GameObject music = new GameObject("Music");
            AudioCycleMultiple musicPlayer = music.AddComponent<AudioCycleMultiple>();
            // The music player is given two board music events to cycle through.
            Set(musicPlayer, "audioEventPaths", new List<string> { "event:/Music/Board_0", "event:/Music/Board_1" });

            List<PlayerUIRegion> regions = new List<PlayerUIRegion>();
            // Four players' panels, each a Region made under its own PlayerUI holder on the
            // canvas.
            for (int i = 0; i < 4; i++)
            {
                GameObject holder = Rect(canvas, "PlayerUI" + i);
                regions.Add(AddPlayerUIRegion(holder, "Region"));
            }

            // From here the built objects are handed to the board under the field names the scene
            // file wires.
            Set(theBoard, "mainCanvas", canvas.GetComponent<Canvas>());
            Set(theBoard, "playerUiRegions", regions);
            Set(theBoard, "spacesContainer", spaces);
            Set(theBoard, "groundImageOutput", Rect(canvas, "Ground").AddComponent<RawImage>());
            Set(theBoard, "musicPlayer", musicPlayer);
            Set(theBoard, "turnOutput", Rect(canvas, "Turn").AddComponent<Text>());
            Set(theBoard, "draftingMenu", draftMenu.GetComponent<HorizontalLayoutGroup>());
            Set(theBoard, "draftMessageText", Rect(canvas, "DraftMessage").AddComponent<Text>());
            Set(theBoard, "finalTurnNoticeText", Rect(canvas, "FinalTurn").AddComponent<Text>());
        }

        /// <summary>
        /// A player's panel: three monster card slots, score, rank, scrolling background.
        /// </summary>
        protected static PlayerUIRegion AddPlayerUIRegion(GameObject parent, string name)
        {
            GameObject regionObject = Rect(parent, name);
            PlayerUIRegion region = regionObject.AddComponent<PlayerUIRegion>();
            List<MonsterDisplayContainer> containers = new List<MonsterDisplayContainer>();
            // Three card slots, each container given the RectTransform of its own slot.
            for (int c = 0; c < 3; c++)
            {
                GameObject slot = Rect(regionObject, "Slot" + c);
                MonsterDisplayContainer container = slot.AddComponent<MonsterDisplayContainer>();
                Set(container, "myRectTransform", slot.GetComponent<RectTransform>());
                containers.Add(container);
            }
            GameObject score = Rect(regionObject, "Score");
            Text scoreText = score.AddComponent<Text>();
            // The displayer and the region's scoreOutput (set below) share this one Text.
            score.AddComponent<BoxedValueDisplayer_Int>();
            Set(score.GetComponent<BoxedValueDisplayer_Int>(), "outputText", scoreText);
            GameObject background = Rect(regionObject, "Background");
            Image image = background.AddComponent<Image>();
            // The scroller is pointed at the background Image.
            Set(background.AddComponent<UVScroll>(), "somethingWithMaterialToScroll", image);
            Set(region, "monsterCardContainers", containers);
            Set(region, "scoreOutput", scoreText);
            Set(region, "turnOrderOutput", Rect(regionObject, "Rank").AddComponent<TextPlus>());
            return region;
        }

        /// <summary>
        /// The board end scene: its entry point and what the scene file wires into it, and the
        /// prefabs it loads.
        /// </summary>
        protected virtual void BuildBoardEndScene()
        {
            // The monster prefab for the end scene, with a RawImage child named Image.
            GameObject monster = Host.NewPrefab("Board/End/Monster");
            Rect(monster, "Image").AddComponent<RawImage>();
            GameObject entryPrefab = Host.NewPrefab("Board/End/LocationsVisited_entry");
            BoardEndVisitedLocationEntry entry = entryPrefab.AddComponent<BoardEndVisitedLocationEntry>();
            Set(entry, "iconOutput", Rect(entryPrefab, "Icon").AddComponent<RawImage>());
            // Four count texts per entry, one for each player.
            Set(entry, "countOutput", Enumerable.Range(0, 4).Select(i => Rect(entryPrefab, "Count" + i).AddComponent<TextPlus>()).ToArray());

            GameObject root = new GameObject("BoardEnd");
            BoardEndController end = root.AddComponent<BoardEndController>();
            GameObject canvas = Rect(root, "Canvas");
            Transform[] playerContainers = new Transform[4];
            AddGameObjectForPlayerIndex[] models = new AddGameObjectForPlayerIndex[4];
            Collider[] monsterAreas = new Collider[4];
            Image[] standings = new Image[4];
            // There is one place per player, each with a model, a monster area and a standings
            // row.
            for (int i = 0; i < 4; i++)
            {
                GameObject container = new GameObject("Place" + i);
                container.transform.SetParent(root.transform, false);
                container.AddComponent<PlayerFaceAnimator>();
                container.AddComponent<AudioPlayer>();
                playerContainers[i] = container.transform;
                GameObject model = new GameObject("Model");
                model.transform.SetParent(container.transform, false);
                models[i] = model.AddComponent<AddGameObjectForPlayerIndex>();
                // The model looks for a child named Body, the same name as the character prefabs
                // registered under Player/<character>/Body.
                Set(models[i], "gameObjectName", "Body");
                BoxCollider area = new GameObject("Monsters").AddComponent<BoxCollider>();
                area.transform.SetParent(container.transform, false);
                // Areas sit 10 units apart along x, for example place 3 at x = 30. At 4 units
                // wide, neighbouring areas do not overlap.
                area.transform.localPosition = new Vector3(i * 10, 0, 0);
                area.size = new Vector3(4, 1, 4);
                monsterAreas[i] = area;
                GameObject row = Rect(canvas, "Standing" + i);
                // The icon gets both a RawImage and the component that sets the image per player
                // index.
                Rect(row, "Icon").AddComponent<RawImage>().gameObject.AddComponent<SetImageForPlayerIndex>();
                standings[i] = Rect(row, "Background").AddComponent<Image>();
            }
            GameObject graphs = Rect(canvas, "Graphs");
            GameObject scoreGraph = Rect(graphs, "ScoreByTurn");
            // The score graph is 300 by 100 in size.
            scoreGraph.GetComponent<RectTransform>().sizeDelta = new Vector2(300, 100);
            GameObject line = new GameObject("Line");
            line.transform.SetParent(scoreGraph.transform, false);
            GameObject ticks = Rect(scoreGraph, "Ticks");
            // Indices 1 to 3 of this array are used below for minigame ranks, monsters and
            // locations, so the order matters.
            GameObject[] graphContainers = { scoreGraph, Rect(graphs, "MinigameRanks"), Rect(graphs, "Monsters"), Rect(graphs, "Locations") };

            Set(end, "prePostcardCamera", new GameObject("PreCamera").AddComponent<Camera>());
            Set(end, "postPostcardCamera", new GameObject("PostCamera").AddComponent<Camera>());
            Set(end, "postPostcardTargetPos", new GameObject("PostTarget").transform);
            Set(end, "screenOverlay", Rect(canvas, "Overlay").AddComponent<CanvasGroup>());
            Set(end, "postcardContents", new RenderTexture(64, 64, 0));
            Set(end, "playerContainers", playerContainers);
            Set(end, "playerModelContainers", models);
            Set(end, "playerMonsterContainers", monsterAreas);
            Set(end, "curtains", Enumerable.Range(0, 4).Select(i => Rect(canvas, "Curtain" + i).GetComponent<RectTransform>()).ToArray());
            Set(end, "playerOrdinalRankTexts", Enumerable.Range(0, 4).Select(i => Rect(canvas, "PlaceRank" + i).AddComponent<TextPlus>()).ToArray());
            Set(end, "prePostcardGround", new GameObject("Ground"));
            Set(end, "lightsToDisableOnTransition", new[] { new GameObject("Spotlight").AddComponent<Light>() });
            GameObject postcard = new GameObject("Postcard");
            // The only postcard background offered starts inactive.
            postcard.SetActive(false);
            Set(end, "possiblePostcardBackgrounds", new[] { postcard });
            Set(end, "standingsPlayerBackgrounds", standings);
            // Score and rank texts are added to each standing's row, which is the parent of its
            // background, alongside it.
            Set(end, "standingsPlayerScores", standings.Select(b => Rect(b.transform.parent.gameObject, "Score").AddComponent<TextPlus>()).ToArray());
            Set(end, "standingsPlayerRanks", standings.Select(b => Rect(b.transform.parent.gameObject, "Rank").AddComponent<TextPlus>()).ToArray());
            Set(end, "graphsMainContainer", graphs.GetComponent<RectTransform>());
            Set(end, "instructionsContainer", Rect(canvas, "Instructions").GetComponent<RectTransform>());
            Set(end, "graphContainers", graphContainers);
            Set(end, "scoreOverTimeContainer", scoreGraph.GetComponent<RectTransform>());
            Set(end, "scoreOverTimeBase", line.AddComponent<LineRenderer>());
            Set(end, "scoreOverTimeTickBase", Rect(ticks, "Tick").GetComponent<RectTransform>());
            Set(end, "scoreOverTimeTurnCount", Rect(scoreGraph, "Turns").AddComponent<Text>());
            Set(end, "scoreOverTimeScoreOutput", Rect(scoreGraph, "TopScore").AddComponent<Text>());
            Set(end, "minigameRanksBarFills", Enumerable.Range(0, 12).Select(i => Rect(graphContainers[1], "Fill" + i).AddComponent<Image>()).ToArray());
            Set(end, "minigameRanksTextOutputs", Enumerable.Range(0, 4).Select(i => Rect(graphContainers[1], "Ranks" + i).AddComponent<TextPlus>()).ToArray());
            Set(end, "monstersScoredDisplays", Enumerable.Range(0, 4).Select(i => Rect(graphContainers[2], "Scored" + i).AddComponent<GridLayoutGroup>()).ToArray());
            Set(end, "visitedLocationsContainer", graphContainers[3].AddComponent<GridLayoutGroup>());
            // Each of these names is both the field on the end controller and the name of the
            // canvas child that holds its AudioPlayer.
            foreach (string sound in new[] { "musVictoryTheme", "sfxSpotlightOn", "sfxPhotograph", "sfxGraphsSlide", "sfxInstructionsSlide" })
            {
                Set(end, sound, Rect(canvas, sound).AddComponent<AudioPlayer>());
            }
            Set(end, "sfxStandingSlides", Enumerable.Range(0, 4).Select(i => Rect(canvas, "Slide" + i).AddComponent<AudioPlayer>()).ToArray());
        }
        #endregion

        #region Prefabs
        /// <summary>
        /// The prefabs the board loads by path, each with the game's own components.
        /// </summary>
        private static void RegisterPrefabs()
        {
            // Player objects, spaces and monster cards come first, then the smaller prefabs and a
            // font resource.
            RegisterPlayerObject();
            RegisterSpaces();
            RegisterMonsterDisplay();

            GameObject nameCanvas = Host.NewPrefab("Board/Location/ground/LocationNameCanvas_");
            nameCanvas.AddComponent<Canvas>();
            Rect(nameCanvas, "Text").AddComponent<Text>();

            GameObject mini = Host.NewPrefab("Board/Location/MonsterMiniIcon");
            mini.AddComponent<Image>();
            Rect(mini, "Icon").AddComponent<RawImage>();

            // The draft cursor has a Hand child with an Animator and a PlayerHandAnimator.
            GameObject cursor = Host.NewPrefab("Board/UI/PlayerMenuCursor");
            cursor.AddComponent<MenuCursor>();
            GameObject hand = Rect(cursor, "Hand");
            hand.AddComponent<Animator>();
            hand.AddComponent<PlayerHandAnimator>();

            GameObject ambiguityCursor = Host.NewPrefab("Monster/shared/AmbiguityCursor");
            ambiguityCursor.AddComponent<MenuCursor>();

            GameObject fade = Host.NewPrefab("Shared/SceneTransitions/Fade");
            FadeController fadeController = fade.AddComponent<FadeController>();
            // The fade controller fades this prefab's CanvasGroup, with the timings set below.
            Set(fadeController, "canvasGroup", fade.AddComponent<CanvasGroup>());
            Set(fadeController, "fadeDurationOut", 0.3f);
            Set(fadeController, "fadeDelayIn", 0.1f);
            Set(fadeController, "fadeDurationIn", 0.3f);

            RegisterTutorialPrompt();
            RegisterPostBoardMenu();
            Host.RegisterResource("Font/Baloo-Regular", new Font());
        }

        private static void RegisterPlayerObject()
        {
            GameObject playerObject = Host.NewPrefab("Board/PlayerObject");
            playerObject.AddComponent<BoardPlayerAnimator>();
            GameObject model = new GameObject("Model");
            model.transform.SetParent(playerObject.transform, false);
            model.AddComponent<Animator>();
            model.AddComponent<PlayerFaceAnimator>();
            // Names Body, matching the four character prefabs registered below.
            Set(model.AddComponent<AddGameObjectForPlayerIndex>(), "gameObjectName", "Body");
            GameObject voice = new GameObject("Voice");
            voice.transform.SetParent(playerObject.transform, false);
            voice.AddComponent<AudioTag>();
            voice.AddComponent<AudioPlayer>();
            GameObject movesLeft = Rect(playerObject, "MovesLeft");
            Text movesText = movesLeft.AddComponent<Text>();
            Set(movesLeft.AddComponent<BoxedValueDisplayer_Int>(), "outputText", movesText);
            // The moves-left display starts inactive.
            movesLeft.SetActive(false);
            // The four characters each get a Body prefab with an Animator, a Spine child tagged
            // SpineTag and a Blob child holding a Projector.
            foreach (string character in new[] { "Ashe", "Shinji", "Joel", "Nubia" })
            {
                GameObject body = Host.NewPrefab("Player/" + character + "/Body");
                body.AddComponent<Animator>();
                GameObject spine = new GameObject("Spine");
                spine.transform.SetParent(body.transform, false);
                spine.AddComponent<SpineTag>();
                GameObject blob = new GameObject("Blob");
                blob.transform.SetParent(body.transform, false);
                blob.AddComponent<Projector>();
            }
        }

        private static void RegisterSpaces()
        {
            GameObject normal = Host.NewPrefab("Board/SpaceNormal");
            normal.AddComponent<SpaceNormal>();
            GameObject sprite = new GameObject("Sprite");
            sprite.transform.SetParent(normal.transform, false);
            sprite.AddComponent<MeshRenderer>();
            sprite.AddComponent<ColorMaterialByRGB>();

            // Location spaces get one line and a stats display. The start space gets two lines and
            // no display.
            BuildLocationSpace(Host.NewPrefab("Board/SpaceLocation"), 1, true);
            BuildLocationSpace(Host.NewPrefab("Board/SpaceStart"), 2, false);
        }

        private static void BuildLocationSpace(GameObject prefab, int lines, bool hasStats)
        {
            SpaceLocation space = prefab.AddComponent<SpaceLocation>();
            GameObject visual = new GameObject("Visual");
            visual.transform.SetParent(prefab.transform, false);
            MeshRenderer renderer = visual.AddComponent<MeshRenderer>();
            // The visual is given two shared materials.
            renderer.sharedMaterials = new[] { new Material(), new Material() };
            GameObject stats = Rect(prefab, "Stats");
            // Only spaces built with stats get a canvas and a LocationDisplay with a name and two
            // type icons.
            if (hasStats)
            {
                stats.AddComponent<Canvas>();
                LocationDisplay display = Rect(stats, "Display").AddComponent<LocationDisplay>();
                Set(display, "nameOutput", Rect(display.gameObject, "Name").AddComponent<Text>());
                Set(display, "typeIcons", new[] { Rect(display.gameObject, "Type0").AddComponent<RawImage>(), Rect(display.gameObject, "Type1").AddComponent<RawImage>() });
                Set(space, "locationDisplay", display);
            }
            // Both kinds of space get the Flipper and its Minis layout, since Stats is made either
            // way.
            GameObject flipper = Rect(stats, "Flipper");
            Set(space, "monsterMinisContainerObject", Rect(flipper, "Minis").AddComponent<HorizontalLayoutGroup>());
            Set(space, "visualRenderer", renderer);
            // A number of LineRenderer children equal to lines.
            for (int i = 0; i < lines; i++)
            {
                GameObject line = new GameObject("Line" + i);
                line.transform.SetParent(prefab.transform, false);
                line.AddComponent<LineRenderer>();
            }
        }

        private static void RegisterMonsterDisplay()
        {
            GameObject card = Host.NewPrefab("Monster/shared/MonsterDisplay");
            // The prefab root is given a RectTransform here, while its children come from Rect.
            card.AddComponent<RectTransform>();
            GameObject content = Rect(card, "Content");
            // The display sits on the card root, while its outputs sit under Content.
            MonsterDisplay display = card.AddComponent<MonsterDisplay>();
            Set(display, "nameOutput", Rect(content, "Name").AddComponent<Text>());
            Set(display, "iconOutput", Rect(content, "Icon").AddComponent<RawImage>());
            Set(display, "happinessOutput", Rect(content, "Happiness").AddComponent<Text>());
            Set(display, "gridBG", Rect(content, "Grid").AddComponent<RawImage>());
            Set(display, "goalIconContainer", Rect(content, "Goals").AddComponent<GridLayoutGroup>());
            // The ambiguity prompt is handed over as a plain object.
            GameObject prompt = Rect(content, "AmbiguityPrompt");
            Set(display, "ambiguityPrompt", prompt);
            Set(display, "condenseStateAnimator", card.AddComponent<Animator>());
            Set(display, "sfxStamped", card.AddComponent<AudioPlayer>());
            Set(display, "monsterDisplayEnder", card.AddComponent<MonsterDisplayEnder>());
            card.AddComponent<CardClips>();
            Rect(content, "Confetti").AddComponent<ParticleSystem>();

            // The checkbox prefab is a RectTransform holding a RawImage.
            GameObject checkbox = Host.NewPrefab("Monster/shared/CheckboxPrefab");
            checkbox.AddComponent<RectTransform>();
            checkbox.AddComponent<RawImage>();
        }

        private static void RegisterTutorialPrompt()
        {
            GameObject prompt = Host.NewPrefab("Board/UI/BoardInstructionsPrompt");
            GameObject container = Rect(Rect(prompt, "Canvas"), "Container");
            SelectableNull yes = Rect(container, "Yes").AddComponent<SelectableNull>();
            SelectableNull no = Rect(container, "No").AddComponent<SelectableNull>();
            // No is placed 100 units to the right of Yes.
            no.transform.localPosition = new Vector3(100, 0, 0);
            // Each button is the other's only neighbour, so the cursor can move between the two.
            Set(yes, "initialNeighbors", new SelectableBase[] { no });
            Set(no, "initialNeighbors", new SelectableBase[] { yes });
            GameObject cursor = Rect(container, "Cursor");
            cursor.AddComponent<MenuCursor>();
            Rect(cursor, "Hand").AddComponent<RawImage>();

            GameObject page = Host.NewPrefab("Board/UI/BoardInstructions_0");
            // The first instructions page, with a display sequence, arrows, a Next selectable and
            // a CanvasGroup.
            BoardTutorialPrompt_Base pagePrompt = page.AddComponent<BoardTutorialPrompt_Base>();
            GameObject display = Rect(page, "Display");
            Rect(display, "Cursor").AddComponent<MenuCursor>();
            Set(pagePrompt, "displaySequenceObject", display.GetComponent<RectTransform>());
            Set(pagePrompt, "arrowIconContainer", Rect(page, "Arrows").GetComponent<RectTransform>());
            Set(pagePrompt, "mainSelectable", Rect(page, "Next").AddComponent<SelectableNull>());
            Set(pagePrompt, "myCanvasGroup", page.AddComponent<CanvasGroup>());
            Set(pagePrompt, "nextPromptResourcesPath", string.Empty);
        }

        private static void RegisterPostBoardMenu()
        {
            GameObject menu = Host.NewPrefab("Board/UI/PostBoardMenu");
            PostBoardMenuController controller = menu.AddComponent<PostBoardMenuController>();
            GameObject regions = Rect(menu, "Players");
            SetImageForPlayerIndex[] icons = new SetImageForPlayerIndex[4];
            Image[] backgrounds = new Image[4];
            TextPlus[] scores = new TextPlus[4];
            PlayerUIRegion[] uis = new PlayerUIRegion[4];
            // Four rows, each with an icon, a background, a score and a full player panel from
            // AddPlayerUIRegion.
            for (int i = 0; i < 4; i++)
            {
                GameObject row = Rect(regions, "Player" + i);
                GameObject icon = Rect(row, "Icon");
                icon.AddComponent<RawImage>();
                icons[i] = icon.AddComponent<SetImageForPlayerIndex>();
                backgrounds[i] = Rect(row, "Background").AddComponent<Image>();
                scores[i] = Rect(row, "Score").AddComponent<TextPlus>();
                uis[i] = AddPlayerUIRegion(row, "Region");
            }
            Set(controller, "headerAnimator", menu.AddComponent<Animator>());
            Set(controller, "playerRegionsContainer", regions.GetComponent<RectTransform>());
            Set(controller, "playerIcons", icons);
            Set(controller, "playerBackgrounds", backgrounds);
            Set(controller, "playerScoreOutputs", scores);
            Set(controller, "playerUIs", uis);
            Set(controller, "sfxMonsterScore", menu.AddComponent<AudioPlayer>());
            Set(controller, "sfxMinusPoint", Rect(menu, "Minus").AddComponent<AudioPlayer>());
        }

        /// <summary>
        /// A child object with a RectTransform (a root one without a parent).
        /// </summary>
        protected static GameObject Rect(GameObject parent, string name)
        {
            // The object is created with a RectTransform from the start, so UI components added
            // later find one in place.
            GameObject go = new GameObject(name, typeof(RectTransform));
            if (parent != null)
            {
                // Passing false keeps the local position, rotation and scale relative to the new
                // parent.
                go.transform.SetParent(parent.transform, false);
            }
            return go;
        }
        #endregion
    }
}
