using UnityEngine;
using player;

namespace shared.integrationTest
{
	/// <summary>
	/// There isn't ever a reason we have to have a non-zero amount of IInitializeWithPlayerProfile on an object.
	/// </summary>
	public class InitializeWithPlayerProfileNoOp : MonoBehaviour, initialize.IInitializeWithPlayerProfile
	{
		/// <summary>
		/// An empty implementation, so a required profile initializer is present but does nothing.
		/// </summary>
		public void Initialize(PlayerProfile playerProfile)
		{
		}
	}
}
