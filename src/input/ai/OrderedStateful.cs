using System.Collections.Generic;
using core;
using player;

namespace input.ai {
	/// <summary>
	/// A state machine that picks its states from heuristics listed in priority order, first
	/// highest. Each frame, before the top state runs:
	/// - with nothing running, the first heuristic whose condition holds starts: its states
	///   replace the stack, the first of them running first;
	/// - while a heuristic's states run, only the heuristics before it are checked, and the first
	///   of those whose condition holds cuts in, dropping the running states;
	/// - once a heuristic's states are all done, the choice is made again from the top.
	/// Conditions are checked in order and only up to the first that holds, and a heuristic's
	/// states are built right after its condition held.
	/// </summary>
	public class OrderedStateful : StateMachine {
		public class Heuristic {
			internal readonly Callbacks.Bool condition;
			internal readonly Callbacks.TVoid<List<State>> getStates;

			public Heuristic(Callbacks.Bool condition, Callbacks.TVoid<List<State>> getStates) {
				this.condition = condition;
				this.getStates = getStates;
			}
		}

		private List<Heuristic> heuristics;
		/// <summary>
		/// The heuristic whose states are running; -1 when none is.
		/// </summary>
		private int runningIndex = -1;

		public OrderedStateful(PlayerProfile targetPlayer, PlayerProfile.PlayerType aiType, List<Heuristic> heuristics)
			: base(new State[0], targetPlayer, aiType) {
			this.heuristics = new List<Heuristic>(heuristics);
		}

		protected override void ChooseStates() {
			if(NumStates == 0) {
				runningIndex = -1;
			}

			int numToCheck = runningIndex < 0 ? heuristics.Count : runningIndex;
			for(int i = 0; i < numToCheck; i++) {
				if(heuristics[i].condition()) {
					ClearStates();
					PushStates(heuristics[i].getStates());
					runningIndex = i;
					return;
				}
			}
		}
	}
}
