/*
 * When a countdown reaches zero, starts one coroutine that moves a RectTransform toward a target's
 * anchored position. It uses smooth-step easing when lerpFunctionName is "SmoothStep".
 */
using UnityEngine;

namespace shared.integrationTest
{
	public class CoroutineTest_UiPosition : MonoBehaviour
	{
		[SerializeField]
		private RectTransform myTransform;
		[SerializeField]
		private RectTransform targetPosition;
		[SerializeField]
		private float duration;
		[SerializeField]
		private float delay;
		[SerializeField]
		private string lerpFunctionName;

		// Update is called once per frame
		public void Update()
		{
			if (delay > 0 && delay - time.Time.deltaTime <= 0)
			{
				// Any other name passes null rather than Linear, which leaves the interpolation to
				// LerpUIPosition's handling of null.
				CoroutineLerps.LerpFunction<Vector3> lerpFunction = (lerpFunctionName.Equals("SmoothStep") ? (CoroutineLerps.LerpFunction<Vector3>)CoroutineLerps.SmoothStep : null);
				StartCoroutine(Coroutines.LerpUIPosition(myTransform, targetPosition.anchoredPosition, false, false, duration, lerpFunction));
			}
			delay -= time.Time.deltaTime;
		}
	}
}
