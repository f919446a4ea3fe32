/*
 * Each frame, scans all active scene objects except itself, optionally filtered by name. It counts
 * those whose renderer bounds intersect this renderer's bounds. Its own renderer turns green while
 * something overlaps, yellow after something has overlapped, and grey otherwise.
 */
using UnityEngine;

namespace test.integrationTest
{
	public class DetectRendererBounds : MonoBehaviour
	{
		public bool doesDetectAnything;
		//	If this ever goes true, then it keeps yellow even after detection ends.
		public bool hasDetectedAnything;
		public int detectCount;

		[SerializeField]
		[Tooltip("Used for visual output of state and also for getting bounds. Remember that bounds and rotation don't play well together.")]
		private Renderer myRenderer;
		[SerializeField]
		private string detectedObjectNameFilter;
		[SerializeField]
		[Tooltip("If true, all examined GameObjects will have rotation reset before evaluation.")]
		private bool shouldResetRotation;

		// Update is called once per frame
		public void Update()
		{
			doesDetectAnything = false;
			detectCount = 0;
			GameObject[] allObj = GameObject.FindObjectsOfType<GameObject>();
			for (int i = 0; i < allObj.Length; i++)
			{
				if (allObj[i].activeInHierarchy && !allObj[i].Equals(this.gameObject))
				{
					// An empty filter accepts every name. Contains is case-sensitive.
					if (string.IsNullOrEmpty(detectedObjectNameFilter) || allObj[i].name.Contains(detectedObjectNameFilter))
					{
						bool isDetected = Evaluate(allObj[i]);
						doesDetectAnything = doesDetectAnything || isDetected;
						if (isDetected)
						{
							detectCount++;
						}
					}
				}
			}
			myRenderer.RecolorMainTexture(doesDetectAnything ? Color.green : (hasDetectedAnything ? Color.yellow : Color.grey));
			hasDetectedAnything = hasDetectedAnything || doesDetectAnything;
		}

		private bool Evaluate(GameObject go)
		{
			Renderer renderer = go.GetComponent<Renderer>();
			if (renderer == null)
			{
				return false;
			}

			if (shouldResetRotation)
			{
				// This changes the examined object itself, not just this check. Bounds are
				// axis-aligned and grow when an object is rotated.
				renderer.transform.rotation = Quaternion.identity;
			}

			return myRenderer.bounds.Intersects(renderer.bounds);
		}
	}
}
