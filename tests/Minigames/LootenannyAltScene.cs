/*
 * Builds the LootenannyAlt minigame scene in code for tests, and gives the tests a way to start
 * it, step it and read its results. StartLootenannyAlt creates the board-mode game, sets each
 * listed player's type and registers the prefabs the scene loads. It then enters the scene, and
 * Build wires up the controller, the four corner players, the score displays, the timer and the
 * intro. Player and Card put together the component trees that the controller and the cards read.
 * RunWhile advances the host one FrameStep at a time under a time limit, and RunUntilRanked uses
 * it to wait for the winners text before reading the saved rankings.
 */
using System.Collections.Generic;
using audio;
using minigame;
using minigame.Lootenanny;
using player;
using shared;
using shared.move;
using Tests.MinigameFrame;
using ui;
using UnityEngine;
using UnityEngine.UI;

namespace Tests.Minigames
{
    /// <summary>
    /// LootenannyAlt's scene: the controller with its round and timer texts, score displays, the
    /// four players (hand cursors at the corners of the table: a rigidbody, a trigger reporting to
    /// the player, Movement2D on x and y, the burger panel and its score runner) and the intro (a
    /// player of its own over the bun it grabs, a camera); the prefabs it loads: a card (its
    /// collider on a child), the scorer's text element, the four card spawn sets (25 places, 2 units
    /// apart, x and y -4 to 4: over 20 cards, as the AI's card list expects) and the sources panel.
    /// </summary>
    public abstract class LootenannyAltScene : MinigameScene
    {
        /// <summary>
        /// The scene that StartLootenannyAlt enters, with Build as its setup callback.
        /// </summary>
        public const string ScenePath = "Scenes/Minigame/Lootenanny_alt";
        /// <summary>Frames of 1/15 s, one physics step each, keep the four rounds quick to run.</summary>
        protected const float FrameStep = 1f / 15f;

        /// <summary>
        /// Set by Build; tests read private controller state through it, such as currentRound,
        /// scorer, timer and isInRound.
        /// </summary>
        protected LootenannyAltController controller;
        /// <summary>
        /// Filled by Build in index order 0 to 3, the same order the corners and score displays use
        /// and the order the controller receives.
        /// </summary>
        protected List<LootenannyAltPlayer> players;

        /// <summary>
        /// Types go to CurrentPlayers in order, the first type to player 0; players past the given
        /// types keep theirs. Prefabs are registered before the scene is entered, so they are in
        /// place once the scene runs.
        /// </summary>
        protected void StartLootenannyAlt(params PlayerProfile.PlayerType[] types)
        {
            CreateMinigameGame(Mode.Board);
            // Matching the physics step to FrameStep makes every Host.Frame(FrameStep) in RunWhile
            // one physics step, so trigger contacts keep pace with the frame loop.
            Time.fixedDeltaTime = FrameStep;
            for (int i = 0; i < types.Length; i++)
            {
                PlayerProfile p = game.CurrentPlayers[i];
                // Keeps the profile's current input source and changes only its player type.
                p.SetInputSource(p.inputSource, types[i]);
            }
            RegisterPrefabs();
            EnterScene(ScenePath, Build);
        }

