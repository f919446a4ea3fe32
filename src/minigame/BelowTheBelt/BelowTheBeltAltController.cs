/*
 * Runs a side-scrolling race minigame. It builds a randomized track of segments, spawns the
 * players, plays a scripted intro, then times the race and ranks players by finish order or, on
 * timeout, by how far right they got. Initialize builds the track before spawning players, because
 * the finish line's x position is what normalizes progress. DoIntro drives players with temporary
 * state machines, then hands StartMinigame to a ready-go display that starts the timer. Rankings
 * are declared only after the game has ended and every finisher's end animation is done. Non-human
 * players get an ordered heuristic list from CreateAIStates, whose raycasts share a static layer
 * mask.
 */
using input;
using input.ai;
using minigame.common;
using player;
using shared;
using shared.move;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using core;
using ui;
using TMPro;

namespace minigame.BelowTheBelt
{

    public class BelowTheBeltAltController : MinigameController
    {
        #region Inspector accessible fields
        /// <summary>
        /// Indexed by player index in Initialize, so it needs at least one entry per player.
        /// </summary>
        [TooltipAttribute("All players will exist on one track and simply won't collide with each other.")]
        [SerializeField]
        private Vector3[] playerSpawnPositions;

        /// <summary>
        /// Receives every checkpoint of the built track, in track order, from ConstructTrack.
        /// </summary>
        [SerializeField]
        private BelowTheBeltAltKillPlane killPlane;

        /// <summary>
        /// Found in the final segment by ConstructTrack. Its x position is used as the full track
        /// length for progress icons.
        /// </summary>
        private FinishLine finishLine;
        #endregion

        private List<BelowTheBeltAltPlayer> players = new List<BelowTheBeltAltPlayer>();

        [SerializeField]
        private Transform trackContainer;

        [SerializeField]
        [TooltipAttribute("The container object for the timer output, which should begin disabled.")]
        private GameObject timerContainer;
        /// <summary>
        /// Stays null until StartMinigame runs, which is why AlertPlayersOfMinigameEnd checks it
        /// before stopping.
        /// </summary>
        private TimerDisplay timer;

        // For ticket assignment
        private RankByFinish rankByFinish;
        /// <summary>
        /// One flag per player index. It lets OnHitFinishLine ignore repeated hits by a player who
        /// already finished.
        /// </summary>
        private List<bool> hasPlayerFinished = new List<bool>();

        // For minigame ending
        private bool hasDoneRankings = false;

        [SerializeField]
        private RectTransform playerProgressOutputContainer;

        [SerializeField]
        [TooltipAttribute("Icons for showing each player's progress.")]
        private AddGameObjectForPlayerIndex[] playerProgressIconContainers;
        /// <summary>
        /// Polls each player's normalized progress and moves that player's icon; it is disposed in
        /// OnSceneExit.
        /// </summary>
        private NormalizedValueWatcher<float> playerProgressWatcher;

        // For intro
        [SerializeField]
        private Transform introMovementTarget;
        [SerializeField]
        private Camera introCamera;
        [SerializeField]
        private CanvasGroup introFadeCover;

        [SerializeField]
        [TooltipAttribute("Disabled for intro. Prevents players from backtracking too far.")]
        private GameObject backWall;

        /// <summary>
        /// Incremented for each finisher in OnHitFinishLine and decremented when that player's
        /// MoveToFinishPosition ends. DetermineRankings waits for it to reach zero.
        /// </summary>
        private int numPlayersAnimatingEndSequence = 0;

        /// <summary>
        /// Race length in seconds handed to TimerDisplay; when it runs out, OnTimerElapsed ranks by
        /// distance.
        /// </summary>
        private const float minigameDuration_c = 75f;
        /// <summary>
        /// Physics.gravity is global, so Initialize multiplies it by this and OnSceneExit divides
        /// it back out; both calls must happen once each.
        /// </summary>
        private const float gravityMultiplier_c = 3f;
        /// <summary>
        /// Only used by the AI's trajectory predictions, never written to the physics engine.
        /// </summary>
        private const float gravityActual_c = -19f;

        /// <summary>
        /// ConstructTrack reorders this list in place and reads indices 0 through 6, so it needs at
        /// least seven entries.
        /// </summary>
        [SerializeField]
        [TooltipAttribute("Similar to the Penguins alt, the first segmentEasyCount of these will be considered easier.")]
        List<GameObject> possibleSegments;

        [SerializeField]
        int segmentEasyCount;

        [SerializeField]
        [TooltipAttribute("Don't include in possibleSegments.")]
        GameObject firstSegment;

        [SerializeField]
        [TooltipAttribute("Don't include in possibleSegments.")]
        GameObject lastSegment;

        BelowTheBeltTrackSegment firstSegmentInstance;
        BelowTheBeltTrackSegment_End lastSegmentInstance;

