/*
 * Runs the alternate Lootenanny minigame across four timed rounds. Initialize loads the ingredient
 * list from YAML and splits it into patties, one bun and the rest, then sets up scores, players
 * and a shuffled queue of spawner prefabs. It also plays an intro in which a state machine drives
 * the intro player toward a bun card. Each round instantiates a card spawner, shows Ready/Go, then
 * enables players and starts a 30 s timer. Players report through PlayerReportEndRound and
 * PlayerReportScoreBurger, which clear bits in playersStillActing. Once all bits clear, the round
 * is scored, and after all scores arrive the game either starts the next round or finishes.
 */
using shared;
using minigame;
using player;
using ui;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using static core.Callbacks;
using UnityEngine.UI;
using core;
using audio;
using input;
using input.ai;
using shared.move;

namespace minigame.Lootenanny
{
    public class LootenannyAltController : MinigameController
    {
        [SerializeField]
        private List<LootenannyAltPlayer> players;
        [SerializeField, Tooltip("Prefabs containing the LootenannyAltCardSpawns available.")]
        private string[] cardSpawnResources;
        private LootenannyAltCardSpawn currentSpawner;
        /// <summary>
        /// Shuffled queue of every spawner resource; a prefab is dequeued only when selectedSpawner
        /// is null.
        /// </summary>
        private Queue<string> cardSpawnQueue;
        /// <summary>
        /// Overrides the queue for one round and is then cleared. Initialize sets it to the first
        /// resource, so round 1 always uses that prefab; the queue also holds that prefab, so it
        /// can come up again later.
        /// </summary>
        private string selectedSpawner;
        private List<LootenannyAltData> ingredientsData_patties;
        private List<LootenannyAltData> ingredientsData_rest; // Everything but buns and patties
        private LootenannyAltData ingredientsData_bun;

        [SerializeField]
        private Text timerDisplay;
        [SerializeField]
        private RectTransform timerContainer;
        private TimerDisplay timer;
        private const int roundDuration_c = 30;
        [SerializeField, Tooltip("Score output, with all of the text.")]
        private Text roundDisplay;

        public const int numRounds_c = 4;
        private int currentRound;
        /// <summary>
        /// The setter also refreshes the round text, which is cleared once the round passes
        /// numRounds_c.
        /// </summary>
        private int CurrentRound
        {
            get { return currentRound; }
            set
            {
                currentRound = value;
                roundDisplay.text = currentRound <= numRounds_c ? string.Format("RoundFull {0}/{1}", currentRound, numRounds_c) : string.Empty;
            }
        }
        /// <summary>
        /// Bit i is set while player i has not yet reported in the current phase. With four players
        /// the full mask is 2^4 - 1 = 15 (binary 1111), and a byte leaves room for up to eight
        /// players.
        /// </summary>
        private byte playersStillActing; // Uses bits to save on memory
        /// <summary>
        /// -1 means no player has finished yet; the value is passed to every player's scoring
        /// sequence.
        /// </summary>
        private int firstPlayerToFinish;
        /// <summary>
        /// True only while ForceEndRound runs. If a player's EndRound reports back during it,
        /// PlayerReportEndRound then skips the first-finisher check and does not call EndRound a
        /// second time.
        /// </summary>
        private bool isRoundEndForced;
        /// <summary>
        /// True from EnablePlayersForRound until EndRound; it decides whether AI brains swapped in
        /// mid-game are told about the running round.
        /// </summary>
        private bool isInRound;

        private Scorer scorer;
        [SerializeField]
        private BoxedValueDisplayer_Double[] scoreDisplays;

