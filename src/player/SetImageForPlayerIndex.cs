using core;
using shared;
using shared.initialize;
using UnityEngine;
using UnityEngine.UI;

namespace player {
	/// <summary>
	/// Shows an image from a player's character's Resources folder, e.g. an icon for that player.
	/// </summary>
	public class SetImageForPlayerIndex : MonoBehaviour, IInitializeWithPlayerProfile {
		[SerializeField]
		[Tooltip("Shows the image of the player at this index on Start, unless Initialize was called first. Doesn't error check.")]
		private int playerIndex;
		[SerializeField]
		[Tooltip("Name/path of the texture within that player's Resources folder.")]
		private string imageName;
		[SerializeField]
		[Tooltip("If empty, the RawImage on this object.")]
		private RawImage target;

		private bool hasBeenInitialized;

		public void Start() {
			if (!hasBeenInitialized) {
				Initialize(playerIndex);
			}
		}

		/// <summary>
		/// Shows the image of the current player at this index.
		/// </summary>
		public void Initialize(int playerIndex) {
			Initialize(Game.Instance.CurrentPlayers[playerIndex]);
		}

		public void Initialize(PlayerProfile playerProfile) {
			playerIndex = playerProfile.PlayerIndex;
			hasBeenInitialized = true;
			if (target == null) {
				target = GetComponent<RawImage>();
			}
			target.texture = ResourceLoader.Get<Texture2D>(playerProfile.ResourcesPath + "/" + imageName, true);
		}
	}
}
