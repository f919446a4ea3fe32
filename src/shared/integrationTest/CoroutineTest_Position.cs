/*
 * When a countdown reaches zero, starts one coroutine that moves a transform toward a target's
 * position. It works in local or world space and eases with smooth step or linear interpolation.
 */
using UnityEngine;

namespace shared.integrationTest
{
	public class CoroutineTest_Position : MonoBehaviour
	{
		[SerializeField]
		private Transform myTransform;
		[SerializeField]
		private Transform targetPosition;
		[SerializeField]
		private float duration;
		[SerializeField]
		private float delay;
		[SerializeField]
		private string lerpFunctionName;
		[SerializeField]
		private bool isLocalPosition;

		// Update is called once per frame
		public void Update()
		{
			// Example: with delay 0.05 and deltaTime 0.02, the remaining delay goes 0.03, then
			// 0.01, then the check gives -0.01, so the move starts on the third frame.
			if (delay > 0 && delay - time.Time.deltaTime <= 0)
			{
				// Any name other than exactly "SmoothStep" selects Linear.
				CoroutineLerps.LerpFunction<Vector3> lerpFunction = (lerpFunctionName.Equals("SmoothStep") ? (CoroutineLerps.LerpFunction<Vector3>)CoroutineLerps.SmoothStep : (CoroutineLerps.LerpFunction<Vector3>)CoroutineLerps.Linear);
				StartCoroutine(Coroutines.LerpPosition(myTransform, (isLocalPosition ? targetPosition.localPosition : targetPosition.position), true, duration, isLocalPosition, lerpFunction));
			}
			delay -= time.Time.deltaTime;
		}
	}
}