        /// <summary>
        /// Count of middle segments. With firstSegment and lastSegment the built track has nine
        /// segments.
        /// </summary>
        const int numSegmentsPerGame_c = 7;
        /// <summary>
        /// Builds the track left to right by cloning segments and chaining each onto the previous
        /// one's EndPosition. It numbers all checkpoints globally and hands them to the kill plane.
        /// </summary>
        private void ConstructTrack()
        {
            // Ensure the easiest is the first one
            int o = core.Random.Range(0, segmentEasyCount);
            // Removing the chosen easy segment before shuffling and reinserting it at index 0
            // keeps it first. The other easy segments are shuffled in with the rest.
            var easySegment = possibleSegments[o];
            possibleSegments.RemoveAt(o);
            possibleSegments.Shuffle();
            possibleSegments.Insert(0, easySegment);

            BelowTheBeltTrackSegment prev = null;
            BelowTheBeltTrackSegment curr = null;
            GameObject currGameObject = null;

            List<shared.objectWith.Int> killPlaneCheckpoints = new List<shared.objectWith.Int>();
            int totalCheckpointsCreated = 0;
            // i runs from -1 to 7 inclusive: -1 clones firstSegment, 0 to 6 clone
            // possibleSegments[i], and 7 clones lastSegment.
            for (int i = -1; i <= numSegmentsPerGame_c; i++)
            {
                prev = curr;
                currGameObject = ResourceLoader.Clone(i == -1 ? firstSegment : i < numSegmentsPerGame_c ? possibleSegments[i] : lastSegment, trackContainer);
                curr = currGameObject.GetComponentOrThrow<BelowTheBeltTrackSegment>();

                if (prev != null)
                {
                    // The first segment has no predecessor, so it keeps the position it was cloned
                    // at; every later one starts where the previous one ends.
                    currGameObject.transform.position = prev.EndPosition;
                }

                for (int j = 0; j < curr.Checkpoints.Length; j++)
                {
                    // The numbering carries on across segments. If the first segment has two
                    // checkpoints they get 0 and 1, and the next segment's first checkpoint gets
                    // 2.
                    curr.Checkpoints[j].Value = totalCheckpointsCreated++;
                    killPlaneCheckpoints.Add(curr.Checkpoints[j]);
                }

                // Passes the segment's place along the middle run: -1/7 (about -0.14) for the
                // first segment, 0 for the first middle one, and 1 for the last segment.
                curr.Initialize(i / ((float)numSegmentsPerGame_c));

                if (i == -1)
                {
                    firstSegmentInstance = curr;
                }
                if (i == numSegmentsPerGame_c)
                {
                    // The as cast yields null if the last prefab lacks this subtype.
                    // MoveToFinishPosition and AlertPlayersOfMinigameEnd both read this field.
                    lastSegmentInstance = curr as BelowTheBeltTrackSegment_End;
                }
            }
            // The kill plane gets the checkpoints in the same order as their assigned numbers.
            killPlane.Initialize(killPlaneCheckpoints);

            // Get the final segment for the finish line
            finishLine = curr.GetComponentInChildren<FinishLine>();
        }
        /// <summary>
        /// The order of steps matters: ConstructTrack must run before the progress setup, since
        /// finishLine is only assigned there.
        /// </summary>
        protected override void Initialize(IList<PlayerProfile> currentPlayers)
        {

            base.Initialize(currentPlayers);

            // To assign tickets
            rankByFinish = new RankByFinish(currentPlayers.Count, true, 0.1f, FinishMinigame);

            // Runs before players spawn so finishLine and the segment instances exist for the code
            // below.
            ConstructTrack();
            
            // Progress reporting
            playerProgressWatcher = new NormalizedValueWatcher<float>();
            // The icon container's horizontal extent; its width scales each icon's offset.
            float leftBound = playerProgressOutputContainer.rect.xMin;
            float rightBound = playerProgressOutputContainer.rect.xMax;
            // Progress is farthestXPos divided by this. With the finish at x = 400 and a player's
            // farthest x at 100, the icon sits at 0.25 of the container width.
            float trackLength = finishLine.transform.position.x;
            for (int i = 0; i < currentPlayers.Count; i++)
            {
                // Each player prefab is instantiated under this controller's transform, one per
                // profile.
                GameObject playerObj = ResourceLoader.Instantiate("Minigame/BelowTheBelt_alt/Player", true, transform,
                    false);
                var player = playerObj.GetComponentInChildren<BelowTheBeltAltPlayer>();
                // Spawn position i goes with profile i, so players and profiles share indices.
                player.transform.position = playerSpawnPositions[i];
                player.Initialize(currentPlayers[i]);
                players.Add(player);

                var playerProgressIcon = playerProgressIconContainers[i].GetComponent<RectTransform>();
                playerProgressIconContainers[i].Initialize(currentPlayers[i]);

                // The getter clamps progress to 0..1, so positions beyond the finish never push
                // the icon past the container.
                playerProgressWatcher.AddValue(
                    () => Mathf.Clamp01(player.farthestXPos / trackLength),
                    (f) => {
                        // While the player is respawning the icon is left where it was.
                        if (player.IsRespawning)
                        {
                            return;
                        }
                        playerProgressIcon.anchoredPosition = Vector2.right * (rightBound - leftBound) * f.Value;
                    });

                // Non-human profiles get their AI input source here; humans only have their
                // segment watcher disabled.
                AssignAIHeuristics(currentPlayers[i], player);

                // Keeps hasPlayerFinished index-aligned with players.
                hasPlayerFinished.Add(false);
            }
            playerProgressWatcher.Run();

            // Initialize finish line
            finishLine.Initialize(OnHitFinishLine, false);

            // Static mask used by every AI raycast, excluding the three named layers. Being
            // static, it keeps the value set by the most recent Initialize.
            layerMask = ~LayerMask.GetMask("AllButAndOnlyWith", "DefaultPlayer", "Ignore Raycast");
            // Undone in OnSceneExit; without that, later scenes would keep the tripled gravity.
            Physics.gravity *= gravityMultiplier_c;

            // Stays off until the delayed step in DoIntro turns it back on, after intro movement
            // is over.
            backWall.SetActive(false);

            DoIntro();

            autolog = new AutoLog("Below the Belt Alt");
        }
        /// <summary>
        /// Empty on purpose, so the base class does not assign input sources before the intro
        /// coroutines do.
        /// </summary>
        protected override void SetInputSourcesOnSceneEnter(IEnumerable<PlayerProfile> playerProfiles)
        {
            //Done by DoIntro coroutine for proper timing
        }

        /// <summary>
        /// Rebuilds AI heuristics for profiles whose input type changed. It relies on players[i]
        /// belonging to the profile whose PlayerIndex is i, which Initialize sets up by adding
        /// players in profile order.
        /// </summary>
        protected override void ChangeAIInputSourcesMidGame(params PlayerProfile[] updatedPlayers)
        {
            for (int i = 0; i < updatedPlayers.Length; i++)
            {
                AssignAIHeuristics(updatedPlayers[i], players[updatedPlayers[i].PlayerIndex]);
            }
        }
        /// <summary>
        /// Replaces any OrderedStateful registered for this profile with a fresh one matching the
        /// current input type. The segment watcher is enabled only for AI, since only the
        /// heuristics read it.
        /// </summary>
        private void AssignAIHeuristics(PlayerProfile playerProfile, BelowTheBeltAltPlayer currentPlayer)
        {
            // Clear previous
            for (int j = minigameStateWanters.Count - 1; j >= 0; j--)
            {
                // Iterating backwards lets RemoveAt drop entries without skipping the element that
                // shifts into the removed slot.
                if (minigameStateWanters[j] is OrderedStateful && (minigameStateWanters[j] as OrderedStateful).targetPlayer == playerProfile)
                {
                    minigameStateWanters.RemoveAt(j);
                }
            }

            // Have to pass by instance -- setting it to this variable directly will break it
            // Need to pass the reference itself to OrderedStateful :^)
            var watcher = currentPlayer.GetComponent<BelowTheBeltAltSegmentAttributeWatcher>();

            // Assign new
            if (playerProfile.inputSourceType != PlayerProfile.PlayerType.Human)
            {
                // The heuristic list from CreateAIStates depends on the difficulty stored in
                // inputSourceType.
                OrderedStateful ai = new OrderedStateful(playerProfile, playerProfile.inputSourceType, CreateAIStates(playerProfile, currentPlayer));

                playerProfile.SetInputSource(ai, playerProfile.inputSourceType);
                // Registering it here is what lets the clearing loop above find and remove it on a
                // later call.
                minigameStateWanters.Add(ai);

                // Enable watcher
                watcher.enabled = true;
            }
            else
            {
                // Disable watcher
                watcher.enabled = false;
            }
        }

