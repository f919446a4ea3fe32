/*
 * Moves a player from one space to a neighbor as an undoable command. Execute leaves the current
 * space, spends a move and lerps the player toward the neighbor's slot, entering the neighbor when
 * the lerp ends. Undo makes the reverse trip and refunds the move.
 */
using UnityEngine;
using core;
using static core.Callbacks;
using shared;
using System;
using player;

namespace board {
public class SpaceExitCommand : SpaceCommandBase {
	private SpaceBase mySpace;
	private SpaceBase targetSpace;
	
	private const float moveSpeed_c = 9;
	
	public SpaceExitCommand(BoardPlayer boardPlayer, SpaceBase mySpace, SpaceBase targetSpace) : base(boardPlayer) {
		this.mySpace = mySpace;
		this.targetSpace = targetSpace;
	}
	
	public override bool Execute() {
		// Returns false with no side effects when no moves remain.
		if (this.boardPlayer.MovesLeft.Value <= 0) { return false; }
		this.mySpace.Exit(this.boardPlayer);
		// Taken before the target's occupancy is raised, so an empty target yields its center
		// position.
		Vector3 targetPosition = this.targetSpace.GetPositionFor(this.boardPlayer.PlayerProfile.PlayerIndex);
		// Duration is distance over speed: 4.5 units at 9 units per second takes 0.5 seconds.
		float travelTime = (targetPosition - this.boardPlayer.PlayerObject.transform.position).magnitude / SpaceExitCommand.moveSpeed_c;
		this.targetSpace.StartCoroutine(Coroutines.LerpPosition(this.boardPlayer.PlayerObject.transform, targetPosition, true, travelTime, false, null, () => {
			this.targetSpace.Enter(this.boardPlayer);
		}));
		this.targetSpace.NumOccupants++;
		this.boardPlayer.MovesLeft.Value--;
		this.boardPlayer.SetMoveState(true, false, targetPosition - this.boardPlayer.PlayerObject.transform.position, travelTime);
		return true;
	}

	public override void Undo() {
		this.targetSpace.Exit(this.boardPlayer);
		Vector3 targetPosition = this.mySpace.GetPositionFor(this.boardPlayer.PlayerProfile.PlayerIndex);
		float travelTime = (this.boardPlayer.PlayerObject.transform.position - this.mySpace.transform.position).magnitude / SpaceExitCommand.moveSpeed_c;
		this.targetSpace.StartCoroutine(Coroutines.LerpPosition(this.boardPlayer.PlayerObject.transform, targetPosition, true, travelTime, false, null, () => {
			this.mySpace.Enter(this.boardPlayer);
		}));
		this.mySpace.NumOccupants++;
		this.boardPlayer.MovesLeft.Value++;
		this.boardPlayer.SetMoveState(true, true, this.boardPlayer.PlayerObject.transform.position - targetPosition, travelTime);
	}
	
	public override bool DoesOtherCommandUndoMe(SpaceCommandBase otherCommand) {
		if (!(otherCommand is SpaceExitCommand)) { return false; }
		SpaceExitCommand asDriveCommand = otherCommand as SpaceExitCommand;
		// A move from A to B is cancelled by a later move from B back to A.
		return asDriveCommand.mySpace.Equals(this.targetSpace) && asDriveCommand.targetSpace.Equals(this.mySpace);
	}
}
}
