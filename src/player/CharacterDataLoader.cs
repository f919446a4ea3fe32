/*
 * Reads a YAML list of character records into a static list once, then looks records up by name.
 * Initialize must run before GetDataFor. Later Initialize calls do nothing, even when given a
 * different path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using core;
using static core.Callbacks;

namespace player {
	/// <summary>
	/// Loads PlayerProfile data from yaml; contains only instantiation logic, not monobehaviour setup logic (Players.cs for that).
	/// </summary>
    public static class CharacterDataLoader {
		/// <summary>
		/// Values come from the YAML read in Initialize. Other code can only read them, and the
		/// colours stay as hex strings.
		/// </summary>
		public struct CharacterData {
			public string Name { get; private set; }
			public int CharacterIndex { get; private set; }
			public string ResourcesPath { get; private set; }
			public string PrimaryColorHex { get; private set; }
			public string PrimaryLighterHex { get; private set; }
			public string SecondaryColorHex { get; private set; }
			public string PrimaryColorSwapHex { get; private set; }
			public string PrimaryLighterSwapHex { get; private set; }
			public string SecondaryColorSwapHex { get; private set; }
			public float WalkStepDistance { get; private set; }
			public float RunStepDistance { get; private set; }
			public float TurnAroundWalkAnimationRatio { get; private set; }
			public bool IsMasculine { get; private set; }
			public string Partner { get; private set; }
		}
		/// <summary>
		/// Returns the shared list itself, not a copy.
		/// </summary>
		public static List<CharacterData> LoadedCharacterData { get { return loadedPlayerData; } }
		private static List<CharacterData> loadedPlayerData = new List<CharacterData>();
		private static bool hasBeenInitialized = false;

        public static void Initialize(string playersYamlAssetPath) {
			if(hasBeenInitialized) return;
			List<CharacterData> loaded = YamlHandler.LoadYamlResource<List<CharacterData>>(playersYamlAssetPath);
			loadedPlayerData.AddRange(loaded);
			// The flag is set only after the load and append succeed, so a failed load can be
			// tried again.
			hasBeenInitialized = true;
        }

		public static CharacterData GetDataFor(string characterName) {
			IEnumerable<CharacterData> data = loadedPlayerData.Where(d => d.Name.Equals(characterName));
			// Exactly one record must match, so both a missing name and a repeated name throw. The
			// name comparison is case-sensitive.
			if(data.Count()!=1) {
				throw new ArgumentException("Could not find data for character: "+characterName);
			}
			return data.First();
		}
    }
}
