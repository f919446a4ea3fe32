using core.command;
using static core.Callbacks;
using player;
using minigame.common;
using shared;
using UnityEngine;
using UnityEngine.UI;

namespace minigame.CountOnIt
{
    /// <summary>
    /// A player in the count on it minigame.
    /// </summary>
    public class CountOnItPlayer : MinigamePlayer
    {

        /// <summary>
        /// Used to ask for A input.
        /// </summary>
        private ICommand onAButtonCommand;

        /// <summary>
        /// Used to ask for B input.
        /// </summary>
        private ICommand onBButtonCommand;

        /// <summary>
        /// Used to ask for directional input.
        /// </summary>
        private ICommand<float> onDirectionInputCommand;

        /// <summary>
        /// The index of the answer card for each input. -1 means the input selects nothing.
        /// </summary>
        private int onLeft, onRight, onUp, onDown, onA, onB;

        /// <summary>
        /// If true, the stick needs to return to centered before it can be sent again.
        /// </summary>
        private bool doesDirNeedToZero;

        /// <summary>
        /// The callback to send input selection to if a selection is made.
        /// </summary>
        private VInts onInputSelection;

        /// <summary>
        /// An animation controller for selections.
        /// </summary>
        private SelectionAnimationController animatorController;

        /// <summary>
        /// Used to display selections.
        /// </summary>
        [SerializeField, Tooltip("Used to display selections.")]
        private Canvas myCanvas;
        /// <summary>
        /// Exposed read-only so other code can place or show this player's selection display
        /// without reassigning it.
        /// </summary>
        public Canvas MyCanvas { get { return myCanvas; } }

        /// <summary>
        /// A thinking animation that will appear when the player has yet to make a selection. Its GameObject will get disabled.
        /// </summary>
        [SerializeField, Tooltip("A thinking animation that will appear when the player has yet to make a selection. Its GameObject will get disabled.")]
        private Animator thinkingAnimator;

        /// <summary>
        /// An answer card that will appear and disappear to show this player's answers as needed.
        /// </summary>
        [SerializeField, Tooltip("An answer card that will appear and disappear to show this player's answers as needed.")]
        private GameObject selectionPopup;

        /// <summary>
        /// Initialize the player models.
        /// </summary>
        /// <param name="controllingPlayer">The user controlling this model.</param>
        /// <param name="characterAnimator">A controller for the player's character model's animations.</param>
        /// <param name="onInputSelection">The callback to send selections to.</param>
        public void Initialize(PlayerProfile controllingPlayer, Animator characterAnimator, VInts onInputSelection)
        {
            Initialize(controllingPlayer);
            this.onInputSelection = onInputSelection;
            this.characterAnimator = characterAnimator;

            // Built after the base Initialize so playerProfile is already set; throws if the
            // character model has no PlayerFaceAnimator.
            animatorController = new SelectionAnimationController(
                this,
                playerProfile,
                characterAnimator,
                characterAnimator.gameObject.GetComponentOrThrow<PlayerFaceAnimator>(),
                sfxCharacterVoice
            );

            onAButtonCommand = new ExecuteCommandPausable(OnAButton);
            onBButtonCommand = new ExecuteCommandPausable(OnBButton);
            // Commands are created once and kept so DisableInput can remove the same instances
            // that EnableInput added.
            onDirectionInputCommand = new ExecuteWithArgsPausable<float>(2, SendDirectionInput);

            // Starts with every input mapped to -1, so presses before PrepareForInput select
            // nothing.
            ResetAfterInput();
        }

        /// <summary>
        /// Start animating the player model and set their horizontal input.
        /// </summary>
        /// <param name="isFirstOfRound">If the player needs to turn around and watch the others.</param>
        /// <param name="forLeft">The index of this player's left response.</param>
        /// <param name="forRight">The index of this player's right response.</param>
        /// <param name="forUp">The index of this player's up response.</param>
        /// <param name="forDown">The index of this player's down response.</param>
        /// <param name="forA">The index of this player's A response.</param>
        /// <param name="forB">The index of this player's B response.</param>
        public void PrepareForInput(bool isFirstOfRound, int forLeft, int forRight, int forUp, int forDown, int forA, int forB)
        {
            // if it's our first time, we need to turn around and listen to the other players for a little bit
            if (isFirstOfRound)
            {
                // On the first question the mappings are only assigned once the turn-around
                // finishes, so input during the turn is ignored.
                StartCoroutine(animatorController.TurnAround(
                    true,
                    () => ActuallyPrepareForInput(forLeft, forRight, forUp, forDown, forA, forB))
                );
            }
            // otherwise just start prepping for input
            else
            {
                // Later questions skip the turn-around and become answerable immediately.
                animatorController.StartThinkingWithoutTurnAround();
                ActuallyPrepareForInput(forLeft, forRight, forUp, forDown, forA, forB);
            }
        }

        /// <summary>
        /// Actually finalize prepering for player input.
        /// </summary>
        private void ActuallyPrepareForInput(int selectionForLeft, int selectionForRight, int selectionForUp, int selectionForDown, int selectionForA, int selectionForB)
        {
            onLeft = selectionForLeft;
            onRight = selectionForRight;
            onUp = selectionForUp;
            onDown = selectionForDown;
            onA = selectionForA;
            onB = selectionForB;

            // Shown only once the mappings are live, so the thinking animation means the player
            // can answer.
            thinkingAnimator.SetTrigger("Show");
        }

