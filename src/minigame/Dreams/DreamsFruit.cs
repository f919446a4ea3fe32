using UnityEngine;

namespace minigame.Dreams {
	/// <summary>
	/// A fruit dropped onto a sleeping player in the waking view: chopped (Block) if the player is
	/// chopping, otherwise it bounces off. Each fruit reacts to a player at most once.
	/// </summary>
	public class DreamsFruit : MonoBehaviour {
		/// <summary>
		/// The four fruits, in the order of the fruit material arrays (red apple, green apple,
		/// plum, apricot); End follows the last and is no fruit.
		/// </summary>
		public enum FruitType {
			Apple_Brown,
			Apple_Green,
			Plum,
			Apricot,
			End
		}

		[SerializeField, Tooltip("Defaults to a Rigidbody on this object if unassigned.")]
		private Rigidbody myRigidbody;

		private bool hasHitPlayer;

		/// <summary>
		/// Chopped: the fruit is gone.
		/// </summary>
		public void Block() {
			if (hasHitPlayer) {
				return;
			}
			hasHitPlayer = true;
			Destroy(gameObject);
		}

		/// <summary>
		/// Not chopped: off a sleeping player the fruit bounces up and back; otherwise it falls on.
		/// </summary>
		public void Bounce(bool isAsleep) {
			if (hasHitPlayer) {
				return;
			}
			hasHitPlayer = true;
			if (isAsleep) {
				if (myRigidbody == null) {
					myRigidbody = GetComponent<Rigidbody>();
				}
				myRigidbody.velocity = new Vector3(0f, 4f, -5.5f);
			}
		}
	}
}
