using UnityEngine;
using core;
using shared;
using shared.initialize;

namespace player {
	/*
	 * This spawns a given object on a character that's been initialized by the player factory, using its ResourcesPath.
	 * 
	 * Good if you'd like to add a head, body, accessory etc to your character; an optional offset per player index is applied.
	 */
	public class AddGameObjectForPlayerIndex : MonoBehaviour, IInitializeWithPlayerProfile {
		[SerializeField]
		[Tooltip("Gets object data for the player at this index on Start. Doesn't error check. If called via Initialize instead, this doesn't call on Start.")]
		private int playerIndex;
		[SerializeField]
		[Tooltip("Name/path of the target prefab within that player's Resources folder.")]
		private string gameObjectName;
		[SerializeField]
		[Tooltip("Give an offset for each player by index, if desired; this offset is only enforced initially. Unused if there aren't enough for this player's index.")]
		private Vector3[] offsetsPerPlayer;

		private bool hasBeenInitialized;
		[SerializeField]
		private bool shouldInitializeChildren;

		public void Start() {
			// Start uses the serialized index only when nothing called Initialize first.
			if(!hasBeenInitialized) Initialize(Game.Instance.CurrentPlayers[playerIndex], shouldInitializeChildren: shouldInitializeChildren);
		}

		public void Initialize(PlayerProfile playerProfile) {
			Initialize(playerProfile, false);
		}

		public void Initialize(PlayerProfile playerProfile, bool shouldInitializeChildren) {
			if(hasBeenInitialized) return;
			// The profile's index replaces the serialized one before the offset lookup.
			this.playerIndex = playerProfile.PlayerIndex;
			string fullPath = playerProfile.ResourcesPath+"/"+gameObjectName;
			// Falls back to zero offset when the array is missing or too short for this index.
			Vector3 offsetThisPlayer = offsetsPerPlayer!=null && offsetsPerPlayer.Length>playerIndex ? offsetsPerPlayer[playerIndex] : Vector3.zero;
			GameObject prefab = ResourceLoader.Instantiate(fullPath, true, transform, offsetThisPlayer);
			hasBeenInitialized = true;

			if(shouldInitializeChildren) {
				// Child initialization runs only after the prefab exists and the flag is set.
				var initializables = prefab.GetComponentsInChildren<IInitializeMyself>();
				foreach(var i in initializables) i.Initialize();
			}
		}
	}
}
