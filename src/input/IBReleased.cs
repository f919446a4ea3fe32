/*
 * The B-release part of IInputSource, for sources with few controls.
 */
namespace input {
	public interface IBReleased {
		bool IsBButtonReleased();
	}
}
