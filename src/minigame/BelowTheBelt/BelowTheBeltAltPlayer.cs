/*
 * Drives one player in the belt race. It wires up the child movement, jump, animation and camera
 * parts, tracks whether the player stands on ground, and follows the player with a split-screen
 * camera. The kill plane calls OnHitKillPlane, OnRespawnBeforeMove and OnRespawnAfterMove in that
 * order. Between the first two calls the camera holds still, farthestXPos stops growing, and win
 * or lose reactions are skipped. Initialize must run before the first Update, because Update and
 * LateUpdate use the animator and camera that it sets up.
 */
using core;
using player;
using shared;
using shared.initialize;
using shared.move;
using UnityEngine;
using audio;
using Time = time.Time;

namespace minigame.BelowTheBelt
{
    public class BelowTheBeltAltPlayer : MinigamePlayer
    {
        public Rigidbody MyRigidbody { get { return myRigidbody; } }
        public bool IsOnGround()
        {
            return isOnGround;
        }
        /// <summary>
        /// True from the kill-plane hit until the player has been moved to a checkpoint.
        /// IsInRespawnSequence stays true through the blinking that follows as well.
        /// </summary>
        public bool IsRespawning { get { return isRespawning; } }
        public bool IsInRespawnSequence { get; private set; }
        private Rigidbody myRigidbody;

        private bool hasGameStarted;

        [SerializeField, Tooltip("Note that the camera object might be offset from this; this will track player movement.")]
        private GameObject myCameraContainer;
        [SerializeField]
        private float myCameraTargetYPos;
        /// <summary>
        /// Caps camera follow speed in units per second. At 0.02 s per frame the camera moves at
        /// most 2 units.
        /// </summary>
        private const float cameraMaxMoveSpeed_c = 100f;

        [SerializeField]
        private MovementComponentBase[] movementComponents;
        [SerializeField, Tooltip("Exclude from movementComponents; it needs additional initialization.")]
        private Jumper jumper;
        /// <summary>
        /// Holds the last Movement2D found among movementComponents. The animation callback reads
        /// its input, so the list must contain one.
        /// </summary>
        private Movement2D movement;

        private AnimatorSetMove animatorMoveSpeedTracker;

        [SerializeField, Tooltip("Disabled for human players.")]
        private BelowTheBeltAltSegmentAttributeWatcher attributeWatcher;

        [SerializeField]
        private AudioPlayer sfxLanding_metal;
        [SerializeField]
        private AudioPlayer sfxLanding_wood;

        public void Initialize(PlayerProfile playerProfile)
        {
            base.Initialize(playerProfile);

            myRigidbody = GetComponent<Rigidbody>();

            var inits = GetComponentsInChildren<IInitializeWithPlayerProfile>();
            for (int i = 0; i < inits.Length; i++)
            {
                inits[i].Initialize(playerProfile);
            }

            characterAnimator = GetComponentInChildren<Animator>();

            GetComponentInChildren<PlayerFaceAnimator>().Initialize();

            for (int i = 0; i < movementComponents.Length; i++)
            {
                movementComponents[i].Initialize(playerProfile);
                if (movementComponents[i] is Movement2D)
                {
                    movement = movementComponents[i] as Movement2D;
                }
            }

            jumper.Initialize(
                this.playerProfile,
                new Callbacks.Bool(IsOnGround),
                new Callbacks.Void(OnJump)
            );

            GetComponentInChildren<UnityEngine.Projector>().enabled = false;

            // Splits the screen into quarters by player index: 0 is top-left, 1 top-right, 2
            // bottom-left and 3 bottom-right, since a viewport y of 0.5 is the upper half.
            myCameraContainer.GetComponentInChildren<Camera>().rect = new Rect(
                playerIndex % 2 == 0 ? 0f : 0.5f,
                playerIndex < 2 ? 0.5f : 0f,
                0.5f,
                0.5f
            );

            // Animation speed comes from horizontal input scaled by 1.5 and from rigidbody speed
            // divided by the x scale. A larger player therefore needs more world speed to get the
            // same animation.
            animatorMoveSpeedTracker = new AnimatorSetMove(
                characterAnimator,
                playerProfile.WalkAnimationStepDistance * 0.75f,
                playerProfile.RunAnimationStepDistance * 0.75f,
                0.1f,
                new Callbacks.Float(() => { return Mathf.Abs(movement.inputVector.x * 1.5f); }),
                new Callbacks.Float(() => { return myRigidbody.velocity.magnitude / transform.lossyScale.x; })
            );
            animatorMoveSpeedTracker.Enable();

            attributeWatcher.enabled = playerProfile.inputSourceType != PlayerProfile.PlayerType.Human;
        }

        public void OnDestroy()
        {
            animatorMoveSpeedTracker.Disable();
        }

