/*
 * Pulses an object's scale between minScale and maxScale as the tracked object travels, using a
 * random period picked once per instance in Awake.
 */
using UnityEngine;
using minigame.common;

namespace minigame.SnowmanIsAnIsland {
    public class OscillateScaleOverDistance : MonoBehaviour {
		[SerializeField]
		AccumulateDistanceTraveled distanceAccumulator;
		[SerializeField]
		Vector3 minScale, maxScale;
		[SerializeField]
		float metersPerOscillationMin, metersPerOscillationMax;
		float metersPerOscillation;

		public void Awake() {
			transform.localScale = minScale;
			metersPerOscillation = core.Random.Range(metersPerOscillationMin, metersPerOscillationMax);
		}

		public void LateUpdate () {
			// With 2 meters per oscillation and 3 meters traveled, PingPong(1.5, 1) is 0.5, which
			// gives the scale halfway between the two.
			transform.localScale = Vector3.Lerp(minScale, maxScale, Mathf.PingPong(distanceAccumulator.AccumulatedDistance / metersPerOscillation, 1f));
		}
    }
}
