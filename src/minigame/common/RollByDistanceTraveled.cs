/*
 * Turns this object each frame by the distance it has moved, the way a ball of diameter
 * lossyScale.x would roll. The axis is localRotationAxis in watchTransform's space, and
 * watchTransform defaults to this object's own transform.
 */
using UnityEngine;
using UnityEngine.UI;
using static core.Callbacks;

namespace minigame.common {
	public class RollByDistanceTraveled : MonoBehaviour {
		[SerializeField]
		[Tooltip("This can be used to roll relative to a moving axis, or set to this object's own transform to always roll over localRotationAxis relative to self.")]
		private Transform watchTransform;
		[SerializeField]
		private Vector3 localRotationAxis;

		Vector3 prevPos;

		public void Awake() {
			prevPos = transform.position;

			if(watchTransform==null) {
				watchTransform = transform;
			}
		}

		public void LateUpdate() {
			// At scale 1 the circumference is π ≈ 3.14, so moving 3.14 units turns the object
			// 360°.
			var circumference = transform.lossyScale.x * Mathf.PI;
			var distanceTraveled = (transform.position-prevPos).magnitude;
			var rotationsMade = distanceTraveled/circumference;
			var degreesRotated = 360*rotationsMade;

			// Multiplying on the left applies this turn in world space on top of the current
			// rotation.
			transform.rotation = Quaternion.AngleAxis(degreesRotated, watchTransform.TransformVector(localRotationAxis))*transform.rotation;

			prevPos = transform.position;
		}
	}
}
