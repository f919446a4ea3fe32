/*
 * Runs a memory minigame in rounds: each round shows a generated set of symbols on a TV for a
 * timed interval, then asks that set's questions one at a time, collecting one answer per player
 * and scoring the correct ones. Initialize builds one symbol set per round up front, spawns the
 * player objects and starts the intro, whose ready callback calls StartMinigame. From there
 * control passes along a chain of timed callbacks: RunNextRound, ShowSymbols, StopShowingSymbols,
 * AnimateInQuestionMenu, then PromptNextQuestion and PromptQuestion. Player answers arrive through
 * OnPlayerSelection, and EndQuestion and DisplayAnswerThenAdvance loop back to PromptNextQuestion
 * until the set's questions run out. The round index, question index, correct answer slot,
 * per-question input list and the unanswered-player bitmask are shared across these steps, and AI
 * inputs are fed the same input list and correct slot.
 */
using core;
using shared;
using static core.Callbacks;
using player;
using ui;
using Rewired;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Random = core.Random;

namespace minigame.CountOnIt
{
    /// <summary>
    /// Overrides the base minigame controller's lifecycle hooks: Initialize, DoIntro,
    /// StartMinigame, AlertPlayersOfMinigameEnd, DetermineRankings, and the win and lose handlers.
    /// </summary>
    public class CountOnItController : MinigameController
    {
        //  Audio
        [SerializeField] private audio.AudioPlayer musicPlayer_main;
        /// <summary>
        /// The two music tracks are crossfaded by their "Volume" parameters: chip fades up and main
        /// fades down while symbols are shown, and the reverse happens once they are hidden.
        /// </summary>
        [SerializeField] private audio.AudioPlayer musicPlayer_chip;

        //  Scoring
        [SerializeField]
        [Tooltip
        (
            "Assumed to be in player order. Their GameObjects should begin"
            + " disabled and will be revealed at the end of the minigame."
        )]
        private List<BoxedValueDisplayer_Double> scoreOutputs;

        /// <summary>
        /// Holds one score per player index, created at zero in Initialize and bound to that
        /// player's score output; each correct answer adds one, and its rankings decide the
        /// winners.
        /// </summary>
        private Scorer scorer = new Scorer();

        //  Players
        [SerializeField]
        [Tooltip
        (
            "Player positions in order. Player objects will be nested under"
            + " these."
        )]
        private Transform[] playerPositions;
        /// <summary>
        /// Filled in Initialize in player order, so an index here matches the same index in
        /// playerProfiles, playerPositions and scoreOutputs.
        /// </summary>
        private List<CountOnItPlayer> players
            = new List<CountOnItPlayer>();
        private IList<PlayerProfile> playerProfiles
            = new List<PlayerProfile>();

        //  Symbols to stick on the TV
        [SerializeField]
        [Tooltip
        (
            "The symbols that can be selected from. Include at least 6 so that"
            + " there are enough options, and be sure to link to them all in"
            + " the text that displays questions."
        )]
        private List<Texture2D> possibleIcons;
        /// <summary>
        /// Index of the round being played; advanced in PromptNextQuestion once the current set has
        /// no questions left, and reaching numRounds_c ends the minigame in RunNextRound.
        /// </summary>
        private int currentSymbolSetIndex = 0;
        /// <summary>
        /// Counts questions finished across all rounds, incremented in DisplayAnswerThenAdvance; it
        /// is passed to the AI inputs and subtracted from 12 when AI inputs are created.
        /// </summary>
        private int currentQuestionIndex = 0;
        /// <summary>
        /// Indexes selectedSymbolSets directly, so it is only valid while currentSymbolSetIndex is
        /// below numRounds_c; RunNextRound checks this before any round uses it.
        /// </summary>
        private CountOnItSymbolSet CurrentSymbolSet
        {
            get { return selectedSymbolSets[currentSymbolSetIndex]; }
        }
        /// <summary>
        /// Holds exactly numRounds_c sets after Initialize, one per round, in play order.
        /// </summary>
        private List<CountOnItSymbolSet> selectedSymbolSets
            = new List<CountOnItSymbolSet>();

        //  Selection process

        private List<int> playerSelections = new List<int>();

        /// <summary>
        /// Bitmask with bit i set while player i has not answered the current question;
        /// PromptQuestion sets all player bits and OnPlayerSelection clears them one by one.
        /// </summary>
        private int playersNotResponded;

        /// <summary>
        /// Position of the correct card in answerCards after shuffling; because card i is bound to
        /// input i, it is also the slot of the correct input in inputsForCurrentRound.
        /// </summary>
        private int correctAnswerIndex;

