/*
 * Runs one player's side of the balloon-pumping minigame. Button and stick presses are matched
 * against the current step of a sequence taken from a BalloonBrouhahaAltInputsChooser, and each
 * correct step queues a normalized pump position. Update eases the pump and character animations
 * toward the queued positions, and only downward pump motion adds to the inflation total that
 * drives the balloon's pose, face and wiggle. LateUpdate declares the win once that total passes
 * the threshold, then bursts the balloon. Initialize must run before OnGameStart, which loads the
 * first sequence and subscribes input; a win or OnGameEnd sets hasFinished, which stops further
 * input and pumping.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;

using core;
using core.command;
using player;
using input;
using time;
using shared;
using shared.initialize;
using ui;
using audio;
using minigame.common;

using Random = core.Random;
using Time = time.Time;

namespace minigame.BalloonBrouhaha
{
    public class BalloonBrouhahaAltPlayer : MinigamePlayer
    {
        /// <summary>
        /// The animator's own object is treated as the balloon root, and AnimateFinish collects its
        /// skinned meshes from here for the burst.
        /// </summary>
        public GameObject BalloonObject { get { return balloonAnimator.gameObject; } }

        [SerializeField] private Animator balloonAnimator;
        [SerializeField, Tooltip("Assumed to be on the container object for the pump. The player model will be nested under this as well.")]
        private Animator pumpAnimator;
        /// <summary>
        /// Two parallel rows of icon slots, indexed by step position: the first column shows a
        /// single input or a combo's first half, and the second shows a combo's second half or the
        /// empty icon. Both arrays must be at least as long as any sequence, since they are indexed
        /// by currentInputIndex.
        /// </summary>
        [SerializeField] private RawImage[] inputsOutputsFirst, inputsOutputsSecond;
        /// <summary>
        /// Shows the remaining pass count as "x" followed by the number, and is blank when one pass
        /// or fewer remains.
        /// </summary>
        [SerializeField] private Text sequenceOccurrencesOutput;
        [SerializeField, Tooltip("This will just be used for resizing based on the number of entries. It will also be disabled except when the game is running.")]
        private Canvas inputsCanvas;
        [SerializeField, Tooltip("An icon or cursor to indicate the current input target.")]
        private GameObject cursorObject;
        [SerializeField] private AudioPlayer sfxPenalty;

        /// <summary>
        /// isGameOver starts the deflation in LateUpdate; hasFinished makes Update and TakeInput
        /// return at once.
        /// </summary>
        private bool isGameOver,
            hasFinished;

        private ICommand aHitCommand,
            bHitCommand;
        private ICommand<float> directionCommand;
        /// <summary>
        /// Latches after a stick press so a held stick yields only one input, and is cleared once
        /// the stick returns inside the dead zone.
        /// </summary>
        private bool needDirectionReset;

        private BalloonBrouhahaAltInputsChooser.SingleSequence currentSequence;
        /// <summary>
        /// currentSequenceIndex picks the chooser's sequence, currentInputIndex is the step within
        /// it, and currentSequenceOccurrences counts the full passes of that sequence already done.
        /// </summary>
        private int currentSequenceIndex,
            currentInputIndex,
            currentSequenceOccurrences;
        /// <summary>
        /// Counts down from pendingInputTimeoutMax_c while a combo's first half is pending, and
        /// reaching zero in Update is a penalty. A negative value means nothing is pending.
        /// </summary>
        private float pendingInputTimeout;
        private const float pendingInputTimeoutMax_c = 0.1f;
        /// <summary>
        /// Which half of a combo has been pressed: true for the first half, false for the second,
        /// null when no combo is pending.
        /// </summary>
        private bool? isPendingInputFirst;

        private const float penaltyDuration_c = 0.6f;
        /// <summary>
        /// Both timers use -1 as idle. A positive penaltyRemainingTimer blocks all input, and
        /// succeededButWaitingForFailTimer is the short window after a correct step in which a
        /// wrong press still penalizes before the step is committed.
        /// </summary>
        private float penaltyRemainingTimer = -1f,
            succeededButWaitingForFailTimer = -1f;

        private bool isRunningIntro;
        private PlayerFaceAnimator faceAnimator;

        private Callbacks.VFloat onInflateIncrease;
        private Callbacks.VInt onWin;

        [SerializeField] private PlayerFaceAnimator balloonFaceAnimator;
        /// <summary>
        /// Index of the balloon's current face, 0 to 4, which UpdateFaceState only ever steps
        /// upward.
        /// </summary>
        private int currentFaceState = 0;

        private ExplodeIntoTris exploder;

        private BalloonBrouhahaAltInputsChooser inputsChooser;

        [SerializeField, Tooltip("Audio component for this player's balloon when it bursts.")]
        private AudioPlayer balloonBurstSfx;
        [SerializeField, Tooltip("This will play the pump down audio in line with the pump animations.")]
        private AudioPlayerPartial pumpDownSfx;
        [SerializeField, Tooltip("This will play the pump down audio in line with the pump animations.")]
        private AudioPlayerPartial pumpDownSfxLonger;
        [SerializeField] private AudioPlayer pumpUpSfx;

        /// <summary>
        /// Length of a full pump stroke. Update moves the pump by deltaTime / pumpDownTime_c each
        /// frame, so a stroke from 0 to 1 takes 0.3 s.
        /// </summary>
        private const float pumpDownTime_c = 0.3f;
        private const float pumpDownLonger_c = 0.5f;
        /// <summary>
        /// Current pump position, from 0 at the top to 1 fully down, used as the normalized time of
        /// the character and pump animations.
        /// </summary>
        private float pumpDownNormalized;

        /// <summary>
        /// Pump positions still to reach, in order. Steps inside a sequence queue fractions, and
        /// each completed pass queues 1 and then 0 for the bottom of the stroke and the return.
        /// </summary>
        private Queue<float> pumpTargetsNmlz = new Queue<float>();
        /// <summary>
        /// balloonPumpsCurrent sums only downward pump movement, and balloonPumpsToInflate is the
        /// chooser's OccurrenceCount. Their ratio is the inflation fraction.
        /// </summary>
        private float balloonPumpsCurrent,
            balloonPumpsToInflate;

        /// <summary>
        /// Returns the step the player must press now and flags whether it is the last step of its
        /// sequence. With a null or empty sequence it returns an input whose halves are both null;
        /// the flag is then false for a null sequence and true for an empty one.
        /// </summary>
        public BalloonBrouhahaAltInputsChooser.SingleInput GetNextInput(out bool isLastInSequence)
        {
            isLastInSequence = currentSequence != null && currentInputIndex >= currentSequence.inputs.Count - 1;
            return currentSequence != null && currentSequence.inputs.Count > 0 ?
                currentSequence.inputs[currentInputIndex] : new BalloonBrouhahaAltInputsChooser.SingleInput(null, null);
        }

        public void Initialize(PlayerProfile correspondingPlayer, BalloonBrouhahaAltInputsChooser inputs,
            Callbacks.VFloat onInflateIncrease, Callbacks.VInt onWin, ExplodeIntoTris exploder)
        {
            Initialize(correspondingPlayer);

            this.onInflateIncrease = onInflateIncrease;
            this.onWin = onWin;
            this.exploder = exploder;

            // Child components that need the player's profile receive it here, after the base
            // initialization.
            var lateInits = GetComponentsInChildren<IInitializeWithPlayerProfile>();
            foreach (var lateInit in lateInits)
            {
                lateInit.Initialize(correspondingPlayer);
            }

            var adder = GetComponentInChildren<AddGameObjectForPlayerIndex>();
            characterAnimator = adder.gameObject.GetComponentInChildrenOrThrow<Animator>();

            faceAnimator = characterAnimator.gameObject.GetComponentInChildrenOrThrow<PlayerFaceAnimator>();
            faceAnimator.Initialize();

            // Zeroes the speed and wiggle parameters and the weight of layer 2. Update later
            // raises the wiggle and layer weight as the balloon fills, and it sets the base
            // layer's pose by normalized time.
            balloonAnimator.SetFloat("BaseSpeed", 0f);
            balloonAnimator.SetFloat("WiggleSpeed", 0f);
            balloonAnimator.SetLayerWeight(2, 0f);
            // Starts layer 2 at a random normalized time, so different players' balloons are not
            // in step.
            balloonAnimator.Play(0, 2, Random.Range(0f, 1f));

            var materials = balloonAnimator.gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
            foreach (var m in materials)
            {
                m.RecolorMainTexture(correspondingPlayer.GetPrimaryColor(), correspondingPlayer.GetSecondaryColor());
            }

            // These instances are kept so that DisableInput removes exactly the objects
            // EnableInput added.
            aHitCommand = new ExecuteCommandPausable(OnAHit);
            bHitCommand = new ExecuteCommandPausable(OnBHit);
            directionCommand = new ExecuteWithArgsPausable<float>(2, SendDirInput);

            inputsChooser = inputs;
            balloonPumpsToInflate = inputs.OccurrenceCount;

            // The canvas stays hidden until OnGameStart shows it.
            inputsCanvas.gameObject.SetActive(false);

            InitializePumpAudio(pumpDownSfx, pumpDownTime_c);
            InitializePumpAudio(pumpDownSfxLonger, pumpDownLonger_c);
            InitializePumpAudio(pumpUpSfx, pumpDownTime_c);
        }

        /// <summary>
        /// Sets NormalizedSpeed to clip length divided by stroke time, so the sound lasts as long
        /// as the pump motion; a 0.6 s clip on a 0.3 s stroke gives 2. It also places the sound at
        /// this player's position. AudioDuration has to hold a value after Initialize, because
        /// .Value is read directly.
        /// </summary>
        private void InitializePumpAudio(AudioPlayer audioPlayer, float pumpTime)
        {
            audioPlayer.Initialize();
            var duration = audioPlayer.AudioDuration.Value;
            audioPlayer.SetParameter("NormalizedSpeed", duration / pumpTime);
            audioPlayer.SetSourcePosition(transform.position);
        }

        public override void OnGameStart()
        {
            // The calls that follow assume sequence 0 exists, since DisplayCurrentSequence reads
            // currentSequence directly.
            inputsChooser.TryGetSequence(0, out currentSequence);

            EnableInput();
            inputsCanvas.gameObject.SetActive(true);
            DisplayCurrentSequence();
            RefreshSequenceColors();
            RepositionCursor();
        }
        public override void OnGameEnd()
        {
            DisableInput();

            // This counts as a forced finish, so the balloon gets the sad face instead of
            // bursting. isGameOver then makes LateUpdate deflate it.
            AnimateFinish(true);
            isGameOver = true;

            inputsCanvas.gameObject.SetActive(false);
        }

        protected override void EnableInput()
        {
            playerProfile.OnAButtonHit.Add(aHitCommand);
            playerProfile.OnBButtonHit.Add(bHitCommand);
            playerProfile.SendVertAndHorizInput.Add(directionCommand);
        }
        public override void DisableInput()
        {
            playerProfile.OnAButtonHit.Remove(aHitCommand);
            playerProfile.OnBButtonHit.Remove(bHitCommand);
            playerProfile.SendVertAndHorizInput.Remove(directionCommand);
        }

        private void OnAHit() { TakeInput(InputType.Input_ButtonA); }
        private void OnBHit() { TakeInput(InputType.Input_ButtonB); }
        /// <summary>
        /// Turns stick values into one directional press per push. A reading with magnitude under
        /// 0.9 (squared magnitude under 0.81) counts as released and clears the latch, and a push
        /// beyond that is read once and latched until the stick is released.
        /// </summary>
        private void SendDirInput(params float[] vertThenHoriz)
        {
            // Arguments arrive vertical first, so they are swapped into a vector with horizontal
            // as x and vertical as y.
            var input = new Vector2(vertThenHoriz[1], vertThenHoriz[0]);
            if (input.SqrMagnitude() < 0.81f)
            {
                needDirectionReset = false;
                return;
            }

            if (needDirectionReset) { return; }

            // Classifies the push by the 45-degree cones around left, then right, then up, and
            // anything outside those three is Down. For example, (0.95, 0.2) lies about 12 degrees
            // from right, so it reads as Right.
            var val = Vector2.Angle(Vector2.left, input) < 45f ?
                InputType.Input_Left : (Vector2.Angle(Vector2.right, input) < 45f ?
                InputType.Input_Right : (Vector2.Angle(Vector2.up, input) < 45f ?
                InputType.Input_Up : InputType.Input_Down));
            needDirectionReset = true;
            TakeInput(val);
        }

        /// <summary>
        /// Matches one press against the current step. Each half of the step compares as null when
        /// it is absent, true when it equals the press and false when it doesn't, so a step with
        /// only one half set is matched by that half alone. Presses are ignored after finishing and
        /// during a penalty.
        /// </summary>
        private void TakeInput(InputType type)
        {
            if (hasFinished) { return; }
            if (penaltyRemainingTimer > 0f) { return; }

            var curInp = currentSequence.inputs[currentInputIndex];
            var matchesFirst = curInp.firstInput?.Equals(type);
            var matchesSecond = curInp.secondInput?.Equals(type);

            // Add a little tolerance for mis-pressing another button shortly after completing the sequence.
            if (succeededButWaitingForFailTimer > 0)
            {
                // Inside the leeway window a correct press is ignored, and a wrong press cancels
                // the pending advance with a penalty.
                if (!(matchesFirst ?? false) && !(matchesSecond ?? false))
                {
                    Penalize();
                }
                return;
            }

            // Just do the incorrect input.
            if (!(matchesFirst ?? false) && !(matchesSecond ?? false))
            {
                Penalize();
            }
            // Hit one of the two buttons in a combo.
            else if (matchesFirst == false || matchesSecond == false)
            {
                // Hit the last button in an already pending combo.
                if ((matchesFirst == true && isPendingInputFirst == false) ||
                    (matchesSecond == true && isPendingInputFirst == true))
                {
                    // Both halves are now in, so the step completes at once without the leeway
                    // window.
                    AdvanceInput();
                }
                // Hit the first button in a brand new combo, keep pending for the other.
                else
                {
                    // Records which half was pressed and opens a 0.1 s window for the other half.
                    // Pressing the same half again lands here again and restarts the window.
                    isPendingInputFirst = matchesFirst == true ? true : false;
                    pendingInputTimeout = pendingInputTimeoutMax_c;
                }
            }
            // Hit a single input or both inputs at once.
            else if (succeededButWaitingForFailTimer < 0)
            {
                // Add a little leeway time before advancing.
                succeededButWaitingForFailTimer = 0.07f;
            }
        }

        public void Update()
        {
            if (hasFinished) { return; }

            if (pendingInputTimeout > 0)
            {
                pendingInputTimeout -= Time.deltaTime;
                if (pendingInputTimeout <= 0)
                {
                    Penalize();
                }
            }

            // Advancing only when the leeway window runs out gives a wrong press inside the window
            // the chance to penalize instead.
            if (succeededButWaitingForFailTimer > 0)
            {
                succeededButWaitingForFailTimer -= Time.deltaTime;
                if (succeededButWaitingForFailTimer <= 0)
                {
                    AdvanceInput();
                }
            }

            if (penaltyRemainingTimer > 0)
            {
                penaltyRemainingTimer -= Time.deltaTime;
                if (penaltyRemainingTimer <= 0)
                {
                    // The penalty is over, so the face and the cursor tags are restored.
                    OnPenaltyStateChange(false);
                }
            }

            var change = 0f;
            if (pumpTargetsNmlz.Count > 0)
            {
                var diff = pumpTargetsNmlz.Peek() - pumpDownNormalized;
                // Moves at most deltaTime / 0.3 toward the target, clamped so it never overshoots;
                // a positive change is a downward stroke. At 60 fps the step is about 0.056, so
                // going from 0.25 to 0.5 takes five frames.
                change = Mathf.Min(Time.deltaTime / pumpDownTime_c, Mathf.Abs(diff)) * Mathf.Sign(diff);
                pumpDownNormalized += change;
                // The clamped last step lands on the target, so this comparison succeeds on
                // arrival.
                if (Mathf.Approximately(pumpDownNormalized, pumpTargetsNmlz.Peek()))
                {
                    pumpTargetsNmlz.Dequeue();
                    // When the next target is 0 the pump is about to rise, so the up sound plays
                    // and both down sounds are reset for the next stroke.
                    if (pumpTargetsNmlz.Count > 0 && pumpTargetsNmlz.Peek() == 0)
                    {
                        pumpUpSfx.Play();
                        pumpDownSfx.Reset();
                        pumpDownSfxLonger.Reset();
                    }
                }
            }
            // The pump position serves as normalized time, so both animations are scrubbed rather
            // than left to play on their own.
            characterAnimator.Play("BalloonBrouhahaPump", 0, pumpDownNormalized);
            pumpAnimator.Play(0, 0, pumpDownNormalized);
            if (change > 0f && pumpTargetsNmlz.Count > 0)
            {
                // Sequences longer than six inputs use the longer down sound. The sound is set to
                // stop at the current target's normalized point, which matches where the stroke
                // will pause.
                var audioInUse = currentSequence != null && currentSequence.inputs.Count > 6 ? pumpDownSfxLonger : pumpDownSfx;
                audioInUse.SetStopTimeNormalized(pumpTargetsNmlz.Peek());
                audioInUse.Play();
            }

            // During the intro the pump moves, but the balloon does not inflate.
            if (isRunningIntro) { return; }

            // Inflation fraction; for example, 3.5 pumps out of 5 gives 0.7.
            var effectPercent = balloonPumpsCurrent / balloonPumpsToInflate;
            if (change > 0f)
            {
                // Only downward motion counts, so a full stroke from 0 to 1 adds one pump and the
                // return to 0 adds nothing.
                balloonPumpsCurrent += change;
                effectPercent = balloonPumpsCurrent / balloonPumpsToInflate;
                onInflateIncrease(effectPercent);
                effectPercent = balloonPumpsCurrent / balloonPumpsToInflate;
                balloonAnimator.Play(0, 0, effectPercent);
            }

            UpdateFaceState();

            // Above 80% the wiggle speeds up linearly from 0.5 to 2.0 at full inflation. At 90% it
            // is 0.5 + 0.1 × 7.5 = 1.25.
            if (effectPercent > 0.8f)
            {
                balloonAnimator.SetFloat("WiggleSpeed", 0.5f + ((effectPercent - 0.8f) * 7.5f));
            }
            // The weight of layer 2 follows the inflation fraction and is zero while the balloon
            // is empty.
            balloonAnimator.SetLayerWeight(2, effectPercent);
        }

        /// <summary>
        /// Commits the current step and picks what comes next: the next input of the sequence,
        /// another pass of the same sequence, or the next sequence. The first branch queues a
        /// partial pump, and the other two queue a full stroke and its return. Each path that
        /// continues clears the penalty, combo and leeway state at the end.
        /// </summary>
        private void AdvanceInput()
        {
            if (++currentInputIndex < currentSequence.inputs.Count)
            {
                // Greys out the step just completed, which is the index before the increment.
                inputsOutputsFirst[currentInputIndex - 1].color = Color.grey;
                inputsOutputsSecond[currentInputIndex - 1].color = Color.grey;
                // Queues the pump fraction for the steps done so far; with four inputs, finishing
                // the second step queues 2 / 4 = 0.5.
                pumpTargetsNmlz.Enqueue((float)currentInputIndex / (float)currentSequence.inputs.Count);

                RepositionCursor();
            }
            else if (++currentSequenceOccurrences < currentSequence.occurrences)
            {
                currentInputIndex = 0;

                // Remaining passes; with 3 occurrences, the first completed pass shows "x2" and
                // the second leaves the label blank.
                var occDiff = currentSequence.occurrences - currentSequenceOccurrences;
                sequenceOccurrencesOutput.text = occDiff > 1 ? ("x" + occDiff ) : string.Empty;
                // Finishes the stroke down to 1 after the last partial target, for example 0.75
                // with four inputs, and then returns the pump to the top for the next pass.
                pumpTargetsNmlz.Enqueue(1f);
                pumpTargetsNmlz.Enqueue(0f);

                // The slots greyed during the last pass turn white again for the repeat.
                RefreshSequenceColors();
                RepositionCursor();
            }
            else
            {
                ++currentSequenceIndex;
                currentInputIndex = currentSequenceOccurrences = 0;
                // With no further sequence, the total is pushed just past the threshold so
                // LateUpdate declares the win. Nothing more is queued, and the early return skips
                // the state reset below.
                if (!inputsChooser.TryGetSequence(currentSequenceIndex, out currentSequence))
                {
                    balloonPumpsCurrent = balloonPumpsToInflate + pendingInputTimeoutMax_c;
                    return;
                }
                pumpTargetsNmlz.Enqueue(1f);
                pumpTargetsNmlz.Enqueue(0f);

                DisplayCurrentSequence();
                RefreshSequenceColors();
                RepositionCursor();
            }
            penaltyRemainingTimer = -1f;
            isPendingInputFirst = null;
            pendingInputTimeout = -1f;
            succeededButWaitingForFailTimer = -1f;
        }
        /// <summary>
        /// Starts the 0.6 s lockout during which TakeInput ignores presses, and drops any pending
        /// combo half or leeway window. The current step is kept, so the player retries it after
        /// the lockout.
        /// </summary>
        private void Penalize()
        {
            penaltyRemainingTimer = penaltyDuration_c;
            isPendingInputFirst = null;
            pendingInputTimeout = -1f;
            succeededButWaitingForFailTimer = -1f;

            OnPenaltyStateChange(true);
        }

        /// <summary>
        /// Fills every slot row for the current sequence. Rows past its length show the empty icon,
        /// a combo shows both halves, and a single input shows whichever half is set in the first
        /// column with the empty icon in the second.
        /// </summary>
        private void DisplayCurrentSequence()
        {
            for (int i = 0; i < inputsOutputsFirst.Length; ++i)
            {
                if (i >= currentSequence.inputs.Count)
                {
                    inputsOutputsFirst[i].GetComponent<InputOutput>().Display("Shared/UI/nothing");
                    inputsOutputsSecond[i].GetComponent<InputOutput>().Display("Shared/UI/nothing");
                }
                else
                {
                    var input = currentSequence.inputs[i];
                    if (input.firstInput != null && input.secondInput != null)
                    {
                        inputsOutputsFirst[i].GetComponent<InputOutput>().Display(input.firstInput.Value.ToArrowOrComposite(playerIndex, true));
                        inputsOutputsSecond[i].GetComponent<InputOutput>().Display(input.secondInput.Value.ToArrowOrComposite(playerIndex, true));

                    }
                    else
                    {
                        inputsOutputsFirst[i].GetComponent<InputOutput>().Display(
                            (input.firstInput != null ? input.firstInput : input.secondInput).Value.ToArrowOrComposite(playerIndex, true));
                        inputsOutputsSecond[i].GetComponent<InputOutput>().Display("Shared/UI/nothing");
                    }
                }
            }
            sequenceOccurrencesOutput.text = currentSequence.occurrences > 1 ? ("x" + currentSequence.occurrences) : string.Empty;

            // Fits the canvas height to the sequence length; five inputs with 40-unit cells give a
            // height of 200.
            var inputsCanvasRt = inputsCanvas.GetComponent<RectTransform>();
            inputsCanvasRt.sizeDelta = new Vector2(inputsCanvasRt.sizeDelta.x,
                currentSequence.inputs.Count * inputsCanvas.GetComponentInChildren<GridLayoutGroup>().cellSize.y);
        }
        /// <summary>
        /// Whitens only the rows the sequence uses, and rows beyond it keep their color.
        /// </summary>
        private void RefreshSequenceColors()
        {
            for (int i = 0; i < inputsOutputsFirst.Length; ++i)
            {
                if (i >= currentSequence.inputs.Count) { break; }

                inputsOutputsFirst[i].color = Color.white;
                inputsOutputsSecond[i].color = Color.white;
            }
        }
        /// <summary>
        /// Moves the cursor under the current step's row, keeping its local transform values, and
        /// makes it the row's first child.
        /// </summary>
        private void RepositionCursor()
        {
            cursorObject.transform.SetParent(inputsOutputsFirst[currentInputIndex].transform.parent, false);
            cursorObject.transform.SetAsFirstSibling();
        }

        /// <summary>
        /// Switches the player's face and toggles the cursor's good and bad tags, inactive ones
        /// included, so only one set is shown. Sounds play only when a penalty starts.
        /// </summary>
        private void OnPenaltyStateChange(bool isPenaltyNowActive)
        {
            faceAnimator.ChangeFace(isPenaltyNowActive ? "Hurt" : "Default");

            var tags = cursorObject.GetComponentsInChildren<GoodBadTag>(true);
            foreach (var t in tags)
            {
                t.gameObject.SetActive(t.IsGood ? !isPenaltyNowActive : isPenaltyNowActive);
            }

            if (isPenaltyNowActive)
            {
                sfxPenalty.Play();
                sfxCharacterVoice.SetParameter("Voice Index", 14f);
                sfxCharacterVoice.Play();
            }
        }

        /// <summary>
        /// Steps the balloon face once for every 20% of inflation, at most one step per frame and
        /// no higher than face 4. At 45% the face moves from 0 to 1 in one frame and from 1 to 2 in
        /// the next.
        /// </summary>
        private void UpdateFaceState()
        {
            if ((balloonPumpsCurrent / balloonPumpsToInflate) > ((currentFaceState + 1) * 0.2f) && currentFaceState < 4)
            {
                ++currentFaceState;
                balloonFaceAnimator.ChangeFace("BalloonBrouhaha_Balloon_" + currentFaceState);
            }
        }

        /// <summary>
        /// Runs after Update, so a total pushed past the threshold in this frame is caught at once.
        /// Zeroing the total straight after the win means onWin fires only once.
        /// </summary>
        public void LateUpdate()
        {
            if (balloonPumpsCurrent > balloonPumpsToInflate)
            {
                onWin(playerIndex);
                balloonPumpsCurrent = 0f;

                DisableInput();
                AnimateFinish(false);
            }

            if (isGameOver)
            {
                // After the game ends the total drains by 5 per second, scrubbing the same pose
                // and layer weight that Update drives.
                balloonPumpsCurrent -= Time.deltaTime * 5f;
                var effectPercent = balloonPumpsCurrent / balloonPumpsToInflate;
                balloonAnimator.Play(0, 0, effectPercent);
                balloonAnimator.SetLayerWeight(2, effectPercent);
            }
        }

        /// <summary>
        /// Ends play for this player. A forced finish at game end leaves a sad, wiggling balloon,
        /// while a win bursts it into pieces through the exploder and plays the burst sound. Either
        /// way, hasFinished halts Update and TakeInput and the input canvas is hidden.
        /// </summary>
        private void AnimateFinish(bool isForced)
        {
            characterAnimator.SetTrigger("IsIdle");
            pumpAnimator.SetTrigger("Finish");
            if (isForced)
            {
                balloonFaceAnimator.ChangeFace("BalloonBrouhaha_Balloon_Sad");
                balloonAnimator.SetFloat("WiggleSpeed", 0.8f);
            }
            else
            {
                var explodeForce = new Vector3(9f, 3f, 3f);
                exploder.ExplodeObject(3, 1f, explodeForce, 1f, BalloonObject.GetComponentsInChildren<SkinnedMeshRenderer>());
                balloonBurstSfx.Play();
            }

            hasFinished = true;
            inputsCanvas.gameObject.SetActive(false);
        }

        public override void OnGameWin(bool shouldVoiceBeDelayed)
        {
            characterAnimator.SetTrigger("IsVictorious");
            base.OnGameWin(shouldVoiceBeDelayed);
        }
        public override void OnGameLose()
        {
            characterAnimator.SetTrigger("IsDefeated");
            base.OnGameLose();
        }

        // Intended as a sequence to show some choreography outside the control of the player
        public IEnumerator DoIntroSequence(Callbacks.Void onComplete)
        {
            isRunningIntro = true;

            // A placeholder sequence of eight empty inputs gives Update a non-null sequence longer
            // than six, so the intro uses the longer pump sound.
            currentSequence = new BalloonBrouhahaAltInputsChooser.SingleSequence();
            currentSequence.inputs = new List<BalloonBrouhahaAltInputsChooser.SingleInput>();
            for (int i = 0; i < 8; ++i)
            {
                currentSequence.inputs.Add(default(BalloonBrouhahaAltInputsChooser.SingleInput));
            }

            yield return new WaitForSeconds(0.5f);

            // A partial stroke to 0.25 is reached in 0.075 s, and the rest of the wait is a pause.
            pumpTargetsNmlz.Enqueue(0.25f);
            yield return new WaitForSeconds(pumpDownTime_c);

            // First is normal and second is tough
            faceAnimator.ChangeFace("ToughPump");
            yield return new WaitForSeconds(0.4f);

            // Finishes the stroke from 0.25 down to 1, which takes about 0.225 s.
            pumpTargetsNmlz.Enqueue(1f);
            yield return new WaitForSeconds(pumpDownTime_c + 0.2f);
            // Queuing 1 again lets Update dequeue it straight away with 0 as the next target,
            // which plays the up sound and resets the down sounds before the return stroke.
            pumpTargetsNmlz.Enqueue(1f);
            pumpTargetsNmlz.Enqueue(0f);
            faceAnimator.ChangeFace("Default");
            yield return new WaitForSeconds(1f);

            if (onComplete != null) { onComplete(); }
            isRunningIntro = false;
        }
    }
}
