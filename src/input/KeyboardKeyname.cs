/*
 * Translates a keyboard key name into an icon name through a dictionary loaded lazily from a YAML
 * resource on first use; names with no entry are returned unchanged.
 */
using UnityEngine;
using System.Collections.Generic;
using core;

namespace input {
	public static class KeyboardKeyname {
		private const string keyMapYaml_c = "Shared/UI/Input/KeyboardMouse/KeyboardRenames";
		public static string GetIconName(string keyName) {
			if(keyMappings == null) {
				Initialize();
			}

			if(!keyMappings.ContainsKey(keyName)) {
				return keyName;
			}

			return keyMappings[keyName];
		}

		private static void Initialize() {
			keyMappings = YamlHandler.LoadYamlResource<Dictionary<string, string>>(keyMapYaml_c);
		}
		static Dictionary<string, string> keyMappings = null;
	}
}