        /// <summary>
        /// Cards for the current question in on-screen order; the correct card starts at index 0
        /// and is shuffled into a random position.
        /// </summary>
        private List<CountOnItAnswerCard> answerCards
            = new List<CountOnItAnswerCard>();

        /// <summary>
        /// Input names in card order for the current question; it has one entry per answer for two
        /// to six answers, and is also handed to AI inputs.
        /// </summary>
        private List<string> inputsForCurrentRound = new List<string>();

        //  Showing symbols
        [SerializeField] private Camera mainCamera;
        /// <summary>
        /// The intro moves the camera here, and it returns here after each round's symbols are
        /// hidden.
        /// </summary>
        [SerializeField]
        [Tooltip("Camera position at game start and when asking questions.")]
        private Transform cameraNeutralPosition;
        /// <summary>
        /// RunNextRound moves the camera here before the symbols are shown.
        /// </summary>
        [SerializeField]
        [Tooltip("Camera position when showing symbols.")]
        private Transform cameraTargetPosition;

        /// <summary>
        /// Set to full scale in ShowSymbols and to zero scale in StopShowingSymbols, which is what
        /// shows and hides the symbols.
        /// </summary>
        [SerializeField]
        [Tooltip
        (
            "Container in which the symbols are actually rendered on the TV."
            + " Scale is adjusted to actually change the display state."
        )]
        private RectTransform tvContents;

        /// <summary>
        /// ChooseSymbolSetForRound creates one "Container_Round" child here per round and builds
        /// that round's symbols inside it.
        /// </summary>
        [SerializeField]
        [Tooltip
        (
            "Container object inside which symbol objects can have relative"
            + " positions. Each question will make a child container here."
        )]
        private Transform symbolContainer;

        //  Question and answer presentation
        [SerializeField] private RectTransform questionMenuContainer;
        /// <summary>
        /// Made active again between questions in DisplayAnswerThenAdvance and hidden as soon as
        /// PromptQuestion shows the next question.
        /// </summary>
        [SerializeField]
        [Tooltip
        (
            "Shown in the question menu, this TV static object will appear"
            + " briefly between questions."
        )]
        private RectTransform questionMenuStatic;
        /// <summary>
        /// Started when the menu animates in, restarted from the beginning between questions, and
        /// stopped when a question appears or the menu animates out.
        /// </summary>
        [SerializeField]
        [Tooltip
        (
            "SFX played on question menu animations."
        )]
        private audio.AudioPlayer questionMenuStaticSFX;
        /// <summary>
        /// Played each time PromptQuestion puts up a new question.
        /// </summary>
        [SerializeField]
        [Tooltip
        (
            "SFX played on question menu animations."
        )]
        private audio.AudioPlayer questionMenuBloopSFX;
        /// <summary>
        /// PromptQuestion parents the answer cards here, and DisplayAnswerThenAdvance destroys all
        /// of its children after each question.
        /// </summary>
        [SerializeField] private GridLayoutGroup answerCardContainer;


        //  Background behind symbols on TV
        [SerializeField]
        [Tooltip
        (
            "Main object for the scrolling background behind the symbols on"
            + " the TV."
        )]
        private Rigidbody symbolBGObject;

        //  Timer
        [SerializeField] private Text timerOutputText;


        //  Intro/outro
        [SerializeField]
        [Tooltip
        (
            "Displayed at the start of the intro sequence, and disabled"
            + " thereafter."
        )]
        private RectTransform[] introElements;

        /// <summary>
        /// DoIntro loads a texture whose resource name ends with the current language and assigns
        /// it here.
        /// </summary>
        [SerializeField]
        [Tooltip
        (
            "This title image needs to be swapped out for the current"
            + " language."
        )]
        private RawImage introTitleImage;

        /// <summary>
        /// Played half a second into the intro, at the same moment the intro animator's speed is
        /// set to 1.
        /// </summary>
        [SerializeField] private audio.AudioPlayer sfxIntro;
        [SerializeField] private Animator introAnimator;

        /// <summary>
        /// Shows "CountOnIt_GetReady" while the camera moves in and "CountOnIt_TimesUp" once the
        /// symbols are hidden; it is turned off in ShowSymbols and 1.3 seconds after
        /// StopShowingSymbols.
        /// </summary>
        [SerializeField]
        [Tooltip
        (
            "This text is updated to show a Get Ready and Time's Up message"
            + " before/after rounds."
        )]
        private Text fakeGameText;


        //  Data collection

