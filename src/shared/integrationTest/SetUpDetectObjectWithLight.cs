/*
 * Registers a detector for Light components in Awake. The first detection callback sets
 * didDetectCollision to true, and nothing resets it.
 */
using UnityEngine;

namespace shared.integrationTest
{
	public class SetUpDetectObjectWithLight : MonoBehaviour
	{
		public bool didDetectCollision = false;

		public void Awake()
		{
			DetectObjectOfType.AddTo(gameObject, typeof(Light), false, OnDetection);
		}

		private void OnDetection(Component detectedComponent)
		{
			didDetectCollision = true;
		}
	}
}
