/*
 * Drives one player: it turns a directional input into a group index and reports it to the
 * controller through a callback. PromptForSelection may play a turn-around animation first. It
 * then stores the callback, subscribes the input command to the profile and starts any
 * MindGamesAI. The first input that maps to a group sets CurrentSelection, fires the callback and
 * unsubscribes, so each prompt yields at most one pick. Result and end-of-game reactions go
 * through the SelectionAnimationController built in Initialize.
 */
using audio;
using core;
using core.command;
using minigame.common;
using player;
using shared;
using System.Collections.Generic;
using UnityEngine;

namespace minigame.MindGamesGame
{
    public class MindGamesGamePlayer : MinigamePlayer
    {
        [SerializeField, Tooltip("A thinking animation that will appear when the player has yet to make a selection.")]
        private Animator thinkingAnimator;
        [SerializeField]
        private bool shouldTurnAround;
        private SelectionAnimationController characterAnimatorController;

        /// <summary>
        /// Index into the controller's group list: 0 left, 1 right, 2 middle. It keeps its last
        /// value between prompts.
        /// </summary>
        public int CurrentSelection { get; private set; }

        core.Callbacks.VInt onSelectionCallback;
        /// <summary>
        /// While true, up and down input is ignored, since no group at index 2 exists.
        /// </summary>
        private bool areThereOnlyTwoOptions = true;

        private ICommand<float> inputCommand;

        public AudioPlayer SfxCharacterVoice { get { return this.sfxCharacterVoice; } }

        /// <summary>
        /// Must run before any prompt, since the command and animation controller made here are
        /// used by every later method.
        /// </summary>
        public void Initialize(PlayerProfile playerProfile, Animator characterAnimator)
        {
            Initialize(playerProfile);

            inputCommand = new ExecuteWithArgsPausable<float>(2, new ExecuteWithArgsCommand<float>.ThingToExecute(OnDirectionalInput));

            this.characterAnimator = characterAnimator;
            characterAnimatorController = new SelectionAnimationController(this, this.playerProfile, characterAnimator, characterAnimator.gameObject.GetComponentOrThrow<PlayerFaceAnimator>(), sfxCharacterVoice);
        }

        public void PromptForSelection(List<MindGamesGroup_base> options, int currentRoundNum, core.Callbacks.VInt onSelection)
        {
            if (shouldTurnAround)
            {
                StartCoroutine(characterAnimatorController.TurnAround(true, () =>
                    {
                        ActuallyPromptForSelection(options, currentRoundNum, onSelection);
                    }));
            }
            else
            {
                ActuallyPromptForSelection(options, currentRoundNum, onSelection);
            }
        }

        private void ActuallyPromptForSelection(List<MindGamesGroup_base> options, int currentRoundNum, core.Callbacks.VInt onSelection)
        {
            onSelectionCallback = onSelection;
            areThereOnlyTwoOptions = (options.Count == 2);

            EnableInput();

            if (playerProfile.inputSource is MindGamesAI)
            {
                (playerProfile.inputSource as MindGamesAI).StartNewSelection(options, currentRoundNum);
            }

            if (thinkingAnimator != null)
            {
                thinkingAnimator.SetTrigger("Show");
            }
        }

        public override void OnGameStart()
        {

        }

        public override void OnGameEnd()
        {
            DisableInput();

            if (shouldTurnAround)
            {
                StartCoroutine(characterAnimatorController.TurnAround(false, null));
            }
        }

        protected override void EnableInput()
        {
            playerProfile.OnVertAndHorizInput.Add(inputCommand);
        }

        public override void DisableInput()
        {
            playerProfile.OnVertAndHorizInput.Remove(inputCommand);
        }

        /// <summary>
        /// inputs[1] becomes x and inputs[0] becomes y. Input shorter than 0.5 is ignored, and the
        /// direction must lie within 30 degrees of an axis. (-0.6, 0.2) is about 18 degrees from
        /// left and picks 0, while (0.5, 0.5) is 45 degrees from both right and up and is ignored.
        /// </summary>
        private void OnDirectionalInput(params float[] inputs)
        {
            // Reversed because Unity axes are ass.
            Vector2 direction = new Vector2(inputs[1], inputs[0]);

            float allowedMisReadAngle = 30;
            float minMagnitudeForDirection = 0.5f;

            if (direction.magnitude < minMagnitudeForDirection) { return; }

            if (Vector2.Angle(direction, Vector2.left) <= allowedMisReadAngle)
            {
                CurrentSelection = 0;
            }
            else if (Vector2.Angle(direction, Vector2.right) <= allowedMisReadAngle)
            {
                CurrentSelection = 1;
            }
            else if ((!areThereOnlyTwoOptions) && ((Vector2.Angle(direction, Vector2.up) <= allowedMisReadAngle) || (Vector2.Angle(direction, Vector2.down) <= allowedMisReadAngle)))
            {
                CurrentSelection = 2;
            }
            else
            {
                return; // Neither registered.
            }

            characterAnimatorController.OnSelection();

            // The callback runs after CurrentSelection is set, because the controller reads it
            // there. It also runs before input is removed.
            onSelectionCallback(playerIndex);

            if (thinkingAnimator != null)
            {
                thinkingAnimator.SetTrigger("Hide");
            }

            DisableInput();
        }

        public void OnResultsDisplayed(bool isHappyWithResult)
        {
            // After a 1.7s reaction, a player that turned around for the prompt turns back.
            characterAnimatorController.OnResultsDisplayed(isHappyWithResult, 1.7f, () =>
            {
                if (shouldTurnAround)
                {
                    StartCoroutine(characterAnimatorController.TurnAround(false, null));
                }
            });
        }
    }
}
