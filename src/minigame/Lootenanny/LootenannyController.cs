/*
 * Runs the Lootenanny minigame. Initialize builds a pool of inactive random item clones and hands
 * it to each player, then schedules a scripted intro for the first player. The intro's final move
 * starts a camera shrink, which leads to the instructions, a Ready/Go display and finally
 * StartMinigame with a 90-second timer. Non-human players get a state machine driven by
 * AISelectItemAndPlacement, both at scene entry and when control changes mid-game. When the game
 * ends, each player animates its score asynchronously, and rankings are declared only after every
 * score has been reported.
 */
using player;
using ui;
using UnityEngine;
using audio;
using UnityEngine.UI;
using input.ai;
using System.Collections.Generic;
using core;
using shared;
using System.Collections;
using shared.objectWith;
using input;

namespace minigame.Lootenanny
{
    public class LootenannyController : MinigameController
    {
        [SerializeField]
        private List<LootenannyPlayer> players;
        private PlayerProfile introPlayerProfile;

        [SerializeField]
        private Text timerDisplay;

        [SerializeField]
        [Tooltip("Audio players that will receive messages from all items, listening for sound effect playback requests.")]
        private AudioPlayerMessaged.ListOf[] itemSFXPlayersByPlayer;

        /// <summary>
        /// Counts down as each player's score animation reports, so winners are declared once,
        /// after the last report.
        /// </summary>
        private int numScoresUnreported;
        private List<double> scores;

        private const int minigameDuration_c = 90;
        /// <summary>
        /// With 8 bands of 10, Initialize creates 80 clones, indexed 0..79.
        /// </summary>
        private const int numItemBandsToSpawn_c = 8;
        private const int numItemsPerBand_c = 10;

        [SerializeField]
        [Tooltip("For the intro sequence. This item will be immediately placed in the grid so the first player can then remove and trash it.")]
        private LootenannyItem introItem;
        [SerializeField]
        [Tooltip("After the intro sequence is complete, the first player cursor should move here.")]
        private Transform introEndPos;

        [SerializeField]
        private AudioPlayer sfxIntroCameraOut;
        [SerializeField]
        private UnityEngine.Camera introCamera;

        private IInputSource introInputSource; // owned directly by the class; this is if instructions are shown mid-game, and the InterposerInput will throw before the AI source is disposed

        protected override bool shouldPauseScreenObscureGame { get { return true; } }

        protected override void Initialize(IList<PlayerProfile> currentPlayers)
        {
            base.Initialize(currentPlayers);
            // Each pass clones a random prefab independently, so the same item type can repeat
            // anywhere in the pool; only the later per-band shuffles reorder it.
            List<GameObject> itemPrefabs = ResourceLoader.GetAll<GameObject>("Minigame/Lootenanny/Items");
            List<GameObject> randomItems = new List<GameObject>();
            for (int i = 0; i < numItemBandsToSpawn_c * numItemsPerBand_c; ++i) // randomized into "bands" of non-repeating item types
            {
                int randomIndex = core.Random.Range(0, itemPrefabs.Count);
                GameObject clone = ResourceLoader.Clone(itemPrefabs[randomIndex], transform, false);
                clone.SetActive(false);

                // this code is used for assignment of banded random items
                int prefabChildCount = clone.transform.childCount;
                // The random value is stored on the clone's Int component, which is how the banded
                // assignment reads it.
                int intVal = core.Random.Range(0, 12); // let's keep tetrominoes and stuff a bit less frequent
                clone.GetComponent<Int>().Value = intVal;
                randomItems.Add(clone);
            }

            // The same randomItems list is passed to every player, so each player's Initialize
            // sees the pool after another round of in-band shuffling.
            for (int playerIndex = 0; playerIndex < players.Count; ++playerIndex)
            {
                LootenannyPlayer curPlayer = players[playerIndex];

                for (int band = 0; band < numItemBandsToSpawn_c; band++)
                {
                    // Shuffles only within one band, so items never move between bands. For
                    // example, band 2 covers indices 20 to 29 and band 7 covers 70 to 79.
                    randomItems.Shuffle(band * numItemsPerBand_c, (band + 1) * numItemsPerBand_c - 1);
                }

                curPlayer.Initialize(currentPlayers[playerIndex], randomItems);
            }

            ToggleTimerDisplay(false);

            // The intro is always played on the first profile and the first player's grid, cursor
            // and trash can.
            introPlayerProfile = currentPlayers[0];
            // we wait 1 frame before calling this because each player listens to the event on awake.
            StartCoroutine(Coroutines.DoIn(0.01f, DoIntro));

            autolog = new minigame.common.AutoLog("Lootenanny");
        }

