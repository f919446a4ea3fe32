/*
 * The vertical axis of IInputSource, apart from its other controls.
 */
namespace input {
	public interface IVertical {
		float GetVerticalInput();
	}
}
