/*
 * Runs a five-round timing minigame. Each round sets a target number of seconds, players watch a
 * timer that fades out, and each player presses once to smack when they think the target has
 * passed. Initialize spawns and places one player object per profile and wires each one to
 * OnInputGiven. It then runs the intro, which ends with the instructions display; that display's
 * callback is StartMinigame. AdvanceRound picks the target and, after a ready-go prompt,
 * StartCounting enables input while OnUpdate adds up elapsed time. OnInputGiven clears each
 * player's bit in a shared mask; once the mask is empty, the results panel scores the round and
 * calls AdvanceRound again until the rounds run out.
 */
using minigame.common;
using player;
using shared;
using shared.initialize;
using shared.move;
using System;
using System.Collections;
using System.Collections.Generic;
using time;
using ui;
using UnityEngine;
using UnityEngine.UI;

using cam = UnityEngine.Camera;

namespace minigame.Lumbersmack
{
    public class LumbersmackAltController : MinigameController
    {
        /// <summary>
        /// Holds one score box per player, created in Initialize keyed by player index and read
        /// back for rankings at the end.
        /// </summary>
        private Scorer scorer = new Scorer();
        private List<LumbersmackAltPlayer> players = new List<LumbersmackAltPlayer>();
        /// <summary>
        /// Counts the rounds started so far.
        /// </summary>
        private int roundNum;
        private const int numRounds_c = 5;
        /// <summary>
        /// Target for the current round; -1 marks that no round has set it yet. After that, each
        /// round adds to the previous target, so targets only grow.
        /// </summary>
        private float currRoundTarget = -1; // Seconds
        private float currRoundTime = -1; // Seconds
        private const float timerFadeAtTime_c = 2;
        /// <summary>
        /// True only from StartCounting until the last player's input; it gates both the timer in
        /// OnUpdate and the value AI players read.
        /// </summary>
        private bool isCounting;
        /// <summary>
        /// Each player's elapsed time at their smack, indexed by player index and overwritten each
        /// round.
        /// </summary>
        private List<float> playerInputTimes = new List<float>();

        #region Serialized
        [SerializeField] private List<BoxedValueDisplayer_Double> scoreDisplayers;
        [SerializeField] private Text roundDisplay;
        [SerializeField] private Text timerDisplay;
        [SerializeField] private CanvasGroup timerDisplayCanvasGroup;
        [SerializeField] private Vector3 distanceBetweenPlayers;
        /// <summary>
        /// Bitmask with one bit per player who still has to smack this round; player i owns bit
        /// 2^i.
        /// </summary>
        private short playerInputsRemaining;
        [SerializeField, Tooltip("Specify so that it can stop after the blur out, so that it doesn't completely scroll while waiting for input on a freeplay menu.")] private ApplyVelocityOnStart skyboxMovement;
        [SerializeField, Tooltip("Container for the end-of-round display, showing score results for that log.")] private LumbersmackAltResults roundEndContainer;
        [SerializeField] private MovementComponentBase introLog;
        [SerializeField] private audio.AudioPlayer sfxIntroCameraOut;
        [SerializeField] private cam introCamera;
        [SerializeField] private GameObject introContainer;
        #endregion

