/*
 * Undoable player action: Execute reports whether it ran, Undo reverses it, and
 * DoesOtherCommandUndoMe detects a cancelling command.
 */
using core;
using static core.Callbacks;
using player;

namespace board {
public abstract class SpaceCommandBase {
	protected BoardPlayer boardPlayer;
	
	public SpaceCommandBase(BoardPlayer boardPlayer) {
		this.boardPlayer = boardPlayer;
	}

	public abstract bool Execute();
	public abstract void Undo();
	public abstract bool DoesOtherCommandUndoMe(SpaceCommandBase otherCommand);
}
}
