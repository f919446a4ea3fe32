/*
 * After a delay, starts one coroutine that moves and rotates a transform toward a target. It eases
 * with smooth step unless shouldBeLinear is set, in which case null lerp functions are passed.
 */
using UnityEngine;

namespace shared.integrationTest
{
	public class CoroutineTest_PosRot : MonoBehaviour
	{
		[SerializeField]
		private Transform myTransform;
		[SerializeField]
		private Transform target;
		[SerializeField]
		private float duration;
		[SerializeField]
		private float delay;
		[SerializeField]
		private bool shouldBeLinear;

		// Update is called once per frame
		public void Update()
		{
			// This fires only on the frame the countdown crosses zero. A delay of zero or less
			// never fires.
			if (delay > 0 && delay - time.Time.deltaTime <= 0)
			{
				StartCoroutine(Coroutines.LerpPosRot(myTransform, target, duration, (shouldBeLinear ? null : (CoroutineLerps.LerpFunction<Vector3>)CoroutineLerps.SmoothStep), (shouldBeLinear ? null : (CoroutineLerps.LerpFunction<Quaternion>)CoroutineLerps.SmoothStep)));
			}
			delay -= time.Time.deltaTime;
		}
	}
}
