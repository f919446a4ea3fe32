/*
 * Runs each game of the alternate Smartography mode: ten rounds, each with three target regions,
 * where the first player to reach each region earns points. Players report through
 * ReportPlayerScored or ReportPlayerDamage. These record who claimed which region and clear that
 * player's bit in a pending mask. The round ends once every tracked player has reported or all
 * three regions are claimed, and the timer running out also ends it. FinishAdvanceRound builds
 * this per-round state, so it has to run before the round's first report. AI players aim at hidden
 * transforms that sit on target regions and are moved off a region once it is claimed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using ui;

using player;
using audio;
using UnityEngine.UI;
using TMPro;

using core;
using static core.Callbacks;
using shared;

namespace minigame.Smartography {
    /// <summary>
    /// Script that manages the inputs and state of each individual game of Smartography_alt.
    /// </summary>
    public class SmartographyAltController : SmartographyController {
        [SerializeField, Tooltip("Replaces the single TargetRegionOutput. 3 are expected.")]
        RawImage[] targetRegionOutputs;
        [SerializeField, Tooltip("Replaces the staticDisplay. 3 are expected.")]
        RectTransform[] staticDisplays;
        /// <summary>
        /// Holds the player index that first reached each of the three regions this round, indexed
        /// by region, or -1 while that region is unclaimed.
        /// </summary>
        List<int> firstPlayerToRegion;
        /// <summary>
        /// The first and second reports this round that carry a region; EndRound uses them to rank
        /// the bonus each region holder receives.
        /// </summary>
        int firstFirstPlayer;
        int secondFirstPlayer;
        [SerializeField]
        Text roundNumberOutput;
        int currentRound = 1;
        const int numRounds_c = 10;

        /// <summary>
        /// Bitmask of players who have not reported yet this round; bit n stands for player index
        /// n.
        /// </summary>
        short playersUnreported;

        /// <summary>
        /// Positions of regions still unclaimed this round; an AI target pushed off a claimed
        /// region is moved to one of these.
        /// </summary>
        List<Vector3> availableTargets = new List<Vector3>();

        protected override void DoShowInstructions() {
            ShowInstructions(
                "Smartography_alt",
                "Smartography_alt_name",
                MinigameInstructionDisplayer.GifDisplayType.Single,
                false,
                "Smartography_alt_instructions1",
                "Smartography_alt_instructions1",
                () => new ReadyGoDisplayer(StartMinigame, mainCanvas.GetComponent<RectTransform>(), "Ready...", 30, "GO!", 42),
                false,
                false
            );
        }

        protected override float timerDuration {
            get {
                return 15;
            }
        }

        protected override string PlayerPrefabPath {
            get {
                return "Minigame/Smartography_alt/Player";
            }
        }

        /// <summary>
        /// One hidden transform per player, handed out in turn to AI players as the point they aim
        /// at.
        /// </summary>
        Transform[] aiTargets;
        int aiTargetsIndex;
        /// <summary>
        /// Hands out the next AI target round-robin and snaps it onto a random active region, which
        /// may already be claimed. With 3 targets the index goes 0, 1, 2, then wraps back to 0.
        /// </summary>
        protected override Transform GetActualTarget() {
            Transform result = aiTargets[aiTargetsIndex];
            aiTargetsIndex = aiTargetsIndex >= aiTargets.Length - 1 ? 0 : aiTargetsIndex + 1;
            result.position = activeTargetRegionObjects[core.Random.Range(0, activeTargetRegionObjects.Count)].transform.position;
            return result;
        }
        protected override RectTransform[] GetStaticObjects() {
            return staticDisplays;
        }
        protected override RawImage[] GetOutputTextures() {
            return targetRegionOutputs;
        }
        protected override void OnTimerExpire() {
            EndRound();
        }
        protected override URetT<SmartographyAI.Data, PlayerProfile.PlayerType> ChooseAiBehavior() {
            return SmartographyAI.GetAltAiData;
        }
        protected override void OnGameEnd() {

        }
        protected override void Initialize(IList<PlayerProfile> currentPlayers) {
            base.Initialize(currentPlayers);
            
            // Region size shrinks as the count grows: n=2 gives 160, n=10 gives 128, n=20 gives
            // 96, and 27 or more gives 64.
            map.GetTargetRegionDimForCount = n => (n < 3 ? 160 : (n < 15 ? 128 : (n < 27 ? 96 : 64)));

            // Created once per game, one per player, and reused in every round.
            aiTargets = new Transform[currentPlayers.Count];
            for (int i = 0; i < aiTargets.Length; i++) {
                aiTargets[i] = new GameObject("AI target "+i).transform;
            }
        }

        protected override void FinishAdvanceRound() {
            timer.Reset();
            // For round 3 this shows "RoundFull 03/10".
            roundNumberOutput.text = "RoundFull " + currentRound.ToString("00") + "/" + numRounds_c;
            // 15 sets bits 0 to 3, one per player index, so the round can end once all four
            // players have reported.
            playersUnreported = 15;
            // Three slots, one per target region, all starting unclaimed.
            firstPlayerToRegion = new List<int>(new int[]{-1,-1,-1});
            firstFirstPlayer = -1;
            secondFirstPlayer = -1;

            // Rebuilt from the active regions so that claims from the previous round do not carry
            // over.
            availableTargets.Clear();
            for (int i = 0; i < activeTargetRegionObjects.Count; i++) {
                availableTargets.Add(activeTargetRegionObjects[i].transform.position);
            }

            // Each AI target starts the round on a random region, possibly the same one as another
            // target.
            for (int i = 0; i < aiTargets.Length; i++) {
                aiTargets[i].position = activeTargetRegionObjects[core.Random.Range(0, activeTargetRegionObjects.Count)].transform.position;
            }
        }
        /// <summary>
        /// A negative regionIndex means the report has no region, so only the player's pending bit
        /// is cleared.
        /// </summary>
        protected override void ReportPlayerScored(int playerIndex, int regionIndex) {
            if (regionIndex >= 0 && firstPlayerToRegion[regionIndex] < 0) {
                firstPlayerToRegion[regionIndex] = playerIndex;
            }
            // Any report with a region counts toward this ranking, even one for a region that is
            // already claimed, so the ranking follows order of arrival rather than order of
            // claims.
            if (regionIndex >= 0 && firstFirstPlayer < 0) {
                firstFirstPlayer = playerIndex;
            } else if (regionIndex >= 0 && secondFirstPlayer < 0) {
                secondFirstPlayer = playerIndex;
            }

            // This can end the round, but the retargeting below still runs afterwards in the same
            // call.
            ReportPlayer(playerIndex);
            if (regionIndex < 0) { return; }

            // Remove drops the first matching position. AI targets sitting on the claimed region
            // move to a random remaining one, or to a random point between (-5,-5) and (5,5) when
            // none are left.
            availableTargets.Remove(activeTargetRegionObjects[regionIndex].transform.position);
            for (int i = 0; i < aiTargets.Length; i++) {
                if (aiTargets[i] != null && aiTargets[i].position == activeTargetRegionObjects[regionIndex].transform.position) {
                    aiTargets[i].position = availableTargets.Count > 0 ? availableTargets[core.Random.Range(0, availableTargets.Count)] : core.Random.RangeVector(Vector2.one * -5f, Vector2.one * 5f);
                }
            }
        }
        /// <summary>
        /// A wrong choice still counts as this player's report for the round.
        /// </summary>
        protected override void ReportPlayerDamage(int playerIndex, int regionIndex) {
            ReportPlayer(playerIndex);
        }

        void ReportPlayer(int playerIndex) {
            bool setComplete = true;
            // Checked before this player's bit is cleared; true once all three regions have a
            // first player.
            for (int i = 0; i < firstPlayerToRegion.Count; i++) {
                setComplete = setComplete && firstPlayerToRegion[i] >= 0;
            }
            // Clears bit playerIndex. For player 2, 2^2 = 4 and 15 & ~4 = 11, which leaves players
            // 0, 1 and 3 pending.
            playersUnreported = (short)(playersUnreported & ~((int)Mathf.Pow(2, playerIndex)));
            if (playersUnreported == 0 || setComplete) {
                EndRound();
            }
        }

        /// <summary>
        /// The isRoundEnding guard turns any second call, such as a timer expiry after the final
        /// report, into a no-op.
        /// </summary>
        protected void EndRound() {
            if (isRoundEnding) { return; }
            isRoundEnding = true;

            // Sized for four players and indexed by player index.
            bool[] didPlayerScore = new bool[4];
            for (int i = 0; i < firstPlayerToRegion.Count; i++) {
                int playerToDisplay = firstPlayerToRegion[i];
                if (playerToDisplay >= 0) {
                    didPlayerScore[playerToDisplay] = true;
                    Box<double> scorePointer = scorer.GetScore(playerToDisplay);
                    // Gives a bonus of 4 to the first report with a region, 3 to the second, and 2
                    // to any other region holder.
                    int extra = 5 + (firstFirstPlayer == playerToDisplay ? -1 : (secondFirstPlayer == playerToDisplay ? -2 : -3));
                    scorePointer.Value += extra;
                    TextPopOutThenFade.Factory.Create(transform,
                        players[playerToDisplay].transform.position + Vector3.forward * -0.01f,
                        Vector3.up * 1f, 3,
                        "+"+extra,
                        new TextPopOutThenFade.Factory.ColorText(players[playerToDisplay].PlayerProfile.GetPrimaryColorLighter()),
                        new TextPopOutThenFade.Factory.ApplyDrag(1f),
                        new TextPopOutThenFade.Factory.SetLayerDefaultPlusOne(12)
                    );
                }
            }
            // Every player is told whether it scored, which sets how long it waits before
            // returning to its start.
            for (int i = 0; i < players.Count; i++) {
                players[i].OnRoundEnd(didPlayerScore[i]);
            }
            // Puts a marker on every active region, and each marker is destroyed after 3.5
            // seconds.
            for (int i = 0; i < activeTargetRegionObjects.Count; i++) {
                GameObject toDestroy = ResourceLoader.Instantiate("Minigame/Smartography/RightDisplay");
                toDestroy.transform.position = activeTargetRegionObjects[i].transform.position;
                DestroyAfterTime.AddTo(toDestroy, 3.5f);
            }

            timer.Stop();
            timerDisplay.text = string.Empty;

            // After round 10 the counter becomes 11, and the game finishes 3.3 seconds later.
            // Otherwise the static effect turns on at 3.3 seconds and turns off 0.6 seconds after
            // that.
            currentRound++;
            if (currentRound > numRounds_c) {
                StartCoroutine(Coroutines.DoIn(
                    3.3f, 
                    new Void(FinishMinigame)
                ));
            } else {
                this.StartCoroutineSequence(
                    Coroutines.DoIn(3.3f, new Void(() => SetStatic(true))),
                    Coroutines.DoIn(0.6f, new Void(() => SetStatic(false)))
                );
            }
        }
    }
}
