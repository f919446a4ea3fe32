using UnityEngine;
using core;

namespace input.ai {
	/// <summary>
	/// Pushes the stick along a direction until the transform has gone at least the distance along
	/// it, counted from where it stood at this state's first update. The stick is the direction
	/// seen on the two move axes (horizontal defaults to world right, vertical to world forward),
	/// at moveSpeed. Reaching the distance, or maxTime running out (zero or less means no limit),
	/// runs doThisOnReach; the stop condition ends the state without it. Either way the next state
	/// follows. A destroyed transform ends the state at once.
	/// </summary>
	public class TravelAtLeastDistance : State {
		public delegate void ThingToDo(State thisState);

		private GetNextState nextState;
		private Transform targetPlayer;
		private Vector3 direction;
		private float distance;
		private ThingToDo doThisOnReach;
		private float moveSpeed;
		private Vector3 horizMoveAxis;
		private Vector3 vertMoveAxis;
		private Callbacks.Bool stopCondition;
		private float maxTime;
		private bool hasStarted;
		private Vector3 startPosition;
		private float timeInState;

		public TravelAtLeastDistance(GetNextState nextState, Transform targetPlayer, Vector3 direction, float distance, ThingToDo doThisOnReach = null,
			float moveSpeed = 1f, Vector3? horizMoveAxis = null, Vector3? vertMoveAxis = null, Callbacks.Bool stopCondition = null, float maxTime = -1f) : base() {
			this.nextState = nextState;
			this.targetPlayer = targetPlayer;
			this.direction = direction.normalized;
			this.distance = distance;
			this.doThisOnReach = doThisOnReach;
			this.moveSpeed = moveSpeed;
			this.horizMoveAxis = horizMoveAxis.HasValue ? horizMoveAxis.Value : Vector3.right;
			this.vertMoveAxis = vertMoveAxis.HasValue ? vertMoveAxis.Value : Vector3.forward;
			this.stopCondition = stopCondition;
			this.maxTime = maxTime;
		}

		public override bool OnUpdate(float dt, out State[] nextStates) {
			base.OnUpdate(dt, out nextStates);
			if(targetPlayer == null) {
				CleanInput();
				nextStates = GetNextStates();
				return true;
			}

			if(!hasStarted) {
				hasStarted = true;
				startPosition = targetPlayer.position;
			}

			float distanceTraveled = Vector3.Dot(targetPlayer.position - startPosition, direction);
			bool didTimeout = maxTime > 0f && timeInState >= maxTime;
			if(distanceTraveled >= distance || didTimeout) {
				CleanInput();
				if(doThisOnReach != null) {
					doThisOnReach(this);
				}
				nextStates = GetNextStates();
				return true;
			}

			if(stopCondition != null && stopCondition()) {
				CleanInput();
				nextStates = GetNextStates();
				return true;
			}

			Vector2 stick = new Vector2(Vector3.Dot(direction, horizMoveAxis), Vector3.Dot(direction, vertMoveAxis));
			stick = stick.sqrMagnitude > 0f ? stick.normalized * moveSpeed : Vector2.zero;
			horizontalInput = stick.x;
			verticalInput = stick.y;
			timeInState += dt;
			return false;
		}

		private State[] GetNextStates() {
			return nextState != null ? new State[] { nextState() } : null;
		}
	}
}
