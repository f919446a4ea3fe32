/*
 * The B-hit part of IInputSource, usable by a partial source.
 */
namespace input {
	public interface IBHit {
		bool IsBButtonHit();
	}
}
