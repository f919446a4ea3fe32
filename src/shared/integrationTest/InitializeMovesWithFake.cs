/*
 * Initializes every movement component on this object with the fake input's player profile. If
 * shouldEnableMovement is set, it also enables movement right away.
 */
using UnityEngine;
using shared.move;
using minigame.integrationTest;

namespace shared.integrationTest
{
	public class InitializeMovesWithFake : MonoBehaviour
	{
		public PlayerInputFake playerInput;
		public bool shouldEnableMovement = true;

		// Start is called before the first frame update
		public void Start()
		{
			MovementComponentBase[] moveables = gameObject.GetComponents<MovementComponentBase>();
			foreach (var item in moveables)
			{
				item.Initialize(playerInput.playerProfile);
				if (shouldEnableMovement)
				{
					item.EnableMovement();
				}
			}
		}
	}
}
