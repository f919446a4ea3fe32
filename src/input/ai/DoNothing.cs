/*
 * An AI state that adds nothing of its own and passes each update to the base State.
 */
using UnityEngine;

namespace input.ai {
	public class DoNothing : State {
		public DoNothing() : base() {

		}

		public override bool OnUpdate(float dt, out State[] nextStates) {
			return base.OnUpdate(dt, out nextStates);
		}
	}
}
