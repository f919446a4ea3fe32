/*
 * While movement is enabled, overwrites the rigidbody's velocity with the fixed vector on every
 * physics step.
 */
using UnityEngine;

namespace shared.move {

	public class SetConstantVelocity : MovementComponentBase
	{
		[SerializeField]
		private Rigidbody myRigidbody;

		[SerializeField]
		private Vector3 velocity;

		public void FixedUpdate ()
		{
			if (IsMovementEnabled)
			{
				myRigidbody.velocity = velocity;
			}
		}
	}
}
