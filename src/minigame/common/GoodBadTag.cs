using UnityEngine;

namespace minigame.common {
	/// <summary>
	/// Marks a piece of a visual as the good or the bad version, so its owner can show one set
	/// and hide the other.
	/// </summary>
	public class GoodBadTag : MonoBehaviour {
		[SerializeField]
		private bool isGood;

		public bool IsGood {
			get {
				return isGood;
			}
		}
	}
}
