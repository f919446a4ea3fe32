/*
 * AddTo is the entry point. It attaches the component, stores its settings and zeroes the target's
 * scale, so nothing shows before Start begins the coroutine.
 */
using System.Collections;
using UnityEngine;
using static core.Callbacks;

namespace minigame.common {
	/*
	 * Scales a target up from nothing, holds it for a while, scales it back down,
	 * then calls onFinish and removes itself.
	 */
	public class ScaleUpAndDown : MonoBehaviour {
		private RectTransform targetToScale;
		private float timeToShowFor;
		private Void onFinish;

		public static ScaleUpAndDown AddTo(GameObject target, RectTransform targetToScale, float timeToShowFor, Void onFinish) {
			ScaleUpAndDown added = target.AddComponent<ScaleUpAndDown>();
			added.targetToScale = targetToScale;
			added.timeToShowFor = timeToShowFor;
			added.onFinish = onFinish;
			targetToScale.localScale = Vector3.zero;
			return added;
		}

		public void Start() {
			StartCoroutine(DoScale());
		}

		private IEnumerator DoScale() {
			float t = 0;
			float timeIn = 0.7f;
			float timeOut = 1.3f;
			Vector3 maxScale = new Vector3(0.9f, 0.9f, 0.9f);

			while(t < timeIn) {
				t += time.Time.deltaTime;
				// t/timeIn can pass 1 on the last frame. Vector3.Lerp clamps it, and the line
				// after the loop sets the exact 0.9 scale.
				targetToScale.localScale = Vector3.Lerp(Vector3.zero, maxScale, t/timeIn);
				yield return null;
			}
			targetToScale.localScale = maxScale;

			// The hold uses Unity's WaitForSeconds, which counts scaled game time.
			yield return new WaitForSeconds(timeToShowFor);

			t = 0;
			while(t < timeOut) {
				t += time.Time.deltaTime;
				targetToScale.localScale = Vector3.Lerp(maxScale, Vector3.zero, t/timeOut);
				yield return null;
			}
			targetToScale.localScale = Vector3.zero;

			onFinish.Invoke();
			// Only this component is removed. The GameObject stays, and the target is left at zero
			// scale.
			Destroy(this);
		}
	}
}
