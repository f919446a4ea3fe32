/*
 * Pause-release as its own interface, matching IInputSource's member of that name.
 */
namespace input {
	public interface IPauseReleased {
		bool IsPauseButtonReleased();
	}
}
