/*
 * Shared per-frame logic for AI sledders. Each OnUpdate clears the inputs, offsets the target
 * point from the current node, and works out a steering direction before handing off to the
 * subclass's CompleteOnUpdate. Inside proximity range the sled aligns with the node's forward;
 * once the subclass says to advance, it moves to the next node; otherwise it follows a quadratic
 * Bezier curve ending at the node. ResetNode must run whenever the target changes, because it sets
 * the curve's start distance, its handle length and the random offset.
 */
using input;
using input.ai;
using UnityEngine;
using player;

namespace minigame.BobsledRunGame {
	public abstract class BobsledRunAI_base : State {
		protected Rigidbody myRigidbody;
		protected Transform correspondingPlayerObject;
		protected BobsledRunPlayer correspondingPlayer;
		protected BobsledRunAINode targetNode;
		protected Vector3 nodePositionFudge;
		protected PlayerProfile.PlayerType aiDifficulty;
		protected float turnSpeed;
		protected bool shouldBezier = true;
		protected float dPreviousNodeToTarget;
		protected bool isWithinTargetNodeRange;
		protected float nodeHandleDistance;
		protected Vector3 previousPosition;
		protected float timeAtPreviousPosition;
		protected float fudgeEasy;
		protected float fudgeMed;
		protected float fudgeHard;

		protected abstract void CompleteOnUpdate(float dt, float angleToTarget, Vector3 targetPosition, Vector3 toTarget, Vector3 targetDirection);
		protected abstract bool ShouldAdvanceTargetNode();

		public BobsledRunPlayer CorrespondingPlayer {
			get {
				return correspondingPlayer;
			}
		}

		public PlayerProfile.PlayerType AIType {
			get {
				return aiDifficulty;
			}
		}

		protected virtual void ResetNode(BobsledRunAINode nextNode){
			targetNode = nextNode;
			if(nextNode != null){
				dPreviousNodeToTarget = (correspondingPlayerObject.position - targetNode.transform.position).magnitude;
				// The handle sits two thirds of the current distance behind the node, capped at 20
				// units; 45 units away gives 20, and 15 gives 10.
				nodeHandleDistance = 2f/3f * (targetNode.transform.position - correspondingPlayerObject.position).magnitude;
				nodeHandleDistance = Mathf.Min(20f, nodeHandleDistance);
				// A random direction in the node's local XZ plane, then scaled by a random amount
				// from a quarter of the variance up to the variance times the difficulty's fudge
				// factor.
				nodePositionFudge = targetNode.transform.TransformVector(core.Random.RangeVector(new Vector3(-1, 0f, -1), new Vector3(1f, 0, 1f)));
				float initialPositionVariance = (targetNode.PositionVariance < 0) ? targetNode.ProximityThreshold : targetNode.PositionVariance;
				nodePositionFudge *= core.Random.Range(initialPositionVariance * 0.25f, aiDifficulty == PlayerProfile.PlayerType.AI_Hard ? (initialPositionVariance * fudgeHard) : (aiDifficulty == PlayerProfile.PlayerType.AI_Medium ? (initialPositionVariance * fudgeMed) : (initialPositionVariance * fudgeEasy)));
			}
		}

		public override bool OnUpdate(float dt, out State[] nextStates){
			base.OnUpdate(dt, out nextStates);
			nextStates = null;
			horizontalInput = 0f;
			verticalInput = 0f;

			if(targetNode == null)
				return false;

			Vector3 targetPosition = targetNode.transform.position + nodePositionFudge;

			Vector3 toTarget = targetPosition - correspondingPlayerObject.position;
			float angleToTarget = Vector3.Angle(correspondingPlayerObject.forward, toTarget);

			Vector3 targetDirection = correspondingPlayerObject.forward;
			if(toTarget.magnitude <= targetNode.ProximityThreshold){

				isWithinTargetNodeRange = true;
				targetDirection = targetNode.transform.forward;

			} else if(ShouldAdvanceTargetNode()) {

				isWithinTargetNodeRange = false;
				// Advancing skips this frame's steering, so the inputs stay at zero until the next
				// call.
				ResetNode(targetNode.GetNextNode(aiDifficulty));
				return false;

			} else if(shouldBezier) {

				// Progress runs from sqrt(proximity / start distance) at reset to 1 at the
				// proximity edge; a start of 40 and proximity of 5 gives about 0.35, and 20 units
				// out gives sqrt(1 - 15/40) ≈ 0.79.
				float slopingArc = Mathf.Sqrt(1f - Mathf.Min(1f, (toTarget.magnitude - targetNode.ProximityThreshold)/dPreviousNodeToTarget));
				Vector3 bezierHandleTarget = targetPosition - targetNode.transform.forward * nodeHandleDistance;
				Vector3 bezier = (Mathf.Pow(1 - slopingArc, 2) * correspondingPlayerObject.position) + (2 * slopingArc * (1 - slopingArc) * bezierHandleTarget) + (Mathf.Pow(slopingArc, 2) * targetPosition);
				// At 0 the curve point equals the sled's own position and would give a zero
				// direction, so the node point is used instead.
				if(slopingArc == 0)
					bezier = targetPosition;
				targetDirection = bezier - correspondingPlayerObject.position;

			} else {

				targetDirection = targetPosition - correspondingPlayerObject.position;

			}

			CompleteOnUpdate(dt, angleToTarget, targetPosition, toTarget, targetDirection);
			return false;
		}
	}
}
