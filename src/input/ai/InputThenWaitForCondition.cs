using core;

namespace input.ai {
	/// <summary>
	/// Gives its inputs, one per update (onStart runs first, on the first update), then lets go of
	/// them and waits for the condition, first checked on the update after the last input; the
	/// state is done waitAfterCondition seconds after the condition holds (at once if that is zero
	/// or less).
	/// </summary>
	public class InputThenWaitForCondition : State {
		public struct InputState {
			public bool isADown;
			public bool isBDown;
			public float horizontal;
			public float vertical;

			public InputState(bool isADown, bool isBDown = false, float horizontal = 0f, float vertical = 0f) {
				this.isADown = isADown;
				this.isBDown = isBDown;
				this.horizontal = horizontal;
				this.vertical = vertical;
			}
		}

		private Callbacks.Bool condition;
		private Callbacks.Void onStart;
		private float waitAfterCondition;
		private InputState[] inputs;
		private int numInputsGiven;
		private bool hasStarted;
		private bool hasConditionHeld;
		private float timeSinceCondition;

		public InputThenWaitForCondition(Callbacks.Bool condition, float waitAfterCondition, params InputState[] inputs)
			: this(condition, null, waitAfterCondition, inputs) {
		}

		public InputThenWaitForCondition(Callbacks.Bool condition, Callbacks.Void onStart, float waitAfterCondition, params InputState[] inputs) : base() {
			this.condition = condition;
			this.onStart = onStart;
			this.waitAfterCondition = waitAfterCondition;
			this.inputs = inputs ?? new InputState[0];
		}

		public override bool OnUpdate(float dt, out State[] nextStates) {
			base.OnUpdate(dt, out nextStates);

			if(!hasStarted) {
				hasStarted = true;
				if(onStart != null) {
					onStart();
				}
			}

			if(numInputsGiven < inputs.Length) {
				InputState input = inputs[numInputsGiven++];
				isAButtonHit = input.isADown;
				isBButtonHit = input.isBDown;
				horizontalInput = input.horizontal;
				verticalInput = input.vertical;
				return false;
			}

			if(!hasConditionHeld) {
				CleanInput();
				if(!condition()) {
					return false;
				}
				hasConditionHeld = true;
			}
			else {
				timeSinceCondition += dt;
			}

			return timeSinceCondition >= waitAfterCondition;
		}
	}
}
