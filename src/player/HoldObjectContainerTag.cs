/*
 * Empty MonoBehaviour with no members, usable only as a component.
 */
using UnityEngine;


namespace player{
	public class HoldObjectContainerTag : MonoBehaviour {
		
	}
}
