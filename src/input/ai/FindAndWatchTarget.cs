/*
 * AI state that searches for a target by raycasting from origin along each cast vector, then
 * finishes once isTargetFinished reports the target done. While it waits, it replays the queued
 * input states in a loop to drive its own button and axis fields.
 */
using System.Collections.Generic;
using static core.Callbacks;
using UnityEngine;
using core;

namespace input.ai {
	public class FindAndWatchTarget : State {
		List<Vector3> castVectors;
		Transform origin;
		BGO hasFoundTarget;
		BGO isTargetFinished;
		GameObject target;
		Queue<PressButtonsOverTime.InputState> inputsInMeantime;
		float currentInputTime;

		public FindAndWatchTarget(List<Vector3> castVectors, Transform origin, BGO hasFoundTarget, BGO isTargetFinished, params PressButtonsOverTime.InputState[] inputsInMeantime) : base() {
			this.castVectors = castVectors;
			this.origin = origin;
			this.hasFoundTarget = hasFoundTarget;
			this.isTargetFinished = isTargetFinished;
			this.inputsInMeantime = new Queue<PressButtonsOverTime.InputState>(inputsInMeantime);
		}

		public override bool OnUpdate(float dt, out State[] nextStates) {
			base.OnUpdate(dt, out nextStates);

			if(target == null) {
				// Each ray is as long as its vector. The break leaves only the inner loop, so
				// later vectors are still cast and a match on one of them replaces the target.
				for(int i = 0; i < castVectors.Count; i++) {
					Vector3 vect = castVectors[i];
					var hitInfo = Physics.RaycastAll(origin.position, vect, vect.magnitude);
					for(int j = 0; j < hitInfo.Length; j++) {
						if(hasFoundTarget(hitInfo[j].collider.gameObject)) {
							target = hitInfo[j].collider.gameObject;
							break;
						}
					}
				}
			}

			if(target != null) {
				if(isTargetFinished(target)) {
					return true;
				}
			}

			if(inputsInMeantime.Count > 0) {
				horizontalInput = 0f;
				verticalInput = 0f;
				currentInputTime += dt;
				// Rotates entries to the back of the queue as time passes them. For example, 0.3 s
				// against entries of 0.2 and 0.5 moves past the first, leaves 0.1, and applies the
				// 0.5 entry. Subtracting at least 0.1 keeps zero-time entries from looping
				// forever.
				while(currentInputTime > inputsInMeantime.Peek().timeFromPrevious) {
					PressButtonsOverTime.InputState tempInput = inputsInMeantime.Dequeue();
					currentInputTime -= Mathf.Max(tempInput.timeFromPrevious, .1f);
					inputsInMeantime.Enqueue(tempInput);
				}
				var inputstate = inputsInMeantime.Peek();
				isAButtonHit = inputstate.isADown;
				isBButtonHit = inputstate.isBDown;
				horizontalInput = inputstate.horiz;
				verticalInput = inputstate.vert;
			}

			return false;
		}
	}
}