        /// <summary>
        /// Called when a selection is made for any reason.
        /// </summary>
        private void OnSelectionMade()
        {
            animatorController.OnSelection();
            // Clearing every mapping makes a second press or stick flick after a selection do
            // nothing until the next PrepareForInput.
            ResetAfterInput();

            thinkingAnimator.SetTrigger("Hide");
        }

        /// <summary>
        /// Reset any input-related values.
        /// </summary>
        private void ResetAfterInput()
        {
            // -1 is the "selects nothing" value that every input handler checks with >= 0.
            onLeft = onRight = onUp = onDown = onA = onB = -1;
        }

        /// <summary>
        /// Called when the game starts.
        /// </summary>
        public override void OnGameStart()
        {
            EnableInput();
        }

        /// <summary>
        /// Called when the game ends.
        /// </summary>
        public override void OnGameEnd()
        {
            DisableInput();
        }

        /// <summary>
        /// Enable this player's input.
        /// </summary>
        protected override void EnableInput()
        {
            // Calling this twice without DisableInput adds each command a second time.
            playerProfile.OnAButtonHit.Add(onAButtonCommand);
            playerProfile.OnBButtonHit.Add(onBButtonCommand);
            playerProfile.SendVertAndHorizInput.Add(onDirectionInputCommand);
        }

        /// <summary>
        /// Disable this player's input.
        /// </summary>
        public override void DisableInput()
        {
            playerProfile.OnAButtonHit.Remove(onAButtonCommand);
            playerProfile.OnBButtonHit.Remove(onBButtonCommand);
            playerProfile.SendVertAndHorizInput.Remove(onDirectionInputCommand);
        }

        /// <summary>
        /// Input for pressing A.
        /// </summary>
        private void OnAButton()
        {
            if (onA >= 0)
            {
                // The answer index goes to the callback before the mappings are cleared, since
                // OnSelectionMade resets onA.
                onInputSelection(onA, playerIndex);
                OnSelectionMade();
            }
        }

        /// <summary>
        /// Input for pressing B.
        /// </summary>
        private void OnBButton()
        {
            if (onB >= 0)
            {
                onInputSelection(onB, playerIndex);
                OnSelectionMade();
            }
        }

        /// <summary>
        /// Input for directional input on the stick.
        /// </summary>
        /// <param name="input">The two-element array of input for this trigger.</param>
        private void SendDirectionInput(params float[] input)
        {
            // input[0] is used as y and input[1] as x, so the array arrives vertical first.
            Vector2 inputDir = new Vector2(input[1], input[0]);

            // if it's too small, ignore it
            if (inputDir.sqrMagnitude < 0.25f)
            {
                // A stick under 0.5 magnitude (sqrMagnitude 0.25) counts as centered and re-arms
                // direction input.
                doesDirNeedToZero = false;
                return;
            }

            // the stick needs to return to zero, ignore it
            if (doesDirNeedToZero)
            {
                // Holding the stick past the dead zone sends at most one selection until it
                // returns to center.
                return;
            }

            // Set before the direction checks, so a flick that matches no direction still needs
            // recentering.
            doesDirNeedToZero = true;

            // Each direction accepts a 30 degree cone either side of its axis; the cones don't
            // overlap, and a flick at 45 degrees matches none.
            if (onLeft >= 0 && Vector2.Angle(inputDir, Vector2.left) < 30.0f)
            {
                // After a match OnSelectionMade sets every mapping to -1, so the later direction
                // checks fail and only one selection is sent.
                onInputSelection(onLeft, playerIndex);
                OnSelectionMade();
            }

            if (onRight >= 0 && Vector2.Angle(inputDir, Vector2.right) < 30.0f)
            {
                onInputSelection(onRight, playerIndex);
                OnSelectionMade();
            }

            if (onUp >= 0 && Vector2.Angle(inputDir, Vector2.up) < 30.0f)
            {
                onInputSelection(onUp, playerIndex);
                OnSelectionMade();
            }

            if (onDown >= 0 && Vector2.Angle(inputDir, Vector2.down) < 30.0f)
            {
                onInputSelection(onDown, playerIndex);
                OnSelectionMade();
            }
        }

        /// <summary>
        /// Reveal a selection this player made.
        /// </summary>
        /// <param name="selection">The selection they made.</param>
        public void RevealSelection(CountOnItAnswerCard selection, bool isCorrect, bool isLastAnswerOfRound)
        {
            // set what gets displayed
            selectionPopup.GetComponentInChildren<RawImage>().texture = selection.IconOutput.texture;
            // Uses the first RawImage and Text found under the popup, so the popup hierarchy must
            // keep the icon and label first.
            selectionPopup.GetComponentInChildren<Text>().text = selection.TextOutput.text;

            // animate the popup out
            Animator popupAnimator = selectionPopup.GetComponentInChildren<Animator>();
            // Speed 1 plays the popup in; the later -1 plays the same clip backwards to hide it.
            popupAnimator.SetFloat("speed", 1.0f);
            // Passed to the character animations as a length, not read from the popup animator.
            float animNormalizedLength = 1.7f; // hard-coded in
            // The popup reverses 3.5 seconds after the reveal whatever the character animations
            // are doing.
            StartCoroutine(Coroutines.DoIn(3.5f, () =>
            {
                popupAnimator.SetFloat("speed", -1.0f);
            }));

            // simultaneously throw out some animations
            animatorController.OnResultsDisplayed(isCorrect, animNormalizedLength, () =>
            {

                // try to turn around after all this
                if (isLastAnswerOfRound)
                {
                    // Only the last answer of the round turns the character back, undoing the turn
                    // done on the first question.
                    StartCoroutine(animatorController.TurnAround(false, null));
                }
            });
        }

    }

}
