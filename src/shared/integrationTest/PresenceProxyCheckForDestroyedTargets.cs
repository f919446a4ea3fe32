/*
 * Tracks the objects currently inside a collision proxy. If any listed object is destroyed before
 * its exit arrives, hasNotFailed is set to false.
 */
using System.Collections.Generic;
using UnityEngine;

namespace shared.integrationTest
{
	public class PresenceProxyCheckForDestroyedTargets : MonoBehaviour, IHaveCollisionProxy
	{
		private List<GameObject> detected = new List<GameObject>();
		public bool hasNotFailed = true;

		public void HandleCollisionEnter(GameObject other, string args)
		{
			detected.Add(other);
		}

		public void HandleCollisionExit(GameObject other, string args)
		{
			detected.Remove(other);
		}

		public void Update()
		{
			Check();
		}

		public void FixedUpdate()
		{
			Check();
		}

		private void Check()
		{
			for (int i = 0; i < detected.Count; i++)
			{
				// Unity's overloaded == treats destroyed objects as null, and that is what this
				// check detects. The flag is never set back to true.
				if (detected[i] == null)
				{
					hasNotFailed = false;
				}
			}
		}
	}
}
