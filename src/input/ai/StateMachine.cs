using System.Collections.Generic;
using minigame;
using player;

namespace input.ai {
	/// <summary>
	/// An input source driven by a stack of states. Between OnMinigameStart and OnMinigameEnd it
	/// updates the state on top once per (unpaused) frame and gives that state's input:
	/// - a state that returns true is taken off (its OnExit runs first, then the machine reads its
	///   input, then it is disposed);
	/// - the next states a state hands out go on top, nextStates[0] running first; a state that
	///   hands out states and returns false runs again once they are all done.
	/// The states given to the constructor are a stack too: the last one runs first, so the first
	/// one (often a DoNothing) is what is left at the end.
	/// Hits and releases come from the held buttons of one frame against the previous frame, so a
	/// button held across a change of state is not hit again. With no state left, or outside a
	/// minigame, the input is neutral.
	/// </summary>
	public class StateMachine : InputSourceWithStatesBase, IWantMinigameState {
		/// <summary>
		/// The top of the stack is the last entry.
		/// </summary>
		private List<State> states = new List<State>();
		private State lastUpdatedState;
		private bool isRunning;

		public StateMachine(State initialState, PlayerProfile targetPlayer, PlayerProfile.PlayerType aiType)
			: this(new State[] { initialState }, targetPlayer, aiType) {
		}

		/// <summary>
		/// aiType is the kind of player this machine plays as; the states carry their own
		/// difficulty, so the machine only accepts it.
		/// </summary>
		public StateMachine(State[] initialStates, PlayerProfile targetPlayer, PlayerProfile.PlayerType aiType) : base(true) {
			this.targetPlayer = targetPlayer;
			for(int i = 0; i < initialStates.Length; i++) {
				if(initialStates[i] != null) {
					states.Add(initialStates[i]);
				}
			}
		}

		/// <summary>
		/// The player whose input this machine gives.
		/// </summary>
		public PlayerProfile targetPlayer { get; private set; }

		/// <summary>
		/// Safe to call more than once.
		/// </summary>
		public void OnMinigameStart() {
			isRunning = true;
		}

		/// <summary>
		/// Stops updating the states; the input goes neutral on the next frame.
		/// </summary>
		public void OnMinigameEnd() {
			isRunning = false;
		}

		protected override void OnUpdate(float dt) {
			isAButtonPrev = isAButtonHit;
			isBButtonPrev = isBButtonHit;
			isPauseButtonPrev = isPauseButtonHit;

			if(!isRunning) {
				SetNeutralInput();
				return;
			}

			ChooseStates();

			if(states.Count == 0) {
				lastUpdatedState = null;
				SetNeutralInput();
				return;
			}

			State current = states[states.Count - 1];
			if(current != lastUpdatedState) {
				current.OnEnter();
			}
			lastUpdatedState = current;

			State[] nextStates;
			bool isDone = current.OnUpdate(dt, out nextStates);
			if(isDone) {
				states.Remove(current);
				current.OnExit();
			}

			isAButtonHit = current.IsAButtonDown;
			isBButtonHit = current.IsBButtonDown;
			isPauseButtonHit = current.IsPauseButtonDown;
			horizontalInput = current.GetHorizontalInput();
			verticalInput = current.GetVerticalInput();

			if(isDone) {
				current.Dispose();
				lastUpdatedState = null;
			}

			PushStates(nextStates);
		}

		/// <summary>
		/// Runs each frame, before the top state is updated; subclasses may change the stack here.
		/// </summary>
		protected virtual void ChooseStates() {
		}

		protected int NumStates {
			get { return states.Count; }
		}

		/// <summary>
		/// Puts the states on top of the stack so that toPush[0] runs first. Null entries are
		/// skipped.
		/// </summary>
		protected void PushStates(IList<State> toPush) {
			if(toPush == null) {
				return;
			}

			for(int i = toPush.Count - 1; i >= 0; i--) {
				if(toPush[i] != null) {
					states.Add(toPush[i]);
				}
			}
		}

		/// <summary>
		/// Drops every state, disposing each.
		/// </summary>
		protected void ClearStates() {
			for(int i = states.Count - 1; i >= 0; i--) {
				states[i].Dispose();
			}
			states.Clear();
			lastUpdatedState = null;
		}

		/// <summary>
		/// Stops updating; the input is neutral with no pending hit or release. Undispose resumes
		/// with the states as they were.
		/// </summary>
		public override void Dispose() {
			base.Dispose();
			SetNeutralInput();
			isAButtonPrev = false;
			isBButtonPrev = false;
			isPauseButtonPrev = false;
		}

		private void SetNeutralInput() {
			isAButtonHit = false;
			isBButtonHit = false;
			isPauseButtonHit = false;
			horizontalInput = 0f;
			verticalInput = 0f;
		}
	}
}
