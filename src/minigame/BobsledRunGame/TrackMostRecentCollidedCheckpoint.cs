/*
 * Records the value of the Int component on the last object collided with as a checkpoint index.
 * Reset sets it to -1, and collision exits leave it unchanged.
 */
namespace minigame.BobsledRunGame
{
	using shared;
	using shared.objectWith;
	using UnityEngine;

	public class TrackMostRecentCollidedCheckpoint : CollisionBehaviour
    {
		public int RecentCheckpointIndex
		{
			get;
			private set;
		}

		public void Reset()
		{
			this.RecentCheckpointIndex = -1;
		}

		protected override void HandleCollisionEnter(GameObject other)
		{
			// The collided object must carry an Int component.
			Int indexOwner     = other.GetComponent<Int>();
			this.RecentCheckpointIndex = indexOwner.Value;
		}

		protected override void HandleCollisionExit(GameObject other)
		{
		}
	}
}
