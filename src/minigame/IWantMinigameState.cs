namespace minigame {
	/// <summary>
	/// Told when the minigame it plays in starts and ends.
	/// </summary>
	public interface IWantMinigameState {
		void OnMinigameStart();
		void OnMinigameEnd();
	}
}
