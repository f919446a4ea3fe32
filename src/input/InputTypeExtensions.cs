/*
 * Maps an InputType to resource names. ToComposite builds a per-player key, such as
 * INPUTCONFIG_P1_BBUTTON for player index 0 and Input_ButtonB, and ToArrowOrComposite returns
 * fixed arrow paths for the four directions.
 */
using UnityEngine;
using Rewired;

namespace input {
	public static class InputTypeExtensions {
		public static string ToComposite(this InputType type, int playerIndex) {
			string name = "INPUTCONFIG_P" + (playerIndex + 1) + "_";
			name += type == InputType.Input_Left ? "DIRECTIONLEFT"
				: type == InputType.Input_Right ? "DIRECTIONRIGHT"
				: type == InputType.Input_Up ? "DIRECTIONUP"
				: type == InputType.Input_Down ? "DIRECTIONDOWN"
				: type == InputType.Input_ButtonA ? "ABUTTON"
				: type == InputType.Input_ButtonB ? "BBUTTON"
				: "PAUSEBUTTON";
			return name;
		}

		public static string ToArrowOrComposite(this InputType type, int playerIndex, bool withColor) {
			// Depends on enum order, with every button at or after Input_ButtonA and the
			// directions before it. Any unmatched direction falls back to the down arrow.
			if(type >= InputType.Input_ButtonA) {
				return type.ToComposite(playerIndex);
			}

			string name = type == InputType.Input_Left ? "Shared/UI/Input/Others/DIRECTIONLEFT"
				: type == InputType.Input_Right ? "Shared/UI/Input/Others/DIRECTIONRIGHT"
				: type == InputType.Input_Up ? "Shared/UI/Input/Others/DIRECTIONUP"
				: "Shared/UI/Input/Others/DIRECTIONDOWN";

			return withColor ? name + "_color" : name;
		}
	}
}