        private float answerPromptTime;
        /// <summary>
        /// Both times are read from gameLifetime: one when a question is prompted and one when the
        /// last player answers; EndQuestion sends their difference as a message.
        /// </summary>
        private float answersReceivedTime;



        //  Constants
        private const int numRounds_c = 4;
        /// <summary>
        /// Together with numRounds_c this sizes the pre-generation: round i is told that
        /// numQuestionsPerRound_c * i questions were already chosen, so round 2 gets an offset of
        /// 6.
        /// </summary>
        private const int numQuestionsPerRound_c = 3;

        //  Conditions
        private bool isTVOn;
        /// <summary>
        /// Created in Initialize and passed to every TryCreate call, so the same object is seen by
        /// the generation of each round in turn.
        /// </summary>
        private CountCurrentSessionStats currentStats;
        /// <summary>
        /// Holds two flags, both starting false; this class only stores them, and they are shared
        /// across rounds through TryCreate.
        /// </summary>
        public class CountCurrentSessionStats
        {
            public bool hasAskedQuestionNumber = false;
            public bool hasHadMovingSymbols = false;
        }


        /// <summary>
        /// True only from ShowSymbols to StopShowingSymbols, so the pause screen covers the game
        /// only while the symbols are on the TV.
        /// </summary>
        protected override bool shouldPauseScreenObscureGame
        {
            get { return isTVOn; }
        }
        //  Lifecycle
        protected override void Initialize(IList<PlayerProfile> currentPlayers)
        {
            // The base setup runs first, before any of this minigame's state is built.
            base.Initialize(currentPlayers);


            // Kept so PromptQuestion can find AI input sources by player index.
            this.playerProfiles = currentPlayers;

            // Gives the symbol set class its icon pool; this must happen before the round sets are
            // generated in the loop below.
            CountOnItSymbolSet.Initialize(possibleIcons);

            // Created before the generation loop because each TryCreate call receives it.
            currentStats = new CountCurrentSessionStats();

            //  Prepare symbol sets for the minigame before they're actually
            //  brought into the scene.
            for (int i = 0; i < numRounds_c; i++)
            {
                // Round i gets its own set, told how many rounds there are, how many questions to
                // choose and how many came before; for example, round 3 is told 3 questions to
                // choose with 9 already chosen.
                selectedSymbolSets.Add
                (
                    ChooseSymbolSetForRound
                    (
                        i,
                        numRounds_c,
                        numQuestionsPerRound_c,
                        numQuestionsPerRound_c * i
                    )
                );
            }

            //  Initialize score outputs

            for (int i = 0; i < currentPlayers.Count; i++)
            {
                // Each player's score starts at 0 and is shown through scoreOutputs[i];
                // scoreOutputs and playerPositions need at least as many entries as there are
                // players.
                scorer.CreateScoreFor
                (
                    i,
                    0,
                    scoreOutputs[i]
                );

                // Colors each score text with the player's lighter primary color.
                scoreOutputs[i].GetComponent<Text>().color
                    = currentPlayers[i].GetPrimaryColorLighter();

                // The player object is created as a child of that player's position transform.
                GameObject playerObj = ResourceLoader.Instantiate
                (
                    "Minigame/CountOnIt/PlayerObject",
                    true,
                    playerPositions[i]
                );

                CountOnItPlayer player = playerObj.GetComponentOrThrow
                        <CountOnItPlayer>();

                var addComp = player.gameObject.
                    GetComponentInChildrenOrThrow
                        <AddGameObjectForPlayerIndex>();

                // The component is given the profile first; the Animator passed to the player
                // below is then looked up among this component's children.
                addComp.Initialize(currentPlayers[i]);

                // The player reports choices through OnPlayerSelection, which receives the chosen
                // card index and the player index.
                player.Initialize
                (
                    currentPlayers[i],
                    addComp.gameObject.GetComponentInChildrenOrThrow
                        <Animator>(),
                    new VInts(OnPlayerSelection)
                );

                // Added in loop order, which keeps the player index aligned with the profile
                // index.
                players.Add(player);
            }

            //  Initialize other things

            //  Timer for symbol display
            timerOutputText.text = string.Empty;

            //  Coroutines
            DoIntro();

            // Used in DetermineRankings to record the final scores.
            autolog = new minigame.common.AutoLog("Down for the Count");
        }

