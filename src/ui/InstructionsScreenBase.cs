/*
 * Shows a per-player ready screen for a minigame, waits until every player has pressed their ready
 * button, then fades out and destroys itself. Initialize builds a cursor under each player's
 * button, wraps non-human input so it presses A on its own, adds a do-nothing pause handler per
 * player and starts a fade-in. SignalReady clears one bit per player. When none remain, FadeOut
 * runs and its completion destroys the object, whose OnDestroy removes the handlers, disposes the
 * wrapped input and calls onFinish.
 */
using core;
using core.command;
using minigame;
using player;
using shared;
using shared.initialize;
using System;
using System.Collections.Generic;
using time;
using UnityEngine;
using UnityEngine.UI;

namespace ui {

    /// <summary>
    /// Primarily responsible for notifying players on how to input for the indicated minigame.
    /// Optionally has ready buttons that need to be selected, but which aren't meant to signal
    /// to the minigame that the player actually attempted either side - just to get past this
    /// This also should not have its logic locked to specific steps - that is a job for the subclass
    /// itself though, since there's no turn to be read during instructions itself at the moment.
    /// </summary>
    public abstract class InstructionsScreenBase : MonoBehaviour {

        /// <summary>
        /// Indexed by player position, so it needs at least as many entries as there are players
        /// passed to Initialize.
        /// </summary>
        [SerializeField]
        [Tooltip("In player order, the \"buttons\" that are used by a player to signal that they're ready.")]
        private List<MinigameInstructionReadyButton> readyPerPlayerButtons = null;

        [SerializeField]
        private CanvasGroup canvasGroup = null;

        private List<RectTransform> readyPerPlayerTransforms = new List<RectTransform>();
        private List<Callbacks.Void> aiInputDisposers = new List<Callbacks.Void>();
        private List<PauseInputAndProfile> playerPauseInputs = new List<PauseInputAndProfile>();

        /// <summary>
        /// One bit per player still to ready up, with bit i standing for player i.
        /// </summary>
        private short readiesLeftBits = 0;

        private const float fadeTime_c = 1f;

        private Callbacks.Void onFinish = null;

        public virtual void Initialize(IList<PlayerProfile> currentPlayers, Callbacks.Void onFinish, bool isSplitscreen) {
            for(int i = 0; i < currentPlayers.Count; ++i) {
                PlayerProfile thisProfile = currentPlayers[i];
                RegisterPlayerForPauseBlocking(thisProfile);
                if(thisProfile.inputSourceType != PlayerProfile.PlayerType.Human) {
                    // Non-human players get their input source wrapped with a 2-second wait, and
                    // DisposeInput is kept so OnDestroy can release the wrapper.
                    input.ai.WaitThenA waiter = new input.ai.WaitThenA( thisProfile.inputSource, thisProfile,
                                                thisProfile.inputSourceType, 2f );
                    thisProfile.SetInputSource(waiter, thisProfile.inputSourceType);
                    aiInputDisposers.Add( thisProfile.DisposeInput );
                }

                MenuCursor addedCursor = ResourceLoader.Instantiate("Minigame/Shared/ReadyCursor", false, readyPerPlayerButtons[i].transform)
                                                         .GetComponentOrThrow<MenuCursor>();
                addedCursor.Initialize(thisProfile, ( thisCursor, thisSelectable ) => {}, readyPerPlayerButtons[i], false, () => {}, false);
                // The cursor is created under the button, and its Initialize highlights that
                // button, which reparents the cursor onto it, so parent.parent is the button's own
                // parent.
                readyPerPlayerTransforms.Add(( addedCursor.transform.parent.parent ).GetComponent<RectTransform>());

                IInitializeWithPlayerProfile[] initializers = addedCursor.GetComponentsInChildren<IInitializeWithPlayerProfile>();
                for(int k = 0; k < initializers.Length; ++k) {
                    initializers[k].Initialize(currentPlayers[i]);
                }

                addedCursor.GetComponentInChildren<PlayerHandAnimator>().SetState(PlayerHandAnimator.AnimationState.CanPoint);
                readyPerPlayerButtons[i].Initialize(thisProfile, SignalReady);

                // The search includes the cursor object itself, so this may be the cursor's own
                // RectTransform; it is shifted 45 units to the right.
                RectTransform placementHolder = addedCursor.GetComponentInChildren<RectTransform>();
                placementHolder.anchoredPosition = placementHolder.anchoredPosition.AddTo(45f, 0f);
            }

            // Sets the low bit for each player; for example, three players give 2^3 - 1 = 7,
            // binary 111.
            readiesLeftBits = (short)( Math.Pow(2, currentPlayers.Count) - 1 );
            this.onFinish = onFinish;

            // Reads entries 0 to 3, so splitscreen needs four players. Entry 0 is mirrored
            // vertically, entry 1 then takes entry 3's x and entry 0's new y, and entry 2 takes
            // entry 0's x.
            if(isSplitscreen) {
                readyPerPlayerTransforms[0].anchoredPosition = readyPerPlayerTransforms[0].anchoredPosition.MultiplyBy( 1f, -1f );
                readyPerPlayerTransforms[1].anchoredPosition = new Vector2( readyPerPlayerTransforms[3].anchoredPosition.x, readyPerPlayerTransforms[0].anchoredPosition.y );
                readyPerPlayerTransforms[2].anchoredPosition = new Vector2( readyPerPlayerTransforms[0].anchoredPosition.x, readyPerPlayerTransforms[2].anchoredPosition.y );
            }

            canvasGroup.alpha = 0f;
            StartCoroutine( Coroutines.LerpCanvasAlpha( canvasGroup, 1f, false, fadeTime_c ) );
        }

