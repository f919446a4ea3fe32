using System.Collections.Generic;
using UnityEngine;
using core;
using shared;
using board.monster;

namespace board {
    /// <summary>
    /// A place on a board: what it provides to monsters, its icon and its stamp. Loaded from yaml resources and cached
    /// by name.
    /// </summary>
    public class LocationData {
        private static Dictionary<string, LocationData> cachedLocationData_s = new Dictionary<string, LocationData>();

        public LocationData() {
            ProvidedTypes = new List<Types>();
        }

        public string Name { get; set; }
        /// <summary>
        /// The location's icon; its stamp is the texture at this path with "Stamp" appended.
        /// </summary>
        public string IconResourcesPath { get; set; }
        /// <summary>
        /// "RRGGBB" or "RRGGBBAA", with or without a leading '#'.
        /// </summary>
        public string StampColor { get; set; }
        /// <summary>
        /// Empty for walkways and the start space, where nothing can be done.
        /// </summary>
        public List<Types> ProvidedTypes { get; set; }

        public Color32 GetStampColor() {
            return StampColor.GetFromHex();
        }

        /// <summary>
        /// Reads every text asset under the folder as one location's data, replacing what was loaded before. Two files
        /// with the same Name make Dictionary.Add throw.
        /// </summary>
        public static void LoadLocationData(string locationBaseResourcesDirPath) {
            cachedLocationData_s.Clear();
            TextAsset[] locationData = Resources.LoadAll<TextAsset>(locationBaseResourcesDirPath);
            for (int i = 0; i < locationData.Length; i++) {
                LocationData location = YamlHandler.LoadYamlResource<LocationData>(locationData[i]);
                cachedLocationData_s.Add(location.Name, location);
            }
        }

        /// <summary>
        /// Null if no location of that name was loaded.
        /// </summary>
        public static LocationData GetLocation(string locationName) {
            LocationData location;
            return locationName != null && cachedLocationData_s.TryGetValue(locationName, out location) ? location : null;
        }

        /// <summary>
        /// The stamp a location puts on a monster's met goal, or null if no location of that name was loaded. Stamp
        /// textures have "Stamp" in their name, as MonsterDisplay tells a met goal from an unmet one by it.
        /// </summary>
        public static Texture2D GetLocationStamp(string locationName) {
            LocationData location = GetLocation(locationName);
            return location != null ? ResourceLoader.Get<Texture2D>(location.IconResourcesPath + "Stamp", true) : null;
        }
    }
}