        /// <summary>
        /// Assumed horizontal speeds for AI predictions: maxMoveSpeed_c for short hops and falling
        /// checks, maxJumpSpeed_c for full jumps and the cheepCheep look-ahead.
        /// </summary>
        private const float maxMoveSpeed_c = 10;        // The one without the other
        private const float maxJumpSpeed_c = 12;        // The one with the other

        // For each player, move them along until they can see the finish, then add them into InputInterposers
        protected override void DoIntro()
        {
            // Every player gets a two-state machine wrapped in an InputInterposer that temporarily
            // replaces its input source.
            for (int i = 0; i < players.Count; i++)
            {
                var currPlayer = players[i];
                State moveToTargetPos;
                // Every player but the last is driven right with a distance of 1000, plus a
                // condition that becomes true once its x, plus 0.05, passes introMovementTarget.
                if (i < players.Count - 1)
                {
                    moveToTargetPos = new TravelAtLeastDistance(null, currPlayer.transform, Vector3.right, 1000,
                        null, 1, Vector3.right, Vector3.up, () => currPlayer.transform.position.x + 0.05f > introMovementTarget.position.x);
                }
                else
                {
                    // Have one player display movement options

                    moveToTargetPos = new GoToPosAndDoThing(null, players[i].transform, introMovementTarget, null, 0.2f,
                        (s) =>
                        {
                            // Reparenting makes introMovementTarget follow the last player, so the
                            // other players' stop conditions now chase that player's position.
                            introMovementTarget.SetParent(currPlayer.transform);
                        }, 1, Vector3.right, Vector3.up, null,
                        13.1f);
                }

                // The machine starts with DoNothing ahead of the movement state.
                var thenMove = moveToTargetPos;
                var doNothing = new DoNothing();
                StateMachine machine = new StateMachine(new[] { doNothing, thenMove }, currPlayer.playerProfile, currPlayer.playerProfile.inputSourceType);
                InputInterposer interposer = new InputInterposer(currPlayer.playerProfile, machine);

                // Later players jump sooner. With four players, i = 0 jumps at 3.0 s and i = 3 at
                // 2.25 s.
                float jumpAmt = 2f + 0.25f * (players.Count - i);

                /*Start player again :) */
                this.StartCoroutineSequence(
                    Coroutines.DoIn(0,
                        () =>
                        {
                            // Swaps the interposer in as the input source and restarts the player
                            // and machine at the start of the sequence.
                            currPlayer.playerProfile.SetInputSource(interposer,
                                currPlayer.playerProfile.inputSourceType);
                            currPlayer.OnGameStart();
                            machine.OnMinigameStart();
                        }),
                    Coroutines.DoIn(jumpAmt,
                        () =>
                        {
                            // Each player's jump is forced at its own staggered moment.
                            currPlayer.GetComponent<Jumper>().ForceJump();
                        }),
                    Coroutines.DoIn(1, currPlayer.SpaceOnZ),
                    Coroutines.DoIn(7-jumpAmt, () =>
                    {
                        // The steps run in sequence, so the delays add to jumpAmt + 1 + (7 -
                        // jumpAmt) = 8 seconds. Every player's intro input therefore ends at the
                        // same moment.
                        currPlayer.DisableInput();
                        currPlayer.playerProfile.inputSource.Dispose();
                    })
                    );
            }
            
            // Fires at 10 s, after all intro input has ended at 8 s, to show instructions and
            // prepare the real start.
            this.StartCoroutine(Coroutines.DoIn(10, () =>
            {
                this.ShowInstructions("BelowTheBelt_alt", "BelowTheBelt_alt_name",
                MinigameInstructionDisplayer.GifDisplayType.Double, true,
                "BelowTheBelt_alt_instructions1", "BelowTheBelt_alt_instructions2",
                () =>
                {
                    // StartMinigame is passed as the ready-go display's callback.
                    var rg = new ReadyGoDisplayer(StartMinigame, this.mainCanvas.GetComponent<RectTransform>(),
                    "Ready...", 30, "GO!", 42, false);
                }, false); ;

                // Hide pre-drop box
                this.firstSegmentInstance.transform.FindChild("Intro").gameObject.SetActive(false);

                // Enable back wall
                this.backWall.SetActive(true);
            }));
            // Runs alongside the movement sequences above.
            this.StartCoroutine(DoIntro_Camerawork());
        }
        /// <summary>
        /// Hides the switch from the intro camera behind a fade: opaque at 4 s over 0.8 s, camera
        /// off, then clear again over 0.8 s.
        /// </summary>
        private IEnumerator DoIntro_Camerawork()
        {
            yield return new WaitForSeconds(4);
            
            yield return StartCoroutine(Coroutines.LerpCanvasAlpha(this.introFadeCover, 1, true, 0.8f));
            
            // Disabled only while the cover is fully opaque, so the cut is not visible.
            this.introCamera.enabled = false;

            yield return this.StartCoroutine( Coroutines.LerpCanvasAlpha(this.introFadeCover, 0, true, 0.8f));

            yield break;
        }
        protected override void StartMinigame()
        {
            // The intro ended each player's input with DisableInput, so the loop below calls
            // OnGameStart on every player again.
            base.StartMinigame();

            for(int i = 0; i < this.players.Count; i++)
            {
                players[i].OnGameStart();
            }

            // Start minigame timer
            timerContainer.SetActive(true);
            // The timer callback writes the formatted time into this text.
            var timerText = timerContainer.GetComponentInChildren<TextMeshProUGUI>();

            // Counts the 75-second duration. The mspace rich-text tag gives every character the
            // same width, so the digits do not shift as they change.
            this.timer = TimerDisplay.AddTo(this.timerContainer, (s) =>
            {
                timerText.text = s;
            }, minigameDuration_c, true, (time) => "<mspace=1.4em>" + TimerDisplay.Decimal_FourDigits(time) + "</mspace>",
            OnTimerElapsed, true);
        }