        void Build()
        {
            controller = BuildController<LootenannyAltController>("Lootenanny_alt");
            Transform root = controller.transform;
            players = new List<LootenannyAltPlayer>();
            BoxedValueDisplayer_Double[] scores = new BoxedValueDisplayer_Double[4];
            // Corners in player order: 0 top-left (-8, 4), 1 top-right (8, 4), 2 bottom-left (-8,
            // -4), 3 bottom-right (8, -4).
            Vector3[] corners = { new Vector3(-8, 4, 0), new Vector3(8, 4, 0), new Vector3(-8, -4, 0), new Vector3(8, -4, 0) };
            for (int i = 0; i < 4; i++)
            {
                players.Add(Player(root, "Player" + i, corners[i]));
                GameObject display = Child(root, "Score" + i);
                scores[i] = display.AddComponent<BoxedValueDisplayer_Double>();
                Set(scores[i], "outputText", display.AddComponent<Text>());
            }
            Set(controller, "players", players);
            Set(controller, "scoreDisplays", scores);
            // These four paths name the prefabs that RegisterPrefabs creates as Spawn0 to Spawn3.
            Set(controller, "cardSpawnResources", new[] { "Minigame/Lootenanny_alt/Spawn0", "Minigame/Lootenanny_alt/Spawn1", "Minigame/Lootenanny_alt/Spawn2", "Minigame/Lootenanny_alt/Spawn3" });
            GameObject timerContainer = Child(root, "TimerContainer");
            Set(controller, "timerContainer", timerContainer.GetComponent<RectTransform>());
            Set(controller, "timerDisplay", Child<Text>(timerContainer.transform, "Timer"));
            Set(controller, "roundDisplay", Child<Text>(root, "Round"));

            GameObject intro = Child(root, "Intro");
            // The intro sits at y 40, away from the table corners and from the spawn sets at y 60.
            intro.transform.position = new Vector3(0, 40, 0);
            LootenannyAltPlayer introPlayer = Player(intro.transform, "IntroPlayer", new Vector3(0, 40, 0));
            introPlayer.gameObject.AddComponent<Pickupper>();
            Set(controller, "introPlayer", introPlayer);
            Set(controller, "introContainer", intro.transform);
            // The intro card is placed at the intro player's own position, so that player's
            // trigger overlaps it from the start; only the intro player gets a Pickupper.
            Set(controller, "introTargetCard", Card(intro.transform, new Vector3(0, 40, 0)).GetComponent<LootenannyAltCard>());
            Set(controller, "introCamera", Child<Camera>(intro.transform, "Camera"));
            Set(controller, "sfxIntroCameraOut", Child<AudioPlayer>(intro.transform, "Sfx"));
        }

