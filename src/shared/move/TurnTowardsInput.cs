/*
 * Each frame, rotates an object about axisOfRotation toward the latest stick input, mapped into
 * world space through the vertical and horizontal input directions. OnDirectionalInput, subscribed
 * by EnableMovement, only stores the input. Update uses it and then clears it, so the object stops
 * turning on frames without input. CurrentAngle holds the signed angle still left beyond the
 * tolerance. An optional animator receives a turn value.
 */
using input;
using player;
using time;
using core.command;
using UnityEngine;

namespace shared.move {

	public class TurnTowardsInput : MovementComponentBase, IHaveAngleDelta
	{
		private PlayerProfile playerProfile;
		
		[SerializeField]
		[Tooltip ("If defined, input will be applied rotationally to this; if undefined, this object's Transform is used.")]
		private Rigidbody myRigidbody;
		
		[SerializeField]
		[Tooltip ("Relative to the object's unrotated state.")]
		private Vector3 axisOfRotation;
		
		[SerializeField]
		[Tooltip ("Relative to the object's unrotated state, this axis is to be aligned with the target input.")]
		private Vector3 forwardDirection;
		
		[SerializeField]
		[Tooltip ("This direction in world space corresponds to y-input.")]
		private Vector3 verticalInputDirection;
		
		[SerializeField]
		[Tooltip ("This direction in world space corresponds to x-input.")]
		private Vector3 horizontalInputDirection;
		
		[SerializeField]
		[Tooltip ("If within this tolerance to the input angle, it's close enough.")]
		private float angleTolerance;
		
		[SerializeField]
		private float angleDeltaPerSecond;

		[SerializeField]
		[Tooltip ("If non-zero and myRigidbody is defined, each kg of the rigidbody's mass beyond 1 will reduce turn rate by this much...")]
		private float massFactor;

		[SerializeField]
		[Tooltip ("...to a minimum of this. This crudely simulates torques. Should be nonnegative.")]
		private float minAngleDelta;

		[SerializeField]
		private Animator myAnimator;
		
		private ExecuteWithArgsCommand<float> turnCommand;
		
		private Vector2 currentInput;
		
		public float CurrentAngle {get; private set;}

		public float AngleDelta
		{
			get 
			{
				return angleDeltaPerSecond;
			}
			
			set 
			{
				angleDeltaPerSecond = value;
			}
		}
		
		public override void Initialize (PlayerProfile playerProfile)
		{
			base.Initialize (playerProfile);
			
			this.playerProfile = playerProfile;
			
			turnCommand = new ExecuteWithArgsCommand<float> (2, OnDirectionalInput);
			
			CurrentAngle = 0;
		}

		public override void EnableMovement ()
		{
			if (IsMovementEnabled)
			{
				return;
			}
			base.EnableMovement ();
			
			playerProfile.SendVertAndHorizInput.Add (turnCommand);
		}
		
		public override void DisableMovement ()
		{
			base.DisableMovement ();
			
			playerProfile.SendVertAndHorizInput.Remove (turnCommand);
		}

		public void OnDirectionalInput (params float[] input)
		{
			// Input arrives vertical first, so x takes input[1] (horizontal) and y takes input[0]
			// (vertical).
			currentInput = new Vector2 (input [1], input [0]);
		}
		
		public void Update ()
		{
			if (currentInput == Vector2.zero)
			{
				CurrentAngle = 0;
				return;
			}
			
			Transform transformToTurn = myRigidbody != null ? myRigidbody.transform : this.transform;
			
			Vector3 goingForward = transformToTurn.TransformDirection (forwardDirection);
			 
			Vector3 inputDirection = currentInput.y * verticalInputDirection + currentInput.x * horizontalInputDirection;

			// Vector3.Angle is unsigned, so the turn direction comes from the sign of the cross
			// product along the rotation axis.
			float angle = Vector3.Angle (goingForward, inputDirection);
			
			Vector3 crossProduct = Vector3.Cross (goingForward, inputDirection);
			
			bool rotateCounterclockwise = Vector3.Dot (crossProduct, axisOfRotation) < 0;
			
			// For example, an angle of 30 with tolerance 5, turning counterclockwise, gives -25.
			CurrentAngle = Mathf.Clamp (Mathf.Abs (angle) - angleTolerance, 0, 360) * (rotateCounterclockwise ? -1 : 1);
			
			if (Mathf.Abs (angle) > angleTolerance)
			{
				// Each kilogram of mass above 1 lowers the turn rate, but never below
				// minAngleDelta. For example, rate 180, massFactor 20 and mass 3 give 140.
				float angleDelta = Mathf.Max (minAngleDelta, angleDeltaPerSecond - (massFactor > 0 && myRigidbody != null && myRigidbody.mass > 1 ? massFactor * (myRigidbody.mass - 1) : 0));

				// The step is capped at the remaining angle, so the turn never overshoots. For
				// example, 140 degrees per second with deltaTime 0.02 gives 2.8 degrees.
				float rotationNeeded = Mathf.Min (Mathf.Abs (angle), angleDelta * time.Time.deltaTime) * (rotateCounterclockwise ? -1 : 1);
				
				if (myRigidbody != null)
				{
					myRigidbody.MoveRotation (myRigidbody.rotation * Quaternion.AngleAxis (rotationNeeded, axisOfRotation));
				}
				else
				{
					this.transform.rotation *= Quaternion.AngleAxis (rotationNeeded, axisOfRotation);
				}
				
				if (myAnimator != null && !time.Time.IsPaused ())
				{
					// Maps the signed angle to a value between 0 and 1 centred on 0.5. For
					// example, an angle of 140 with angleDelta 140 gives 1, or 0 when turning
					// counterclockwise.
					myAnimator.SetFloat ("Turn", 0.5f + Mathf.Clamp (angle / angleDelta / 2 * (rotateCounterclockwise ? -1 : 1), -0.5f, 0.5f));
				}
			}
			
			// Clearing the input means a frame with no new input sets CurrentAngle to 0 and does
			// not turn.
			currentInput = Vector2.zero;
		}
	}
}