        private struct PauseInputAndProfile {
            public ICommand registeredCommand;
            public PlayerProfile playerProfile;

            public PauseInputAndProfile(ICommand command, PlayerProfile playerProfile) {
                this.registeredCommand = command;
                this.playerProfile = playerProfile;
            }
        }

        private void RegisterPlayerForPauseBlocking(PlayerProfile playerProfile) {
            ExecuteCommand pausedCommand = new ExecuteCommand( () => {} );
            playerPauseInputs.Add(new PauseInputAndProfile( pausedCommand, playerProfile ) );
            playerProfile.OnPauseButtonHit.Add( pausedCommand );
        }

        private void UnregisterPlayersForAllInput() {
            for(int i = 0; i < playerPauseInputs.Count; ++i) {
                playerPauseInputs[i].playerProfile.OnPauseButtonHit.Remove( playerPauseInputs[i].registeredCommand );
            }

            for(int i = 0; i < aiInputDisposers.Count; ++i) {
                aiInputDisposers[i]();
            }
        }

        private void SignalReady(int playerIndex) {
            Text playerReadyState = readyPerPlayerButtons[playerIndex].GetComponentInChildren<Text>();
            playerReadyState.text = "player_readied";

            // For example, with bits 7 and playerIndex 1 the bit is 2, and 7 & ~2 leaves 5;
            // readying the same player again changes nothing.
            int playerBit = (int)( Math.Pow( 2, playerIndex ) );
            readiesLeftBits = (short)( readiesLeftBits & ~ ( playerBit ) );

            // Reaching zero starts a one-second fade whose completion calls Destroy.
            if(readiesLeftBits <= 0) {
                FadeOut(1f);
            }
        }

        protected virtual void FadeOut(float duration) {
            StartCoroutine( Coroutines.LerpCanvasAlpha( canvasGroup, 0f, false, duration, Destroy ) );
        }

        protected virtual void Destroy() {
            UnityEngine.Object.Destroy(base.gameObject);
        }

        /// <summary>
        /// Runs however the object is destroyed, so the handlers are removed and onFinish is called
        /// only once the screen is gone.
        /// </summary>
        public void OnDestroy() {
            UnregisterPlayersForAllInput();
            if(onFinish != null) {
                onFinish();
            }
        }
    }
}
