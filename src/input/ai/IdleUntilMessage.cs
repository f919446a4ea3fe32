/*
 * AI state that idles until the messenger delivers a message exactly equal to targetMessage; on
 * its next update it produces the next state and unregisters from the messenger.
 */
using core;
using UnityEngine;

namespace input.ai {
	public class IdleUntilMessage : State, IReceiveMessages {
		string targetMessage;
		bool hasReceivedTarget;
		GetNextState nextState;

		public IdleUntilMessage(string targetMessage, GetNextState nextState) : base() {
			this.targetMessage = targetMessage;
			this.nextState = nextState;
			Game.Instance.Messenger.Register(this);
		}

		/// <summary>
		/// Only sets a flag; the state change waits for OnUpdate.
		/// </summary>
		public void GiveMessage(string message) {
			if(message.Equals(targetMessage)) {
				hasReceivedTarget = true;
			}
		}

		public override bool OnUpdate(float dt, out State[] nextStates) {
			base.OnUpdate(dt, out nextStates);
			if(hasReceivedTarget) {
				nextStates = nextState != null ? new State[]{ nextState() } : null;
				Game.Instance.Messenger.Unregister(this);
				return true;
			}
			return false;
		}
	}
}
