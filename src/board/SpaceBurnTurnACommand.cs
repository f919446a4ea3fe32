/*
 * Board command that only spends one of the player's moves and refunds it on undo; no other
 * command cancels it.
 */
using UnityEngine;
using core;
using static core.Callbacks;
using player;

namespace board {
public class SpaceBurnTurnACommand : SpaceCommandBase {
	public SpaceBurnTurnACommand(BoardPlayer boardPlayer) : base(boardPlayer) {}

	public override bool Execute() {
		this.boardPlayer.MovesLeft.Value--;
		return true;
	}

	public override void Undo() {
		this.boardPlayer.MovesLeft.Value++;
	}

	public override bool DoesOtherCommandUndoMe(SpaceCommandBase otherCommand) { return false; }
}
}