        #region Overrides
        protected override void Initialize(IList<PlayerProfile> currentPlayers)
        {
            base.Initialize(currentPlayers);
            for (int i = 0; i < currentPlayers.Count; ++i)
            {
                GameObject newPlayer = ResourceLoader.Instantiate("Minigame/Lumbersmack_alt/Player", false, this.transform);
                newPlayer.GetComponentInChildren<IInitializeWithPlayerProfile>().Initialize(currentPlayers[i]);
                core.Box<double> score = scorer.CreateScoreFor(currentPlayers[i].PlayerIndex, 0d, scoreDisplayers[i]);
                scoreDisplayers[i].SetDisplayedObject(score);
                playerInputTimes.Add(0);
                LumbersmackAltPlayer playerOutput = newPlayer.GetComponent<LumbersmackAltPlayer>();
                playerOutput.Initialize(currentPlayers[i], newPlayer.GetComponentInChildrenOrThrow<Animator>(), OnInputGiven);
                // Centres the players vertically around the spawn point: with 4 players and a y
                // spacing of 2, the y offsets are 3, 1, -1 and -3, while x and z step by the
                // spacing per player.
                newPlayer.transform.position = newPlayer.transform.position.AddTo(distanceBetweenPlayers.x * i, (distanceBetweenPlayers.y * (currentPlayers.Count - 1)) / 2 - distanceBetweenPlayers.y * i, distanceBetweenPlayers.z * i);
                players.Add(playerOutput);
            }
            // Gathered after the loop, so components on the freshly spawned players are included.
            IInitializeMyself[] tInitializers = GetComponentsInChildren<IInitializeMyself>();
            foreach (IInitializeMyself currInit in tInitializers)
            {
                currInit.Initialize();
            }
            DoIntro();

            autolog = new minigame.common.AutoLog("LumbersmackAlt");
        }
        protected override void SetInputSourcesOnSceneEnter(IEnumerable<PlayerProfile> currentPlayers)
        {
            foreach (PlayerProfile player in currentPlayers)
            {
                if (player.inputSourceType != PlayerProfile.PlayerType.Human)
                {
                    // While counting, AI players see the signed gap between elapsed time and
                    // target: negative before the target, positive after. Otherwise they see NaN.
                    var initialState = new AISmackAtTarget(() => isCounting ? currRoundTime - currRoundTarget : float.NaN, player.inputSourceType);
                    var inputSourceStateMachine = new input.ai.StateMachine(initialState, player, player.inputSourceType);
                    player.SetInputSource(inputSourceStateMachine, player.inputSourceType);
                    minigameStateWanters.Add(inputSourceStateMachine);
                }
            }
        }

        protected override void DoIntro()
        {
            StartCoroutine(ShowTheIntro());
        }
        private IEnumerator ShowTheIntro()
        {
            // Hides the score displays, the timer and the round text for the intro.
            ShouldEnableUiThings(false, false);
            yield return new WaitForSeconds(1.5f);
            introLog.EnableMovement();
            // Captures the current scale so it can be restored after the slow-motion smack at .01.
            float originalTimeScale = time.Time.timeScale;
            yield return StartCoroutine(
                Coroutines.LerpArbitrary(
                    t => time.Time.timeScale = t,
                    originalTimeScale,
                    .01f,
                    true,
                    .03f,
                    CoroutineLerps.Linear
                )
            );
            players[0].ForceIntroSmack();
            // Waits in real time rather than scaled time while the game is slowed.
            yield return new WaitForSecondsRealtime(1.2f);
            time.Time.timeScale = originalTimeScale;
            yield return StartCoroutine(
                Coroutines.LerpArbitrary(
                    t => time.Time.timeScale = t,
                    .01f,
                    originalTimeScale,
                    true,
                    .03f,
                    CoroutineLerps.Linear
                )
            );
            yield return new WaitForSeconds(1);
            sfxIntroCameraOut.Play();
            // Shrinks the intro camera's viewport to a zero-size rect at the screen centre over
            // 1.5 seconds.
            yield return Coroutines.LerpArbitrary(
                r => introCamera.rect = r,
                introCamera.rect,
                new Rect(.5f, .5f, 0, 0),
                false,
                1.5f,
                CoroutineLerps.Linear);
            yield return new WaitForSeconds(.5f);
            introContainer.SetActive(false);
            // StartMinigame is passed as the callback, so rounds begin only when the instructions
            // display calls back.
            ShowInstructions("Lumbersmack_alt", "Lumbersmack_alt_name", MinigameInstructionDisplayer.GifDisplayType.Single, false, "Lumbersmack_alt_instructions", null, this.StartMinigame);
        }
        protected override void StartMinigame()
        {
            base.StartMinigame();
            ShouldEnableUiThings(true, false);
            AdvanceRound();
        }

