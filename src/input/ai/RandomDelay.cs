using core;

namespace input.ai {
	/// <summary>
	/// Gives no input for a time drawn between minTime and maxTime when the state is built, then
	/// runs onDelayEnd (if any) and is done.
	/// </summary>
	public class RandomDelay : State {
		private float timeLeft;
		private Callbacks.Void onDelayEnd;

		public RandomDelay(float minTime, float maxTime, Callbacks.Void onDelayEnd = null) : base() {
			this.timeLeft = core.Random.Range(minTime, maxTime);
			this.onDelayEnd = onDelayEnd;
		}

		public override bool OnUpdate(float dt, out State[] nextStates) {
			base.OnUpdate(dt, out nextStates);
			timeLeft -= dt;
			if(timeLeft > 0f) {
				return false;
			}

			if(onDelayEnd != null) {
				onDelayEnd();
			}
			return true;
		}
	}
}
