using UnityEngine;

namespace minigame.common {
	/// <summary>
	/// Adds up the distance this object's transform has moved, frame by frame, since it woke.
	/// </summary>
	public class AccumulateDistanceTraveled : MonoBehaviour {
		public float AccumulatedDistance { get; private set; }

		Vector3 prevPos;

		public void Awake() {
			prevPos = transform.position;
		}

		public void LateUpdate() {
			AccumulatedDistance += (transform.position - prevPos).magnitude;
			prevPos = transform.position;
		}
	}
}
