/*
 * Destroys its object on the first physics step where nothing is in contact, once at least one
 * contact has begun. Before the first contact, it waits indefinitely.
 */
using UnityEngine;

namespace shared.integrationTest
{
	public class DestroyIfNotColliding : CollisionBehaviour
	{
		private int numCollidingWith;
		private bool hasCollidedAtAll;

		// Update is called once per frame
		public void FixedUpdate()
		{
			if (!hasCollidedAtAll)
			{
				return;
			}
			// Using <= 0 also catches a count that has dropped below zero.
			if (numCollidingWith <= 0)
			{
				GameObject.Destroy(gameObject);
			}
		}

		protected override void HandleCollisionEnter(GameObject other)
		{
			numCollidingWith += 1;
			hasCollidedAtAll = true;
		}

		protected override void HandleCollisionExit(GameObject other)
		{
			numCollidingWith -= 1;
		}
	}
}
