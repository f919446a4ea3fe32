/*
 * Stores controller remappings as lists of per-action entries and rebuilds Rewired maps from them.
 * AddMap saves a ControllerMap as a new list, and GetNextAvailable hands the saved lists out in
 * the order they were added, one per call, by advancing firstUnused. Reset rewinds that cursor and
 * drops every saved list.
 */
using System;
using Rewired;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace input {
	[Serializable]
	public class SavedRemapping {
		public List<List<SavedRemappingEntry>> SavedRemappings { get; private set; }
		/// <summary>
		/// Index of the next saved list that GetNextAvailable will return; the lists before it have
		/// already been handed out.
		/// </summary>
		public int firstUnused;

		public SavedRemapping() {
			if(SavedRemappings == null) {
				SavedRemappings = new List<List<SavedRemappingEntry>>();
			}
		}

		public void Reset() {
			firstUnused = 0;
			SavedRemappings.Clear();
		}

		/// <summary>
		/// Returns null once every saved list has been used. Otherwise it builds a new map from
		/// baseMap, treating anything that is not a JoystickMap as a KeyboardMap, and applies each
		/// saved entry to that new map.
		/// </summary>
		public ControllerMap GetNextAvailable(ControllerMap baseMap) {
			if(firstUnused >= SavedRemappings.Count) {
				return null;
			}

			List<SavedRemappingEntry> savedMap = SavedRemappings[firstUnused++];
			ControllerMap nextAvailableMap = baseMap is JoystickMap ? (ControllerMap)new JoystickMap(baseMap as JoystickMap) : (ControllerMap)new KeyboardMap(baseMap as KeyboardMap);
			for(int i = 0; i < savedMap.Count; i++) {
				var entry = savedMap[i];

				var change = new ElementAssignment(
								baseMap is JoystickMap ? ControllerType.Joystick : ControllerType.Keyboard,
								entry.elementType,
								entry.elementIdentifierId,
								entry.axisRange,
								entry.keycode,
								ModifierKeyFlags.None,
								entry.actionId,
								entry.pole,
								false);
				// Taking the id of the element map already bound to the same action name makes
				// ReplaceOrCreateElementMap replace that binding; with no match, a new element map
				// is created.
				var ent = nextAvailableMap.GetFirstElementMapMatch(x => x.actionDescriptiveName == entry.actionName);
				if(ent != null) {
					change.elementMapId = ent.id;
				}

				nextAvailableMap.ReplaceOrCreateElementMap(change);
			}

			return nextAvailableMap;
		}

		/// <summary>
		/// Keeps only the first element map for each action descriptive name, so if one action has
		/// two bindings only the first is saved; processedNames marks each name once it has been
		/// seen.
		/// </summary>
		public void AddMap(ControllerMap map) {
			List<SavedRemappingEntry> savedMappings = new List<SavedRemappingEntry>();
			Dictionary<string, int> processedNames = new Dictionary<string, int>();
			for(int i = 0; i < map.AllMaps.Count; i++) {
				string key = map.AllMaps[i].actionDescriptiveName;
				if(!processedNames.ContainsKey(key)) {
					processedNames.Add(key, 0);
				}
				if(processedNames[key] > 0) {
					continue;
				}
				processedNames[key]++;

				SavedRemappingEntry entry = new SavedRemappingEntry(map.AllMaps[i]);
				savedMappings.Add(entry);
			}
			SavedRemappings.Add(savedMappings);
		}

		public class SavedRemappingEntry {
			public SavedRemappingEntry() { }
			/// <summary>
			/// Unlike the ActionElementMap constructor, this one leaves actionName unset.
			/// </summary>
			public SavedRemappingEntry(ControllerElementType elementType, int elementIdentifierId, AxisRange axisRange, KeyCode keycode, int actionId, Pole pole) {
				this.elementType = elementType;
				this.elementIdentifierId = elementIdentifierId;
				this.axisRange = axisRange;
				this.keycode = keycode;
				this.actionId = actionId;
				this.pole = pole;
			}

			public SavedRemappingEntry(ActionElementMap aem) {
				elementType = aem.elementType;
				elementIdentifierId = aem.elementIdentifierId;
				axisRange = aem.axisRange;
				keycode = aem.keyCode;
				actionId = aem.actionId;
				actionName = aem.actionDescriptiveName;
				pole = aem.axisContribution;
			}

			public ControllerElementType elementType {
				get;
				set;
			}

			public int elementIdentifierId {
				get;
				set;
			}

			public AxisRange axisRange {
				get;
				set;
			}

			public KeyCode keycode {
				get;
				set;
			}

			public int actionId {
				get;
				set;
			}

			public string actionName {
				get;
				set;
			}

			public Pole pole {
				get;
				set;
			}

			/// <summary>
			/// Compares every field, and compares action names without regard to case.
			/// </summary>
			public override bool Equals(object obj) {
				if(!(obj is SavedRemappingEntry)) {
					return false;
				}

				SavedRemappingEntry otherEntry = obj as SavedRemappingEntry;
				return elementType == otherEntry.elementType
					&& elementIdentifierId == otherEntry.elementIdentifierId
					&& axisRange == otherEntry.axisRange
					&& keycode == otherEntry.keycode
					&& actionId == otherEntry.actionId
					&& actionName.Equals(otherEntry.actionName, StringComparison.OrdinalIgnoreCase)
					&& pole == otherEntry.pole;
			}

			public override int GetHashCode() {
				return base.GetHashCode();
			}
		}
	}
}
