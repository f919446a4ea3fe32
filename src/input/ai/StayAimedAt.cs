using System;
using UnityEngine;
using core;

namespace input.ai {
	/// <summary>
	/// Turns something until its current direction points at a target direction, about an axis,
	/// and keeps it there. Each update both directions are read again; the state is aimed when the
	/// angle between them about the axis is within angleTolerance degrees.
	/// Two ways to give input:
	/// - turning (shouldPointStick and shouldFlattenToPlane both false): the horizontal stick
	///   turns the object, a full push turning it angleDelta degrees per second, a positive push
	///   turning it positively about the axis; the push is just enough to close the gap this
	///   frame, and zero once aimed;
	/// - pointing (either true): the stick points at the target for objects that turn towards the
	///   stick, horizontal along world right and vertical along Cross(right, axis) (world up for
	///   an axis of -forward, world forward for an axis of up).
	/// Buttons are let go at the start of each update; onAimed runs on every aimed update and may
	/// press A (PushAOnTarget, DelayAOnTarget) or end the state (AdvanceState). With
	/// shouldAdvanceWhenAimed the state is done on its first aimed update. A timeout (SetTimeout)
	/// ends it too. On ending this way the next state follows.
	/// With shouldAbortOnException, an InvalidOperationException thrown by either direction ends
	/// the state with no next state; with shouldFlattenToPlane both directions are first laid into
	/// the plane the axis turns in, and the stick points in that plane (a player that faces the
	/// stick on the ground).
	/// </summary>
	public class StayAimedAt : State {
		public delegate void ThingToDo(StayAimedAt thisState);

		private GetNextState nextState;
		private Callbacks.TVoid<Vector3> getCurrentDirection;
		private Callbacks.TVoid<Vector3> getTargetDirection;
		private Vector3 axisOfRotation;
		private float angleTolerance;
		private float angleDelta;
		private bool shouldAdvanceWhenAimed;
		private bool shouldPointStick;
		private ThingToDo onAimed;
		private bool shouldAbortOnException;
		private bool shouldFlattenToPlane;

		private float timeout = -1f;
		private Callbacks.Void onTimeout;
		private float timeInState;
		private bool shouldAdvance;
		private float lastDt;
		private float aDelay = -1f;
		private float timeAimedBeforeA;

		public StayAimedAt(GetNextState nextState, Callbacks.TVoid<Vector3> getCurrentDirection, Callbacks.TVoid<Vector3> getTargetDirection,
			Vector3 axisOfRotation, float angleTolerance, float angleDelta, bool shouldAdvanceWhenAimed, bool shouldPointStick,
			ThingToDo onAimed = null, bool shouldAbortOnException = false, bool shouldFlattenToPlane = false) : base() {
			this.nextState = nextState;
			this.getCurrentDirection = getCurrentDirection;
			this.getTargetDirection = getTargetDirection;
			this.axisOfRotation = axisOfRotation.normalized;
			this.angleTolerance = angleTolerance;
			this.angleDelta = angleDelta;
			this.shouldAdvanceWhenAimed = shouldAdvanceWhenAimed;
			this.shouldPointStick = shouldPointStick;
			this.onAimed = onAimed;
			this.shouldAbortOnException = shouldAbortOnException;
			this.shouldFlattenToPlane = shouldFlattenToPlane;
		}

		/// <summary>
		/// After this many seconds in the state, onTimeout runs and the state is done.
		/// </summary>
		public void SetTimeout(float seconds, Callbacks.Void onTimeout) {
			this.timeout = seconds;
			this.onTimeout = onTimeout;
		}

		/// <summary>
		/// For onAimed: press A on this update.
		/// </summary>
		public static void PushAOnTarget(StayAimedAt current) {
			current.isAButtonHit = true;
		}

		/// <summary>
		/// For onAimed: hold A once the state has been aimed for a time drawn once between 0 and
		/// maxDelay seconds (aimed updates only are counted).
		/// </summary>
		public static void DelayAOnTarget(StayAimedAt current, float maxDelay) {
			if(current.aDelay < 0f) {
				current.aDelay = core.Random.Range(0f, Mathf.Max(0f, maxDelay));
			}
			current.timeAimedBeforeA += current.lastDt;
			if(current.timeAimedBeforeA >= current.aDelay) {
				current.isAButtonHit = true;
			}
		}

		/// <summary>
		/// Ends the state at the end of this update, handing on to the next state.
		/// </summary>
		public static void AdvanceState(StayAimedAt current) {
			current.shouldAdvance = true;
		}

		public override bool OnUpdate(float dt, out State[] nextStates) {
			base.OnUpdate(dt, out nextStates);
			lastDt = dt;
			timeInState += dt;
			isAButtonHit = false;
			isBButtonHit = false;

			if(timeout >= 0f && timeInState >= timeout) {
				CleanInput();
				if(onTimeout != null) {
					onTimeout();
				}
				nextStates = GetNextStates();
				return true;
			}

			Vector3 currentDirection, targetDirection;
			if(shouldAbortOnException) {
				try {
					currentDirection = getCurrentDirection();
					targetDirection = getTargetDirection();
				}
				catch(InvalidOperationException) {
					CleanInput();
					return true;
				}
			}
			else {
				currentDirection = getCurrentDirection();
				targetDirection = getTargetDirection();
			}

			if(shouldFlattenToPlane) {
				currentDirection = Flatten(currentDirection);
				targetDirection = Flatten(targetDirection);
			}

			float angle = Vector3.SignedAngle(currentDirection, targetDirection, axisOfRotation);
			bool isAimed = Mathf.Abs(angle) <= angleTolerance;

			if(shouldPointStick || shouldFlattenToPlane) {
				PointStickAt(targetDirection);
			}
			else {
				horizontalInput = isAimed ? 0f : GetTurnInput(angle, dt);
				verticalInput = 0f;
			}

			if(isAimed) {
				if(onAimed != null) {
					onAimed(this);
				}
				if(shouldAdvanceWhenAimed) {
					shouldAdvance = true;
				}
			}

			if(shouldAdvance) {
				nextStates = GetNextStates();
				return true;
			}
			return false;
		}

		private float GetTurnInput(float angle, float dt) {
			if(angleDelta <= 0f || dt <= 0f) {
				return Mathf.Sign(angle);
			}
			return Mathf.Clamp(angle / (angleDelta * dt), -1f, 1f);
		}

		private void PointStickAt(Vector3 targetDirection) {
			Vector3 horizontalAxis = Flatten(Vector3.right);
			if(horizontalAxis.sqrMagnitude < 1e-6f) {
				horizontalAxis = Flatten(Vector3.forward);
			}
			horizontalAxis.Normalize();
			Vector3 verticalAxis = Vector3.Cross(horizontalAxis, axisOfRotation).normalized;

			Vector2 stick = new Vector2(Vector3.Dot(targetDirection, horizontalAxis), Vector3.Dot(targetDirection, verticalAxis));
			stick = stick.sqrMagnitude > 0f ? stick.normalized : Vector2.zero;
			horizontalInput = stick.x;
			verticalInput = stick.y;
		}

		private Vector3 Flatten(Vector3 vector) {
			return vector - axisOfRotation * Vector3.Dot(vector, axisOfRotation);
		}

		private State[] GetNextStates() {
			return nextState != null ? new State[] { nextState() } : null;
		}
	}
}