        public void SpaceOnZ()
        {
            // Pushes the oriented child out along local z by 1 + player index, so player 0 gets 1
            // and player 3 gets 4.
            GetComponentInChildren<OrientTowardsInput>().transform.localPosition = new Vector3(
                0f, 0f, 1 + (float)playerProfile.PlayerIndex
            );
        }

        protected override void EnableInput()
        {
            for (int i = 0; i < movementComponents.Length; i++)
            {
                movementComponents[i].EnableMovement();
            }

            jumper.EnableMovement();
        }

        public override void DisableInput()
        {
            for (int i = 0; i < movementComponents.Length; i++)
            {
                movementComponents[i].DisableMovement();
            }

            jumper.DisableMovement();

        }

        public override void OnGameStart()
        {
            EnableInput();
            // Landing sounds stay silent until this is set, so spawning onto the track makes no
            // noise.
            hasGameStarted = true;
        }

        public override void OnGameEnd() { DisableInput(); }

        private bool isOnGround;
        public void OnHitKillPlane()
        {
            isRespawning = true;
            IsInRespawnSequence = true;

            sfxCharacterVoice.SetParameter("Voice Index", 9);
            sfxCharacterVoice.Play();
        }

        private bool isRespawning;
        public void OnRespawnBeforeMove()
        {
            isRespawning = false;
        }

        public void OnRespawnAfterMove()
        {
            IsInRespawnSequence = false;
        }

        private void OnJump()
        {
            sfxCharacterVoice.SetParameter("Voice Index", 12);
            sfxCharacterVoice.Play();
        }

        /// <summary>
        /// Keeps three frames of position history; JumpDir measures the vertical change across two
        /// frames.
        /// </summary>
        private Vector3 currPos, prevPos, prevPrevPos;
        public void Update()
        {
            prevPrevPos = prevPos;
            prevPos = currPos;
            currPos = transform.position;

            RaycastHit hit;
            // A 1.55-unit downward ray on the Default layer decides grounding. A balloon under the
            // player does not count as ground, and a conveyor picks the metal landing sound over
            // wood.
            bool hasHit = Physics.Raycast(
                transform.position, Vector3.down,
                out hit, 1.55f, LayerMask.GetMask("Default")
            );

            bool hitBalloon = hasHit && hit.collider.gameObject.GetComponent<BelowTheBeltAltBalloon>() != null;
            bool hitConveyor = hasHit && hit.collider.gameObject.GetComponent<ConveyorController>() != null;
            bool groundedState = hasHit && !hitBalloon;

            // The jump animation flag changes only on the frame the grounded state flips.
            if (isOnGround && !groundedState)
            {
                characterAnimator.SetBool("IsJumping", true);
            }
            else if(!isOnGround && groundedState)
            {
                characterAnimator.SetBool("IsJumping", false);

                if(!hitBalloon && hasGameStarted)
                {
                    if(hitConveyor)
                    {
                        sfxLanding_metal.Play();
                    }
                    else
                    {
                        sfxLanding_wood.Play();
                    }
                }
            }
            isOnGround = groundedState;

            if(!isOnGround && !Time.IsPaused())
            {
                // Example: a rise of 0.4 over two frames at a deltaTime of 0.0167 gives 0.4 / 8 /
                // 0.0167, about 3.
                characterAnimator.SetFloat("JumpDir", (currPos.y - prevPrevPos.y) / 8f / Time.deltaTime);
            }

            if (!isRespawning)
            {
                // farthestXPos only grows, and it is frozen between the kill-plane hit and the
                // teleport, so movement in that span does not count.
                farthestXPos = Mathf.Max(farthestXPos, transform.position.x);
            }
        }

        public float farthestXPos { get; private set; }

        public bool ShouldForcePauseCamera { private get; set; }

        public void LateUpdate()
        {
            if (isRespawning || ShouldForcePauseCamera)
            {
                return;
            }

            var vector = new Vector3(
                transform.position.x,
                myCameraTargetYPos,
                0f
            )
            - myCameraContainer.transform.position;

            // Moves straight toward (player x, myCameraTargetYPos, 0). It stops on the target
            // instead of passing it, because the step is the smaller of the remaining distance and
            // the speed cap.
            myCameraContainer.transform.position += vector.normalized * Mathf.Min(vector.magnitude, cameraMaxMoveSpeed_c * Time.deltaTime);
        }

        public override void OnGameWin(bool shouldVoiceBeDelayed)
        {
            // A player still waiting to be moved back skips the win or lose reaction.
            if (isRespawning)
            {
                return;
            }

            base.OnGameWin(shouldVoiceBeDelayed);
        }

        public override void OnGameLose()
        {
            if (isRespawning)
            {
                return;
            }

            base.OnGameLose();
        }
    }
}
