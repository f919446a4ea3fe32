/*
 * Feeds random button and axis values on every update, even while paused, because of base(false).
 * Current states are shifted into the previous ones first so hits register as edges, and pause is
 * never pressed.
 */
namespace input {
	public class InputSourceRandom : InputSourceWithStatesBase {
		public InputSourceRandom() : base(false) { }
		protected override void OnUpdate(float t) {
			isAButtonPrev = isAButtonHit;
			isAButtonHit = core.Random.Bool();
			isBButtonPrev = isBButtonHit;
			isBButtonHit = core.Random.Bool();
			isPauseButtonPrev = isPauseButtonHit;
			isPauseButtonHit = false;
			horizontalInput = core.Random.Range(-1f, 1f);
			verticalInput = core.Random.Range(-1f, 1f);
		}
	}
}
