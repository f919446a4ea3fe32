/*
 * Exposes the inspector-assigned final checkpoint of the course.
 */
using core;
using UnityEngine;

namespace minigame.BobsledRunGame {

	public class BobsledRunCheckpointContainer : MonoBehaviour {
		[SerializeField] BobsledRunCheckpoint lastCheckpoint;

		public BobsledRunCheckpoint LastCheckpoint {
			get {
				return lastCheckpoint;
			}
		}
	}
}
