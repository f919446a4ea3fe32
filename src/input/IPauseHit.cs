/*
 * The pause-hit part of IInputSource, implemented separately from the rest.
 */
namespace input {
	public interface IPauseHit {
		bool IsPauseButtonHit();
	}
}
