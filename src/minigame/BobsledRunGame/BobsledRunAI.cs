/*
 * Steers an AI bobsled toward the node the base class targets and sets its throttle. Steering
 * follows the direction the base computes, but when the sled is badly misaligned it either skips a
 * node or, if the node after is also off-angle, turns hard while reversing. Throttle blends three
 * forward probes into a speed scaled by difficulty, with a timed reverse when the sled stays in
 * place. OnRespawn retargets to the checkpoint's next node.
 */
using core;
using input.ai;
using shared.move;
using UnityEngine;
using player;

namespace minigame.BobsledRunGame {
	public class BobsledRunAI : BobsledRunAI_base, IActOnRespawn {
		float maxSpeed;
		PropelForward propulsion;

		public BobsledRunAI(Rigidbody myRigidbody, PropelForward propulsion, Transform playerObject, BobsledRunPlayer player, BobsledRunAINode initialTargetNode, PlayerProfile.PlayerType aiDifficulty){
			this.myRigidbody = myRigidbody;
			this.propulsion = propulsion;
			this.correspondingPlayerObject = playerObject;
			this.correspondingPlayer = player;
			// Any type other than Hard or Medium is treated as Easy, so the speed and fudge
			// choices below only ever see these three.
			this.aiDifficulty = (aiDifficulty == PlayerProfile.PlayerType.AI_Hard || aiDifficulty == PlayerProfile.PlayerType.AI_Medium) ? aiDifficulty : PlayerProfile.PlayerType.AI_Easy;
			maxSpeed = this.aiDifficulty == PlayerProfile.PlayerType.AI_Hard ? 1.1f : (this.aiDifficulty == PlayerProfile.PlayerType.AI_Medium ? 0.85f : 0.6f);
			this.targetNode = initialTargetNode;
			this.turnSpeed = playerObject.GetComponent<Steer>().AngleDelta;
			// Upper bounds for the random node-offset multiplier in the base ResetNode; a node
			// variance of 4 allows offsets up to 3 on Hard and 10 on Easy.
			this.fudgeEasy = 2.5f;
			this.fudgeMed = 1.25f;
			this.fudgeHard = 0.75f;

			ResetNode(initialTargetNode);
		}

		public void OnRespawn(BobsledRunCheckpoint respawnAt){
			BobsledRunAINode nextNode = respawnAt.NextAINode;
			ResetNode(nextNode);
		}

		public void OnRespawnComplete(){}

		/// <summary>
		/// The base only asks this once the sled is outside proximity range, so the node advances
		/// on the first frame after the sled has been inside it and then leaves.
		/// </summary>
		protected override bool ShouldAdvanceTargetNode(){
			return isWithinTargetNodeRange;
		}

		protected override void CompleteOnUpdate(float dt, float angleToTarget, Vector3 targetPosition, Vector3 toTarget, Vector3 targetDirection){
			Vector3 targetDirectionLocal = correspondingPlayerObject.InverseTransformVector(targetDirection);
			// Local x of the unit direction times 5, clamped, so any offset with x of 0.2 or more
			// (about 11.5 degrees) gives full steering.
			horizontalInput = Mathf.Clamp(targetDirectionLocal.normalized.x * 5f, -1f, 1f);

			float angleToNodeForwardVector = Vector3.Angle(correspondingPlayerObject.forward, targetNode.transform.forward);
			// The node counts as missed when it lies at or beyond the threshold angle from the
			// heading, or when the sled faces 1.3 times the threshold away from the node's
			// forward; with 75 degrees that is 97.5 or more.
			if(angleToTarget >= targetNode.AngleToNodeThresholdDegrees || angleToNodeForwardVector >= targetNode.AngleToNodeThresholdDegrees * 1.3f){
				if(!isWithinTargetNodeRange){
					// GetNextNode may sample a branch at random, so the node chosen here can
					// differ from the one a later call picks.
					BobsledRunAINode twoNodesAhead = targetNode.GetNextNode(aiDifficulty);
					if(twoNodesAhead != null){
						Vector3 vectorThatKeepsTowardsNodeForwardCondition = twoNodesAhead.transform.position - correspondingPlayerObject.position;
						float angleThatKeepsTowardsNodeForwardCondition = Vector3.Angle(correspondingPlayerObject.forward, vectorThatKeepsTowardsNodeForwardCondition);
						if(angleThatKeepsTowardsNodeForwardCondition >= targetNode.AngleToNodeThresholdDegrees){
							// A target to the sled's right makes the cross product point along its
							// up, giving horizontalInput 1, and a target to the left gives -1; the
							// target node stays unchanged while reversing.
							Vector3 crossUp = Vector3.Cross(correspondingPlayerObject.forward, vectorThatKeepsTowardsNodeForwardCondition);
							bool turnRight = Vector3.Dot(crossUp, correspondingPlayerObject.up) < 0;
							horizontalInput = turnRight ? -1 : 1;
							verticalInput = -1f;
							return;
						}
					}

					// With no node after the target, this clears targetNode, and the base then
					// leaves the inputs at zero every frame.
					ResetNode(twoNodesAhead);
					return;
				}
			}

			float targetSpeedNormalized = 0f;

			// Don't fire right in front in case I want to change the target node - bad things could happen around obstacles
			float furthestRayDistance = Mathf.Max(3, myRigidbody.velocity.magnitude * 1.2f);
			// Probes along the velocity, or along the facing when nearly still, at a quarter, a
			// half and all of max(3, speed * 1.2); speed 10 gives 3, 6 and 12 units.
			Vector3 playerFrame = myRigidbody.velocity.magnitude < 0.001f ? correspondingPlayerObject.forward : myRigidbody.velocity.normalized;
			targetSpeedNormalized += GetTargetSpeedForRay(playerFrame * furthestRayDistance/4f) * 0.5f;
			targetSpeedNormalized += GetTargetSpeedForRay(playerFrame * furthestRayDistance/2f) * 0.25f;
			targetSpeedNormalized += GetTargetSpeedForRay(playerFrame * furthestRayDistance) * 0.25f;

			// Hard maps the weighted sum to [-0.5, 1] and the others to [-1, 1]; after maxSpeed, a
			// sum of 0.5 gives 0.275 on Hard and 0 otherwise, and a sum of 1 gives 1.1, 0.85 or
			// 0.6.
			targetSpeedNormalized = (aiDifficulty == PlayerProfile.PlayerType.AI_Hard) ? (targetSpeedNormalized * 1.5f - 0.5f) : (targetSpeedNormalized * 2 - 1);
			targetSpeedNormalized *= maxSpeed;

			// If stuck, go back for a moment:
			if((previousPosition - correspondingPlayerObject.position).magnitude < 1.5f){
				// previousPosition only moves once the sled is 1.5 units from it, so slow creeping
				// still counts as stuck; after 2 seconds the sled reverses at full throttle with
				// horizontalInput -1 until it has moved that far.
				timeAtPreviousPosition += dt;
				if(timeAtPreviousPosition > 2f){
					targetSpeedNormalized = -1f;
					horizontalInput = -1;
				}
			} else {
				previousPosition = correspondingPlayerObject.position;
				timeAtPreviousPosition = 0;
			}

			verticalInput = targetSpeedNormalized;
		}