        /// <summary>
        /// Assembles one hand cursor at the given position and returns its LootenannyAltPlayer with
        /// the fields it reads filled in: movement, cursor, burger panel, sounds, and a score
        /// runner that points back to this player.
        /// </summary>
        static LootenannyAltPlayer Player(Transform parent, string name, Vector3 position)
        {
            GameObject root = Child(parent, name);
            root.transform.position = position;
            // The rigidbody lets the trigger report contacts; with gravity off, the hand stays on
            // the plane it was placed in.
            Rigidbody body = root.AddComponent<Rigidbody>();
            body.useGravity = false;
            BoxCollider reach = root.AddComponent<BoxCollider>();
            reach.isTrigger = true;
            reach.size = Vector3.one * 0.5f;
            Movement2D movement = root.AddComponent<Movement2D>();
            // With the vertical axis set to up, vertical input moves the hand along y, so it
            // travels on the x-y plane where the cards lie.
            Set(movement, "verticalAxis", Vector3.up);
            Set(movement, "maxSpeed", 8f);
            LootenannyAltPlayer player = root.AddComponent<LootenannyAltPlayer>();
            // The CollisionProxy is given this player as its only handler, so the trigger's
            // contacts reach the player.
            Set(root.AddComponent<CollisionProxy>(), "handlers", new List<MonoBehaviour> { player });
            Set(player, "movementComponent", movement);
            GameObject hand = Child(root.transform, "Hand");
            hand.AddComponent<Animator>();
            hand.AddComponent<PlayerHandAnimator>();
            Set(player, "cursorCanvasGroup", hand.AddComponent<CanvasGroup>());

            GameObject panel = Child(root.transform, "Panel");
            Set(player, "waterRemainingBar", Child<Image>(panel.transform, "Water"));
            Set(player, "waterRemainingText", Child<Text>(panel.transform, "WaterText"));
            Set(player, "burgerMeterFill", Child<Image>(panel.transform, "Meter"));
            Set(player, "burgerBunWarning", Child<Image>(panel.transform, "BunWarning"));
            Set(player, "burgerBunFill", Child(panel.transform, "BunFill").GetComponent<RectTransform>());
            GameObject contents = Child(panel.transform, "Contents");
            contents.AddComponent<CanvasGroup>();
            Set(player, "burgerContentsContainer", contents.GetComponent<RectTransform>());
            // One ingredient image for each card a burger can hold, sized from the player's own
            // constant so the two always match.
            RawImage[] outputs = new RawImage[LootenannyAltPlayer.maxCardsPerBurger_c];
            for (int i = 0; i < outputs.Length; i++)
            {
                outputs[i] = Child<RawImage>(contents.transform, "Ingredient" + i);
            }
            Set(player, "burgerIngredientOutputs", outputs);
            Set(player, "burgerBunTopOutput", Child<Image>(contents.transform, "BunTop"));
            Set(player, "burgerBunBottomOutput", Child<Image>(contents.transform, "BunBottom"));
            Set(player, "scoreOutput", Child(panel.transform, "ScoreOutput").GetComponent<RectTransform>());
            Set(player, "cardLerpTarget", new Vector3(0, -10, 0));
            Set(player, "sfxCardSelect", Child<AudioPlayer>(root.transform, "SelectSfx"));
            Set(player, "sfxBunSplat", Child<AudioPlayer>(root.transform, "SplatSfx"));

            GameObject runnerObject = Child(panel.transform, "ScoreRunner");
            LootenannyAltPlayerScoreRunner runner = runnerObject.AddComponent<LootenannyAltPlayerScoreRunner>();
            Set(runner, "myPlayer", player);
            Set(runner, "overallCanvasGroup", runnerObject.AddComponent<CanvasGroup>());
            // Twelve left and twelve right runner elements, made in pairs in the same loop step.
            RectTransform[] left = new RectTransform[12];
            RectTransform[] right = new RectTransform[12];
            for (int i = 0; i < left.Length; i++)
            {
                left[i] = Child(runnerObject.transform, "Left" + i).GetComponent<RectTransform>();
                right[i] = Child(runnerObject.transform, "Right" + i).GetComponent<RectTransform>();
            }
            Set(runner, "leftElements", left);
            Set(runner, "rightElements", right);
            Set(runner, "combinedElement", Child(runnerObject.transform, "Combined").GetComponent<RectTransform>());
            Set(runner, "playerWaterValue", Child<Text>(runnerObject.transform, "Water"));
            Set(runner, "waterTextMaterial", new Material());
            foreach (string field in new[] { "sfxBloop", "sfxClick", "sfxWoosh", "sfxPowerUp", "sfxDisplayBonus", "sfxChaching" })
            {
                Set(runner, field, Child<AudioPlayer>(runnerObject.transform, field));
            }
            Set(player, "myScoreRunner", runner);
            return player;
        }

        /// <summary>A card: texts and background on its canvas, its trigger on a child.</summary>
        static GameObject Card(Transform parent, Vector3 position)
        {
            // With no parent the card becomes the registered prefab at the card's resource path;
            // with a parent it is an ordinary child, as the intro's target card is.
            GameObject card = parent == null ? Host.NewPrefab("Minigame/Lootenanny_alt/Card") : Child(parent, "Card");
            card.transform.position = position;
            Canvas canvas = Child<Canvas>(card.transform, "Canvas");
            GameObject collision = Child(card.transform, "Collision");
            // The trigger sits on the Collision child, so a hand moved to that child's position,
            // as the tests do, overlaps the 1.5 by 1.5 box.
            BoxCollider collider = collision.AddComponent<BoxCollider>();
            collider.isTrigger = true;
            collider.size = new Vector3(1.5f, 1.5f, 1f);
            LootenannyAltCard component = card.AddComponent<LootenannyAltCard>();
            Set(component, "nameOutput", Child<TextPlus>(canvas.transform, "Name"));
            Set(component, "effectOutput", Child<TextPlus>(canvas.transform, "Effect"));
            Set(component, "background", Child<RawImage>(canvas.transform, "Background"));
            Set(component, "collision", collision);
            Set(component, "outputCanvas", canvas);
            return card;
        }

