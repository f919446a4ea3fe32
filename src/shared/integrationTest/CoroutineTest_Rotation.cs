/*
 * When a countdown reaches zero, starts one coroutine that rotates a transform toward a target's
 * world rotation. It eases with smooth step, or with linear interpolation for any other
 * lerpFunctionName.
 */
using UnityEngine;

namespace shared.integrationTest
{
	public class CoroutineTest_Rotation : MonoBehaviour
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

		// Update is called once per frame
		public void Update()
		{
			if (delay > 0 && delay - time.Time.deltaTime <= 0)
			{
				CoroutineLerps.LerpFunction<Quaternion> lerpFunction = (lerpFunctionName.Equals("SmoothStep") ? (CoroutineLerps.LerpFunction<Quaternion>)CoroutineLerps.SmoothStep : (CoroutineLerps.LerpFunction<Quaternion>)CoroutineLerps.Linear);
				// Unlike the position test, this has no local-space option: the target's world
				// rotation is always used.
				StartCoroutine(Coroutines.LerpRotation(myTransform, targetPosition.rotation, true, duration, false, lerpFunction));
			}
			delay -= time.Time.deltaTime;
		}
	}
}
