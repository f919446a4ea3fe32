/*
 * Routes each player's pause button to a PauseCommand that opens one shared pause screen and stops
 * time. The screen's unpause callback destroys the screen and resumes time. RegisterForPause
 * attaches one command per player and builds a spare command for the game's backup player.
 * CheckForNoHumans attaches that spare command on slow updates only while no human player is
 * present, and detaches it once one appears. SuspendPause swaps each command's callIfSuspended to
 * FlashCantPause, so a press shows a can't-pause image instead of pausing. SuspendPause
 * dereferences systemPauseCommand, so RegisterForPause must have run first whenever the suspension
 * state actually changes.
 */
using core;
using core.command;
using player;
using shared;
using System;
using System.Collections.Generic;
using time;
using UnityEngine;
using UnityEngine.UI;
using ui;

namespace time
{
    public class PauseHandler
    {
        private const string CantPauseImagePath_c = "Shared/UI/CantPause";
        /// <summary>
        /// Commands hooked to players, in the order of the list given to RegisterForPause, plus the
        /// system command appended while it is attached; MimicPause indexes into this order.
        /// </summary>
        private List<PauseCommand> pauseCommands = new List<PauseCommand>();
        private PauseCommand systemPauseCommand;
        private bool isSystemPauseCommandActive = false;
        private bool isPauseSuspended = false;

        /// <summary>
        /// For the given players, handle what should happen when the pause button is pressed.
        /// </summary>
        /// <param name="currentPlayers">A list of the players we're concerned about.</param>
        /// <param name="pauseScreenResourcePath">Path to pause screen.</param>
        /// <param name="initializeData">Data to pass along when initializing the pause screen.</param>
        public void RegisterForPause(IList<PlayerProfile> currentPlayers, string pauseScreenResourcePath, PauseScreenController.InitializeData initializeData)
        {
            pauseCommands = new List<PauseCommand>();
            foreach(PlayerProfile each in currentPlayers)
            {
                PauseCommand pc = new PauseCommand(each, pauseScreenResourcePath, initializeData);
                // New commands inherit the current suspension, so registering again while
                // suspended still flashes rather than pauses.
                pc.callIfSuspended = isPauseSuspended ? FlashCantPause : (Callbacks.VInt)null;
                each.OnPauseButtonHit.Add(pc);
                pauseCommands.Add(pc);
            }

            // Built here but not attached; CheckForNoHumans attaches it only when no current
            // player is human, so pause input from the backup player works then.
            systemPauseCommand = new PauseCommand(Game.Instance.DefaultPlayerBackup, pauseScreenResourcePath, initializeData);
            systemPauseCommand.callIfSuspended = isPauseSuspended ? FlashCantPause : (Callbacks.VInt)null;

            // Slow updates accumulate scaled time, so this human check does not run while the game
            // is paused.
            Game.Instance.Updater.RegisterForUpdateSlow(CheckForNoHumans);
        }
        public void UnregisterForPause()
        {
            for(int i = 0; i < pauseCommands.Count; ++i)
            {
                pauseCommands[i].pausingPlayer.OnPauseButtonHit.Remove(pauseCommands[i]);
                pauseCommands[i] = null;
            }
            pauseCommands.Clear();

            Game.Instance.Updater.UnregisterForUpdateSlow(CheckForNoHumans);
        }

        private void CheckForNoHumans(float unused)
        {
            if(Game.Instance == null || Game.Instance.CurrentPlayers == null)
            {
                return;
            }

            // Returns at the first human found; the system command is attached only after the loop
            // finds no human, which includes an empty player list.
            for(int i = 0; i < Game.Instance.CurrentPlayers.Count; ++i)
            {
                if(Game.Instance.CurrentPlayers[i].inputSourceType == PlayerProfile.PlayerType.Human)
                {
                    if(isSystemPauseCommandActive)
                    {
                        Game.Instance.DefaultPlayerBackup.OnPauseButtonHit.Remove(systemPauseCommand);
                        pauseCommands.Remove(systemPauseCommand);
                        isSystemPauseCommandActive = false;
                    }
                    return;
                }
            }

            if(!isSystemPauseCommandActive)
            {
                Game.Instance.DefaultPlayerBackup.OnPauseButtonHit.Add(systemPauseCommand);
                pauseCommands.Add(systemPauseCommand);
                isSystemPauseCommandActive = true;
            }
        }

