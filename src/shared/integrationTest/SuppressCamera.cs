using System.Collections.Generic;
using UnityEngine;

namespace shared.integrationTest
{
	public class SuppressCamera : MonoBehaviour
	{
		[SerializeField]
		List<Camera> camerasToSuppress;

		public void Start()
		{
			//	First, turn off the cameras so that they no longer need to update.
			foreach (var camera in camerasToSuppress)
			{
				// Cameras are re-enabled in OnDisable, so they are restored when this component is
				// disabled or its scene unloads.
				camera.gameObject.SetActive(false);
			}
		}

		public void OnDisable()
		{
			foreach (var camera in camerasToSuppress)
			{
				camera.gameObject.SetActive(true);
			}
		}
	}
}