		/// <summary>
		/// Returns a throttle factor from 0 to 1 for one probe. It is 1 when the primary ray hits a
		/// FinishTag object. When all three rays hit and the primary hits a GroundTag wall whose
		/// local normal y is under 0.2, it is half the squared hit fraction, so a hit at half
		/// length gives 0.125. When no earlier case applied and none of the downward casts finds
		/// anything, it is 0.2 or 0. Otherwise it is 1.
		/// </summary>
		protected float GetTargetSpeedForRay(Vector3 ray){
			float speedMultiplier = propulsion.NormalizedValue;
			bool forceFullSpeed = false;
			bool forceHalfSpeed = false;

			// SpeedMultiplier should be 1 by default, beign forced at 1/2 when hitting something ahead straight, forced at 0 when about to hit the ground
			Vector3 secondary = Vector3.RotateTowards(ray.normalized, -correspondingPlayerObject.right, Mathf.PI/16, 0f);
			Vector3 secondaryOpposite = Vector3.RotateTowards(ray.normalized, correspondingPlayerObject.right, Mathf.PI/16, 0f);
			RaycastHit hitInfo;
			bool hitSecondary = Physics.Raycast(correspondingPlayerObject.position, secondary, out hitInfo, ray.magnitude, ~0, QueryTriggerInteraction.Ignore);
			bool hitSecondaryOpposite = Physics.Raycast(correspondingPlayerObject.position, secondaryOpposite, out hitInfo, ray.magnitude, ~0, QueryTriggerInteraction.Ignore);
			bool hitPrimary = Physics.Raycast(correspondingPlayerObject.position, ray.normalized, out hitInfo, ray.magnitude, ~0, QueryTriggerInteraction.Ignore);
			// hitInfo holds the primary ray's result here, because that raycast ran last.
			Vector3 playerSpaceNormal = correspondingPlayerObject.InverseTransformVector(hitInfo.normal);
			if(hitPrimary && hitInfo.collider.gameObject.GetComponent<FinishTag>() != null)
				return 1;
			if(hitSecondary && hitSecondaryOpposite && hitPrimary && hitInfo.collider.gameObject.GetComponent<GroundTag>() != null && Mathf.Abs(playerSpaceNormal.y) < 0.2f){
				speedMultiplier = Mathf.Pow(hitInfo.distance / ray.magnitude, 2f) * 0.5f;
				forceFullSpeed = true;
			}
			if(hitPrimary){
				// A primary hit on anything not close to level in player space skips the drop-off
				// branch below, so the result becomes 1 unless the wall case already set a value.
				forceHalfSpeed = Mathf.Abs(playerSpaceNormal.y) < 0.9f;
			}
			// The non-short-circuit | runs all three downward casts; a hit within 25 units below
			// any probe end counts as ground ahead.
			bool raycastHitSomethingScary = Physics.Raycast(correspondingPlayerObject.position + secondary * ray.magnitude, Vector3.down, out hitInfo, 25f, ~0, QueryTriggerInteraction.Ignore) | Physics.Raycast(correspondingPlayerObject.position + secondaryOpposite * ray.magnitude, Vector3.down, out hitInfo, 25f, ~0, QueryTriggerInteraction.Ignore) | Physics.Raycast(correspondingPlayerObject.position + ray, Vector3.down, out hitInfo, 25f, ~0, QueryTriggerInteraction.Ignore);
			if(!raycastHitSomethingScary && !forceFullSpeed && !forceHalfSpeed){
				if(Physics.Raycast(correspondingPlayerObject.position + ray*0.75f, Vector3.down * 25f))
					speedMultiplier = 0.2f;
				else
					speedMultiplier = 0f;
				forceFullSpeed = true;
			}
			if(!forceFullSpeed)
				speedMultiplier = 1;
			return speedMultiplier;
		}
	}
}