        /// <summary>
        /// Creates one container per round, then retries TryCreate inside that same container until
        /// it returns a set. The budget counts down before each test, so 20 gives 19 attempts: the
        /// loop runs for budget 19 through 1 and stops when it reaches 0. If every attempt fails, a
        /// TimeoutException is thrown out of Initialize.
        /// </summary>
        private CountOnItSymbolSet ChooseSymbolSetForRound
        (
            int roundNumberIndex,
            int numRounds,
            int numQuestionsToSelect,
            int numQuestionsSelectedSoFar
        )
        {
            int budget = 20;

            CountOnItSymbolSet set;

            GameObject roundContainer
                = new GameObject("Container_Round" + roundNumberIndex);

            roundContainer.transform.SetParent
                (symbolContainer, false);

            
            while (--budget > 0)
            {
                if
                (
                    CountOnItSymbolSet.TryCreate
                    (
                        roundContainer.transform,
                        roundNumberIndex,
                        numRounds,
                        numQuestionsToSelect,
                        numQuestionsSelectedSoFar,
                        currentStats,
                        out set
                    )
                )
                {
                    return set;
                }
            }

            throw new System.TimeoutException("Couldn't generate a symbol set!");
        }


        /// <summary>
        /// Replaces each non-human profile's input with a CountOnItAI of the same type, given 12
        /// minus the questions done so far; when this runs before any question, that value is 12.
        /// </summary>
        protected override void SetInputSourcesOnSceneEnter
        (
            IEnumerable<PlayerProfile> playerProfiles
        )
        {
            foreach (PlayerProfile profile in playerProfiles)
            {
                if (profile.inputSourceType != PlayerProfile.PlayerType.Human)
                {
                    profile.SetInputSource
                    (
                        new CountOnItAI(profile.inputSourceType, 12 - currentQuestionIndex),
                        profile.inputSourceType
                    );
                }
            }
        }

        /// <summary>
        /// After the base update, any updated player whose input is now a CountOnItAI is given the
        /// current question's inputs and correct slot, so it can answer a question that is already
        /// on screen.
        /// </summary>
        protected override void ChangeAIInputSourcesMidGame
        (
            params PlayerProfile[] updatedPlayers
        )
        {
            base.ChangeAIInputSourcesMidGame(updatedPlayers);

            for (int i = 0; i < updatedPlayers.Length; i++)
            {
                // inputsForCurrentRound is only reassigned in PromptQuestion and never emptied
                // afterwards, so this check only skips before the first question has been
                // prompted.
                if
                (
                    updatedPlayers[i].inputSource is CountOnItAI
                    && inputsForCurrentRound.Count > 0
                )
                    (updatedPlayers[i].inputSource as CountOnItAI)
                        .OnSelectionAvailable
                        (
                            inputsForCurrentRound,
                            correctAnswerIndex,
                            currentQuestionIndex
                        );
            }
        }

        /// <summary>
        /// Loads the language-specific title, then runs these steps in order: wait 0.5s and start
        /// the intro sound and animation, wait 1.7s, move the camera to neutral over 1.2s, then
        /// wait 0.3s and show the instructions.
        /// </summary>
        protected override void DoIntro()
        {
            introTitleImage.texture = ResourceLoader.Get<Texture>
                ("Minigame/CountOnIt/BG/consoleTitleLess_"
                + TextByLanguage.CurrentLanguage, false);


            this.StartCoroutineSequence
            (
                Coroutines.DoIn
                (
                    0.5f,
                    new Void
                    (
                        () =>
                        {
                            sfxIntro.Play(0.0f);
                            introAnimator.SetFloat("speed", 1f);
                        }
                    )
                ),

                Coroutines.DoIn(1.7f),

                Coroutines.LerpPosition
                (
                    mainCamera.transform,
                    cameraNeutralPosition.position,
                    false,
                    1.2f
                ),

                Coroutines.DoIn
                (
                    0.3f,
                    new Void
                    (
                        () =>
                        {
                            // When the instructions close, their callback creates a
                            // ReadyGoDisplayer, which is given StartMinigame as its callback.
                            ShowInstructions
                            (
                                "CountOnIt",
                                "CountOnIt_name",
                                MinigameInstructionDisplayer
                                    .GifDisplayType.Single,
                                false,
                                "CountOnIt_instructions1",
                                "CountOnIt_instructions2",
                                new Void
                                (
                                    () => new ReadyGoDisplayer
                                    (
                                        StartMinigame,
                                        mainCanvas.GetComponent
                                            <RectTransform>(),
                                        "Get ready...",
                                        30,
                                        "Get ready...",
                                        30,
                                        false
                                    )
                                ),
                                true,
                                false
                            );
                        }
                    )
                )
            );
        }

