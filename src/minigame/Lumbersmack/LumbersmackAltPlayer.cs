/*
 * Drives one lumberjack's animations, and during a round accepts a single A-button smack,
 * reporting it to the controller through the callback given to Initialize. OnRoundStart subscribes
 * the smack command; DoSmack, OnRoundEnd and OnGameEnd unsubscribe it.
 */
using core.command;
using player;
using shared;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace minigame.Lumbersmack
{
    public class LumbersmackAltPlayer : MinigamePlayer
    {
        private AnimatorAlerter smackAnimatorAlerter;
        private PlayerFaceAnimator faceAnimator;
        private ICommand smackCommand;
        private core.Callbacks.VInt onInputGiven;
        
        /// <summary>
        /// Sets the animator, face animator, command and callback that the other methods rely on,
        /// so it has to run first.
        /// </summary>
        public void Initialize(PlayerProfile playerProfile, Animator characterAnimator, core.Callbacks.VInt onInputGiven)
        {
            Initialize(playerProfile);
            this.characterAnimator = characterAnimator;
            this.characterAnimator.SetTrigger("Lumbersmack_Enter");
            faceAnimator = this.characterAnimator.gameObject.GetComponentOrThrow<PlayerFaceAnimator>();

            // The command is kept in a field so the same instance can be added to and removed from
            // the A-button list.
            smackCommand = new ExecuteCommandPausable(new ExecuteCommand.DoOnInput[] { DoSmack });
            smackAnimatorAlerter = this.characterAnimator.gameObject.GetComponentInChildren<AnimatorAlerter>();
            
            this.onInputGiven = onInputGiven;
        }

        /// <summary>
        /// Removes the command from the A-button list when the object is destroyed.
        /// </summary>
        public void OnDestroy()
        {
            OnGameEnd();
        }

        #region Overrides
        public override void OnGameStart()
        {
        }
        public void OnRoundStart()
        {
            EnableInput();
        }
        public void OnRoundEnd()
        {
            DisableInput();
        }
        public override void OnGameEnd()
        {
            DisableInput();
            characterAnimator.SetTrigger("IsIdle");
        }
        protected override void EnableInput()
        {
            playerProfile.OnAButtonHit.Add(smackCommand);
        }
        public override void DisableInput()
        {
            playerProfile.OnAButtonHit.Remove(smackCommand);
        }

        private void DoSmack()
        {
            characterAnimator.SetTrigger("Lumbersmack_IsSmacking");
            faceAnimator.ChangeTag("scored");
            // Reports this player's index to the controller and then unsubscribes, so later
            // presses in the round do nothing.
            onInputGiven(playerIndex);
            DisableInput();
        }
        /// <summary>
        /// Intro-only smack that plays the animation, face and voice but reports no input; the face
        /// returns to default after 1 second.
        /// </summary>
        public void ForceIntroSmack()
        {
            characterAnimator.SetTrigger("Lumbersmack_IsSmacking");
            faceAnimator.ChangeFace("Surprise");
            sfxCharacterVoice.SetParameter("Voice Index", 14f);
            sfxCharacterVoice.Play();
            StartCoroutine(Coroutines.DoIn(1, () => faceAnimator.ChangeFace("Default")));
        }
        #endregion
    }
}
