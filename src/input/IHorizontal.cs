/*
 * The horizontal axis of IInputSource, apart from its other controls.
 */
namespace input {
	public interface IHorizontal {
		float GetHorizontalInput();
	}
}
