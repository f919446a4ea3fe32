/*
 * Ends the player's turn on its space. Execute leaves the space, records it as the player's
 * current space and reports the turn end to the board, while Undo always throws.
 */
using core;

namespace board {
public class SpaceEndTurnACommand : SpaceCommandBase {
	private Callbacks.Void onTurnEnd;
	private SpaceBase mySpace;
	
	public SpaceEndTurnACommand(BoardPlayer boardPlayer, Board board, SpaceBase mySpace) : base(boardPlayer) {
		this.onTurnEnd = () => {
			board.ReportEndPlayerTurn(this.boardPlayer.PlayerProfile.PlayerIndex);
		};
		this.mySpace = mySpace;
	}

	public override bool Execute() {
		this.mySpace.Exit(this.boardPlayer);
		// Exit lowered the occupancy, but the player stays here, so it is raised back.
		this.mySpace.NumOccupants++;
		this.boardPlayer.PlayerData.CurrentSpace = this.mySpace.SpaceIndex;
		this.onTurnEnd();
		return true;
	}

	public override void Undo() {
		throw new System.InvalidOperationException("SpaceEndTurnACommand should effectively never be on the Undo stack, since the stack should be cleared at turn end.");
	}

	public override bool DoesOtherCommandUndoMe(SpaceCommandBase otherCommand) { return false; }
}
}
