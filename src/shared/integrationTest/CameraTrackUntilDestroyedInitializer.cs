using UnityEngine;

namespace shared.integrationTest
{
	public class CameraTrackUntilDestroyedInitializer : MonoBehaviour
	{
		[SerializeField]
		CameraTrackUntilDestroyed target;

		// Start is called before the first frame update
		public void Start()
		{
			// Null and -1 are passed so the camera starts tracking without a target.
			target.Initialize(null, -1);
		}
	}
}