        /// <summary>
        /// Starts the first round right away, then starts the players and music and hides the intro
        /// elements.
        /// </summary>
        protected override void StartMinigame()
        {
            base.StartMinigame();

            RunNextRound();


            for (int i = 0; i < players.Count; i++)
            {
                players[i].OnGameStart();
            }

            musicPlayer_main.Play(0);
            musicPlayer_chip.Play(0);
            // The chip track starts silent, so only the main track is heard until the first
            // crossfade.
            musicPlayer_chip.SetParameter("Volume", 0);

            for (int i = 0; i < introElements.Length; i++)
            {
                introElements[i].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Ends the minigame once every round is done; otherwise it shows the get-ready text and
        /// runs these steps in order: move the camera to the target over 1.5s, crossfade to the
        /// chip track over 0.3s, then show the symbols 0.5s later.
        /// </summary>
        private void RunNextRound()
        {
            if (currentSymbolSetIndex >= numRounds_c)
            {
                FinishMinigame();
                return;
            }

            fakeGameText.enabled = true;
            fakeGameText.text = "CountOnIt_GetReady";

            this.StartCoroutineSequence
            (
                Coroutines.LerpPosition
                (
                    mainCamera.transform,
                    cameraTargetPosition.position,
                    true,
                    1.5f
                ),
                //  Flipping between the 2 music tracks
                Coroutines.LerpArbitrary
                (
                    new VoidT<float>
                    (
                        (float f) =>
                        {
                            musicPlayer_chip.SetParameter("Volume", f);
                            musicPlayer_main.SetParameter("Volume", 1f - f);
                        }
                    ),
                    0.0f,
                    1.0f,
                    true,
                    0.3f,
                    CoroutineLerps.Linear
                ),
                Coroutines.DoIn
                (
                    0.5f,
                    new Void(ShowSymbols)
                )
            );
        }

        /// <summary>
        /// Turns on the TV and the current set's symbols, then starts the countdown, which calls
        /// StopShowingSymbols when it finishes. The background is reset to its origin and turned by
        /// a random multiple of 90 degrees added to its current rotation. It is given one of three
        /// materials chosen at random and recolored with three random dark colors, each channel
        /// between 0 and 0.3.
        /// </summary>
        private void ShowSymbols()
        {
            //  Show BG

            fakeGameText.enabled = false;

            tvContents.localScale = Vector3.one;

            isTVOn = true;

            CurrentSymbolSet.SetSymbolVisibility(true);

            //  Start Timer
            float shownDuration
                = CurrentSymbolSet.symbolDisplayDuration + 1;

            //  Do it manually, because the default version would just show
            //  0 for like the first half second due to the initial delay.
            timerOutputText.enabled = true;
            // The countdown runs one second longer than the set's display duration; for example, a
            // duration of 5 gives a 6-second timer.
            TimerDisplay.AddTo
            (
                timerOutputText,
                shownDuration,
                true,
                TimerDisplay.NoDecimal_TwoDigits_Floor,
                StopShowingSymbols,
                false
            );

            symbolBGObject.transform.localPosition = Vector3.zero;
            symbolBGObject.transform.localRotation = (Quaternion.AngleAxis
            (
                Random.Range(0, 4) * 90f,
                Vector3.forward
            ) * symbolBGObject.transform.localRotation
            );

            // The background drifts only when the symbols themselves are still; each velocity
            // component is a random whole multiple of 0.25.
            if (!CurrentSymbolSet.AreSymbolsMoving)
            {
                symbolBGObject.velocity = new Vector3
                (
                    Random.Range(-1, 2) * 0.25f,
                    Random.Range(-1, 2) * 0.25f,
                    0f
                );
            }
            else
            {
                symbolBGObject.velocity = Vector3.zero;
            }

            int backgroundIndex = Random.Range(0, 3);

            // An index of 0 picks the square material, 1 picks the five-tile material, and any
            // other value picks the loose material.
            symbolBGObject.GetComponent<Renderer>().material
                = ResourceLoader.Get<Material>
                (
                    "Minigame/CountOnIt/Colors/"
                    + (
                        backgroundIndex == 0
                        ? "BGSquareMat"
                            : backgroundIndex == 1
                            ? "BG5TileMat"
                            : "BGLooseMat"
                    ),
                    true
                );

            symbolBGObject.GetComponent<Renderer>().RecolorMainTexture
            (

                new Color
                (
                    Random.Range(0f, 0.3f),
                    Random.Range(0f, 0.3f),
                    Random.Range(0f, 0.3f)
                ),
                new Color
                (
                    Random.Range(0f, 0.3f),
                    Random.Range(0f, 0.3f),
                    Random.Range(0f, 0.3f)
                ),
                new Color
                (
                    Random.Range(0f, 0.3f),
                    Random.Range(0f, 0.3f),
                    Random.Range(0f, 0.3f)
                ),
                true,
                true
            );
        }
        /// <summary>
        /// Shows the times-up text, hides the TV and stops the background. After 0.8s it starts
        /// three things at once: the text hides 0.5s later, the music fades back to the main track
        /// over 0.3s, and the camera returns to neutral over 1.5s. AnimateInQuestionMenu runs when
        /// the camera arrives.
        /// </summary>
        private void StopShowingSymbols()
        {
            fakeGameText.enabled = true;
            fakeGameText.text = "CountOnIt_TimesUp";

            tvContents.localScale = Vector3.zero;

            isTVOn = false;

            timerOutputText.enabled = false;

            symbolBGObject.velocity = Vector3.zero;

            StartCoroutine
            (
                Coroutines.DoIn
                (
                    0.8f,
                    new Void
                    (
                        () =>
                        {
                            StartCoroutine
                            (
                                Coroutines.DoIn
                                (
                                    0.5f,
                                    new Void
                                    (() => fakeGameText.enabled = false)
                                )
                            );

                            StartCoroutine
                            (
                                Coroutines.LerpArbitrary
                                (
                                    new VoidT<float>
                                    (
                                        (float f) =>
                                        {
                                            musicPlayer_chip.SetParameter("Volume", f);
                                            musicPlayer_main.SetParameter("Volume", 1f - f);
                                        }
                                    ),
                                    1.0f,
                                    0.0f,
                                    true,
                                    0.3f,
                                    CoroutineLerps.Linear
                                )
                            );

                            StartCoroutine
                            (
                                Coroutines.LerpPosition
                                (
                                    mainCamera.transform,
                                    cameraNeutralPosition.position,
                                    true,
                                    1.5f,
                                    false,
                                    CoroutineLerps.SmoothStep,
                                    new Void(AnimateInQuestionMenu)
                                )
                            );
                        }
                    )
                )
            );
        }

        /// <summary>
        /// Activates the menu and plays its animation forward from time 0 on layer 0, starts the
        /// static sound, and prompts the first question 0.6s later.
        /// </summary>
        private void AnimateInQuestionMenu()
        {
            questionMenuContainer.gameObject.SetActive(true);
            {
                var fx = questionMenuContainer.GetComponent<Animator>();
                fx.SetFloat("speed", 1f);
                fx.Play(0, 0 , 0);

                questionMenuStaticSFX.Play(0.3f);

                StartCoroutine
                (
                    Coroutines.DoIn
                    (
                        0.6f,
                        new Void(PromptNextQuestion)
                    )
                );
                
            }
        }
        /// <summary>
        /// Plays the menu animation backward instead of deactivating the menu, fades out the static
        /// sound, and starts the next round 0.3s later.
        /// </summary>
        private void AnimateOutQuestionMenu()
        {
            {
                var fx = questionMenuContainer.GetComponent<Animator>();
                fx.SetFloat("speed", -1f);

                questionMenuStaticSFX.Stop(false, 0.3f);

                StartCoroutine
                (
                    Coroutines.DoIn
                    (
                        0.3f,
                        new Void(RunNextRound)
                    )
                );
            }
        }

        /// <summary>
        /// Asks the current set's next question if it has one left. Otherwise it hides that set's
        /// symbols and advances the round index before animating the menu out, so RunNextRound sees
        /// the new round.
        /// </summary>
        private void PromptNextQuestion()
        {

            pauseHandler.SuspendPause(false);

            if (!CurrentSymbolSet.HasGivenLastQuestion)
            {
                PromptQuestion(CurrentSymbolSet.relatedQuestions.Dequeue());
            }
            else
            {

                CurrentSymbolSet.SetSymbolVisibility(false);

                currentSymbolSetIndex++;

                AnimateOutQuestionMenu();
            }
        }

        /// <summary>
        /// Builds one card per answer, taking icon answers when that list is present and numeric
        /// answers otherwise. The first answer in the list is the correct one, and its card is
        /// tracked through the shuffle. It then binds inputs to cards, resets every player's
        /// selection, and feeds the AI inputs.
        /// </summary>
        private void PromptQuestion(CountOnItQuestion currentQuestion)
        {

            questionMenuContainer.GetComponentInChildren<Text>().text
                = currentQuestion.displayedText;

            questionMenuStatic.gameObject.SetActive(false);

            questionMenuStaticSFX.Stop(true, 0.4f);

            questionMenuBloopSFX.Play(0);


            answerCards.Clear();
            answerCards = new List<CountOnItAnswerCard>();

            CountOnItAnswerCard correctAnswerCard = null;

            // The icon list takes priority; the numeric list is used only when the icon list is
            // null.
            int numAnswers =
                (
                    currentQuestion.answersIcon != null
                    ? currentQuestion.answersIcon.Count
                        : currentQuestion.answersNumeric.Count
                );

            for (int i = 0; i < numAnswers; i++)
            {
                GameObject andCard = ResourceLoader.Instantiate
                (
                    "Minigame/CountOnIt/AnswerCard",
                    true
                );

                CountOnItAnswerCard answerCard = andCard.
                    GetComponentOrThrow<CountOnItAnswerCard>();

                if (currentQuestion.answersIcon != null)
                {
                    answerCard.IconOutput.enabled = true;

                    answerCard.IconOutput.texture
                        = currentQuestion.answersIcon[i];
                }
                else
                {
                    answerCard.TextOutput.enabled = true;

                    answerCard.TextOutput.text
                        = currentQuestion.answersNumeric[i].ToString();
                }

                answerCards.Add(answerCard);

                // The card built from answer 0 is remembered so its position can be found after
                // shuffling.
                if (i == 0)
                {
                    correctAnswerCard = answerCard;
                }
            }

            answerCards.Shuffle();

            // Finds where the correct card ended up after the shuffle; this value is used both as
            // the card index and as the input slot.
            correctAnswerIndex = answerCards.IndexOf(correctAnswerCard);

            inputsForCurrentRound.Clear();

            inputsForCurrentRound = new List<string>()
            {
                //  Always allow these.
                "DIRECTIONLEFT",
                "DIRECTIONRIGHT",
            };

            //  Based on how many choices there are, unlock more possible
            //  alternative keys.
            if (numAnswers >= 3)
            {
                // The insert positions build the layouts in order: [LEFT,RIGHT], then
                // [LEFT,A,RIGHT], then [LEFT,A,B,RIGHT], then [LEFT,UP,A,B,RIGHT], and with six
                // answers [LEFT,UP,A,B,DOWN,RIGHT].
                inputsForCurrentRound.Insert(1, "ABUTTON");
            }
            if (numAnswers >= 4)
            {
                inputsForCurrentRound.Insert(2, "BBUTTON");
            }
            if (numAnswers >= 5)
            {
                inputsForCurrentRound.Insert(1, "DIRECTIONUP");
            }
            if (numAnswers >= 6)
            {
                inputsForCurrentRound.Insert(4, "DIRECTIONDOWN");
            }

            // Card i gets the icon of input i and is parented into the grid in this order, which
            // is what ties each on-screen card to its input.
            for (int i = 0; i < inputsForCurrentRound.Count; i++)
            {
                answerCards[i].InputOutput.texture
                    = ResourceLoader.Get<Texture>
                    (
                        "INPUTCONFIG_PALL_" + inputsForCurrentRound[i],
                        true
                    );

                answerCards[i].InputOutput.SetNativeSize();

                answerCards[i].transform.SetParent
                (
                    answerCardContainer.transform,
                    false
                );
            }

            playerSelections.Clear();

            // Each player is given the selection range 0 to numAnswers-1 and the slots of the
            // extra inputs; IndexOf returns -1 for inputs not in use, so with three answers A is
            // slot 1 and the others are -1.
            for (int i = 0; i < players.Count; i++)
            {
                //  Setup selections for human players.

                players[i].PrepareForInput
                (
                    CurrentSymbolSet.HasGivenOnlyFirstQuestion,
                    0,
                    numAnswers - 1,
                    inputsForCurrentRound.IndexOf("DIRECTIONUP"),
                    inputsForCurrentRound.IndexOf("DIRECTIONDOWN"),
                    inputsForCurrentRound.IndexOf("ABUTTON"),
                    inputsForCurrentRound.IndexOf("BBUTTON")
                );

                // A stored -1 means the player has not chosen yet for this question.
                playerSelections.Add(-1);

                //  Setup selection for AI.

                if (playerProfiles[i].inputSource is CountOnItAI)
                    (playerProfiles[i].inputSource as CountOnItAI)
                        .OnSelectionAvailable
                        (
                            inputsForCurrentRound,
                            correctAnswerIndex,
                            this.currentQuestionIndex
                        );
            }


            // Sets one bit per player; for example, 3 players gives 2^3 - 1 = 7, which is binary
            // 111.
            playersNotResponded = (int)Mathf.Pow(2, players.Count) - 1
                //  Unelect everyone.
            ;

            pauseHandler.SuspendPause(false);

            // Marks when the question appeared; the time until the last answer is reported in
            // EndQuestion.
            answerPromptTime = gameLifetime;

            // Removes the countdown left over from ShowSymbols and clears its text.
            Destroy(timerOutputText.GetComponent<TimerDisplay>());
            timerOutputText.text = string.Empty;
        }

        /// <summary>
        /// Stores the player's choice and clears that player's bit. For example, with a mask of 7,
        /// player 1 answering gives 7 &amp; ~2 = 5. When the mask reaches 0, the answer time is
        /// recorded and EndQuestion runs 0.7s later.
        /// </summary>
        private void OnPlayerSelection(int selection, int playerIndex)
        {
            playerSelections[playerIndex] = selection;

            playersNotResponded = playersNotResponded &
                ~(int)Mathf.Pow(2, playerIndex);

            if (playersNotResponded == 0)
            {
                answersReceivedTime = gameLifetime;

                StartCoroutine
                (
                    Coroutines.DoIn
                    (
                        0.7f,
                        new Void(EndQuestion)
                    )
                );
            }
        }

        /// <summary>
        /// Reveals each player's chosen card and whether it was correct, and adds one point for
        /// each correct answer. The third argument to RevealSelection is true only when this set
        /// has no questions left and another round still follows. It then sends the time taken to
        /// answer, formatted with one decimal place, so 2.34 seconds is sent as "2.3".
        /// </summary>
        private void EndQuestion()
        {
            for (int i = 0; i < players.Count; i++)
            {
                players[i].RevealSelection
                (
                    answerCards[playerSelections[i]],

                    playerSelections[i] == correctAnswerIndex,

                    CurrentSymbolSet.relatedQuestions.Count <= 0
                        && currentSymbolSetIndex + 1 < numRounds_c
) ;

                if (playerSelections[i] == correctAnswerIndex)
                {
                    scorer.GetScore(i).Value++;
                }
            }

            StartCoroutine(DisplayAnswerThenAdvance());

            Game.Instance.Messenger.SendMessage
                ("CountOnItQuestionTime: "
                    + (answersReceivedTime - answerPromptTime).
                        ToString("###0.0"));
        }

        /// <summary>
        /// Shrinks every card except the correct one to zero over 0.4s and keeps the result on
        /// screen for 4s. It then counts the question as done, destroys all cards, shows the static
        /// with its sound restarted, and after 0.6s moves on to the next question.
        /// </summary>
        private IEnumerator DisplayAnswerThenAdvance()
        {
            foreach (Transform child in answerCardContainer.transform)
            {
                if (child != answerCards[correctAnswerIndex].transform)
                {
                    StartCoroutine
                    (
                        Coroutines.LerpScale
                        (
                            child.transform,
                            Vector3.zero,
                            0.4f,
                            CoroutineLerps.Quadratic
                        )
                    );
                }
            }

            yield return new WaitForSeconds(4.0f);

            currentQuestionIndex++;

            foreach (Transform child in answerCardContainer.transform)
            {
                Destroy(child.gameObject);
            }

            questionMenuStatic.gameObject.SetActive(true);

            questionMenuStaticSFX.SetPlaybackPosition(0f);
            questionMenuStaticSFX.Play(0);

            yield return new WaitForSeconds(0.6f);

            PromptNextQuestion();
        }

        /// <summary>
        /// Reveals every score output, tells each player the game has ended, and fades out both
        /// music tracks over 0.4s.
        /// </summary>
        protected override void AlertPlayersOfMinigameEnd()
        {
            for (int i = 0; i < scoreOutputs.Count; i++)
            {
                scoreOutputs[i].gameObject.SetActive(true);
            }

            for (int i = 0; i < players.Count; i++)
            {
                players[i].OnGameEnd();
            }

            //  Audio
            musicPlayer_main.Stop(false, 0.4f);
            musicPlayer_chip.Stop(false, 0.4f);
        }

        /// <summary>
        /// Declares winners from the scorer's rankings and logs the final scores.
        /// </summary>
        protected override void DetermineRankings()
        {
            DeclareWinners(scorer.GetRankings());

            autolog.LogScorerScores(scorer);
        }

        /// <summary>
        /// The index here is a player index, matching the order of the players list.
        /// </summary>
        protected override void OnPlayerWin(int playerIndex)
        {
            players[playerIndex].OnGameWin(true);
        }

        protected override void OnPlayerLose(int playerIndex)
        {
            players[playerIndex].OnGameLose();
        }
    }
}
