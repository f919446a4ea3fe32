/*
 * Runs a split-screen sled race. Initialize builds the track, spawns one player object per profile
 * at its start position, and wires up respawn alerts, progress icons and the finish line before
 * playing the intro. The intro leads through the instructions to a ready-go display that calls
 * StartMinigame, which starts the players and a countdown timer. RankByFinish records players as
 * they cross the line; if the timer expires first, everyone is ranked by their last grounded
 * progress. Winners are declared only after the game has ended and no finish animation is still
 * playing. Gravity is scaled up for the scene and scaled back down on exit.
 */
using static core.Callbacks;
using shared;
using player;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using audio;
using minigame.common;
using shared.initialize;
using shared.move;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using ui;

namespace minigame.BobsledRunGame
{
    public class BobsledRunController : MinigameController
    {
        /// <summary>
        /// Indexed by player index, like the other per-player lists filled in the same loop in
        /// Initialize.
        /// </summary>
        private List<BobsledRunPlayer> players = new List<BobsledRunPlayer>();

        [SerializeField, Tooltip("Assumes one per player.")]
        private Transform[] startPositions;

        [SerializeField, Tooltip("Will manage the checkpoints once tracks are all spawned. Initialize with the track segments.")]
        private RespawnToCheckpoints checkpointManager;

        private FinishLine finishLine;
        private BobsledRunRubberBand rubberBand;

        [SerializeField, Tooltip("The container object for the timer output, which should begin disabled.")]
        private GameObject timerContainer;

        private TimerDisplay timer;

        private RankByFinish rankByFinish;

        [SerializeField, Tooltip("A container for showing icons")]
        private RectTransform playerProgressOutput;

        [SerializeField, Tooltip("Icon prefab to create for a player's progress icon. Should have AddGameObjectForPlayer.")]
        private string playerProgressIconResourcesPath;

        private List<RectTransform> playerProgressIconObjects = new List<RectTransform>();

        private NormalizedValueWatcher<float> playerProgressWatcher;

        /// <summary>
        /// Latest grounded progress per player, from 0 to 1, by player index. OnTimerExpired
        /// overwrites entries with -1 as it ranks them.
        /// </summary>
        private List<float> normalizedPlayerProgresses = new List<float>();

        /// <summary>
        /// Incremented before each finish is passed on, so the first finisher gets 1 and the second
        /// gets 2.
        /// </summary>
        private int numPlayersFinished;

        /// <summary>
        /// Player indices whose finish animation is still running. Winners are not declared until
        /// this list is empty.
        /// </summary>
        private List<int> playersAnimatingFinish = new List<int>();

        [SerializeField, Tooltip("Used for intro sequence.")]
        private AudioPlayer sfxIntroWind;
        [SerializeField, Tooltip("Used for intro sequence.")]
        private AudioPlayer sfxCameraWhoosh;

        /// <summary>
        /// Multiplies the global Physics.gravity in Initialize and divides it again in OnSceneExit.
        /// Both steps must run for gravity to return to its earlier value.
        /// </summary>
        const float gravityMultiplier_c = 5f;

