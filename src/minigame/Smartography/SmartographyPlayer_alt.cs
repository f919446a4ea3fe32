/*
 * An alternate Smartography cursor that locks in after a single choice. A correct or incorrect
 * result reports through the score delegates, disables input and cancels the countdown, so the
 * player stays locked until the round ends. While locked, the cursor is dimmed and a locked-in
 * graphic is shown. OnRoundEnd undoes both and runs the base return-to-start sequence one frame
 * later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using shared.objectWith;
using shared;
using Callbacks = core.Callbacks;
using core;
using TMPro;
using player;
using audio;

using UnityEngine.UI;

namespace minigame.Smartography {
    public class SmartographyPlayer_alt : SmartographyPlayer {
        /// <summary>
        /// Set only when a correct region is hit this round, and cleared at round end once the
        /// cursor animation has played.
        /// </summary>
        [SerializeField]
        Bool didMakeChoice;
        [SerializeField, Tooltip("Start disabled.")]
        private UnityEngine.UI.Graphic lockedInVisual;
        [SerializeField]
        private UnityEngine.UI.Graphic cursorVisual;

        protected override void OnCorrectRegionChosen() {
            incrementScore(playerIndex, lastInteractedRegion);
            DisableInput();
            // -1 stops any running countdown, so nothing turns input back on before the round
            // ends.
            currentTimeout = -1f;
            cursorAnimator.SetState(PlayerHandAnimator.AnimationState.IsPressing);
            cursorAnimator.SetState(PlayerHandAnimator.AnimationState.IsPressing);
            sfxCharacterVoice.SetParameter("Voice Index", 7);
            sfxCharacterVoice.Play(); 
        }

        protected override void OnIncorrectRegionChosen() {
            decrementScore(playerIndex, lastInteractedRegion);
            DisableInput();
            currentTimeout = -1f;
            cursorAnimator.SetState(PlayerHandAnimator.AnimationState.IsPressing);
            cursorAnimator.SetState(PlayerHandAnimator.AnimationState.IsPressing);
            sfxCharacterVoice.SetParameter("Voice Index", 7);
            sfxCharacterVoice.Play();
        }

        public override void OnRoundEnd(bool didScore) {
            StartCoroutine(ActuallyEndRound(didScore));
            cursorVisual.color = new Color(cursorVisual.color.r, cursorVisual.color.g, cursorVisual.color.b, 1);
            lockedInVisual.enabled = false;
        }

        IEnumerator ActuallyEndRound(bool didScore) {
            if (didMakeChoice.Value) {
                cursorAnimator.SetState(PlayerHandAnimator.AnimationState.IsPressing);
            }
            // Waiting one frame lets the pressing state show before base.OnRoundEnd calls
            // DisableInput, which sets the cursor to Idle.
            yield return null;

            base.OnRoundEnd(didScore);
            // Uses voice index 4 after scoring and 5 otherwise.
            sfxCharacterVoice.SetParameter("Voice Index", didScore ? 4 : 5);
            sfxCharacterVoice.Stop(true, 0.4f);
            sfxCharacterVoice.Play();

            if (didMakeChoice.Value) {
                cursorAnimator.SetState(PlayerHandAnimator.AnimationState.CanPoint);
                StartCoroutine(Coroutines.DoIn(0.4f, new Callbacks.Void(()=>{
                    cursorAnimator.SetState(PlayerHandAnimator.AnimationState.Idle);
                })));
                didMakeChoice.Value = false;
            }
        }

        public override void ReceiveInteraction(bool isCorrectRegion, int regionId) {
            didMakeChoice.Value = didMakeChoice.Value || isCorrectRegion;
            base.ReceiveInteraction(isCorrectRegion, regionId);

            // Alpha 0.375 dims the cursor until OnRoundEnd sets it back to 1.
            cursorVisual.color = new Color(cursorVisual.color.r, cursorVisual.color.g, cursorVisual.color.b, 0.375f);
            lockedInVisual.enabled = true;
        }

    }
}