        [SerializeField]
        private Transform introContainer;
        [SerializeField]
        private LootenannyAltPlayer introPlayer;
        [SerializeField]
        private Camera introCamera;
        [SerializeField]
        private LootenannyAltCard introTargetCard;
        [SerializeField]
        private AudioPlayer sfxIntroCameraOut;
        private InputInterposer introInput;
        #region Minigame interface
        protected override bool shouldPauseScreenObscureGame { get { return true; } }
        protected override void Initialize(IList<player.PlayerProfile> currentPlayers)
        {
            base.Initialize(currentPlayers);
            scorer = new Scorer();
            // Ingredient data loading
            var fullIngredientsData = YamlHandler.LoadYamlResource<List<LootenannyAltData>>("Minigame/Lootenanny_alt/Ingredients");
            // LINQ First throws if no entry has the "Bun" effect or none is named "Burger_Beef".
            // If the beef burger already has the "Patty" effect, it appears twice in the patty
            // list, which doubles its chance in random patty picks.
            ingredientsData_patties = fullIngredientsData.Where(id => id.EffectMethodName.Equals("Patty")).ToList();
            ingredientsData_rest = fullIngredientsData.Where(id => !id.EffectMethodName.Equals("Patty") && !id.EffectMethodName.Equals("Bun")).ToList();
            ingredientsData_bun = fullIngredientsData.Where(id => id.EffectMethodName.Equals("Bun")).First(); // There should only be one.
            ingredientsData_patties.Add(fullIngredientsData.Where(id => id.Name.Equals("Burger_Beef")).First()); // Extra beef patty

            // Player initializing
            for (int i = 0; i < currentPlayers.Count; i++)
            {
                // scoreDisplays and players are indexed by player number, so each needs at least
                // as many entries as currentPlayers.
                scorer.CreateScoreFor(i, 0, scoreDisplays[i]);
                players[i].Initialize(currentPlayers[i], PlayerReportEndRound, PlayerReportScoreBurger);
            }

            // Initialize spawners
            selectedSpawner = cardSpawnResources[0];
            cardSpawnQueue = cardSpawnResources.ShuffleToQueue();

            // Intro setup
            var introCards = new LootenannyAltCard[5];
            // Five hidden intro cards are made: the first is a patty and the other four come from
            // the rest list. They are handed to the intro player.
            for (int i = 0; i < 5; i++)
            {
                GameObject cardObject = ResourceLoader.Instantiate("Minigame/Lootenanny_alt/Card", true, introContainer);
                LootenannyAltCard card = cardObject.GetComponent<LootenannyAltCard>();
                LootenannyAltData data = 
                (
                    i == 0 ?
                    ingredientsData_patties[core.Random.Range(0, ingredientsData_patties.Count)] :
                    ingredientsData_rest[core.Random.Range(0, ingredientsData_rest.Count)]
                ).CloneWithValue();
                card.Initialize(data);
                introCards[i] = card;
                cardObject.SetActive(false);
            }
            // The intro player borrows player 0's profile, and its end-of-round report goes to
            // FinishIntro; it has no scoring callback.
            introPlayer.Initialize(players[0].playerProfile, FinishIntro, null);
            introPlayer.PrepForIntro(introCards);
            introTargetCard.Initialize(ingredientsData_bun.CloneWithValue());
            StartCoroutine(Coroutines.DoIn(0.01f, DoIntro)); // Need to wait for player to spawn in

            autolog = new minigame.common.AutoLog("Lootenanny alt");
        }
        protected override void SetInputSourcesOnSceneEnter(IEnumerable<PlayerProfile> playerProfiles)
        {
            foreach (var profile in playerProfiles)
            {
                if (profile.inputSourceType != PlayerProfile.PlayerType.Human)
                {
                    var player = players[profile.PlayerIndex];
                    var brain = new LootenannyAltAI();
                    brain.SetPlayer(profile, player);
                    profile.SetInputSource(brain, profile.inputSourceType);
                }
            }
        }
        protected override void ChangeAIInputSourcesMidGame(params PlayerProfile[] updatedPlayers)
        {
            SetInputSourcesOnSceneEnter(updatedPlayers);
            if (isInRound)
            {
                var cardsInSpawn = currentSpawner.GetComponentsInChildren<LootenannyAltCard>(false).ToList();
                for (int i = 0; i < updatedPlayers.Length; i++)
                {
                    // Mask test with a float power cast to int. For player index 2 the mask is 4,
                    // and if playersStillActing is 0101 (5), then 5 & 4 = 4, so that player counts
                    // as still acting.
                    var isPlayerActing = (playersStillActing & (int)Mathf.Pow(2, updatedPlayers[i].PlayerIndex)) > 0;
                    // Passing false to GetComponentsInChildren leaves out inactive cards, so the
                    // brain sees only cards that have not yet been selected, plus the cards this
                    // player already holds.
                    if (updatedPlayers[i].inputSource is LootenannyAltAI && isPlayerActing)
                    {
                        (updatedPlayers[i].inputSource as LootenannyAltAI).OnNewRound(cardsInSpawn, players[updatedPlayers[i].PlayerIndex].CurrentCards.ToArray());
                    }
                }
            }
        }
        protected override void DoIntro()
        {
            var pickupper = introPlayer.GetComponentInChildren<Pickupper>();
            var stateRelease = new RandomDelay(0.8f, 0.8f);
            var stateMove = new GoToPosAndDoThing(null, pickupper.transform, null, (Vector3?)introTargetCard.transform.position, 0.2f, null, 1f, Vector3.right, Vector3.up, null);
            var statePress = new PressButtonsOverTime(null, new PressButtonsOverTime.InputState(0.4f, true), new PressButtonsOverTime.InputState(0.2f));
            var stateDoNothing = new DoNothing();
            // The intro player's input is replaced by this scripted state machine wrapped in an
            // InputInterposer; OnIntroComplete disposes of the interposer.
            var stateMachine = new StateMachine(new State[] { stateDoNothing, statePress, stateMove, stateRelease }, introPlayer.playerProfile, introPlayer.playerProfile.inputSourceType);
            
            introInput = new InputInterposer(introPlayer.playerProfile, stateMachine);
            introPlayer.playerProfile.SetInputSource(introInput, introPlayer.playerProfile.inputSourceType);
            stateMachine.OnMinigameStart();
            introPlayer.OnIntroStart();
        }
        /// <summary>
        /// Called when the intro player reports its round end. After 0.6 s it plays the camera
        /// sound, then shrinks the intro camera's viewport to a zero-size rect at the screen centre
        /// over 1.5 s, then calls OnIntroComplete.
        /// </summary>
        private void FinishIntro(int unused)
        {
            this.StartCoroutineSequence(
                Coroutines.DoIn(0.6f, () => { sfxIntroCameraOut.Play(); }),
                Coroutines.LerpArbitrary<Rect>((Rect r) => { introCamera.rect = r; }, introCamera.rect, new Rect(0.5f, 0.5f, 0, 0), true, 1.5f, CoroutineLerps.Linear, OnIntroComplete)
            );
        }
        private void OnIntroComplete()
        {
            // Tears down the intro before the instructions appear; StartMinigame runs once the
            // instructions are dismissed.
            introInput.Dispose();
            introPlayer.DisableInput();
            introPlayer.gameObject.SetActive(false);
            introCamera.enabled = false;
            introContainer.gameObject.SetActive(false);
            StartCoroutine(Coroutines.DoIn(0.2f, () => {
                ShowInstructions("Lootenanny_alt", "Lootenanny_alt_name", MinigameInstructionDisplayer.GifDisplayType.Double, true,
                    "Lootenanny_alt_instructions1", "Lootenanny_alt_instructions2", StartMinigame, true, true);
            }));
        }
        protected override void StartMinigame()
        {
            // When the timer expires it calls ForceEndRound. It is stopped straight away and only
            // reset when players are enabled after Ready/Go.
            timer = TimerDisplay.AddTo(timerDisplay, roundDuration_c, true, TimerDisplay.NoDecimal_TwoDigits_Ceil, ForceEndRound);
            timer.Stop();
            StartRound(true);
        }
        private void StartRound(bool isFirstRound = false)
        {
            // currentRound starts at 0, so the first call makes it 1 and updates the display.
            CurrentRound++; // Advance round

            // Spawn card spawner
            if (selectedSpawner == null)
            {
                selectedSpawner = cardSpawnQueue.Dequeue();
            }
            currentSpawner = ResourceLoader.Instantiate(selectedSpawner).GetComponent<LootenannyAltCardSpawn>();
            selectedSpawner = null;
            currentSpawner.StartInitializing(ingredientsData_patties, ingredientsData_rest, ingredientsData_bun);
            // Marks every player as acting, e.g. 15 for four players.
            playersStillActing = (byte)(Mathf.Pow(2, players.Count) - 1);
            firstPlayerToFinish = -1;
            StartCoroutine(Coroutines.DoIn(0.2f, delegate ()
            {
                new ReadyGoDisplayer(() =>
                {
                    EnablePlayersForRound();
                    if (isFirstRound)
                    {
                        // The base start runs only after the first round's Ready/Go, not on later
                        // rounds.
                        base.StartMinigame();
                    }

                }, mainCanvas.GetComponent<RectTransform>(), "Ready...", roundDuration_c, "GO!", 42, false);
            }));
            if (readyGoAudioPlayer != null)
            {
                StartCoroutine(Coroutines.DoIn(0.2f, delegate ()
                {
                    readyGoAudioPlayer.PlayIfNotAlready(0f);
                }));
            }
        }
        private void EnablePlayersForRound()
        {
            currentSpawner.Activate();
            var cardsInSpawn = currentSpawner.GetComponentsInChildren<LootenannyAltCard>().ToList();
            for (int i = 0; i < players.Count; i++)
            {
                players[i].OnGameStart();
                if (players[i].playerProfile.inputSource is LootenannyAltAI)
                {
                    (players[i].playerProfile.inputSource as LootenannyAltAI).OnNewRound(cardsInSpawn, new LootenannyAltCard[]{ });
                }
            }
            timerContainer.gameObject.SetActive(true);
            timer.Reset();
            isInRound = true;
        }
        protected override void OnUpdate(float dt)
        {
            base.OnUpdate(dt);
            float timeBeforeRoundEnd = 3;
            // The timer counts down, so this holds true only on the frame the time left crosses
            // 3 seconds, and the AI is told once.
            if (timer != null && timer.TimeElapsed > timeBeforeRoundEnd && timer.TimeElapsed - dt < timeBeforeRoundEnd)
            {
                for (int i = 0; i < players.Count; i++)
                {
                    if (players[i].playerProfile.inputSource is LootenannyAltAI)
                    {
                        (players[i].playerProfile.inputSource as LootenannyAltAI).OnRoundAlmostOver();
                    }
                }
            }
        }
        /// <summary>
        /// Starts the scoring phase. Each player runs its scoring sequence with the first finisher,
        /// the mask is refilled, and the music's "Low" parameter is raised from 0 to 1 over 0.3 s.
        /// </summary>
        private void EndRound()
        {
            timerContainer.gameObject.SetActive(false);
            timer.Stop();

            for (int i = 0; i < players.Count; i++)
            {
                players[i].DoScoringSequence(firstPlayerToFinish);
                if (players[i].playerProfile.inputSource is LootenannyAltAI)
                {
                    (players[i].playerProfile.inputSource as LootenannyAltAI).OnEndRound();
                }
            }
            // Refilling the mask lets PlayerReportScoreBurger clear one bit per scored player and
            // detect when every score is in.
            playersStillActing = (byte)(Mathf.Pow(2, players.Count) - 1);
            StartCoroutine(Coroutines.LerpArbitrary<float>((float f) => { musicPlayer.SetParameter("Low", f); }, 0, 1, true, 0.3f, CoroutineLerps.Linear));
            isInRound = false;
        }
        /// <summary>
        /// Runs after all scores are in. Round 4 ends the game; earlier rounds hide the spawner,
        /// start the next round after 0.2 s and lower the music's "Low" parameter back to 0.
        /// </summary>
        private void AdvanceRound()
        {
            if (currentRound >= numRounds_c)
            {
                FinishMinigame();
            }
            else
            {
                currentSpawner.gameObject.SetActive(false);
                StartCoroutine(Coroutines.DoIn(0.2f, delegate() { StartRound(); }));
                StartCoroutine(Coroutines.LerpArbitrary<float>((float f) => { musicPlayer.SetParameter("Low", f); }, 1, 0, true, 0.3f, CoroutineLerps.Linear));
            }
        }
        /// <summary>
        /// Timer callback. It ends every player whose bit is still set, then calls EndRound itself.
        /// </summary>
        private void ForceEndRound()
        {
            isRoundEndForced = true;
            for (int i = 0; i < players.Count; i++)
            {
                if ((playersStillActing & (int)Mathf.Pow(2, i)) > 0)
                {
                    players[i].EndRound();
                }
            }
            EndRound();
            isRoundEndForced = false;
        }
        public void PlayerReportEndRound(int playerIndex)
        {
            // Clears this player's bit. For index 1 with a mask of 1111, the result is 1111 &
            // ~0010 = 1101.
            playersStillActing = (byte)(playersStillActing & ~(int)Mathf.Pow(2, playerIndex));
            if (!isRoundEndForced)
            {
                // The first player to report during a round that was not forced becomes the first
                // finisher; later reports never replace it.
                if (firstPlayerToFinish == -1)
                {
                    firstPlayerToFinish = playerIndex;
                }
                if (playersStillActing == 0)
                {
                    EndRound();
                }
            }
        }
        public void PlayerReportScoreBurger(int playerIndex, int score)
        {
            // Uses the same bits during the scoring phase. The score is added to this player's
            // total, and the last report moves the game on.
            playersStillActing = (byte)(playersStillActing & ~(int)Mathf.Pow(2, playerIndex));
            scorer.GetScore(playerIndex).Value += score;
            if (playersStillActing == 0)
            {
                AdvanceRound();
            }
        }
        protected override void AlertPlayersOfMinigameEnd()
        {
            for (int i = 0; i < players.Count; i++)
            {
                players[i].OnGameEnd();
            }
            musicPlayer.Stop(false, 0.4f);
        }
        #endregion
        #region End game interface
        protected override void DetermineRankings()
        {
            // Rankings come from the accumulated per-player scores.
            DeclareWinners(scorer.GetRankings());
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
            // Defers InsertSources through a zero-delay coroutine. InsertSources adds the
            // "Sources" prefab under the first canvas found beneath the post-game menu, so a
            // Post_MenuController must exist by then.
            StartCoroutine(Coroutines.DoIn(0.0f, InsertSources));
        }
        private void InsertSources()
        {
            var postMenu = FindObjectOfType<ui.Post_MenuController>();
            var canvas = postMenu.GetComponentInChildren<Canvas>();
            ResourceLoader.Instantiate("Minigame/Lootenanny_alt/Sources", false, canvas.transform);
        }
        #endregion
    }
}