        protected override void Initialize(IList<PlayerProfile> currentPlayers)
        {
            base.Initialize(currentPlayers);

            // FinishMinigame is handed to RankByFinish as its callback, and rankings live there,
            // which is why DetermineRankings is empty.
            rankByFinish = new RankByFinish(currentPlayers.Count, true, 0.05f,
                (Void)this.FinishMinigame, null);

            BobsledRunTrackBuilder.Initialize();
            // The track is built first so the checkpoint manager and the finish line lookup below
            // can use its segments.
            var trackSegments = BobsledRunTrackBuilder.GetCompositeTrackObject(checkpointManager);
            checkpointManager.Initialize(trackSegments);

            finishLine = trackSegments.Last().GetComponentInChildrenOrThrow<FinishLine>();

            playerProgressWatcher = new NormalizedValueWatcher<float>();

            for (int p = 0; p < currentPlayers.Count; p++)
            {
                var player = ResourceLoader.Instantiate("Minigame/BobsledRunGame/Player", false, transform, startPositions[p].position);

                var visualizer = player.GetComponentInChildrenOrThrow<BobsledRunPlayer>();
                visualizer.Initialize(currentPlayers[p]);
                players.Add(visualizer);

                checkpointManager.RegisterForRespawnAlert(visualizer, p);
                
                checkpointManager.RegisterForRespawnAlert(player.GetComponentInChildrenOrThrow<CameraDriftyTrack>(), p);

                //create the progress icon
                var iconObject = ResourceLoader.Instantiate(playerProgressIconResourcesPath, true, playerProgressOutput.transform, shouldPreserveWorldPosition: false);
                var icon = iconObject.GetComponentOrThrow<RectTransform>();
                // Spreads the icons vertically from top to bottom by player index. With three
                // players the anchor y values are 1, 0.5 and 0.
                icon.anchorMin = new Vector2(0f, 1f - ((float)p) / ((float)currentPlayers.Count - 1f));
                icon.anchorMax = icon.anchorMin;
                icon.anchoredPosition = Vector2.zero;
                iconObject.GetComponent<IInitializeWithPlayerProfile>().Initialize(currentPlayers[p]);
                playerProgressIconObjects.Add(icon);

                // Every player's height is measured from the first start position. With start y
                // 100 and finish y 0, a sled at y 40 gives (40-100)/-100 = 0.6 after the division
                // below.
                float trackHeight = finishLine.transform.position.y - startPositions[0].position.y;
                float leftBound = playerProgressOutput.rect.xMin;
                float rightBound = playerProgressOutput.rect.xMax;

                // Copies the loop counter for the closures. A for-loop variable is shared across
                // iterations, so capturing p directly would see its final value.
                int pi = p;
                normalizedPlayerProgresses.Add(0f);
                playerProgressWatcher.AddValue(new NormalizedValueWatcher<float>.HowToGet(() =>
                {
                    // Nothing is reported while the sled is airborne, so the icon and the stored
                    // progress keep their last grounded reading.
                    if (!visualizer.IsOnGround)
                    {
                        return null;
                    }
                    return Mathf.Clamp01((visualizer.transform.position.y - startPositions[0].position.y) / trackHeight);
                }), 
                new NormalizedValueWatcher<float>.WhatToDoWith(f =>
                {
                    if (!f.HasValue)
                    {
                        return;
                    }
                    // Moves the icon horizontally by the same fraction of the container's width.
                    icon.anchoredPosition = Vector2.right * ((rightBound - leftBound) * f.Value);
                    normalizedPlayerProgresses[pi] = f.Value;
                }));
            }

            rubberBand = new BobsledRunRubberBand(players);
            
            playerProgressWatcher.Run();

            Physics.gravity *= gravityMultiplier_c;
            // Each finish is recorded for ranking and logging at the current gameLifetime before
            // the player's finish animation starts. Adding the player to playersAnimatingFinish
            // holds back the winner declaration until that animation reports back.
            finishLine.Initialize(playerIndex =>
            {
                numPlayersFinished++;

                playersAnimatingFinish.Add(playerIndex);
                rankByFinish.ReportFinish(playerIndex, gameLifetime);
                autolog.ReportPlayerFinish(playerIndex, gameLifetime);

                //send rank flow
                players[playerIndex].OnHitFinishLine(numPlayersFinished, ReportFinishAnimationFinish);
            }, false);
            DoIntro();

            // The finish callback reads autolog when it fires, not when it is registered above.
            autolog = new AutoLog("Penguins");
        }

        protected override void SetInputSourcesOnSceneEnter(IEnumerable<PlayerProfile> playerProfiles)
        {
            foreach (var p in playerProfiles)
            {
                // On scene entry every AI starts out aiming for the next node of the first
                // checkpoint.
                SetInputSource(p, 0);
            }
        }

        protected override void ChangeAIInputSourcesMidGame(params PlayerProfile[] updatedPlayers)
        {
            foreach (var p in updatedPlayers)
            {
                // An AI taking over mid-race starts from the checkpoint after the highest one the
                // sled has touched. For example, a highest index of 3 gives checkpoint 4's next
                // node.
                var checkpointTracker = players[p.PlayerIndex].GetComponent<TrackHighestCollidedCheckpoint>();
                var highestCheckpoint = checkpointTracker.HighestCollidedCheckpointIndex;
                SetInputSource(p, highestCheckpoint + 1);
            }
        }

        private void SetInputSource(PlayerProfile playerProfile, int initialCheckpointIndex)
        {
            // Human profiles are left unchanged. Only other input types get a BobsledRunAI wrapped
            // in a state machine.
            if (playerProfile.inputSourceType != PlayerProfile.PlayerType.Human)
            {
                var ai = new BobsledRunAI(
                    players[playerProfile.PlayerIndex].gameObject.GetComponentOrThrow<Rigidbody>(),
                    players[playerProfile.PlayerIndex].gameObject.GetComponentOrThrow<PropelForward>(),
                    players[playerProfile.PlayerIndex].transform,
                    players[playerProfile.PlayerIndex],
                    checkpointManager.CheckpointByIndex(initialCheckpointIndex).NextAINode,
                    playerProfile.inputSourceType);

                var aiSource = new input.ai.StateMachine(ai, playerProfile, playerProfile.inputSourceType);
                playerProfile.SetInputSource(aiSource, playerProfile.inputSourceType, false);
                minigameStateWanters.Add(aiSource);

                checkpointManager.RegisterForRespawnAlert(ai, playerProfile.PlayerIndex);
            }
        }