        protected override void SetInputSourcesOnSceneEnter(IEnumerable<PlayerProfile> currentPlayers)
        {
            foreach (PlayerProfile profile in currentPlayers)
            {
                // Only non-human profiles get a state machine. players is indexed by PlayerIndex,
                // so that index must match the order of the serialized players list.
                if (profile.inputSourceType != PlayerProfile.PlayerType.Human)
                {
                    LootenannyPlayer player = players[profile.PlayerIndex];
                    AISelectItemAndPlacement selectPlacementState = new AISelectItemAndPlacement(player, profile.inputSourceType);
                    StateMachine aiMachine = new StateMachine(selectPlacementState, profile, profile.inputSourceType);
                    profile.SetInputSource(aiMachine, profile.inputSourceType, false);
                    // Adding the machine to minigameStateWanters lets it receive minigame state
                    // events such as the start.
                    minigameStateWanters.Add(aiMachine);
                }
            }
        }

        protected override void ChangeAIInputSourcesMidGame(params PlayerProfile[] updatedPlayers)
        {
            foreach (PlayerProfile profile in updatedPlayers)
            {
                if (profile.inputSourceType != PlayerProfile.PlayerType.Human)
                {
                    LootenannyPlayer player = players[profile.PlayerIndex];
                    AISelectItemAndPlacement selectPlacementState = new AISelectItemAndPlacement(player, profile.inputSourceType);
                    // If the player is holding an item at the handover, this queues a move of that
                    // item to the trash, which the AI's first update returns before any planned
                    // placement.
                    selectPlacementState.ConstructMidgameStates();
                    StateMachine aiMachine = new StateMachine(selectPlacementState, profile, profile.inputSourceType);
                    profile.SetInputSource(aiMachine, profile.inputSourceType, false);
                    minigameStateWanters.Add(aiMachine);
                }
            }
        }

        protected override void DoIntro()
        {
            // The intro item is set up directly rather than drawn from the random pool, so the
            // first player has something to pick up and throw away.
            introItem.Initialize(players[0].GetComponentInChildren<LootenannyItemCanvas>(true), 0, 0, 0, introItem.transform, null); // 0,0,0 are just a dummy grid pos
            introItem.StopAllCoroutines();

            shared.move.Pickupper introPlayerPickupper = players[0].GetComponentInChildren<shared.move.Pickupper>();
            GoToPosAndDoThing firstPickupPos = new GoToPosAndDoThing(null, introPlayerPickupper.transform, introItem.transform, null, 0.3f, null/*press A first time*/,
                                                                     1f, Vector2.right, Vector2.up, null, float.MaxValue);
            PressButtonsOverTime rotatePickedUp = new PressButtonsOverTime(null, new PressButtonsOverTime.InputState(1.0f, true/*pause delay*/, false, 0, 0),
                                                                           new PressButtonsOverTime.InputState(0.001f, false, false, 0, 0),
                                                                           new PressButtonsOverTime.InputState(0.6f, false, true, 0, 0), // rotate
                                                                           new PressButtonsOverTime.InputState(0.001f, false, false, 0, 0),
                                                                           new PressButtonsOverTime.InputState(0.3f, false, false, 0, 0));

            // The target transform is null and a fixed point is given instead, 1.5 units left of
            // the trash can and 0.2 back on z. Arriving there starts the camera lerp, which drives
            // the rest of the intro.
            GoToPosAndDoThing movePos = new GoToPosAndDoThing(null, introPlayerPickupper.transform, null, players[0].GetComponentInChildren<LootenannyTrash>().transform.position.AddTo(-1.5f, 0f, -0.2f), 0.2f,
                _ => { StartCoroutine(LerpOutIntroCamera()); }, 1f, Vector2.right, Vector2.up, null, float.MaxValue);

            PressButtonsOverTime dispose = new PressButtonsOverTime(null, new PressButtonsOverTime.InputState(0, true/*pause delay*/, false, 0, 0),
                                                                    new PressButtonsOverTime.InputState(0.001f, false, false, 0, 0),
                                                                    new PressButtonsOverTime.InputState(0.3f, false, false, 0, 0));

            GoToPosAndDoThing moveBack = new GoToPosAndDoThing(null, introPlayerPickupper.transform, introEndPos, null, 0.05f, null, 1f, Vector2.right, Vector2.up, null, float.MaxValue);

            DoNothing doNothing = new DoNothing();

            // The array runs from the final idle state back to the first pickup, so the scripted
            // steps are listed in reverse of the order they are described in.
            StateMachine sm = new StateMachine(new State[] { doNothing, moveBack, dispose, movePos, rotatePickedUp, firstPickupPos }, introPlayerProfile, introPlayerProfile.inputSourceType);
            // The interposer is kept in introInputSource so that OnIntroFinish can dispose it once
            // the camera lerp completes.
            introInputSource = new InputInterposer(introPlayerProfile, sm);
            introPlayerProfile.SetInputSource(introInputSource, introPlayerProfile.inputSourceType, false);

            players[0].OnIntroStart();
            sm.OnMinigameStart();
        }

