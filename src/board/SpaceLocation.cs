/*
 * A space tied to a named location. Start loads the location data, colors the space's materials
 * from it and can mirror the mini-icon panel. While a player stands here, it shows icons of that
 * player's monsters that could still score here. Pressing A ends the turn when no moves remain, or
 * otherwise issues a drop-off command. The icons are removed on drop-off or exit and redrawn if
 * the drop-off is undone.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using core;
using System.Collections.Generic;
using shared;
using static core.Callbacks;
using ui;
using board.monster;
using player;

namespace board {
public class SpaceLocation : SpaceBase {
	[SerializeField]
	protected string locationName;
	public string LocationName {
		get { return locationName; }
		set { locationName = value; }
	}
	[SerializeField, Tooltip("Can leave unassigned to not display the stats.")]
	protected LocationDisplay locationDisplay;
	[SerializeField, Tooltip("The materials on this will be recolored based on the location stamp colors. Assumed to have two materials - one for the space colors and one for the stamp.")]
	protected Renderer visualRenderer;
	public LocationData locationData { get; protected set; }

	[SerializeField]
	LayoutGroup monsterMinisContainerObject;
	List<MonsterMiniIcon> monsterMinis = new List<MonsterMiniIcon>();
	/// <summary>
	/// Tutorial input prompts, one slot per player index, so indices 0 to 3.
	/// </summary>
	GameObject[] InputHelperDisplayObjects = new GameObject[4];

	public Color SpaceColor {
		get {
			return this.locationData != null ? this.locationData.GetStampColor() : (Color32)Color.magenta;
		}
	}
	public bool ShouldFlipMiniDisplay { private get; set; }

	public void Start() {
		this.locationData = LocationData.GetLocation(this.locationName);
		if (this.locationDisplay != null) {
			this.locationDisplay.Initialize(this.locationData);
		}
		// Renderer.materials hands back a copy of the array, so the edited array is assigned back
		// below to take effect.
		Material[] visualMaterials = this.visualRenderer.materials;
		visualMaterials[0] = visualMaterials[0].GetRecoloredSections(this.SpaceColor, Color.white, new Color32(196, 172, 64, 255));
		visualMaterials[1].mainTexture = LocationData.GetLocationStamp(this.locationName);
		this.visualRenderer.materials = visualMaterials;

		if (ShouldFlipMiniDisplay) {
			RectTransform flipper = monsterMinisContainerObject.transform.parent.GetComponent<RectTransform>();
			// Mirrors the panel horizontally by negating the x of its anchored position and of its
			// scale.
			flipper.anchoredPosition = flipper.anchoredPosition.MultiplyBy(-1, 1);
			flipper.localScale = flipper.localScale.MultiplyBy(-1, 1, 1);
		}
	}

	/// <summary>
	/// Checks run in order, so a player with no moves left ends the turn here even if monsters
	/// could still score.
	/// </summary>
	protected override SpaceCommandBase GetACommand(BoardPlayer boardPlayer) {
		// Walkways and the start of the game don't do anything.
		if (this.locationData.ProvidedTypes.Count == 0) { return null; }
		// No moves left? Then you should probably be ending your turn instead.
		else if (boardPlayer.MovesLeft <= 0) { return new SpaceEndTurnACommand(boardPlayer, this.board, this); }
		// nothing to do here since there's nobody here
		else if (boardPlayer.PlayerData.Monsters.Count == 0) { return null; }
		else if (boardPlayer.PlayerData.Monsters.Count > 0) {
			// The minis are cleared before the drop-off runs, and the undo callback redraws them
			// from the restored monster data.
			RemovePlayerMinis(boardPlayer.PlayerProfile.PlayerIndex);
			return new LocationSpaceCommand_DropOff(boardPlayer, this.locationData, () => { AddPlayerMinis(boardPlayer); });
		}

		return null;
	}

	public override void Enter(BoardPlayer boardPlayer) {
		base.Enter(boardPlayer);
		AddPlayerMinis(boardPlayer);
	}

	public override void Exit(BoardPlayer boardPlayer) {
		base.Exit(boardPlayer);
		RemovePlayerMinis(boardPlayer.PlayerProfile.PlayerIndex);
	}

	void AddPlayerMinis(BoardPlayer boardPlayer) {
		List<MonsterInstanceData> targetedMonsters = new List<MonsterInstanceData>();
		for (int i = 0; i < boardPlayer.PlayerData.Monsters.Count; i++) {
			MonsterInstanceData inst = boardPlayer.PlayerData.Monsters[i];
			List<string> typesForInst = new List<string>();
			bool isWild = false;
			// if it's already been visited, it can't visit again on this turn.
			if (inst.VisitedLocations.Contains(locationName)) { continue; }
			// figure out types needed later
			for (int j = 0; j < inst.SharedData.TypesToScore.Count; j++) {
				// if that one's not needed, look for other non-complete ones
				if (inst.GoalsMet[j]) { continue; }
				// if it's wild, then it shows up regardless
				if (inst.SharedData.TypesToScore[j].Equals(monster.Types.Wild.ToString())) {
					// Example: TypesToScore [A, Wild] with GoalsMet [true, false] skips A as met
					// and reaches Wild, so the monster is shown whatever this location provides.
					targetedMonsters.Add(inst);
					isWild = true;
					break;
				}
				// otherwise keep track of types for later
				else {
					typesForInst.Add(inst.SharedData.TypesToScore[j]);
				}
			}
			if (isWild) { continue; }

			for (int j = 0; j < this.locationData.ProvidedTypes.Count; j++) {
				// if the monster works there, target it
				string thisType = this.locationData.ProvidedTypes[j].ToString();
				// Example: unmet types [A, B] at a location providing [B] show the monster. Both
				// paths stop at the first match, so each monster gets at most one mini per call.
				if (typesForInst.Contains(thisType)) {
					targetedMonsters.Add(inst);
					break;
				}
			}
		}
		// create the minis!
		for (int i = 0; i < targetedMonsters.Count; i++) {
			MonsterMiniIcon mmi = new MonsterMiniIcon(boardPlayer.PlayerProfile.PlayerIndex, targetedMonsters[i]);
			mmi.displayObject = ResourceLoader.Instantiate("Board/Location/MonsterMiniIcon", true, monsterMinisContainerObject.transform);
			mmi.displayObject.GetComponent<Image>().color = boardPlayer.PlayerProfile.GetPrimaryColorLighter();
			mmi.displayObject.GetComponentInChildren<RawImage>().texture = ResourceLoader.Get<Texture2D>(mmi.monsterInstance.SharedData.IconResourcesPath + "Mini");
			monsterMinis.Add(mmi);
		}
		// and if it's the first time interacting with locations, show the prompt!
		if (targetedMonsters.Count > 0 && Game.Instance.Save.saveData.Flags.ContainsKey("IsInTutorial") && Game.Instance.Save.saveData.Flags["IsInTutorial"] > 0) {
			// Shown only when at least one mini was made and the save's IsInTutorial flag is
			// present and above zero.
			ShowInputPrompt(boardPlayer);
		}
	}

	void RemovePlayerMinis(int playerIndex) {
		// Walks backwards so RemoveAt does not shift entries that are still to be checked.
		for (int i = monsterMinis.Count - 1; i >= 0; i--) {
			if (monsterMinis[i].playerIndex == playerIndex) {
				UnityEngine.Object.Destroy(monsterMinis[i].displayObject);
				monsterMinis.RemoveAt(i);
			}
		}
		if (InputHelperDisplayObjects[playerIndex] != null) {
			UnityEngine.Object.Destroy(InputHelperDisplayObjects[playerIndex]);
		}
	}

	void ShowInputPrompt(BoardPlayer boardPlayer) {
		// Prompts are made only for human players, and each is parented to the player object so it
		// moves with them.
		if (boardPlayer.PlayerProfile.inputSourceType == player.PlayerProfile.PlayerType.Human) {
			GameObject inputPromptObj = ResourceLoader.Instantiate("Board/LocationInputHelper", true, boardPlayer.PlayerObject.transform);
			InputHelperDisplayObjects[boardPlayer.PlayerProfile.PlayerIndex] = inputPromptObj;
			inputPromptObj.transform.localPosition = new UnityEngine.Vector3(0, 2f, -2f);
			inputPromptObj.GetComponentInChildren<InputOutput>().Display("INPUTCONFIG_P" + boardPlayer.PlayerProfile.PlayerDisplayIndex + "_ABUTTON");
		}
	}

	private class MonsterMiniIcon {
		public int playerIndex;
		public MonsterInstanceData monsterInstance;
		public GameObject displayObject;

		public MonsterMiniIcon(int pi, MonsterInstanceData mi) {
			this.playerIndex = pi;
			this.monsterInstance = mi;
		}
	}
}
}