        /// <summary>
        /// On timeout, reports players to rankByFinish in order of farthestXPos from largest to
        /// smallest, then ends the minigame.
        /// </summary>
        private void OnTimerElapsed()
        {
            var results = new List<float>();
            for (int i = 0; i < this.players.Count; i++)
            {
                results.Add(this.players[i].farthestXPos);
            }
            // Sorted copy of the distances. Each value is then matched back to a player index
            // below.
            var sortedResults = new List<float>(results.OrderByDescending(x => x));
            // Unmatched candidate indices. Removing each one after a match lets equal distances
            // map to different players.
            var indices = new List<int>(new int[] { 0, 1, 2, 3 });
            for (int i = 0; i < sortedResults.Count; i++)
            {
                for (int j = 0; j < indices.Count; j++)
                {
                    // With distances [120, 300, 300, 80], the sorted list is [300, 300, 120, 80].
                    // The first 300 matches index 1, the second matches index 2, then index 0,
                    // then index 3, so ties go to the lower index first.
                    if (this.players[indices[j]].farthestXPos == sortedResults[i])
                    {
                        rankByFinish.ForceReportIfUnfinished(indices[j]);
                        indices.RemoveAt(j);
                        break;
                    }
                }

            }

            // Stop checking rankings -- it all ends here
            this.FinishMinigame();
        }


        /// <summary>
        /// Handles a player crossing the line: it records the finish time, stops the player's
        /// control and starts its end animation.
        /// </summary>
        private void OnHitFinishLine(int playerIndex)
        {
            // Later hits by the same player are ignored, so the finish is reported only once.
            if (this.hasPlayerFinished[playerIndex])
            {
                return;
            }
            this.hasPlayerFinished[playerIndex] = true;
            // This also fills rankByFinish.playerRankings, which MoveToFinishPosition reads after
            // its 0.5 s wait.
            this.rankByFinish.ReportFinish(playerIndex, this.gameLifetime);

            // Log
            autolog.ReportPlayerFinish(playerIndex, gameLifetime);
            // End this player's play
            this.players[playerIndex].DisableInput();

            // Animate the player to the finish position, bounce or whatever
            this.StartCoroutine(MoveToFinishPosition(playerIndex));

            // Incrementing after StartCoroutine is safe because the coroutine waits 0.5 s before
            // it can decrement.
            this.numPlayersAnimatingEndSequence++;
        }

        /// <summary>
        /// Scripted end sequence for one finisher. It moves the player to the spot the end segment
        /// gives for its rank, drives it with a temporary state machine for 5 s, then tries to
        /// declare rankings.
        /// </summary>
        private IEnumerator MoveToFinishPosition(int pi)
        {
            yield return new WaitForSeconds(0.5f);

            // The rank picks the player's standing spot in the end segment.
            int rank = this.rankByFinish.playerRankings[pi];

            // The target's z is offset by the player's current z; the drop-down target sits 7
            // units further toward negative z.
            Vector3 moveToTarget = this.lastSegmentInstance.GetMoveToTarget(rank).AddTo(0, 0, this.players[pi].transform.position.z);

            Vector3 dropDownTarget = moveToTarget + Vector3.forward * -7;

            // Horizontal distance still to cover, stopping 0.5 short. A player at x = 100 with a
            // target at x = 110 travels at least 9.5.
            float distanceTarget = (moveToTarget - players[pi].transform.position).x - 0.5f;

            var travel = new TravelAtLeastDistance(null, this.players[pi].transform, Vector3.right, distanceTarget,
                    null, 1, Vector3.right, Vector3.up, null, 5);

            var delay = new RandomDelay(0.3f, 0.3f, null);
            var thenJump = new InputThenWaitForCondition(() => true, -1, new InputThenWaitForCondition.InputState(true, false));

            // Its callback translates the player along its own z axis by dropDownTarget's z value
            // and turns the facing child 90 degrees about y.
            var shiftZPos = new RandomDelay(0.01f, 0.01f, () => {
                this.players[pi].transform.Translate(0, 0, dropDownTarget.z, Space.Self);
                var orient = this.players[pi].GetComponentInChildren<OrientTowardsInput>();
                orient.transform.Rotate(Vector3.up, 90);
            });

            // States are listed as DoNothing, then shiftZPos, thenJump, delay and travel.
            var machine = new StateMachine(new State[] {
                new DoNothing(), shiftZPos, thenJump, delay, travel
            }, players[pi].playerProfile, players[pi].playerProfile.inputSourceType);

            InputInterposer interposer = new InputInterposer(players[pi].playerProfile, machine);

            players[pi].playerProfile.SetInputSource(interposer, players[pi].playerProfile.inputSourceType);
            players[pi].OnGameStart();
            machine.OnMinigameStart();

            // Waiting for this coroutine keeps the decrement and DetermineRankings until after the
            // 5 s animation and input teardown.
            yield return StartCoroutine(Coroutines.DoIn(5, () => {
                players[pi].DisableInput();
                interposer.Dispose();
            }));

            this.numPlayersAnimatingEndSequence--;

            // If the game has already ended, the last animation to finish is the one that declares
            // winners.
            DetermineRankings();
        }

        /// <summary>
        /// Ends play for every player, stops the timer if it started and tells the kill plane the
        /// game is over. Only conveyors inside the end segment are stopped.
        /// </summary>
        protected override void AlertPlayersOfMinigameEnd()
        {
            for (int i = 0; i < this.players.Count; i++)
            {
                players[i].OnGameEnd();
            }

            if (this.timer != null)
            {
                this.timer.Stop();
            }

            this.killPlane.IsGameOver = true;

            // Set all conveyors to stop
            var conveyors = this.lastSegmentInstance.GetComponentsInChildren<ConveyorController>();
            foreach (var c in conveyors)
            {
                c.OnGameEnd();
            }
        }

        /// <summary>
        /// Declares winners at most once, and only when the game has ended and no finish animation
        /// is still running. If the game ends while two finishers animate, the first to finish
        /// drops the count to 1 and returns; the second drops it to 0 and declares.
        /// </summary>
        protected override void DetermineRankings()
        {
            if (this.hasDoneRankings) { return; }

            if (this.hasGameEnded)
            {
                if (this.numPlayersAnimatingEndSequence <= 0)
                {
                    DeclareWinners(rankByFinish.playerRankings);
                    this.hasDoneRankings = true;
                }
            }
        }

        protected override void OnPlayerWin(int playerIndex)
        {
            this.players[playerIndex].OnGameWin(true);
        }

        protected override void OnPlayerLose(int playerIndex)
        {
            this.players[playerIndex].OnGameLose();
        }

        public override void OnSceneExit()
        {
            // Reverses the multiplication done in Initialize.
            Physics.gravity /= gravityMultiplier_c;

            playerProgressWatcher.Dispose();

            base.OnSceneExit();
        }

