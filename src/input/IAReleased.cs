/*
 * The A-release control alone, so a source can offer just it.
 */
namespace input {
	public interface IAReleased {
		bool IsAButtonReleased();
	}
}
