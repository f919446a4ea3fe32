/*
 * Keeps a projector's orthographic size proportional to this object's x scale. A start size of 2
 * at a scale of 1.5 becomes 3.
 */
using UnityEngine;
using core;
using shared;

namespace player {
	public class AdjustBlobShadowSize : MonoBehaviour {
		[SerializeField]
		Projector projector;

		private float initialSize;

		public void Start() {
			initialSize = projector.orthographicSize;
			AdjustSize();
		}

		public void Update() {
			AdjustSize();
		}

		private void AdjustSize() {
			projector.orthographicSize = initialSize*transform.lossyScale.x;
		}
	}
}