        private void AdvanceRound()
        {
            // The check uses the count before the increment, so rounds 1 to 5 are played and the
            // call after round 5 finishes the game.
            if (roundNum++ >= numRounds_c)
            {
                FinishMinigame();
                return;
            }
            if (currRoundTarget < 0)
            {
                // First round: half a random integer plus 2. For example, a roll of 5 gives 2.5 +
                // 2 = 4.5 seconds.
                currRoundTarget = (core.Random.Range(4, 9) / 2.0f) + 2;
            } else
            {
                // Later rounds extend the previous target. For example, a target of 4.5 and a roll
                // of 4 give 6.5.
                currRoundTarget += core.Random.Range(3, 7) / 2.0f;

            }
            roundDisplay.text = string.Format("<size=26>RoundFull {0}/{1}</size>\nLumbersmack_altSmackText0 {2} Lumbersmack_altSmackText1", roundNum, numRounds_c, currRoundTarget.ToString("00.00"));
            // Sets one bit per player: 3 players give 2^3 - 1 = 7, binary 111.
            playerInputsRemaining = (short)(Mathf.Pow(2,players.Count) - 1);
            // After 1.5 seconds, shows a ready-go prompt that is handed StartCounting to call.
            StartCoroutine(Coroutines.DoIn(1.5f, () => {
                new ReadyGoDisplayer(StartCounting, mainCanvas.GetComponent<RectTransform>(), "Get ready...", 30, "Get ready...", 30);
                if (readyGoAudioPlayer != null)
                {
                    readyGoAudioPlayer.Play();
                }
            }));
        }
        private void StartCounting()
        {
            for (int i = 0; i < players.Count; ++i)
            {
                players[i].OnRoundStart();
            }
            isCounting = true;
            currRoundTime = 0;
            timerDisplay.text = "00.00";
            timerDisplayCanvasGroup.alpha = 1;
            // The timer stays visible for 2 seconds and then fades out over 1 second, so players
            // judge the rest of the time without it.
            this.StartCoroutineSequence(
                Coroutines.DoIn(timerFadeAtTime_c, null),
                Coroutines.LerpCanvasAlpha(timerDisplayCanvasGroup, 0, true, 1, null));
        }
        private void OnInputGiven(int playerIndex)
        {
            // A cleared bit means this player already smacked this round, so repeat inputs are
            // ignored.
            bool wasCompleted = ((playerInputsRemaining & (int)Mathf.Pow(2, playerIndex)) == 0);
            if (wasCompleted)
            {
                return;
            }
            // Clears this player's bit; for example, mask 7 with player 1 becomes 7 & ~2 = 5.
            playerInputsRemaining = (short)(playerInputsRemaining & ~((int)Mathf.Pow(2, playerIndex)));
            playerInputTimes[playerIndex] = currRoundTime;
            if (playerInputsRemaining == 0)
            {
                // All players are done
                isCounting = false;
                // AdvanceRound is the completion callback, so the next round starts only after the
                // results panel has faded out.
                roundEndContainer.ScoreAndDisplayPlayerTimes(scorer, currRoundTarget, playerInputTimes, AdvanceRound);
            }
        }
        private void ShouldEnableUiThings(bool shouldEnableTimerDisplay, bool shouldEnableScoreDisplays)
        {
            for (int i = 0; i < scoreDisplayers.Count; ++i)
            {
                scoreDisplayers[i].gameObject.SetActive(shouldEnableScoreDisplays);
            }
            timerDisplayCanvasGroup.alpha = shouldEnableTimerDisplay ? 1 : 0;
            roundDisplay.gameObject.SetActive(shouldEnableTimerDisplay);
        }

        protected override void OnUpdate(float dt)
        {
            base.OnUpdate(dt);
            // Adds frame time only while counting and shows it to two decimals; for example, 4.37
            // shows as 04.37.
            if (isCounting)
            {
                currRoundTime += dt;
                timerDisplay.text = currRoundTime.ToString("00.00");
            }
        }

        protected override void AlertPlayersOfMinigameEnd()
        {
            for (int i = 0; i < players.Count; ++i)
            {
                players[i].OnGameEnd();
            }
            // Hides the timer and round text and shows the score displays for the end screen.
            ShouldEnableUiThings(false, true);
        }
        protected override void DetermineRankings()
        {
            DeclareWinners(scorer.GetRankings());
            autolog.LogScorerScores(scorer);
        }
        protected override void OnPlayerWin(int playerIndex)
        {
            players[playerIndex].OnGameWin(true);
        }
        protected override void OnPlayerLose(int playerIndex)
        {
            players[playerIndex].OnGameLose();
        }
        protected override void OnVictorySequenceStart()
        {
            // After 2 seconds, makes the skybox rigidbody kinematic so physics no longer moves it.
            StartCoroutine(Coroutines.DoIn(2, () => skyboxMovement.GetComponent<Rigidbody>().isKinematic = true));
        }
        #endregion
    }
}