        #region AI
        #region Heuristics
        // Return true if there is a pit obviously ahead
        static readonly Vector3 rightPitCheckOrigin_c = new Vector3(3.5f, 6, 0);
        /// <summary>
        /// Casts 25 units down from a point 3.5 ahead in the given direction and 6 above the
        /// player. It returns true when nothing carrying GroundTag is found. For a player at (10,
        /// 0) facing right, the cast starts at (13.5, 6).
        /// </summary>
        static bool IsThereAPitAhead(Transform playerTransform, bool isToRight)
        {
            return !IsAboveComponent<GroundTag>(playerTransform.position + rightPitCheckOrigin_c.MultiplyBy(isToRight ? 1 : -1, 1, 0), Color.red, maxDistance: 25f);
        }

        private static int layerMask;
        /// <summary>
        /// Casts 4 units to the right from the player's position with z set to 0, using the shared
        /// layerMask.
        /// </summary>
        private static bool IsSomethingInTheWay(Transform playerTransform, PlayerProfile.PlayerType ptype)
        {
            var ray = Vector3.right;
            const float rayLength = 4;
            return Physics.Raycast(playerTransform.position.MultiplyBy(1, 1, 0), ray, rayLength, layerMask);
        }
        /// <summary>
        /// Same ray as IsSomethingInTheWay. destroyBlockHeuristic only builds its states after that
        /// method's condition was true.
        /// </summary>
        private static GameObject GetSomethingInTheWay(Transform playerTransform, PlayerProfile.PlayerType ptype)
        {
            var ray = Vector3.right;
            const float rayLength = 4;
            RaycastHit hitInfo;
            Physics.Raycast(playerTransform.position.MultiplyBy(1, 1, 0), ray, out hitInfo, rayLength, layerMask);
            return hitInfo.collider.gameObject;
        }

        /// <summary>
        /// Appends an input-free pause whose length depends on difficulty: 0 to 0.1 s for AI_Hard,
        /// 0.1 to 0.3 s for AI_Medium, and 0.2 to 0.5 s otherwise.
        /// </summary>
        private static void InsertDelay(List<State> currStates, PlayerProfile playerProfile)
        {
            float _delayMin = playerProfile.inputSourceType == PlayerProfile.PlayerType.AI_Hard ? 0 : (playerProfile.inputSourceType == PlayerProfile.PlayerType.AI_Medium ? 0.1f : 0.2f);
            float _delayMax = playerProfile.inputSourceType == PlayerProfile.PlayerType.AI_Hard ? 0.1f : (playerProfile.inputSourceType == PlayerProfile.PlayerType.AI_Medium ? 0.3f : 0.5f);
            currStates.Add(new PressButtonsOverTime(null, new[]
                    {
                            new PressButtonsOverTime.InputState(core.Random.Range(_delayMin, _delayMax))
                        }));
        }

