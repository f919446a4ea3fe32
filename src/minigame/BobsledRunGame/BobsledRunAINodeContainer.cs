/*
 * Exposes the inspector-assigned first and last nodes of an AI path.
 */
using core;
using UnityEngine;

namespace minigame.BobsledRunGame {
	public class BobsledRunAINodeContainer : MonoBehaviour {
		[SerializeField] BobsledRunAINode firstNode;
		[SerializeField] BobsledRunAINode lastNode;

		public BobsledRunAINode FirstNode {
			get {
				return firstNode;
			}
		}

		public BobsledRunAINode LastNode {
			get {
				return lastNode;
			}
		}
	}
}
