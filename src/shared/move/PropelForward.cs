using core.command;
using player;
using shared.objectWith;
using UnityEngine;

namespace shared.move
{
    /// <summary>
    /// Pushes a Rigidbody along its own forward axis. Vertical stick input (0 to 1; backward input
    /// counts as 0), or with shouldPropelOnAButton holding A (full input), sets the speed input,
    /// which decays toward 0 at inputDecayRate per second when there is none; a subclass that
    /// overrides OnFixedUpdate sets the speed input its own way instead. Velocity along the forward axis eases toward speed input × maxSpeed; velocity
    /// across it (sliding, falling) is left alone.
    /// </summary>
    public class PropelForward : MovementComponentBase, INormalizedFloat
    {
        [SerializeField, Tooltip("Defaults to a Rigidbody on this object if unassigned.")]
        protected Rigidbody myRigidbody;

        [SerializeField, Tooltip("The direction of travel, relative to this object's rotation.")]
        private Vector3 localForward = Vector3.forward;

        [SerializeField, Tooltip("Speed at full input, in units per second.")]
        private float maxSpeed = 10f;

        [SerializeField, Tooltip("Seconds from rest to full speed; 0 or less changes speed at once.")]
        private float timeToMaxSpeed = 0.5f;

        [SerializeField, Tooltip("How fast, per second, speed input falls back when there is no input.")]
        protected float inputDecayRate = 1f;

        [SerializeField, Tooltip("Holding A pushes at full input, in place of the vertical stick.")]
        private bool shouldPropelOnAButton;

        protected PlayerProfile playerProfile;

        /// <summary>
        /// 0 to 1: how hard to push, as a fraction of maxSpeed.
        /// </summary>
        protected float normalizedSpeedInput;

        private float maxNormalizedSpeed = 1f;
        private bool hasInputThisStep;
        private float givenSpeedInput;
        private ICommand<float> inputCommand;
        private ICommand aHitCommand;
        private ICommand aReleasedCommand;
        private bool isAButtonHeld;

        /// <summary>
        /// The speed input in effect (after SetMaxSpeed's cap), 0 to 1.
        /// </summary>
        public float NormalizedValue
        {
            get { return Mathf.Min(normalizedSpeedInput, maxNormalizedSpeed); }
        }

        public override void Initialize(PlayerProfile playerProfile)
        {
            base.Initialize(playerProfile);
            this.playerProfile = playerProfile;
            if (myRigidbody == null)
            {
                myRigidbody = gameObject.GetComponentOrThrow<Rigidbody>();
            }
            inputCommand = new ExecuteWithArgsPausable<float>(1, OnVerticalInput);
            aHitCommand = new ExecuteCommandPausable(() => isAButtonHeld = true);
            aReleasedCommand = new ExecuteCommand(() => isAButtonHeld = false);
        }

        public override void EnableMovement()
        {
            if (IsMovementEnabled)
            {
                return;
            }
            base.EnableMovement();
            if (shouldPropelOnAButton)
            {
                playerProfile.OnAButtonHit.Add(aHitCommand);
                playerProfile.OnAButtonReleased.Add(aReleasedCommand);
            }
            else
            {
                playerProfile.OnVerticalInput.Add(inputCommand);
            }
        }

        public override void DisableMovement()
        {
            base.DisableMovement();
            playerProfile.OnVerticalInput.Remove(inputCommand);
            playerProfile.OnAButtonHit.Remove(aHitCommand);
            playerProfile.OnAButtonReleased.Remove(aReleasedCommand);
            isAButtonHeld = false;
            normalizedSpeedInput = 0f;
        }

        /// <summary>
        /// Caps the speed input at this fraction of maxSpeed (1 lifts the cap).
        /// </summary>
        public void SetMaxSpeed(float normalizedMaxSpeed)
        {
            maxNormalizedSpeed = normalizedMaxSpeed;
        }

        public void FixedUpdate()
        {
            if (!IsMovementEnabled || myRigidbody == null || time.Time.IsPaused())
            {
                return;
            }

            if (isAButtonHeld)
            {
                givenSpeedInput = 1f;
                hasInputThisStep = true;
            }
            OnFixedUpdate();
            hasInputThisStep = false;

            Vector3 forward = WorldForward();
            float forwardSpeed = Vector3.Dot(myRigidbody.velocity, forward);
            float maxChange = timeToMaxSpeed > 0f ? maxSpeed / timeToMaxSpeed * time.Time.fixedDeltaTime : float.MaxValue;
            float newForwardSpeed = MoveTowards(forwardSpeed, TargetSpeed(), maxChange);
            myRigidbody.velocity += forward * (newForwardSpeed - forwardSpeed);
        }

        /// <summary>
        /// Runs each physics step before velocity is applied; by default takes the input the player
        /// gave since the last step as the speed input, or lets it decay when there was none.
        /// </summary>
        protected virtual void OnFixedUpdate()
        {
            normalizedSpeedInput = hasInputThisStep ? givenSpeedInput : StepTowards(normalizedSpeedInput, 0f, inputDecayRate);
        }

        /// <summary>
        /// current moved toward target by at most ratePerSecond over one physics step.
        /// </summary>
        protected float StepTowards(float current, float target, float ratePerSecond)
        {
            return MoveTowards(current, target, ratePerSecond * time.Time.fixedDeltaTime);
        }

        /// <summary>
        /// Jumps the forward velocity this fraction of the way to the current target speed at once
        /// (1 reaches it outright).
        /// </summary>
        protected void ForceVelocity(float fraction)
        {
            Vector3 forward = WorldForward();
            float forwardSpeed = Vector3.Dot(myRigidbody.velocity, forward);
            myRigidbody.velocity += forward * ((TargetSpeed() - forwardSpeed) * fraction);
        }

        private static float MoveTowards(float current, float target, float maxDelta)
        {
            return Mathf.Abs(target - current) <= maxDelta ? target : current + Mathf.Sign(target - current) * maxDelta;
        }

        private float TargetSpeed()
        {
            return NormalizedValue * maxSpeed;
        }

        private Vector3 WorldForward()
        {
            return (myRigidbody.rotation * localForward).normalized;
        }

        private void OnVerticalInput(params float[] input)
        {
            givenSpeedInput = Mathf.Clamp01(input[0]);
            hasInputThisStep = true;
        }
    }
}
