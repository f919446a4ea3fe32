/*
 * Scores the player's monsters at a location as an undoable board command. Execute snapshots every
 * monster and asks the game's monster scorer to score each one here. If any monster scored, it
 * plays the location animation, refreshes the monster UI and records the visit. Undo restores the
 * snapshots, gives back the move and calls an optional callback.
 */
using System.Collections.Generic;
using core;

namespace board {
public class LocationSpaceCommand_DropOff : SpaceCommandBase {
	private LocationData myLocationData;
	private core.Callbacks.Void onUndo;
	private List<monster.MonsterInstanceData> previousMonsterData = new List<monster.MonsterInstanceData>();
	/// <summary>
	/// True when at least one monster scored during the last Execute; Undo uses it to decide
	/// whether a UI refresh and a visited-location removal are owed.
	/// </summary>
	private bool didAnythingHappenOnExecute;
	
	public LocationSpaceCommand_DropOff(BoardPlayer boardPlayer, LocationData myLocationData, core.Callbacks.Void onUndo = null) : base(boardPlayer) {
		this.myLocationData = myLocationData;
		this.onUndo = onUndo;
	}
	
	public override bool Execute() {
		this.didAnythingHappenOnExecute = false;
		this.previousMonsterData.Clear();
		for (int i = 0; i < this.boardPlayer.PlayerData.Monsters.Count; i++) {
			// The snapshots are cleared at the start of every Execute, so running this command
			// again keeps one snapshot per monster.
			this.previousMonsterData.Add(this.boardPlayer.PlayerData.Monsters[i].Clone());
			if (Game.Instance.MonsterScorer.ScoreForLocation(this.boardPlayer.PlayerData.Monsters[i], this.myLocationData.Name)) {
				this.didAnythingHappenOnExecute = true;
			}
		}
		if (this.didAnythingHappenOnExecute) {
			this.boardPlayer.DisableInput();
			this.boardPlayer.StartLocationStopAnimation();
			this.boardPlayer.PlayerUi.RefreshMonsterUi(onComplete: () => {
				this.boardPlayer.EnableInput();
				this.boardPlayer.StopLocationStopAnimation();
			}, onAmbiguity: this.boardPlayer.ToggleAmbiguityAnimation);
			this.boardPlayer.PlayerData.VisitedLocations.Add(this.myLocationData.Name);
		}
		// A move is spent even when no monster scored.
		this.boardPlayer.MovesLeft.Value--;
		return true;
	}

	public override void Undo() {
		for (int i = 0; i < this.previousMonsterData.Count; i++) {
			// Snapshots are matched by index, so this relies on the monster list having the same
			// order and count as when Execute ran.
			this.boardPlayer.PlayerData.Monsters[i].RevertToClone(this.previousMonsterData[i]);
		}
		this.boardPlayer.MovesLeft.Value++;
		if (this.didAnythingHappenOnExecute) {
			this.boardPlayer.DisableInput();
			this.boardPlayer.PlayerUi.RefreshMonsterUi(onComplete: this.boardPlayer.EnableInput, onAmbiguity: null);
			// Removes the last entry, which assumes the name Execute appended is still at the end
			// of the list.
			this.boardPlayer.PlayerData.VisitedLocations.RemoveAt(this.boardPlayer.PlayerData.VisitedLocations.Count-1);
		}
		if (this.onUndo != null) { this.onUndo(); }
	}

	public override bool DoesOtherCommandUndoMe(SpaceCommandBase otherCommand) { return false; }
}
}
