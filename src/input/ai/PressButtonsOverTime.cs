using System;

namespace input.ai {
	/// <summary>
	/// Plays a script of inputs: each InputState takes over once its timeFromPrevious has passed
	/// since the one before it took over (the first counts from the state's first update), and
	/// stays held until the next one. At most one entry takes over per update, so even a very
	/// short entry is held for a frame. The state is done on the update its last entry takes over
	/// (so that entry's input only outlasts the state with ShouldNotCleanInputOnExit); an empty
	/// script is done at once.
	/// </summary>
	public class PressButtonsOverTime : State {
		[Serializable]
		public struct InputState {
			/// <summary>
			/// Seconds after the previous entry took over.
			/// </summary>
			public float timeFromPrevious;
			public bool isADown;
			public bool isBDown;
			public float horiz;
			public float vert;

			/// <summary>
			/// toggle is whether A is down; left is the horizontal stick, vert the vertical one.
			/// </summary>
			public InputState(float timeFromPrevious, bool toggle = false, bool isBDown = false, float left = 0f, float vert = 0f) {
				this.timeFromPrevious = timeFromPrevious;
				this.isADown = toggle;
				this.isBDown = isBDown;
				this.horiz = left;
				this.vert = vert;
			}
		}

		private GetNextState nextState;
		private InputState[] inputs;
		private int nextInputIndex;
		private float timeSinceLastInput;

		public PressButtonsOverTime(GetNextState nextState, params InputState[] inputs) : base() {
			this.nextState = nextState;
			this.inputs = inputs ?? new InputState[0];
		}

		/// <summary>
		/// Starts out holding initialInput (its time is not used), e.g. a button already down that
		/// the script then lets go.
		/// </summary>
		public PressButtonsOverTime(InputState initialInput, GetNextState nextState, params InputState[] inputs) : this(nextState, inputs) {
			Apply(initialInput);
		}

		public override bool OnUpdate(float dt, out State[] nextStates) {
			base.OnUpdate(dt, out nextStates);

			if(nextInputIndex < inputs.Length) {
				timeSinceLastInput += dt;
				if(timeSinceLastInput >= inputs[nextInputIndex].timeFromPrevious) {
					// The overshoot carries over, so later entries keep to the script's timing.
					timeSinceLastInput -= Math.Max(0f, inputs[nextInputIndex].timeFromPrevious);
					Apply(inputs[nextInputIndex]);
					nextInputIndex++;
				}
			}

			if(nextInputIndex >= inputs.Length) {
				nextStates = nextState != null ? new State[] { nextState() } : null;
				return true;
			}
			return false;
		}

		private void Apply(InputState input) {
			isAButtonHit = input.isADown;
			isBButtonHit = input.isBDown;
			horizontalInput = input.horiz;
			verticalInput = input.vert;
		}
	}
}