        private IEnumerator LerpOutIntroCamera()
        {
            yield return new WaitForSeconds(0.5f);
            sfxIntroCameraOut.Play();
            // Shrinks the intro camera's viewport to zero size at (0.25, 0.75) over 1.5 seconds,
            // and only then moves on to the instructions.
            yield return Coroutines.LerpArbitrary(r => introCamera.rect = r, introCamera.rect, new Rect(0.25f, 0.75f, 0, 0), false, 1.5f, CoroutineLerps.Linear);
            OnIntroFinish();
        }

        private void OnIntroFinish()
        {
            // Disposing the intro input source hands the first player's input back to whatever
            // source the profile returns to after the scripted sequence.
            introInputSource.Dispose();
            players[0].OnIntroEnd();

            ShowInstructions("Lootenanny", "Lootenanny_name", MinigameInstructionDisplayer.GifDisplayType.Double, true, "Lootenanny_instructions1", "Lootenanny_instructions2",
                             () => { new ReadyGoDisplayer(StartMinigame, mainCanvas.GetComponent<RectTransform>(), "Ready...", 30, "GO!", 42); });
        }

        protected override void StartMinigame()
        {
            base.StartMinigame();
            ToggleTimerDisplay(true);
            // FinishMinigame runs when the 90-second countdown ends. The AI locates this timer
            // through FindObjectOfType and reads it to decide when time is almost up.
            TimerDisplay.AddTo(timerDisplay, (float)minigameDuration_c, true, TimerDisplay.NoDecimal_TwoDigits_Ceil, FinishMinigame, true);
            for (int i = 0; i < players.Count; ++i)
            {
                players[i].OnGameStart();
            }
        }

        public void RegisterForItemSFX(LootenannyItem item, int playerIndex)
        {
            // Every audio player in this player's list observes the item, so the item's sound
            // requests reach all of them.
            for (int i = 0; i < itemSFXPlayersByPlayer[playerIndex].list.Count; ++i)
            {
                item.AddObserver(itemSFXPlayersByPlayer[playerIndex].list[i]);
            }
        }

        protected override void AlertPlayersOfMinigameEnd()
        {
            for (int ii = 0; ii < players.Count; ++ii)
            {
                players[ii].OnGameEnd();
            }
        }

        protected override void DetermineRankings()
        {
            DoScoring();
        }
        private void DoScoring()
        {
            ToggleTimerDisplay(false);
            numScoresUnreported = players.Count;
            // Pre-sized with zeros so that ReportScore can write by player index in whatever order
            // the animations finish.
            scores = new List<double>(new double[players.Count]);
            for (int i = 0; i < players.Count; i++)
            {
                StartCoroutine(players[i].AnimateScore(ReportScore));
            }
        }
        private void ReportScore(int score, int playerIndex)
        {
            scores[playerIndex] = score;
            numScoresUnreported--;

            // For example, with four players the fourth report brings the count to 0 and triggers
            // DeclareWinners.
            if (numScoresUnreported <= 0)
            {
                DeclareWinners(Scorer.GetRankings(scores));
                autolog.LogScorerScores(scores);
            }
        }

        protected override void OnPlayerWin(int playerIndex)
        {
            players[playerIndex].OnGameWin(false);
        }

        protected override void OnPlayerLose(int playerIndex) { }

        private void ToggleTimerDisplay(bool shouldDisplay)
        {
            // Toggles the parent object, so the timer's whole container is hidden or shown, not
            // just the text.
            timerDisplay.transform.parent.gameObject.SetActive(shouldDisplay);
        }
    }
}
