/*
 * Records the player index of the last object that entered its trigger or collided with it, if
 * that object has a PlayerIndex component. playerIndex stays -1 until such a contact.
 */
using UnityEngine;
using shared.objectWith;

namespace core.integrationTest
{
	public class PlayerIndexValidater : MonoBehaviour
	{
		public int playerIndex = -1;

		public void OnTriggerEnter (Collider other)
		{
			CheckForPlayerIndex (other.gameObject);
		}

		public void OnCollisionEnter (Collision other)
		{
			CheckForPlayerIndex (other.gameObject);
		}
		
		private void CheckForPlayerIndex (GameObject other)
		{
			if (other.GetComponent <PlayerIndex> () != null)
			{
				playerIndex = other.GetComponent <PlayerIndex>().playerIndex;
			}
		}
	}
}
