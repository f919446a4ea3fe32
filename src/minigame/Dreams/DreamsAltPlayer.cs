/*
 * Controls the player in the same chopping game. Initialize places the player, initializes every
 * child that accepts a player profile, finds the waking character's Animator and wraps A-button
 * press and release in pausable commands. While A is held, isButtonDown is true, and
 * HandleCollisionEnter uses it to block or bounce any DreamsAltFruit it touches, passing
 * OnIncorrectInput as the callback. That callback marks an X in the score text and forwards this
 * player's index. Input is subscribed in OnGameStart and removed in OnGameEnd, after which
 * isGameOver stops EnableInput from subscribing again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using core;
using core.command;
using shared;
using shared.initialize;
using audio;
using player;
using input;
using UnityEngine.UI;

namespace minigame.Dreams
{
    public class DreamsAltPlayer : MinigamePlayer, IHaveCollisionProxy
    {
        [SerializeField] private GameObject playerObject;

        private Text scoreOutput;
        /// <summary>
        /// True while A is held; it decides between Block and Bounce on contact.
        /// </summary>
        private bool isButtonDown;
        private bool isGameOver;

        private ICommand aButtonHitCommand;
        private ICommand aButtonReleasedCommand;
        private Callbacks.VInt onIncorrectInput;

        private Animator characterAnimator_waking;
        [SerializeField, Tooltip("This overrides the default voice effect behavior.")]
        private AudioPlayer sfxVoiceWaking;

        public void Initialize(PlayerProfile controllingPlayer, Vector3 spawnPos, Text scoreOutputText, Callbacks.VInt onIncorrectInput)
        {
            Initialize(controllingPlayer);
            this.playerObject.transform.position = spawnPos;

            scoreOutput = scoreOutputText;

            IInitializeWithPlayerProfile[] initializables = GetComponentsInChildren<IInitializeWithPlayerProfile>();
            for (int i = 0; i < initializables.Length; i++)
                initializables[i].Initialize(controllingPlayer);

            // The Animator is searched for under the first profile-initializable child, so at
            // least one such child must exist or the index throws.
            characterAnimator_waking = (initializables[0] as Component).gameObject.GetComponentInChildrenOrThrow<Animator>();
            characterAnimator_waking.SetTrigger("Snoozy_Enter");
            ((Component)characterAnimator_waking).gameObject.GetComponent<PlayerFaceAnimator>().Initialize();
            sfxVoiceWaking.AudioEventPath = "event:/Voice/" + playerProfile.CharacterName;
            sfxVoiceWaking.Initialize();

            aButtonHitCommand = new ExecuteCommandPausable(OnButtonDown);
            aButtonReleasedCommand = new ExecuteCommandPausable(OnButtonUp);

            this.onIncorrectInput = onIncorrectInput;

            // The blob shadow object is switched off for this character.
            GetComponentInChildren<AdjustBlobShadowSize>().gameObject.SetActive(false);
        }

        public void OnDestroy()
        {
            StopAllCoroutines();
        }

        protected override void EnableInput()
        {
            if (isGameOver)
                return;

            playerProfile.OnAButtonHit.Add(aButtonHitCommand);
            playerProfile.OnAButtonReleased.Add(aButtonReleasedCommand);
        }

        public override void DisableInput()
        {
            playerProfile.OnAButtonHit.Remove(aButtonHitCommand);
            playerProfile.OnAButtonReleased.Remove(aButtonReleasedCommand);
            // Releasing here stops a button held at the moment of disabling from leaving
            // isButtonDown true and the chop pose on.
            OnButtonUp();
        }

        public override void OnGameStart()
        {
            EnableInput();
        }

        public override void OnGameEnd()
        {
            DisableInput();
            // DisableInput runs before the flag is set. From then on, EnableInput returns early.
            isGameOver = true;
        }

        private void OnButtonDown()
        {
            isButtonDown = true;
            characterAnimator_waking.SetBool("Snoozy_IsChopping", true);
        }

        private void OnButtonUp()
        {
            isButtonDown = false;
            characterAnimator_waking.SetBool("Snoozy_IsChopping", false);
        }

        public void HandleCollisionEnter(GameObject other, string args)
        {
            DreamsAltFruit fruit = other.GetComponent<DreamsAltFruit>();

            // Collisions with anything other than a fruit are ignored.
            if (fruit == null)
                return;

            if (isButtonDown)
                fruit.Block(OnIncorrectInput);
            else
                fruit.Bounce(OnIncorrectInput);
        }

        public void HandleCollisionExit(GameObject other, string args)
        {

        }

        private void OnIncorrectInput()
        {
            characterAnimator_waking.SetTrigger("Damage");
            this.scoreOutput.text += "X ";
            // The controller receives this player's index so it can count the mistake.
            onIncorrectInput(this.playerIndex);
        }

        /// <summary>
        /// Creates an empty object parented to the player object, for callers that need an anchor
        /// that moves with it.
        /// </summary>
        public GameObject CreateChildOfWaking(string name)
        {
            GameObject newChild = new GameObject(name);
            newChild.transform.SetParent(playerObject.transform);
            return newChild;
        }

        public override void OnGameWin(bool shouldVoiceBeDelayed)
        {
            base.OnGameWin(shouldVoiceBeDelayed);

            characterAnimator_waking.SetTrigger("IsVictorious");
            sfxVoiceWaking.SetParameter("Voice Index", 11);
            sfxVoiceWaking.Play();
        }

        public override void OnGameLose()
        {
            characterAnimator_waking.SetTrigger("IsDefeated");
            sfxVoiceWaking.SetParameter("Voice Index", 10);
            sfxVoiceWaking.Play();
        }
    }
}