        public void SuspendPause(bool shouldSuspend)
        {
            if(isPauseSuspended == shouldSuspend)
                return;

            for(int i = 0; i < pauseCommands.Count; ++i)
            {
                // Existing commands get the new callback in place; the system command is updated
                // separately because it is only in pauseCommands while attached.
                pauseCommands[i].callIfSuspended = shouldSuspend ? FlashCantPause : (Callbacks.VInt)null;
            }
            systemPauseCommand.callIfSuspended = shouldSuspend ? FlashCantPause : (Callbacks.VInt)null;
            isPauseSuspended = shouldSuspend;
        }
        private class PauseCommand : ICommand
        {
            public PlayerProfile pausingPlayer { get; private set; }
            public Callbacks.VInt callIfSuspended { get; set; }

            private string pauseScreenResourcePath;
            private PauseScreenController.InitializeData initializeData;
            /// <summary>
            /// Static, so all commands share one pause screen: while any player's screen is up,
            /// IsVisibleAndPaused is true for every command and another press opens nothing.
            /// </summary>
            private static GameObject existingPauseScreenObject_s = null;
            private static int existingPauseScreenIndex_s = -1;

            public PauseCommand(PlayerProfile pauserPlayer, string pauseScreenResourcePath, PauseScreenController.InitializeData initializeData)
            {
                pausingPlayer = pauserPlayer;
                this.pauseScreenResourcePath = pauseScreenResourcePath;
                this.initializeData = initializeData;
            }

            public bool IsVisibleAndPaused
            {
                get { return existingPauseScreenObject_s != null; }
            }

            public bool IsInputForPausingPlayer
            {
                get { return existingPauseScreenIndex_s == pausingPlayer.PlayerIndex; }
            }

            public void Execute()
            {
                // Suspension only applies while no screen is open; with a screen already up,
                // execution falls through to the check below and does nothing.
                if (callIfSuspended != null && existingPauseScreenObject_s == null)
                {
                    callIfSuspended.Invoke(pausingPlayer.PlayerIndex);
                    return;
                }

                if (IsVisibleAndPaused == false)
                {
                    // Creates the screen, gives it DoUnpause as its close callback, then stops
                    // time; the loaded object must carry a PauseScreenController.
                    existingPauseScreenObject_s = ResourceLoader.Instantiate(pauseScreenResourcePath);
                    existingPauseScreenObject_s.GetComponent<PauseScreenController>().Initialize(pausingPlayer, initializeData, DoUnpause);
                    Time.Pause();

                    existingPauseScreenIndex_s = pausingPlayer.PlayerIndex;
                }
            }

            private void DoUnpause()
            {
                // Clearing the static reference lets the next pause press from any player open a
                // new screen.
                UnityEngine.Object.Destroy(existingPauseScreenObject_s);
                existingPauseScreenObject_s = null;
                Time.Unpause();
            }

            public bool Equals(ICommand other)
            {
                PauseCommand otherCommand = other as PauseCommand;
                return otherCommand != null && pausingPlayer == otherCommand.pausingPlayer && pauseScreenResourcePath.Equals(otherCommand.pauseScreenResourcePath);
            }
        }

        private static void FlashCantPause(int playerIndex)
        {
            GameObject cantPausePrefab = ResourceLoader.Instantiate(CantPauseImagePath_c);
            // Picks a texture by 1-based player number, never below 1: index 0 gives P1, index 2
            // gives P3, and index -1 also gives P1.
            cantPausePrefab.GetComponentInChildren<RawImage>().texture = ResourceLoader.Get<UnityEngine.Texture>(string.Format("INPUTCONFIG_P{0}_PAUSEBUTTON", Math.Max(1, playerIndex + 1)));
        }

        public void MimicPause(int playerIndex)
        {
            // playerIndex is a position in pauseCommands, not a lookup by
            // PlayerProfile.PlayerIndex.
            pauseCommands[playerIndex].Execute();
        }
    }
}