        /// <summary>
        /// Registers each resource the scene loads while it runs; StartLootenannyAlt calls it
        /// before entering the scene.
        /// </summary>
        static void RegisterPrefabs()
        {
            RegisterInstructionVideos("Lootenanny_alt");
            // Its instructions show the video of the current language.
            foreach (string dir in new[] { "0", "1" })
            {
                MovieTexture video = new MovieTexture();
                video.duration = 3f;
                Host.RegisterResource("Minigame/Lootenanny_alt/Instructions/" + dir + "/InstructionsVideo" + core.TextByLanguage.CurrentLanguage, video);
            }
            // A null parent makes this call register the card prefab instead of adding a card
            // under any scene object.
            Card(null, Vector3.zero);
            GameObject scorerText = new GameObject("ScorerTextElement", typeof(RectTransform));
            scorerText.AddComponent<TextPlus>();
            Host.RegisterResource("Minigame/Lootenanny_alt/ScorerTextElement", scorerText);
            for (int s = 0; s < 4; s++)
            {
                GameObject spawn = Host.NewPrefab("Minigame/Lootenanny_alt/Spawn" + s);
                // The spawn sets sit at y 60, clear of the table corners and of the intro at y 40.
                spawn.transform.position = new Vector3(0, 60, 0);
                GameObject[] containers = new GameObject[25];
                for (int i = 0; i < containers.Length; i++)
                {
                    containers[i] = Child(spawn.transform, "Place" + i);
                    // Place i goes to column i % 5 and row i / 5, 2 units apart: place 7 is at (-4
                    // + 4, -4 + 2) = (0, -2), and place 24 is at (4, 4).
                    containers[i].transform.localPosition = new Vector3(-4 + 2 * (i % 5), -4 + 2 * (i / 5), 0);
                }
                Set(spawn.AddComponent<LootenannyAltCardSpawn>(), "cardContainers", containers);
            }
            Host.NewPrefab("Minigame/Lootenanny_alt/Sources");
            // The results menu holds a canvas, where the sources panel goes.
            Child<Canvas>(Resources.Load<GameObject>("Minigame/Shared/PostMinigameMenu").transform, "Canvas");
        }

        protected double Score(int index)
        {
            // Reads the score that the controller's scorer holds for this player index.
            return Get<Scorer>(controller, "scorer").GetScore(index).Value;
        }

        /// <summary>
        /// Steps the host one FrameStep at a time while the condition holds; the condition is
        /// checked before each frame, so a condition that starts false runs no frames. Elapsed time
        /// must stay under maxSeconds, so 15 s allows about 225 frames; the failure message names
        /// what was awaited and lists the host's recorded exceptions.
        /// </summary>
        protected static void RunWhile(System.Func<bool> condition, float maxSeconds, string what)
        {
            for (float t = 0f; condition(); t += FrameStep)
            {
                Xunit.Assert.True(t < maxSeconds, "Timed out waiting for " + what + "\n" + string.Join("\n----\n", Host.Exceptions));
                Host.Frame(FrameStep);
            }
        }

        /// <summary>Runs until the minigame has saved its rankings; returns them.</summary>
        protected List<int> RunUntilRanked(float maxSeconds)
        {
            // The winners count as declared once any Text begins with the WinnerPrefix key; only
            // then are the rankings read from the save, indexed by player, with 1 as first.
            RunWhile(() => !System.Array.Exists(Object.FindObjectsOfType<Text>(), t => t.text != null && t.text.StartsWith("WinnerPrefix")), maxSeconds, "the winners");
            return new List<int>(game.Save.saveData.Board.GetMinigameRankings());
        }
    }
}
