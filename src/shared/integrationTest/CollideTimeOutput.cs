/*
 * Records the fixed-step time of the first collision, with -1 meaning none yet. Disabling the
 * component then stops lifetime from advancing.
 */
using UnityEngine;

namespace shared.integrationTest
{
	public class CollideTimeOutput : CollisionBehaviour
	{
		public float collisionTime = -1;
		private float lifetime = 0;

		// Update is called once per frame
		public void FixedUpdate()
		{
			lifetime += time.Time.fixedDeltaTime;
		}

		protected override void HandleCollisionEnter(GameObject other)
		{
			collisionTime = lifetime;
			this.enabled = false;
		}

		protected override void HandleCollisionExit(GameObject other)
		{
		}
	}
}
