using common;

namespace input.ai {
	/// <summary>
	/// One step of an AI, and the input it gives while it runs. A state machine updates the state
	/// on top of its stack once per frame: OnUpdate returns true when the state is done, and the
	/// states it hands out through nextStates run next, nextStates[0] first. A state that returns
	/// false with next states stays under them and runs again once they are done.
	/// A state can also be used as an input source by itself; then whoever owns it calls OnUpdate
	/// each frame, and hits and releases are read against the previous update.
	/// </summary>
	public abstract class State : IInputSource, IUndisposable,
		IAHit, IAReleased, IBHit, IBReleased, IPauseHit, IPauseReleased, IVertical, IHorizontal {
		/// <summary>
		/// Whether each button is held now, and whether it was held at the previous update.
		/// </summary>
		protected bool isAButtonHit, isAButtonPrev;
		protected bool isBButtonHit, isBButtonPrev;
		protected bool isPauseButtonHit, isPauseButtonPrev;
		protected float horizontalInput, verticalInput;

		public State() {
		}

		/// <summary>
		/// When false (the default), the input is let go as the state finishes, so a state machine
		/// sees neutral input on the frame the state ends. Set it when the last update's input
		/// matters, such as a press made on arrival.
		/// </summary>
		public bool ShouldNotCleanInputOnExit { get; set; }

		/// <summary>
		/// Call base first: it keeps the held buttons as the previous ones and hands out no next
		/// states. Returns true when this state is done; the base state is never done.
		/// </summary>
		public virtual bool OnUpdate(float dt, out State[] nextStates) {
			isAButtonPrev = isAButtonHit;
			isBButtonPrev = isBButtonHit;
			isPauseButtonPrev = isPauseButtonHit;
			nextStates = null;
			return false;
		}

		/// <summary>
		/// Called by a state machine each time this state comes to the top of its stack, before its
		/// first update there.
		/// </summary>
		public virtual void OnEnter() {
		}

		/// <summary>
		/// Called by a state machine when this state is done, before the machine reads its input.
		/// </summary>
		public virtual void OnExit() {
			if(!ShouldNotCleanInputOnExit) {
				CleanInput();
			}
		}

		/// <summary>
		/// Holds A from now on, until the state lets it go.
		/// </summary>
		public void PressA() {
			isAButtonHit = true;
		}

		/// <summary>
		/// Lets go of every button and centres both axes.
		/// </summary>
		protected void CleanInput() {
			isAButtonHit = false;
			isBButtonHit = false;
			isPauseButtonHit = false;
			horizontalInput = 0f;
			verticalInput = 0f;
		}

		/// <summary>
		/// A disposed state gives neutral input with no pending hit or release.
		/// </summary>
		public virtual void Dispose() {
			CleanInput();
			isAButtonPrev = false;
			isBButtonPrev = false;
			isPauseButtonPrev = false;
		}

		public virtual void Undispose() {
		}

		internal bool IsAButtonDown {
			get { return isAButtonHit; }
		}

		internal bool IsBButtonDown {
			get { return isBButtonHit; }
		}

		internal bool IsPauseButtonDown {
			get { return isPauseButtonHit; }
		}

		public virtual float GetHorizontalInput() {
			return horizontalInput;
		}

		public virtual float GetVerticalInput() {
			return verticalInput;
		}

		public virtual bool IsAButtonHit() {
			return isAButtonHit && !isAButtonPrev;
		}

		public virtual bool IsAButtonReleased() {
			return !isAButtonHit && isAButtonPrev;
		}

		public virtual bool IsBButtonHit() {
			return isBButtonHit && !isBButtonPrev;
		}

		public virtual bool IsBButtonReleased() {
			return !isBButtonHit && isBButtonPrev;
		}

		public virtual bool IsPauseButtonHit() {
			return isPauseButtonHit && !isPauseButtonPrev;
		}

		public virtual bool IsPauseButtonReleased() {
			return !isPauseButtonHit && isPauseButtonPrev;
		}
	}
}
