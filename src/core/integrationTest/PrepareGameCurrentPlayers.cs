/*
 * On Awake, runs the game's main-menu entry and then reloads its current players, in that order.
 */
using UnityEngine;

namespace core.integrationTest
{
	public class PrepareGameCurrentPlayers : MonoBehaviour
	{
		public void Awake ()
		{
			Game.Instance.OnMainMenuEnter ();
			Game.Instance.ReloadCurrentPlayers ();
		}
	}
}