        /// <summary>
        /// Casts a line forward and down to see if should jump now, can jump now and reach!
        /// </summary>
        static bool CouldShortHopRight(BelowTheBeltAltPlayer myPlayer)
        {
            var playerRB = myPlayer.GetComponent<Rigidbody>();
            var jumper = myPlayer.GetComponent<Jumper>();
            float xStep = maxMoveSpeed_c;
            const int numSteps = 3;
            // Samples three points on the predicted arc with no hold time, at 1, 1.25 and 1.5
            // times the apex time. It returns true as soon as one has ground within 8 units below.
            for (int i = 0; i < numSteps; i++)
            {
                var p = GetRaycastPoint(jumper.JumpSpeed, 0, playerRB.position, xStep, i);
                if (IsAboveComponent<GroundTag>(p, Color.cyan, 8f))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Casts a line forward and up to see if we'll hit ground for 0.2s, in which case we should full jump now, and it won't result in us missing a gap!
        /// </summary>
        static bool CouldFullJumpRight(BelowTheBeltAltPlayer myPlayer)
        {
            var playerRB = myPlayer.GetComponent<Rigidbody>();
            var jumper = myPlayer.GetComponent<Jumper>();
            float xStep = maxJumpSpeed_c;
            const int numSteps = 8;
            // Like the short-hop check, but it adds JumpHoldTime, assumes the faster jump speed
            // and samples eight points, out to 2.75 times the apex time.
            for (int i = 0; i < numSteps; i++)
            {
                var p = GetRaycastPoint(jumper.JumpSpeed, jumper.JumpHoldTime, playerRB.position, xStep, i);
                if (IsAboveComponent<GroundTag>(p, Color.white, 8f))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Predicts a point on the jump arc for sample numSoFar. For jumpSpeed 10 it is scaled to
        /// 12, giving timeToApex = -0.5 * 12 / -19 ≈ 0.316. For sample 2, t ≈ 0.474, so with no
        /// hold time and speed 10, x grows by about 4.74 and y by -19 * 0.224 + 12 * 0.474 ≈ 1.42.
        /// </summary>
        static Vector3 GetRaycastPoint(float jumpSpeed, float marioTime, Vector3 playerPos, float playerVelX, int numSoFar)
        {
            // Account for the jumper starting to curve down past the threshold BEFORE letting go of it ;P
            jumpSpeed *= 1.2f;

            // Figure out how long it takes to get to the peak, then multiply that by the xStep
            float timeToApex = -.5f * jumpSpeed / gravityActual_c;
            float t = timeToApex * (1 + numSoFar * 0.25f);
            // Hold time moves the point further right at the same horizontal speed.
            float nx = (t + marioTime) * playerVelX + playerPos.x;

            // Subtract a bit from y then get the x at that point
            // Use report from internet to get good kinematic equation :P
            // Fine to add y-initial -- we assume playerPos.y = 0
            float ny = gravityActual_c * Mathf.Pow(t, 2) + jumpSpeed * t + playerPos.y + (gravityActual_c + jumpSpeed) * marioTime;
            // z is always 0 here, so callers' casts start on the z = 0 plane.
            return new Vector3(nx, ny, 0);
        }

        /// <summary>
        /// Returns true when the player is falling over ground, and simulating onward at
        /// maxMoveSpeed_c in the sign direction finds no ground below any sampled point before y
        /// drops to 0. If pos.y already starts at or below 0, the loop is skipped and the result is
        /// true.
        /// </summary>
        static bool ShouldFallDown(BelowTheBeltAltPlayer myPlayer, float sign)
        {
            // Don't fall when the ground is underneath or we're still rising!
            if (myPlayer.IsOnGround() || myPlayer.MyRigidbody.velocity.y > 0)
            {
                return false;
            }

            // March forward until ground found
            if (!IsAboveComponent<GroundTag>(myPlayer.transform.position, Color.grey))
            {
                return false;
            }
            // ...and we'll reach eventually

            var pos = myPlayer.MyRigidbody.position;
            // The two-argument constructor leaves z at 0, so the simulated path does not move in
            // depth.
            var vel = new Vector3(maxMoveSpeed_c * sign, myPlayer.MyRigidbody.velocity.y);
            // The first step is 0.3 s and later ones 0.2 s. With vertical velocity -2, the first
            // step gives -7.7, lowering y by 2.31 and moving x by 3.
            float step = 0.3f;
            float maxTime = 0;
            while (pos.y > 0)
            {
                maxTime += step;
                vel.y += gravityActual_c * step;
                pos += vel * step;
                step = 0.2f;
                if (IsAboveComponent<GroundTag>(pos, Color.green))
                {
                    return false;
                }
            }
            return true;
        }
        static bool ShouldFallDownRight(BelowTheBeltAltPlayer myPlayer)
        {
            return ShouldFallDown(myPlayer, 1);
        }
        static bool ShouldFallDownLeft(BelowTheBeltAltPlayer myPlayer)
        {
            return ShouldFallDown(myPlayer, -1);
        }

        /// <summary>
        /// Convenience overload that discards the found component.
        /// </summary>
        static bool IsAboveComponent<T>(Vector3 position, Color tempColor, float maxDistance = 25) where T : Component
        {
            T _;
            return IsAboveComponent<T>(position, tempColor, out _, maxDistance);
        }
        static bool IsAboveComponent<T>(Vector3 position, Color tempColor, out T collided, float maxDistance = 25) where T : Component
        {
            // A negative maxDistance casts upward instead of downward, with the length taken as
            // its absolute value.
            RaycastHit[] hitInfos = Physics.RaycastAll(position, maxDistance >= 0 ? Vector3.down : Vector3.up, Mathf.Abs(maxDistance), layerMask);
            // The first hit carrying T wins. Unity's RaycastAll does not sort hits by distance, so
            // it is not necessarily the closest.
            for (int i = 0; i < hitInfos.Length; i++)
            {
                T groundCheck = hitInfos[i].collider.GetComponent<T>();
                if (groundCheck != null)
                {
                    collided = groundCheck;
                    return true;
                }
            }

            collided = null;
            return false;
        }

        /// <summary>
        /// Gates the obstacle heuristic to segments with falling blocks whose spawner period is at
        /// most 5. In balloon segments it also requires near-zero horizontal speed and ground
        /// below; elsewhere the player must be on the ground.
        /// </summary>
        static bool ShouldCheckForFalling(BelowTheBeltAltPlayer myPlayer, BelowTheBeltAltSegmentAttributeWatcher watcher)
        {
            if (!watcher.HasAttribute(BelowTheBeltAltSegmentAttributeWatcher.Attribute.HasFallingBlocks) ||
                watcher.mostRecentSegment.GetComponentInChildren<BelowTheBeltAltBoxSpawner>().spawnPeriod > 5)
            {
                return false;
            }

            if (watcher.HasAttribute(BelowTheBeltAltSegmentAttributeWatcher.Attribute.HasBalloons))
            {
                return Mathf.Abs(myPlayer.MyRigidbody.velocity.x) < 1.5f && IsAboveComponent<GroundTag>(myPlayer.transform.position, Color.green);
            }
            return myPlayer.IsOnGround();
        }

        /// <summary>
        /// Looks 2 units down for a conveyor moving more negatively than targetSpeed. A conveyor at
        /// -5 fails the default of -7 but passes the -4 used by randomDelayHeuristic.
        /// </summary>
        static bool IsOnFastReverseConveyor(BelowTheBeltAltPlayer myPlayer, float targetSpeed = -7)
        {
            RaycastHit hitInfo;
            if (!Physics.Raycast(myPlayer.transform.position, Vector3.down, out hitInfo, 2, layerMask))
            {
                return false;
            }
            var conveyor = hitInfo.collider.GetComponent<ConveyorController>();
            if (conveyor == null)
            {
                return false;
            }
            return conveyor.CurrentSpeed < targetSpeed;
        }

        /// <summary>
        /// True only in CheepCheep segments, when ground is below the player and it is almost
        /// stopped horizontally (speed under 0.2).
        /// </summary>
        static bool IsInCheepCheepSafety(BelowTheBeltAltPlayer myPlayer, BelowTheBeltAltSegmentAttributeWatcher watcher)
        {
            if (!watcher.HasAttribute(BelowTheBeltAltSegmentAttributeWatcher.Attribute.CheepCheep))
            {
                return false;
            }

            return IsAboveComponent<GroundTag>(myPlayer.transform.position, Color.grey) && Mathf.Abs(myPlayer.MyRigidbody.velocity.x) < 0.2f;
        }
        #endregion

        /// <summary>
        /// Each Heuristic pairs a condition with a factory that builds the states to run when it is
        /// chosen. The list assembled at the end fixes the order passed to OrderedStateful.
        /// </summary>
        private List<OrderedStateful.Heuristic> CreateAIStates(PlayerProfile playerProfile, BelowTheBeltAltPlayer myPlayer)
        {
            var watcher = myPlayer.GetComponent<BelowTheBeltAltSegmentAttributeWatcher>();
            // ID: 0
            var randomDelayHeuristic = new OrderedStateful.Heuristic(() => {
                // The first argument depends on difficulty: float.MaxValue for AI_Hard, 70 for
                // AI_Medium and 30 otherwise.
                float num = (playerProfile.inputSourceType == PlayerProfile.PlayerType.AI_Hard ? float.MaxValue : (playerProfile.inputSourceType == PlayerProfile.PlayerType.AI_Medium ? 70 : 30));
                return core.Random.RangeTimed(num, watcher.timer) && !IsOnFastReverseConveyor(myPlayer, targetSpeed: -4);
            }, () =>
            {
                var states = new List<State>();
                // AI_Hard gets a zero-length delay, AI_Medium 0.2 to 0.5 s and others 0.4 to 1.0
                // s. The watcher timer is then set to minus that delay.
                float mult = (playerProfile.inputSourceType == PlayerProfile.PlayerType.AI_Hard ? 0 : (playerProfile.inputSourceType == PlayerProfile.PlayerType.AI_Medium ? 1 : 2));
                float time = core.Random.Range(0.2f, 0.5f) * mult;
                watcher.timer = -time;
                states.Add(new RandomDelay(time, time, null));

                return states;

            });

            // ID: 1
            var advanceHeuristic = new OrderedStateful.Heuristic(() => true, () =>
            {
                var states = new List<State>();
                
                // Always applicable, and added last so every other heuristic comes before it. The
                // distance argument is 2, 3 or 5 by difficulty.
                float travelDistMult = (playerProfile.inputSourceType == PlayerProfile.PlayerType.AI_Hard ? 2 : (playerProfile.inputSourceType == PlayerProfile.PlayerType.AI_Medium ? 3 : 5));
                states.Add( new TravelAtLeastDistance(null, myPlayer.transform, Vector3.right, travelDistMult, null, 1, Vector3.right, Vector3.up, null, 0.25f));
                    
                return states;
            });

            // ID: 2
            var waitForRespawnStateHeuristic = new OrderedStateful.Heuristic(() => myPlayer.IsInRespawnSequence, () =>
            {
                // Sends no input until the player stops respawning.
                return new List<State>()
                {
                    // This means we're in respawn state!
                    new InputThenWaitForCondition(() => !myPlayer.IsRespawning, 0.1f, new InputThenWaitForCondition.InputState(false, false))
                };
            });

            // ID: 3
            var destroyBlockHeuristic = new OrderedStateful.Heuristic(() =>
                watcher.HasAttribute(BelowTheBeltAltSegmentAttributeWatcher.Attribute.HasObstacles) &&
                    myPlayer.IsOnGround() && IsSomethingInTheWay(myPlayer.transform, playerProfile.inputSourceType),
            () =>
            {
                var go = GetSomethingInTheWay(myPlayer.transform, playerProfile.inputSourceType);
                // The blocking object's world height scales the pause between inputs. A height of
                // 2 gives 0.1 * 2 * 1.05 = 0.21 s.
                float maxCubeJumpTime = go.transform.lossyScale.y;
                float actualTogglePauseTime = 0.1f * maxCubeJumpTime * 1.05f;
                var states = new List<State>();
                states.Add(new PressButtonsOverTime(null, new[] {
                            new PressButtonsOverTime.InputState(0.1f, toggle:true),
                            new PressButtonsOverTime.InputState(actualTogglePauseTime),
                            new PressButtonsOverTime.InputState(0.3f)
                        }));
                // Each jump-like heuristic ends with the difficulty-based pause from InsertDelay.
                InsertDelay(states, playerProfile);
                return states;
            });

            // ID: 4
            var shortHopHeuristic = new OrderedStateful.Heuristic(() => myPlayer.IsOnGround() && CouldShortHopRight(myPlayer) &&
            IsThereAPitAhead(myPlayer.transform, true), () =>
            {
                var states = new List<State>();
                // A brief toggled press followed by 0.2 s of input.
                states.Add(
                        new PressButtonsOverTime(null, new[] {new PressButtonsOverTime.InputState(0.1f, toggle:true), new PressButtonsOverTime.InputState(0.2f)}));
                InsertDelay(states, playerProfile);
                return states;
            });

            // ID: 5
            var fullJumpHeuristic = new OrderedStateful.Heuristic(() => myPlayer.IsOnGround() && CouldFullJumpRight(myPlayer)
             && IsThereAPitAhead(myPlayer.transform, true), () =>
             {
                 var states = new List<State>();
                 // Same press pattern as the short hop, but followed by 0.6 s.
                 states.Add(
                        new PressButtonsOverTime(null, new[] {new PressButtonsOverTime.InputState(0.1f, toggle:true), new PressButtonsOverTime.InputState(0.6f)}));
                 InsertDelay(states, playerProfile);
                 return states;
             });

            // ID: 6
            var fallHeuristic = new OrderedStateful.Heuristic(() =>
            {
                // Looks in the direction of current horizontal motion, treating zero as moving
                // right.
                bool isMovingRight = myPlayer.MyRigidbody.velocity.x >= 0;
                return myPlayer.MyRigidbody.velocity.y < 0 && ShouldFallDown(myPlayer, isMovingRight ? 1 : -1) && IsThereAPitAhead(myPlayer.transform, isMovingRight);
            }, () =>
            {
                // Get width of ground to see if we should control horizontal movement...
                Transform groundTransform = null;
                GroundTag groundTag;
                IsAboveComponent<GroundTag>(myPlayer.transform.position, Color.gray, out groundTag);
                // Only ground narrower than 3 units becomes a target to steer onto.
                if (groundTag.GetComponent<Collider>().bounds.size.x < 3)
                {
                    groundTransform = groundTag.transform;
                }
                var states = new List<State>();

                // Cancel existing horizontal movement
                if (myPlayer.MyRigidbody.velocity.x != 0)
                {
                    // A 0.01 s tap opposite to the current horizontal velocity, then 0.07 s of
                    // neutral input.
                    states.Add(new PressButtonsOverTime(null, new[]
                    {
                        new PressButtonsOverTime.InputState(0.01f, left:-Mathf.Sign(myPlayer.MyRigidbody.velocity.x)),
                        new PressButtonsOverTime.InputState(0.07f, left: 0)
                    }));
                }

                if (groundTransform != null)
                {
                    // Steers only along x (FilterAxes) toward the narrow ground and stops once the
                    // player is grounded.
                    states.Add(new GoToPosAndDoThing(null, myPlayer.transform, groundTransform, null, 0.5f, s =>
                    {
                        // Set vertical velocity to 0
                        myPlayer.MyRigidbody.velocity = myPlayer.MyRigidbody.velocity.MultiplyBy(0, 1, 0);
                    }, 
                    1, Vector3.right, Vector3.up, () => myPlayer.IsOnGround(), float.MaxValue)
                    {
                        FilterAxes = Vector3.right,
                    });
                }
                // Holds until the player lands or starts respawning.
                states.Add(new InputThenWaitForCondition(() => myPlayer.IsOnGround() || myPlayer.IsInRespawnSequence, 0.1f,
                    new InputThenWaitForCondition.InputState(false, false)));
                return states;
            });

            // ID: 7
            var balloonPopHeuristic = new OrderedStateful.Heuristic(() => IsAboveComponent<BelowTheBeltAltBalloon>(myPlayer.transform.position, Color.blue, 2.5f),
            () =>
            {
                // Used when a balloon is within 2.5 units below the player.
                return new List<State>()
                {
                    new PressButtonsOverTime(null, new[] {new PressButtonsOverTime.InputState(0.01f, toggle:true, left: 0), new PressButtonsOverTime.InputState(0.3f, left: 0)})
                };
            });

            // ID: 8
            var postObstacleHeuristic = new OrderedStateful.Heuristic(() =>
            {
                return watcher.HasAttribute(BelowTheBeltAltSegmentAttributeWatcher.Attribute.GoForItRegion);
            }, () =>
            {
                var states = new List<State>();
                // Travels to 0.5 short of the recorded segment position, then presses and holds
                // for 0.6 s.
                float targetDist = watcher.mostRecentSegmentPos.x - myPlayer.transform.position.x - 0.5f;
                states.Add(new TravelAtLeastDistance(null, myPlayer.transform, Vector3.right, targetDist, null, 1, Vector3.right, Vector3.up, null, -1));
                states.Add(new PressButtonsOverTime(null, new[] {new PressButtonsOverTime.InputState(0.01f, toggle:true),
                        new PressButtonsOverTime.InputState(0.6f)}));
                return states;
            });

            // ID: 10
            var getOverOtherObstaclesHeuristic = new OrderedStateful.Heuristic(() => ShouldCheckForFalling(myPlayer, watcher), () =>
            {
                var states = new List<State>();

                // De-momentumify if we're on floaty
                bool hasFloaty = watcher.HasAttribute(BelowTheBeltAltSegmentAttributeWatcher.Attribute.HasBalloons);
                if (hasFloaty)
                {
                    // This velocity change happens when the states are built, not when they run.
                    myPlayer.MyRigidbody.velocity = myPlayer.MyRigidbody.velocity.MultiplyBy(0, 1, 0);
                }
                float onConveyorSpeed = 0;
                RaycastHit hitInfo;
                if (Physics.Raycast(myPlayer.transform.position, Vector3.down, out hitInfo, 2, layerMask))
                {
                    var conveyor = hitInfo.collider.GetComponent<ConveyorController>();
                    if (conveyor != null)
                    {
                        onConveyorSpeed = conveyor.CurrentSpeed;
                    }
                }

                // Converts conveyor speed into counter input at 70 percent of the assumed move
                // speed. A conveyor at -5 gives 0.35.
                float moveTowardsAmt = -onConveyorSpeed * 0.7f / maxMoveSpeed_c;
                // On a conveyor this counters its push for 0.2 s; in balloon segments it is a
                // toggled press with no horizontal input; otherwise no input is given.
                PressButtonsOverTime.InputState[] moveTowardsConveyorState = onConveyorSpeed != 0 ? new[] { new PressButtonsOverTime.InputState(0.2f, left: moveTowardsAmt) } :
                                    (watcher.HasAttribute(BelowTheBeltAltSegmentAttributeWatcher.Attribute.HasBalloons) ? new[] {
                                        new PressButtonsOverTime.InputState(0.2f, toggle:true, left: 0) } : new PressButtonsOverTime.InputState[0]);

                // Balloon segments use a smaller height margin for the crossing test below.
                float heightBuffer = hasFloaty ? 3 : 6;
                // Watches points 8 ahead at heights 2, 5 and 10 for objects with a Rigidbody while
                // the player is not falling. It finishes once the player is above the target's
                // height minus the buffer, then jumps.
                states.Add(new FindAndWatchTarget(new List<Vector3>
                    {
                        new Vector3(8, 2, 0),
                        new Vector3(8, 5, 0),
                        new Vector3(8, maxMoveSpeed_c, 0)
                    }, myPlayer.transform,
                    // Before the player goes over the designated point, do:
                    go => go.GetComponent<Rigidbody>() != null && (myPlayer.MyRigidbody.velocity.y > -0.1f),
                    // When the player crosses the designated point, do:
                    go => myPlayer.transform.position.y > go.transform.position.y - heightBuffer && myPlayer.MyRigidbody.velocity.y > -1,
                    moveTowardsConveyorState));
                states.Add(new PressButtonsOverTime(null, new[] {new PressButtonsOverTime.InputState(0.01f, toggle:true),
                        new PressButtonsOverTime.InputState(0.6f)}));
                return states;

            });

            // ID: 11
            var goBackwardsHeuristic = new OrderedStateful.Heuristic(() => IsOnFastReverseConveyor(myPlayer), () =>
            {
                // A short toggled tap, a brief hold, then 0.4 s with no horizontal input.
                return new List<State>()
                {
                    new PressButtonsOverTime(null, new[] {new PressButtonsOverTime.InputState(0.05f, toggle:true),
                            new PressButtonsOverTime.InputState(0.05f), new PressButtonsOverTime.InputState(0.4f, left: 0)})
                };
            });

            // ID: 12
            var cheepCheepHeuristic = new OrderedStateful.Heuristic(() => IsInCheepCheepSafety(myPlayer, watcher), () =>
            {
                // Watches 12 units ahead for MovableTag objects rising while moving left. It jumps
                // once the target's upward speed drops below 2.
                return new List<State>()
                {
                    // Wait till the CheepCheep is approaching the highest point :p
                    new FindAndWatchTarget(new List<Vector3>{
                        Vector3.right * maxJumpSpeed_c
                    }, myPlayer.transform, go => go.GetComponent<MovableTag>() != null && go.GetComponent<Rigidbody>().velocity.y > 0 && go.GetComponent<Rigidbody>().velocity.x < 0,
                    
                    go => go.GetComponent<Rigidbody>().velocity.y < 2 && myPlayer.MyRigidbody.velocity.y > -1),

                    new PressButtonsOverTime(null, new[] {new PressButtonsOverTime.InputState(0.1f, toggle:true),
                        new PressButtonsOverTime.InputState(0.6f)})
                };
            });

            // Final order: respawn wait, random delay, then (AI_Hard only) obstacles, balloon,
            // go-for-it region, cheepCheep, short hop, full jump, fall, block, reverse conveyor
            // and advance. Other difficulties get nine heuristics and AI_Hard gets twelve.
            List<OrderedStateful.Heuristic> heuristics = new List<OrderedStateful.Heuristic>();
            heuristics.Add(waitForRespawnStateHeuristic);
            heuristics.Add(randomDelayHeuristic);
            if(playerProfile.inputSourceType == PlayerProfile.PlayerType.AI_Hard)
            {
                heuristics.Add(getOverOtherObstaclesHeuristic);
            }
            heuristics.Add(balloonPopHeuristic);
            heuristics.Add(postObstacleHeuristic);
            if (playerProfile.inputSourceType == PlayerProfile.PlayerType.AI_Hard)
            {
                heuristics.Add(cheepCheepHeuristic);
            }
            heuristics.Add(shortHopHeuristic);
            heuristics.Add(fullJumpHeuristic);
            heuristics.Add(fallHeuristic);
            heuristics.Add(destroyBlockHeuristic);
            if (playerProfile.inputSourceType == PlayerProfile.PlayerType.AI_Hard)
            {
                heuristics.Add(goBackwardsHeuristic);
            }
            heuristics.Add(advanceHeuristic);
            return heuristics;
        }

        #endregion
    }
}
