namespace input {
	/// <summary>
	/// The inputs a player can remap or be asked for. The order matters: the four directions come
	/// first (Left, Right, Up, Down), then the buttons (A, B, Pause); code compares and casts these
	/// values by that order, and Num_InputTypes counts them.
	/// </summary>
	public enum InputType {
		Input_Left,
		Input_Right,
		Input_Up,
		Input_Down,
		Input_ButtonA,
		Input_ButtonB,
		Input_ButtonPause,
		Num_InputTypes,
	}
}
