using core.command;
using player;
using UnityEngine;

namespace shared.move
{
    /// <summary>
    /// Moves a Rigidbody in a plane from the player's stick: horizontal input along
    /// horizontalAxis and vertical input along verticalAxis, at up to Value units per second.
    /// Velocity along the two axes eases toward the input's target, reaching full speed from rest
    /// in TimeToMaxSpeed; velocity off the plane (such as falling) is left alone.
    /// </summary>
    public class Movement2D : MovementComponentBase
    {
        [SerializeField, Tooltip("Defaults to a Rigidbody on this object if unassigned.")]
        private Rigidbody myRigidbody;

        [SerializeField, Tooltip("Top speed, in units per second.")]
        private float maxSpeed = 5f;

        [SerializeField, Tooltip("Seconds from rest to top speed; 0 or less changes speed at once.")]
        private float timeToMaxSpeed = 0.1f;

        [SerializeField, Tooltip("World direction for horizontal input; 0 ignores that input.")]
        private Vector3 horizontalAxis = Vector3.right;

        [SerializeField, Tooltip("World direction for vertical input; 0 ignores that input.")]
        private Vector3 verticalAxis = Vector3.forward;

        private PlayerProfile playerProfile;
        private ICommand<float> inputCommand;

        /// <summary>
        /// The latest stick input: x horizontal, y vertical, each -1 to 1. Zero while disabled.
        /// </summary>
        public Vector2 inputVector { get; private set; }

        /// <summary>
        /// Top speed, in units per second.
        /// </summary>
        public float Value
        {
            get { return maxSpeed; }
            set { maxSpeed = value; }
        }

        public float TimeToMaxSpeed
        {
            get { return timeToMaxSpeed; }
            set { timeToMaxSpeed = value; }
        }

        public override void Initialize(PlayerProfile playerProfile)
        {
            base.Initialize(playerProfile);
            this.playerProfile = playerProfile;
            if (myRigidbody == null)
            {
                myRigidbody = gameObject.GetComponentOrThrow<Rigidbody>();
            }
            // Every frame: vertical, then horizontal.
            inputCommand = new ExecuteWithArgsPausable<float>(2, OnInput);
        }

        public override void EnableMovement()
        {
            if (IsMovementEnabled)
            {
                return;
            }
            base.EnableMovement();
            playerProfile.SendVertAndHorizInput.Add(inputCommand);
        }

        public override void DisableMovement()
        {
            base.DisableMovement();
            playerProfile.SendVertAndHorizInput.Remove(inputCommand);
            inputVector = Vector2.zero;
        }

        public void FixedUpdate()
        {
            if (!IsMovementEnabled || myRigidbody == null || time.Time.IsPaused())
            {
                return;
            }

            Vector3 horizontal = horizontalAxis.normalized;
            Vector3 vertical = verticalAxis.normalized;
            Vector2 input = Vector2.ClampMagnitude(inputVector, 1f);
            Vector2 targetPlanar = input * maxSpeed;

            Vector3 velocity = myRigidbody.velocity;
            Vector2 currentPlanar = new Vector2(Vector3.Dot(velocity, horizontal), Vector3.Dot(velocity, vertical));
            Vector3 offPlane = velocity - horizontal * currentPlanar.x - vertical * currentPlanar.y;

            float maxChange = timeToMaxSpeed > 0f ? maxSpeed / timeToMaxSpeed * time.Time.fixedDeltaTime : float.MaxValue;
            Vector3 newPlanar = Vector3.MoveTowards(new Vector3(currentPlanar.x, currentPlanar.y, 0f), new Vector3(targetPlanar.x, targetPlanar.y, 0f), maxChange);

            myRigidbody.velocity = offPlane + horizontal * newPlanar.x + vertical * newPlanar.y;
        }

        private void OnInput(params float[] input)
        {
            inputVector = new Vector2(input[1], input[0]);
        }
    }
}
