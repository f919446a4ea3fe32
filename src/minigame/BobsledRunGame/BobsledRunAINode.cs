/*
 * Marks one waypoint of the AI path. Nodes link forward through a serialized array and backward
 * through a runtime reference, and they expose the tuning values that the AI steering reads.
 * GetNextNode walks the path and chooses between two branches by per-difficulty odds.
 */
using core;
using player;
using UnityEngine;

namespace minigame.BobsledRunGame {
	public class BobsledRunAINode : MonoBehaviour {
		/// <summary>
		/// An empty array marks the end of the path, because GetNextNode then returns null.
		/// </summary>
		[SerializeField] [Tooltip("Specify only one unless there's a possible branch.")] BobsledRunAINode[] nextNodes;
		BobsledRunAINode prevNode;
		/// <summary>
		/// Indexed 0 Easy, 1 Medium, 2 Hard; it needs an entry for each difficulty in use whenever
		/// two or more next nodes exist.
		/// </summary>
		[SerializeField] [Tooltip("If nextNodes.length is 2, specify the odds of selecting the second node, normalized, in order of Easy-Medium-Hard difficulty. Ignored if there's one nextNode.")] double[] oddsOfSelectingSecondBranchOptionByDifficulty;
		[SerializeField] [Tooltip("How close will a player need to be to this node to count as reaching it? Generally should be high unless precise movement is needed. AI difficulty will fudge this.")] float proximityThreshold = 5;
		[SerializeField] [Tooltip("How much can an AI player's target position vary from this actual position? Uses proximityThreshold if unspecified. AI difficulty will fudge this.")] float positionVariance = -1f;
		[SerializeField] [Tooltip("Skip this node if (while above the ground) the angle from player forward to this node exceeds this threshold. Set higher in cases where players are likely to get turned around.")] float angleToNodeThresholdDegrees = 75f;
		[SerializeField] [Tooltip("If nonnegative, a checkpoint associated with this AI node. Unused in base minigame.")] int checkpointIndex;

		[SerializeField] [Tooltip("Sloppy, but I'm including this for the alt. If positive, a boost will happen this amount of distance after passing this node.")] public float boostAfter;
		[SerializeField] [Tooltip("Also sloppy. If the AI detects getting stuck, and this is nonzero, it will target this local position and then try again.")] public Vector3 stuckTarget;

		public float ProximityThreshold {
			get {
				return proximityThreshold;
			}
		}

		public float PositionVariance {
			get {
				// A negative setting means unset and falls back to proximityThreshold.
				return positionVariance >= 0 ? positionVariance : proximityThreshold;
			}
		}

		public float AngleToNodeThresholdDegrees {
			get {
				return angleToNodeThresholdDegrees;
			}
		}

		public int CheckpointIndex {
			get {
				return checkpointIndex;
			}
		}

		public BobsledRunAINode GetNextNode(PlayerProfile.PlayerType aiDifficulty){
			if(nextNodes.Length == 0)
				return null;

			if(nextNodes.Length == 1)
				return nextNodes[0];

			// Only the first two entries can be chosen, and any type other than Hard or Medium
			// uses the Easy slot; odds of 0.3 send about 30% of calls to nextNodes[1].
			double oddsSample = core.Random.Range(0d, 1d);
			double oddsThreshold = oddsOfSelectingSecondBranchOptionByDifficulty[aiDifficulty == PlayerProfile.PlayerType.AI_Hard ? 2 : (aiDifficulty == PlayerProfile.PlayerType.AI_Medium ? 1 : 0)];
			return nextNodes[oddsSample < oddsThreshold ? 1 : 0];
	}

		public void SetNextNode(BobsledRunAINode node){
			if(nextNodes.Length > 0 && nextNodes[0] != null){
				core.Logger.Warning(gameObject.name + "is having a next node set when it already has " + nextNodes.Length + ".");
			}
			// Replaces the whole array, so any branch is dropped and the path runs linearly from
			// here.
			nextNodes = new BobsledRunAINode[1];
			nextNodes[0] = node;
		}

		public void SetPrevNode(BobsledRunAINode node){
			prevNode = node;
		}

		public BobsledRunAINode GetPrevNode(){
			return prevNode;
		}
	}
}
