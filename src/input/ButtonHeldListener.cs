using player;
using shared.initialize;
using UnityEngine;

namespace input {
	/// <summary>
	/// Tells whether a player is holding A: each frame it reads the hit and release of the player's
	/// current input source, so it needs no command of its own on the player's input stacks.
	/// </summary>
	public class ButtonHeldListener : MonoBehaviour, IInitializeWithPlayerProfile {
		private PlayerProfile playerProfile;
		private bool isADown;

		public void Initialize(PlayerProfile playerProfile) {
			this.playerProfile = playerProfile;
			isADown = false;
		}

		public bool IsADown() {
			return isADown;
		}

		public void Update() {
			if(playerProfile == null || playerProfile.inputSource == null) {
				return;
			}

			if(playerProfile.inputSource.IsAButtonHit()) {
				isADown = true;
			}
			if(playerProfile.inputSource.IsAButtonReleased()) {
				isADown = false;
			}
		}
	}
}
