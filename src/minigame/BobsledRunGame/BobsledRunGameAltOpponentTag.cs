/*
 * An empty marker component with no members of its own.
 */
namespace minigame.BobsledRunGame
{
	using UnityEngine;

	public class BobsledRunGameAltOpponentTag : MonoBehaviour
	{

	}
}
