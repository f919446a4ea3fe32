namespace input {
	/// <summary>
	/// Where a player's input comes from: a controller, a script or an AI. Each control is also
	/// its own interface, so a source can feed only some of them (see InputMultiSource).
	/// </summary>
	public interface IInputSource : System.IDisposable {
		bool IsAButtonHit();
		bool IsAButtonReleased();
		bool IsBButtonHit();
		bool IsBButtonReleased();
		bool IsPauseButtonHit();
		bool IsPauseButtonReleased();
		float GetHorizontalInput();
		float GetVerticalInput();
	}
}