        protected override void DoIntro()
        {
            sfxIntroWind.Play(0.15f);
            sfxCameraWhoosh.SetParameter("Speed", 0.2f);
            StartCoroutine(Coroutines.DoCoroutineSequence(
                Coroutines.DoIn(1.5f, () =>
                {
                    // Players from index 1 onward run their intro cameras in parallel. Player 0's
                    // camera is a step of the sequence, so its length decides when the later steps
                    // run.
                    for (int i = 1; i < players.Count; i++)
                    {
                        StartCoroutine(players[i].DoIntroCamera());
                    }
                    sfxCameraWhoosh.Play(0f);
                }),
                players[0].DoIntroCamera(),
                Coroutines.DoIn(0.15f, () =>
                {
                    sfxIntroWind.Stop(false, 0.5f);
                    sfxCameraWhoosh.Stop(false, 0.5f);
                }),
                Coroutines.DoIn(0.6f, () => ShowInstructions(
                    minigameResourcesDirName: "BobsledRunGame",
                    nameKey: "BobsledRun_name",
                    gifType: MinigameInstructionDisplayer.GifDisplayType.Single,
                    isSplitscreen: true,
                    instructions1Key: "BobsledRun_instructions1",
                    instructions2Key: "BobsledRun_instructions2",
                    onInstructionsCompleted: () =>
                    {
                        // The ready-go display is handed StartMinigame to call.
                        new ReadyGoDisplayer(StartMinigame, mainCanvas.GetComponent<RectTransform>(), shouldUseAlternate: false);
                        for (int i = 0; i < players.Count; i++)
                        {
                            players[i].OnGameAboutToStart();
                        }
                    }))
            ));
        }

        protected override void StartMinigame()
        {
            base.StartMinigame();
            for (int i = 0; i < players.Count; ++i)
            {
                players[i].OnGameStart();
            }
            timerContainer.SetActive(true);
            TextMeshProUGUI timerText =
                timerContainer.GetComponentInChildren<TextMeshProUGUI>();
            // The mspace tag makes TextMeshPro draw every character at a fixed width, so the timer
            // text keeps its width as the digits change.
            timer = TimerDisplay.AddTo(timerText.gameObject, s => timerText.text = s, 150, true,
                time => "<mspace=1.4em>" + TimerDisplay.Time_FiveDigits(time) + "</mspace>",
                OnTimerExpired, true);
        }

        /// <summary>
        /// Each pass takes the highest remaining progress, force-reports every player within
        /// Mathf.Approximately of it in index order, and marks them -1 so later passes skip them.
        /// The loop ends once every entry is -1. For progresses 0.8, 1, 0.8 the first pass takes
        /// player 1 and the second takes players 0 and 2. Players below 1 are added to
        /// playersAnimatingFinish and given the callback that removes them again.
        /// </summary>
        private void OnTimerExpired()
        {
            float refMax = normalizedPlayerProgresses.Max();

            while (refMax >= 0)
            {
                for (int i = 0; i < normalizedPlayerProgresses.Count; i++)
                {
                    if (Mathf.Approximately(normalizedPlayerProgresses[i], refMax))
                    {
                        rankByFinish.ForceReportIfUnfinished(i);
                        normalizedPlayerProgresses[i] = -1f;

                        if (refMax < 1)
                        {
                            playersAnimatingFinish.Add(i);
                            players[i].reportEndingAnimationFinish = ReportFinishAnimationFinish;
                        }
                    }
                }
                refMax = normalizedPlayerProgresses.Max();
            }
            FinishMinigame();
        }

        protected override void AlertPlayersOfMinigameEnd()
        {
            // timer is only assigned in StartMinigame, so it is null if the game ends before that.
            if (timer != null)
            {
                timer.Stop();
            }
            hasGameEnded = true;

            for (int i = 0; i < players.Count; ++i)
            {
                players[i].OnGameEnd();
            }
            checkpointManager.IsGameOver = true;
        }

        private void ReportFinishAnimationFinish(int playerIndex)
        {
            playersAnimatingFinish.Remove(playerIndex);
            // Finishes before the game ends only shrink the list. Winners are declared by the last
            // animation to finish after the game is over.
            if (playersAnimatingFinish.Count == 0 && hasGameEnded)
            {
                DeclareWinners(rankByFinish.playerRankings);
                autolog.Output();
            }
        }

        protected override void DetermineRankings()
        {
            //handled by RankByFinish
        }

        protected override void OnPlayerWin(int playerIndex)
        {
            players[playerIndex].OnGameWin(true);
        }

        protected override void OnPlayerLose(int playerIndex)
        {
            players[playerIndex].OnGameLose();
        }

        protected override void TransitionOutOfScene()
        {
            // Releases the rubber band built from the players in Initialize.
            rubberBand.Dispose();
            base.TransitionOutOfScene();
        }

        public override void OnSceneExit()
        {
            // Reverses the gravity scaling from Initialize.
            UnityEngine.Physics.gravity /= gravityMultiplier_c;
            // Stops the progress watcher started in Initialize.
            playerProgressWatcher.Dispose();
            base.OnSceneExit();
        }
    }
}
