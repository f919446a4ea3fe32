/*
 * The A-hit control alone, for sources feeding only some controls.
 */
namespace input {
	public interface IAHit {
		bool IsAButtonHit();
	}
}
