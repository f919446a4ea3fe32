namespace minigame.BobsledRunGame
{
	/// <summary>
	/// Told by RespawnToCheckpoints when its player is sent back to a checkpoint.
	/// </summary>
	public interface IActOnRespawn
	{
		/// <summary>
		/// The respawn has begun, to the given checkpoint.
		/// </summary>
		void OnRespawn(BobsledRunCheckpoint respawnAt);

		/// <summary>
		/// The respawn has finished and the player is back in control.
		/// </summary>
		void OnRespawnComplete();
	}
}
