/*
 * Gives tests a minigame controller that exposes the frame's protected state (the started flag,
 * lifetime and state wanters). It records each win, loss and end alert the frame reports. Finish
 * ends the minigame on demand; rankingsToDeclare must be set before that, since DetermineRankings
 * passes it to DeclareWinners unchanged. TestAIInput is the input handed to each computer player.
 */
using System.Collections.Generic;
using input;
using minigame;
using player;
using UnityEngine;

namespace Tests.MinigameFrame
{
    /// <summary>
    /// The least a minigame adds to the frame: its intro, once the scene is entered, shows the
    /// instructions (FishBowl's data) and then the ready-go; computer players get a TestAIInput that wants the minigame state;
    /// the rankings declared are the ones the test sets.
    /// </summary>
    public class TestMinigameController : MinigameController
    {
        /// <summary>
        /// Needs one entry per player: RankingTests expects a three-entry list in a four-player
        /// game to be refused with an ArgumentException.
        /// </summary>
        public IList<int> rankingsToDeclare;
        public readonly List<int> winners = new List<int>();
        public readonly List<int> losers = new List<int>();
        public int endAlerts;

        public bool HasStarted
        {
            get { return hasGameStarted; }
        }

        public float Lifetime
        {
            get { return gameLifetime; }
        }

        public IList<IWantMinigameState> Wanters
        {
            get { return minigameStateWanters; }
        }

        public void Finish()
        {
            FinishMinigame();
        }

        public override void OnSceneEnter()
        {
            // The base handling runs first, and only then does the intro start.
            base.OnSceneEnter();
            DoIntro();
        }

        protected override void DoIntro()
        {
            ShowInstructions("FishBowl", "FishBowl_name", MinigameInstructionDisplayer.GifDisplayType.Single, false, "FishBowl_instructions1", null, () =>
            {
                // Once the instructions close, the ready-go counts down on the main canvas and
                // then calls StartMinigame, which is what HasStarted reflects.
                new ReadyGoDisplayer(StartMinigame, mainCanvas.GetComponent<RectTransform>());
            });
        }

        protected override void SetInputSourcesOnSceneEnter(IEnumerable<PlayerProfile> playerProfiles)
        {
            foreach (PlayerProfile profile in playerProfiles)
            {
                // Humans keep the input they already have; every other player type gets a fresh
                // TestAIInput.
                if (profile.inputSourceType != PlayerProfile.PlayerType.Human)
                {
                    TestAIInput ai = new TestAIInput();
                    profile.SetInputSource(ai, profile.inputSourceType, false);
                    // Registering the input as a state wanter is what makes its starts and ends
                    // counters move.
                    minigameStateWanters.Add(ai);
                }
            }
        }

        protected override void DetermineRankings()
        {
            DeclareWinners(rankingsToDeclare);
        }

        protected override void OnPlayerWin(int playerIndex)
        {
            winners.Add(playerIndex);
        }

        protected override void OnPlayerLose(int playerIndex)
        {
            losers.Add(playerIndex);
        }

        protected override void AlertPlayersOfMinigameEnd()
        {
            endAlerts++;
        }
    }

    /// <summary>A computer player's input that gives nothing and records what it is told.</summary>
    public class TestAIInput : IInputSource, IWantMinigameState
    {
        /// <summary>
        /// starts and ends count the OnMinigameStart and OnMinigameEnd calls; isDisposed records
        /// Dispose.
        /// </summary>
        public int starts;
        public int ends;
        public bool isDisposed;

        public void OnMinigameStart() { starts++; }
        public void OnMinigameEnd() { ends++; }
        public void Dispose() { isDisposed = true; }
        public bool IsAButtonHit() { return false; }
        public bool IsAButtonReleased() { return false; }
        public bool IsBButtonHit() { return false; }
        public bool IsBButtonReleased() { return false; }
        public bool IsPauseButtonHit() { return false; }
        public bool IsPauseButtonReleased() { return false; }
        public float GetHorizontalInput() { return 0f; }
        public float GetVerticalInput() { return 0f; }
    }
}
