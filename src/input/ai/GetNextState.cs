namespace input.ai {
	/// <summary>
	/// Builds the state that follows a finished one; called when that state ends, so the next
	/// state starts fresh.
	/// </summary>
	public delegate State GetNextState();
}
