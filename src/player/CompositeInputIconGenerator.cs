/*
 * Builds per-player and shared input icons for the current players, registers them with
 * ResourceLoader under INPUTCONFIG_* keys, and writes guide strings into TextByLanguage. Refresh
 * groups human players by the hardware GUID of their controller and picks the largest group.
 * Non-human players borrow the controller of that group's first player. For each action it asks
 * ControllerIconLookup, which reads two CSV tables in its static constructor, for an icon.
 * AddDirectionToTexture and CreateButtonUpTexture return modified pixel copies of icons, and
 * Reinitialize is the entry point that logs any failure as a warning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using core;
using shared;
using input;

namespace player
{
	public static class CompositeInputIconGenerator
	{
		/// <summary>
		/// Any exception from Refresh is logged, not rethrown. Keys inserted before the failure
		/// stay registered and later ones are never written, for example when First() throws
		/// because a player has no Horizontal map named "Left" or "Horizontal (-)".
		/// </summary>
		public static void Reinitialize()
		{
			try {
				Refresh();
			} catch(Exception e) {
				core.Logger.Warning("Couldn't load input icons! " + e.Message + " Stack:\n" + e.StackTrace);
			}
		}

		/// <summary>
		/// Worked case: player 0 uses a keyboard, players 1 and 2 use the same gamepad model, and
		/// player 3 is AI. The groups are keyboard [0] and pad [1,2], so indexOfLargest is 1,
		/// player 3 gets player 1's icons, and player 1 also writes the PALL keys.
		/// </summary>
		private static void Refresh()
		{
			IList<PlayerProfile> players = core.Game.Instance.CurrentPlayers;
			// Each list holds player indices in ascending order, so its first entry is the lowest
			// index in the group.
			Dictionary<Guid, List<int>> guidToPlayerIndices = new Dictionary<Guid, List<int>>();

			for (int i = 0; i < players.Count; ++i){
				if (core.Game.Instance.CurrentPlayers[i].inputSourceType != PlayerProfile.PlayerType.Human){
					continue;
				}

				// A player with any joystick is represented by its first one; only players with no
				// joystick fall back to the keyboard.
				Rewired.Controller controller = players[i].rewiredPlayer.controllers.joystickCount > 0 ?
					players[i].rewiredPlayer.controllers.Joysticks[0] :
					players[i].rewiredPlayer.controllers.Keyboard;

				if (!guidToPlayerIndices.ContainsKey(controller.hardwareTypeGuid)){
					guidToPlayerIndices.Add(controller.hardwareTypeGuid, new List<int>());
				}
				guidToPlayerIndices[controller.hardwareTypeGuid].Add(i);
			}

			int largestCount = -1;
			Guid largestCountGuid = new Guid();
			// Because the test is a strict >, on a tie the first key met in enumeration keeps the
			// lead.
			foreach(Guid key in guidToPlayerIndices.Keys)
			{
				if (guidToPlayerIndices[key].Count > largestCount){
					largestCount = guidToPlayerIndices[key].Count;
					largestCountGuid = key;
				}
			}
			// With no human players largestCount stays -1, so indexOfLargest is 0.
			int indexOfLargest = largestCount >= 0 ? guidToPlayerIndices[largestCountGuid][0] : 0;

			for (int i = 0; i < players.Count; ++i){
				string inputTypeGuid = "Default";
				bool isKeyboard = false;
				// A non-human gets -1 only when there are no humans; it then keeps the "Default"
				// GUID and isKeyboard false, and its action maps are read from player 0.
				int playerIndex = players[i].inputSourceType == PlayerProfile.PlayerType.Human ? i : largestCount > 0 ? indexOfLargest : -1;

				if (playerIndex >= 0){
					Rewired.Controller controller = players[playerIndex].rewiredPlayer.controllers.joystickCount > 0 ? players[playerIndex].rewiredPlayer.controllers.Joysticks[0] : players[playerIndex].rewiredPlayer.controllers.Keyboard;
					inputTypeGuid = controller.hardwareTypeGuid.ToString();
					isKeyboard = players[playerIndex].rewiredPlayer.controllers.joystickCount == 0;
				}

				if (playerIndex < 0){
					playerIndex = 0;
				}

				ControllerIconLookup.IconInfo abuttonIconInfo = ControllerIconLookup.GetIconsFor(isKeyboard, inputTypeGuid, players[playerIndex].rewiredPlayer.controllers.maps.GetFirstElementMapWithAction("A Button", true));
				ControllerIconLookup.IconInfo bbuttonIconInfo = ControllerIconLookup.GetIconsFor(isKeyboard, inputTypeGuid, players[playerIndex].rewiredPlayer.controllers.maps.GetFirstElementMapWithAction("B Button", true));
				ControllerIconLookup.IconInfo pausebuttonIconInfo = ControllerIconLookup.GetIconsFor(isKeyboard, inputTypeGuid, players[playerIndex].rewiredPlayer.controllers.maps.GetFirstElementMapWithAction("Pause Button", true));
				// Key numbers are one-based, so player index 0 writes INPUTCONFIG_P1_*.
				ResourceLoader.InsertManually(string.Format("INPUTCONFIG_P{0}_ABUTTON", i+1), abuttonIconInfo.Icon);
				ResourceLoader.InsertManually(string.Format("INPUTCONFIG_P{0}_BBUTTON", i+1), bbuttonIconInfo.Icon);
				ResourceLoader.InsertManually(string.Format("INPUTCONFIG_P{0}_PAUSEBUTTON", i+1), pausebuttonIconInfo.Icon);

				List<Rewired.ActionElementMap> horizontalMaps = new List<Rewired.ActionElementMap>();
				List<Rewired.ActionElementMap> verticalMaps = new List<Rewired.ActionElementMap>();
				players[playerIndex].rewiredPlayer.controllers.maps.GetElementMapsWithAction("Horizontal", true, horizontalMaps);
				players[playerIndex].rewiredPlayer.controllers.maps.GetElementMapsWithAction("Vertical", true, verticalMaps);

				ControllerIconLookup.IconInfo dirLeftIcons = ControllerIconLookup.GetIconsFor(isKeyboard, inputTypeGuid, horizontalMaps.Where(aem => aem.actionDescriptiveName.Equals("Left") || aem.actionDescriptiveName.Equals("Horizontal (-)")).First());
				ControllerIconLookup.IconInfo dirRightIcons = ControllerIconLookup.GetIconsFor(isKeyboard, inputTypeGuid, horizontalMaps.Where(aem => aem.actionDescriptiveName.Equals("Right") || aem.actionDescriptiveName.Equals("Horizontal (+)")).First());
				ControllerIconLookup.IconInfo dirUpIcons = ControllerIconLookup.GetIconsFor(isKeyboard, inputTypeGuid, verticalMaps.Where(aem => aem.actionDescriptiveName.Equals("Up") || aem.actionDescriptiveName.Equals("Vertical (+)")).First());
				ControllerIconLookup.IconInfo dirDownIcons = ControllerIconLookup.GetIconsFor(isKeyboard, inputTypeGuid, verticalMaps.Where(aem => aem.actionDescriptiveName.Equals("Down") || aem.actionDescriptiveName.Equals("Vertical (-)")).First());

				// Directions should be composites
				// Only 1 direction input per player for now
				Texture2D directionLeftTexture = dirLeftIcons.Icon.name.Contains("Stick") ? AddDirectionToTexture("DIRECTIONLEFT", dirLeftIcons.Icon) : dirLeftIcons.Icon;
				// Each direction is checked on its own: an icon whose texture name contains
				// "Stick" gets an arrow overlay, and any other icon is registered unchanged.
				Texture2D directionRightTexture = dirRightIcons.Icon.name.Contains("Stick") ? AddDirectionToTexture("DIRECTIONRIGHT", dirRightIcons.Icon) : dirRightIcons.Icon;
				Texture2D directionUpTexture = dirUpIcons.Icon.name.Contains("Stick") ? AddDirectionToTexture("DIRECTIONUP", dirUpIcons.Icon) : dirUpIcons.Icon;
				Texture2D directionDownTexture = dirDownIcons.Icon.name.Contains("Stick") ? AddDirectionToTexture("DIRECTIONDOWN", dirDownIcons.Icon) : dirDownIcons.Icon;

				ResourceLoader.InsertManually(string.Format("INPUTCONFIG_P{0}_DIRECTIONLEFT", i+1), directionLeftTexture);
				ResourceLoader.InsertManually(string.Format("INPUTCONFIG_P{0}_DIRECTIONRIGHT", i+1), directionRightTexture);
				ResourceLoader.InsertManually(string.Format("INPUTCONFIG_P{0}_DIRECTIONUP", i+1), directionUpTexture);
				ResourceLoader.InsertManually(string.Format("INPUTCONFIG_P{0}_DIRECTIONDOWN", i+1), directionDownTexture);

				// Only the player at indexOfLargest writes the PALL keys. The _UP variants are
				// copies shifted up 7 rows and darkened by 96 on R, G and B.
				if (i == indexOfLargest){
					ResourceLoader.InsertManually("INPUTCONFIG_PALL_ABUTTON", abuttonIconInfo.Icon);
					ResourceLoader.InsertManually("INPUTCONFIG_PALL_BBUTTON", bbuttonIconInfo.Icon);
					ResourceLoader.InsertManually("INPUTCONFIG_PALL_PAUSEBUTTON", pausebuttonIconInfo.Icon);
					ResourceLoader.InsertManually("INPUTCONFIG_PALL_ABUTTON_UP", CreateButtonUpTexture(abuttonIconInfo.Icon, 7, 96));
					ResourceLoader.InsertManually("INPUTCONFIG_PALL_BBUTTON_UP", CreateButtonUpTexture(bbuttonIconInfo.Icon, 7, 96));
					ResourceLoader.InsertManually("INPUTCONFIG_PALL_PAUSEBUTTON_UP", CreateButtonUpTexture(pausebuttonIconInfo.Icon, 7, 96));
					ResourceLoader.InsertManually("INPUTCONFIG_PALL_DIRECTIONLEFT", directionLeftTexture);
					ResourceLoader.InsertManually("INPUTCONFIG_PALL_DIRECTIONRIGHT", directionRightTexture);
					ResourceLoader.InsertManually("INPUTCONFIG_PALL_DIRECTIONUP", directionUpTexture);
					ResourceLoader.InsertManually("INPUTCONFIG_PALL_DIRECTIONDOWN", directionDownTexture);
				}
			}

			// Compose into a string.
			System.Text.StringBuilder guideABuilder = new System.Text.StringBuilder();
			System.Text.StringBuilder guideBBuilder = new System.Text.StringBuilder();
			// Despite the names, these two hold the PALL icons; the 360 resources are the
			// texture_Common pair.
			Texture texture_XboxA = shared.ResourceLoader.Get<Texture>("INPUTCONFIG_PALL_ABUTTON");
			Texture texture_XboxB = shared.ResourceLoader.Get<Texture>("INPUTCONFIG_PALL_BBUTTON");
			Texture texture_CommonA = shared.ResourceLoader.Get<Texture>("Shared/UI/Input/Xbox360/360_A");
			Texture texture_CommonB = shared.ResourceLoader.Get<Texture>("Shared/UI/Input/Xbox360/360_B");
			bool hasCommonA = false;
			bool hasCommonB = false;
			// aTex and bTex collect icons already listed in the guide, so a player whose A or B
			// icon appeared earlier adds nothing.
			List<Texture> aTex = new List<Texture>();
			List<Texture> bTex = new List<Texture>();

			// First, go over all players. Unify their input schemes...
			for (int i = 0; i < players.Count; ++i){
				if (core.Game.Instance.CurrentPlayers[i].inputSourceType != PlayerProfile.PlayerType.Human){
					continue;
				}
				Texture texture_A = shared.ResourceLoader.Get<Texture>("INPUTCONFIG_P" + (i+1) + "_ABUTTON");
				Texture texture_B = shared.ResourceLoader.Get<Texture>("INPUTCONFIG_P" + (i+1) + "_BBUTTON");
				hasCommonA = hasCommonA || texture_A.Equals(texture_CommonA);
				hasCommonB = hasCommonB || texture_B.Equals(texture_CommonB);
				// The player at indexOfLargest is skipped because the PALL term already shows that
				// player's icons.
				if (i == indexOfLargest || aTex.Contains(texture_A) || bTex.Contains(texture_B)){
					continue;
				}
				aTex.Add(texture_A);
				bTex.Add(texture_B);
				// A term is added only when the icon differs from the PALL one. Example: if player
				// 3's A icon differs, the A guide reads "[[INPUTCONFIG_PALL_ABUTTON]] =
				// [[INPUTCONFIG_P3_ABUTTON]]", and later players append further " = ..." terms.
				if (!texture_A.Equals(texture_XboxA)){
					if (guideABuilder.Length == 0){
						guideABuilder.Append("[[INPUTCONFIG_PALL_ABUTTON]]");
					}
					guideABuilder.Append(" = [[INPUTCONFIG_P" + (i+1) + "_ABUTTON]]");
				}
				if (!texture_B.Equals(texture_XboxB)){
					if (guideBBuilder.Length == 0){
						guideBBuilder.Append("[[INPUTCONFIG_PALL_BBUTTON]]");
					}
					guideBBuilder.Append(" = [[INPUTCONFIG_P" + (i+1) + "_BBUTTON]]");
				}
			}

			// Five spaces pad both ends only when both guides have content; an empty guide stays
			// empty.
			string separator = guideABuilder.Length > 0 && guideBBuilder.Length > 0 ? "     " : string.Empty;
			core.TextByLanguage.ForceAddKey("INPUTCONFIG_GUIDE_A", separator + guideABuilder.ToString() + separator);
			core.TextByLanguage.ForceAddKey("INPUTCONFIG_GUIDE_B", separator + guideBBuilder.ToString() + separator);

			// Now, the Xbox buttons
			if (!hasCommonA){
				ResourceLoader.InsertManually("INPUTCONFIG_XBOX_ABUTTON", ResourceLoader.Get<Texture2D>("Shared/UI/Input/Xbox360/360_A"));
				if (guideABuilder.Length == 0){
					guideABuilder.Append("[[INPUTCONFIG_PALL_ABUTTON]]");
				}
				guideABuilder.Append(" = [[INPUTCONFIG_XBOX_ABUTTON]]");
			}
			if (!hasCommonB){
				ResourceLoader.InsertManually("INPUTCONFIG_XBOX_BBUTTON", ResourceLoader.Get<Texture2D>("Shared/UI/Input/Xbox360/360_B"));
				if (guideBBuilder.Length == 0){
					guideBBuilder.Append("[[INPUTCONFIG_PALL_BBUTTON]]");
				}
				guideBBuilder.Append(" = [[INPUTCONFIG_XBOX_BBUTTON]]");
			}

			separator = guideABuilder.Length > 0 && guideBBuilder.Length > 0 ? "     " : string.Empty;
			core.TextByLanguage.ForceAddKey("INPUTCONFIG_GUIDEXBOX_A", separator+guideABuilder.ToString() + separator);
			core.TextByLanguage.ForceAddKey("INPUTCONFIG_GUIDEXBOX_B", separator+guideBBuilder.ToString() + separator);
		}

		/// <summary>
		/// If dirResourcePath is already in existingIconPaths at position n, the texture stored for
		/// player n+1 is reused. Otherwise the icon is loaded, with an arrow added when
		/// doesNeedArrow is set. The path is appended in both cases, so positions match players
		/// only when the method is called once per player in order.
		/// </summary>
		private static void AddIconForDirectionIfNoOtherPlayerHas(string dirResourcePath, string direction, int playerIndex, bool doesNeedArrow, List<string> existingIconPaths)
		{
			int indexOfMatchingPath = existingIconPaths.IndexOf(dirResourcePath);
			if (indexOfMatchingPath >= 0){
				ResourceLoader.InsertManually(string.Format("INPUTCONFIG_P{0}_{1}", playerIndex+1, direction), ResourceLoader.Get<Texture2D>(string.Format("INPUTCONFIG_P{0}_{1}", indexOfMatchingPath+1, direction)));
			}else{
				ResourceLoader.InsertManually(string.Format("INPUTCONFIG_P{0}_{1}", playerIndex+1, direction), doesNeedArrow ? AddDirectionToTexture(direction, Resources.Load<Texture2D>(dirResourcePath)) : Resources.Load<Texture2D>(dirResourcePath));
			}
			existingIconPaths.Add(dirResourcePath);
		}

		// Adds a small arrow texture to a larger icons, to indicate direction input
		public static Texture2D AddDirectionToTexture(string direction, Texture2D baseDirectionTexture)
		{
			// Working on an instantiated copy leaves the source icon unchanged; GetPixels32 needs
			// the texture to be readable.
			Texture2D texture = UnityEngine.Object.Instantiate(baseDirectionTexture) as Texture2D;
			Color32[] basePixels = texture.GetPixels32();
			string pathToSmallTexture = string.Format("Shared/UI/Input/Others/{0}", direction);
			Texture2D smallTexture = ResourceLoader.Get<Texture>(pathToSmallTexture) as Texture2D;
			Color32[] smallPixels = smallTexture.GetPixels32();

			// Pixel arrays run row by row from the bottom, so i % width is the column and i /
			// width is the row, and a higher row sits higher in the image.
			for (int i = 0; i < smallPixels.Length; ++i){
				if (smallPixels[i].a == 0){
					continue;
				}
				// The arrow is placed at the named edge: left or right edges are centred
				// vertically, top or bottom edges horizontally. For DIRECTIONRIGHT with a 64x64
				// icon and a 16x16 arrow, arrow pixel 0 lands at x 64-16=48 and y 32-8=24, which
				// is base index 24*64+48=1584. The arrow must fit inside the icon.
				int xPos = direction.Equals("DIRECTIONRIGHT") ? (i % smallTexture.width) + baseDirectionTexture.width - smallTexture.width :
					direction.Equals("DIRECTIONLEFT") ? (i % smallTexture.width) :
					direction.Equals("DIRECTIONUP") ? (i % smallTexture.width) + (baseDirectionTexture.width / 2) - (smallTexture.width / 2) :
					direction.Equals("DIRECTIONDOWN") ? (i % smallTexture.width) + (baseDirectionTexture.width / 2) - (smallTexture.width / 2) : 0;
				int yPos = direction.Equals("DIRECTIONRIGHT") ? (i / smallTexture.width) + (baseDirectionTexture.height / 2) - (smallTexture.height / 2) :
					direction.Equals("DIRECTIONLEFT") ? (i / smallTexture.width) + (baseDirectionTexture.height / 2) - (smallTexture.height / 2) :
					direction.Equals("DIRECTIONUP") ? (i / smallTexture.width) + baseDirectionTexture.height - smallTexture.height :
					direction.Equals("DIRECTIONDOWN") ? (i / smallTexture.width) : 0;
				int basePosition = (yPos * baseDirectionTexture.width) + xPos;
				Color32 newColor = Color32.Lerp(basePixels[basePosition], smallPixels[i], smallPixels[i].a / 255f); // Adjust for alpha blend
				// Alpha is the sum of both alphas capped at 255, so arrow pixels over a
				// transparent area are at least as opaque as the arrow.
				newColor.a = (byte)Math.Min(basePixels[basePosition].a + smallPixels[i].a, 255);
				basePixels[basePosition] = newColor;
			}
			texture.SetPixels32(basePixels);
			texture.Apply();

			return texture;
		}

		/// <summary>
		/// Returns a copy in which each opaque pixel of the source moves dUp rows up and loses
		/// darkenAmount on R, G and B. Everything else is transparent, and rows pushed past the top
		/// are dropped. With dUp 7, an opaque pixel at row 0, column 5 goes to row 7, column 5.
		/// </summary>
		public static Texture2D CreateButtonUpTexture(Texture2D baseButtonDownTex, int dUp, int darkenAmount)
		{
			Texture2D texture = UnityEngine.Object.Instantiate(baseButtonDownTex) as Texture2D;
			Color32[] basePixels = baseButtonDownTex.GetPixels32();
			Color32[] modPixels = texture.GetPixels32();

			int height = baseButtonDownTex.height;
			int width = baseButtonDownTex.width;

			for (int i = 0; i < modPixels.Length; ++i)
			{
				modPixels[i] = Color.clear;
			}

			// index follows the same row-major order as i * width + j.
			int index = -1;
			for (int i = 0; i < height; i++) {
				for (int j = 0; j < width; j++) {
					index++;
					if (basePixels[index].a == 0)
						continue;
					if (i + dUp < height) {
						int modIndex = (i + dUp) * width + j;
						modPixels[modIndex] = basePixels[index].AddTo(-darkenAmount, -darkenAmount, -darkenAmount, 0);
						// Get the alpha back, man
						if (modPixels[index].a < 255)
							modPixels[index] = basePixels[index].AddTo(-255, -255, -255, 0);
					}
				}
			}

			texture.SetPixels32(modPixels);
			texture.Apply();
			return texture;
		}
	}

	public static class ControllerIconLookup
	{
		/// <summary>
		/// GetIconsFor stores the chosen texture and its path in Icon and IconPath, column 2 of the
		/// button row in AdditionalIcon, and column 3's first loadable texture in SharedIcon. The
		/// keyboard branch leaves the last two null.
		/// </summary>
		public struct IconInfo
		{
			public IconInfo(Texture2D icon, string iconPath, string additional, Texture2D shared) { Icon = icon; IconPath = iconPath; AdditionalIcon = additional; SharedIcon = shared; }

			public Texture2D Icon { get; set; }
			public string IconPath { get; set; }
			public string AdditionalIcon { get; set; }
			public Texture2D SharedIcon { get; set; }
		}

		private const string controllerDataResource_c = "Player/RewiredControllerData";
		private const string buttonDataResource_c = "Player/RewiredButtonData";

		/// <summary>
		/// Keyed by column 2, the controller GUID string; column 3 is a folder under
		/// Shared/UI/Input/. A "Default" row is required for unknown GUIDs.
		/// </summary>
		private static Dictionary<string, string[]> controllersByGuid;
		/// <summary>
		/// Keyed by column 0; columns 1 and 3 hold ';'-separated paths relative to the controller
		/// folder.
		/// </summary>
		private static Dictionary<string, string[]> buttonsByElementIdentifierName;

		static ControllerIconLookup()
		{
			controllersByGuid = new Dictionary<string, string[]>();
			buttonsByElementIdentifierName = new Dictionary<string, string[]>();
			Initialize();
		}

		public static void Initialize()
		{
			// Load in the CSV info, etc.
			TextAsset controllerTData = shared.ResourceLoader.Get<TextAsset>(controllerDataResource_c, false);
			TextAsset buttonTData = shared.ResourceLoader.Get<TextAsset>(buttonDataResource_c, false);
			shared.CSVLoader loader = new shared.CSVLoader();
			List<shared.CSVLoader.Entry> controllerData = loader.Load(controllerTData);
			List<shared.CSVLoader.Entry> buttonData = loader.Load(buttonTData);

			// Row 0 of each table is skipped. Dictionary.Add throws on a repeated key, so every
			// key must be unique, and Initialize cannot run again over the filled dictionaries.
			for (int i = 1; i < controllerData.Count; ++i){
				controllersByGuid.Add(controllerData[i].contents[2], controllerData[i].contents);
			}
			for (int i = 1; i < buttonData.Count; ++i){
				buttonsByElementIdentifierName.Add(buttonData[i].contents[0], buttonData[i].contents);
			}
		}

		/// <summary>
		/// Gamepad rows are tried in this order: the element identifier name, then "(Default)" plus
		/// the action name, then "(Default)Unknown". If no path in the chosen row loads, the
		/// action-name row is retried, and finally Default_Unknown is used with an error logged.
		/// For example, an unlisted element whose action name is "Jump" uses the "(Default)Jump"
		/// row.
		/// </summary>
		public static IconInfo GetIconsFor(bool isKeyboard, string controllerGuid, Rewired.ActionElementMap inputElementMap)
		{
			// elementIdentifierName is what we need... Remarkable.
			if (isKeyboard){
				IconInfo iconInfo = new IconInfo(null, null, null, null);
				Texture2D keyTex;
				string keyCodeStr = input.KeyboardKeyname.GetIconName(inputElementMap.keyCode.ToString());
				if (ResourceLoader.TryGet<Texture2D>("Shared/UI/Input/KeyboardMouse/Dark/Keyboard_Black_" + keyCodeStr, true, out keyTex)){
					iconInfo.Icon = keyTex;
					iconInfo.IconPath = "Shared/UI/Input/KeyboardMouse/Dark/Keyboard_Black_" + keyCodeStr;
				}else{
					iconInfo.Icon = shared.ResourceLoader.Get<Texture2D>("Shared/UI/Input/KeyboardMouse/Dark/Keyboard_Black_Default");
					iconInfo.IconPath = "Shared/UI/Input/KeyboardMouse/Dark/Keyboard_Black_Default";
				}
				return iconInfo;
			}

			// An unknown GUID uses the "Default" row's folder; if that row is missing, the lookup
			// throws KeyNotFoundException.
			string basePath = "Shared/UI/Input/" + (controllersByGuid.ContainsKey(controllerGuid) ? controllersByGuid[controllerGuid][3] : controllersByGuid["Default"][3]);
			string defaultButtonName = "(Default)" + inputElementMap.actionDescriptiveName;

			string[] buttonData = buttonsByElementIdentifierName.ContainsKey(inputElementMap.elementIdentifierName) ? buttonsByElementIdentifierName[inputElementMap.elementIdentifierName] : buttonsByElementIdentifierName.ContainsKey(defaultButtonName) ? buttonsByElementIdentifierName[defaultButtonName] : buttonsByElementIdentifierName["(Default)Unknown"];
			string pathUsed = null;
			Texture2D tex = GetIconMatching(buttonData, basePath, out pathUsed);
			if (tex == null){
				buttonData = buttonsByElementIdentifierName.ContainsKey(defaultButtonName) ? buttonsByElementIdentifierName[defaultButtonName] : buttonsByElementIdentifierName["(Default)Unknown"];
				tex = GetIconMatching(buttonData, basePath, out pathUsed);
			}
			if (tex == null){
				core.Logger.Error(string.Format("Failed to find an icon for guid {0} and button {1} despite those entries existing in the controller data CSVs.", controllerGuid, inputElementMap.elementIdentifierName));
				pathUsed = "Shared/UI/Input/Default/Default_Unknown";
				tex = ResourceLoader.Get<Texture2D>(pathUsed);
			}

			Texture2D additionalTex = null;

			// The candidates come from the last row used, which is the fallback row when the first
			// row had no loadable icon.
			string[] possibleAdditionalPaths = buttonData[3].Split(';');
			for (int i = 0; i < possibleAdditionalPaths.Length; ++i){
				if (ResourceLoader.TryGet<Texture2D>(basePath + possibleAdditionalPaths[i], true, out additionalTex)){
					break;
				}
			}

			return new IconInfo(tex, pathUsed, buttonData[2], additionalTex);
		}

		/// <summary>
		/// Returns the first column-1 candidate that loads and sets iconPath to it; if none loads,
		/// iconPath stays at the last path tried.
		/// </summary>
		private static Texture2D GetIconMatching(string[] iconInfo, string basePath, out string iconPath)
		{
			// Try every possible path, separated by the ';' character
			Texture2D tex = null;
			iconPath = null;
			string[] possiblePaths = iconInfo[1].Split(';');
			for (int i = 0; i < possiblePaths.Length; ++i){
				iconPath = basePath + possiblePaths[i];
				if (ResourceLoader.TryGet<Texture2D>(iconPath, true, out tex)){
					break;
				}
			}
			return tex;
		}
	}
}
