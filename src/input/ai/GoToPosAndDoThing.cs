/*
 * AI state that steers toward a target by writing horizontal and vertical input on each update. It
 * finishes after enough consecutive in-range updates or when its timeout runs out, running the
 * ThingToDo callback, if set, before producing the next state. An interrupt condition can also end
 * it, but that path skips the callback.
 */
using UnityEngine;
using static core.Callbacks;
using core;

namespace input.ai {
	public class GoToPosAndDoThing : State {
		public delegate void ThingToDo(GoToPosAndDoThing thisState);
		GetNextState nextState;
		Transform myTransform;
		Transform targetTransform;
		Vector3 targetPosition;
		float tolerance;
		ThingToDo thingToDo;
		float maxInputNormalizedMagnitude;
		Vector3 horizMoveAxis, vertMoveAxis;
		Bool interruptCondition;
		float timeout;
		int numSuccesses;

		Vector3 filterAxes = Vector3.one;

		public GoToPosAndDoThing(GetNextState nextState, Transform current, Transform targetTransform, Vector3? targetPosition, float tolerance, ThingToDo thingToDo, float maxInputNormalizedMagnitude, 
			Vector3 horizMoveAxis, Vector3 vertMoveAxis, Bool interruptCondition, float timeout = float.MaxValue) : base() {
			this.nextState = nextState;
			this.myTransform = current;
			this.targetTransform = targetTransform;
			// With no explicit position, the target transform's position is captured here, so
			// targetTransform must then be non-null. While targetTransform exists, OnUpdate
			// follows it live instead.
			this.targetPosition = targetPosition.HasValue ? targetPosition.Value : targetTransform.position;
			this.tolerance = tolerance;
			this.thingToDo = thingToDo;
			this.maxInputNormalizedMagnitude = maxInputNormalizedMagnitude;
			this.horizMoveAxis = horizMoveAxis;
			this.vertMoveAxis = vertMoveAxis;
			this.interruptCondition = interruptCondition;
			this.timeout = timeout;
		}

		public int NumSuccessesRequired {
			private get;
			set;
		}

		public float MaxInputNormalizedMagnitude {
			set {
				maxInputNormalizedMagnitude = Mathf.Clamp01(value);
			}
		}

		public Vector3 FilterAxes {
			set {
				filterAxes = value;
			}
		}

		public override bool OnUpdate(float dt, out State[] nextStates) {
			base.OnUpdate(dt, out nextStates);
			// A destroyed or missing mover ends the state at once, without running thingToDo.
			if(myTransform == null) {
				nextStates = nextState != null ? new State[] { nextState() } : null;
				return true;
			}

			Vector3 posDiff = (targetTransform != null ? targetTransform.position : targetPosition) - myTransform.position;
			posDiff = posDiff.MultiplyBy(filterAxes);

			bool wasSuccess = false;
			// timeout drops by dt on each update that does not finish; the default of
			// float.MaxValue never runs out.
			bool didTimeout = timeout <= 0;

			// numSuccesses counts consecutive successful updates and is reset below when an update
			// fails; with NumSuccessesRequired left at 0 or 1, the first in-range update finishes.
			if(posDiff.magnitude <= tolerance || didTimeout) {
				wasSuccess = true;
				numSuccesses++;
				horizontalInput = 0;
				verticalInput = 0;
				if(numSuccesses >= NumSuccessesRequired || didTimeout) {
					if(thingToDo != null) {
						thingToDo(this);
					}
					nextStates = nextState != null ? new State[] { nextState() } : null;
					return true;
				}
			}

			if(interruptCondition != null && interruptCondition()) {
				wasSuccess = true;
				numSuccesses++;
				horizontalInput = 0;
				verticalInput = 0;
				if(numSuccesses >= NumSuccessesRequired) {
					nextStates = nextState != null ? new State[] { nextState() } : null;
					return true;
				}
			}

			float horizDot = Vector3.Dot(posDiff, horizMoveAxis);
			float vertDot = Vector3.Dot(posDiff, vertMoveAxis);

			// Projects the offset onto the two move axes and caps its length. For example, an
			// offset of (3,0,4) with X and Z axes and a cap of 1 gives (3,4), which is scaled down
			// to (0.6,0.8).
			Vector2 finalInputs = Vector2.ClampMagnitude(new Vector2(horizDot, vertDot), maxInputNormalizedMagnitude);
			horizontalInput = finalInputs.x;
			verticalInput = finalInputs.y;
			timeout -= dt;

			if(!wasSuccess) {
				numSuccesses = 0;
			}

			return false;
		}

		public static void PressA(GoToPosAndDoThing thisState) {
			thisState.isAButtonHit = true;
		}
	}
}
