/*
 * Counts the objects currently inside a collision proxy, adding one on enter and subtracting one
 * on exit, and shows the count in a UI text.
 */
using UnityEngine;

namespace shared.integrationTest
{
	public class PresenceProxyCountCollisions : MonoBehaviour, IHaveCollisionProxy
	{
		public int numCollisions;
		[SerializeField]
		private UnityEngine.UI.Text outputText;

		public void HandleCollisionEnter(GameObject other, string args)
		{
			numCollisions++;
			outputText.text = "" + numCollisions;
		}

		public void HandleCollisionExit(GameObject other, string args)
		{
			numCollisions--;
			outputText.text = "" + numCollisions;
		}
	}
}
