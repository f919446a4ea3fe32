using UnityEngine;

namespace player {
	/// <summary>
	/// Empty marker component on a character model's spine bone; its presence is what matters.
	/// </summary>
	public class SpineTag : MonoBehaviour {
	}
}
