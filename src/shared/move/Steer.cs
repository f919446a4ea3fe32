/*
 * Turns a rigidbody about a fixed axis from the player's horizontal input, at angleDelta degrees
 * per second scaled by the input. The turn can be capped to an angle from the starting rotation.
 * EnableMovement adds the turn command to the profile's horizontal input, and DisableMovement
 * removes it. Unless shouldDrift is set, the velocity is rotated along with the body, so it keeps
 * the same direction relative to it.
 */
using System;
using UnityEngine;
using static core.Callbacks;
using player;
using core.command;
using time;

namespace shared.move {

	public class Steer : MovementComponentBase, IHaveAngleDelta
	{
		[SerializeField]
		[Tooltip ("Defaults to a Rigidbody on this object if unassigned.")]
		private Rigidbody myRigidbody;
		
		[SerializeField]
		[Tooltip ("When this object turns, the axis about which should it do so, relative to its unrotated state. The object is assumed to start at 0° about this axis.")]
		private Vector3 rotationAxis;

		[SerializeField]
		[Tooltip ("Degrees per second by which to rotate if at full turn input.")]
		private float angleDelta;
		
		[SerializeField]
		[Tooltip ("If true, steering won't affect velocity; otherwise, velocity will always be forward.")]
		private bool shouldDrift;
		
		private Quaternion initialRotation;
		
		private PlayerProfile playerProfile;
		
		private ICommand<float> turnCommand;

		public float AngleDelta
		{
			get 
			{
				return angleDelta;
			}
			
			set 
			{
				angleDelta = value;
			}
		}
		
		private float angleMaxMagnitude { get; set; }
		
		public float deadZoneNormalized { private get; set;}

		public float deadZoneMultiplier { private get; set; }
		
		public override void Initialize (PlayerProfile playerProfile)
		{
			base.Initialize (playerProfile);
			
			this.playerProfile = playerProfile;
			
			if (myRigidbody == null)
			{
				myRigidbody = gameObject.GetComponentOrThrow<Rigidbody> ();
			}
			
			// The axis is normalized once here so AngleAxis always gets a unit axis.
			rotationAxis.Normalize ();
			
			turnCommand = new ExecuteWithArgsCommand <float> (1, ApplyTurn);
			
			// Stored as the reference rotation for the maximum-angle check in ApplyTurn.
			initialRotation = myRigidbody.rotation;
			
			// A multiplier of 1 leaves inputs inside the dead zone unchanged until it is set
			// otherwise.
			deadZoneMultiplier = 1f;
		}
		
		/// <summary>
		/// Stores the angle cap after the base setup. A cap of zero, the default, turns the limit
		/// off.
		/// </summary>
		public void Initialize (PlayerProfile playerProfile, float angleIni, float angleMaxMagnitude)
		{
			Initialize (playerProfile);
			
			this.angleMaxMagnitude = angleMaxMagnitude;
		}
		
		public void OnDestroy ()
		{
			if (IsMovementEnabled)
			{
				DisableMovement ();
			}
		}

		public override void EnableMovement ()
		{
			if (IsMovementEnabled)
			{
				return;
			}
			base.EnableMovement ();
			
			playerProfile.OnHorizontalInput.Add (turnCommand);
		}

		public override void DisableMovement ()
		{
			// This guard keeps OnDestroy and an earlier explicit disable from removing the command
			// twice.
			if (IsMovementEnabled)
			{
				base.DisableMovement ();
				
				playerProfile.OnHorizontalInput.Remove (turnCommand);
			}
		}

		private void ApplyTurn (params float[] direction)
		{
			float directionDeadzoned = direction[0];
			
			// Inputs smaller in magnitude than deadZoneNormalized are scaled by
			// deadZoneMultiplier. For example, a zone of 0.2 and a multiplier of 0 turn input 0.1
			// into no turn.
			if (Mathf.Abs (directionDeadzoned) < deadZoneNormalized)
			{
				directionDeadzoned *= deadZoneMultiplier;
			}
			
			// For example, input 0.5, deltaTime 0.02 and angleDelta 90 give a step of 0.9 degrees.
			float angle = directionDeadzoned * time.Time.deltaTime * angleDelta;
				
			Quaternion newRotation = myRigidbody.rotation * Quaternion.AngleAxis(angle, rotationAxis);
			
			// With a nonzero cap, a step that would put the body beyond the cap from
			// initialRotation is dropped entirely rather than clamped.
			if (angleMaxMagnitude != 0f)
			{
				float desiredAngle = Quaternion.Angle(initialRotation, newRotation);
				
				if (Mathf.Abs(desiredAngle) > angleMaxMagnitude)
				{
					return;
				}
			}
			
			myRigidbody.transform.rotation = newRotation;
			
			if (!shouldDrift)
			{
				// The velocity is rotated by the same angle as the body, keeping heading and
				// motion aligned.
				myRigidbody.velocity = Quaternion.AngleAxis(angle, rotationAxis) * myRigidbody.velocity;
			}
		}
	}
}
