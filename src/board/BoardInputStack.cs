using System.Collections;
using System.Collections.Generic;

namespace board {

  /// <summary>
  /// This class handles the input stack of the Board.
  /// </summary>
  public class BoardInputStack {

    /// <summary>
    /// This stack holds all the <see cref="SpaceCommandBase" />s that have executed. Popping
    ///   one off should undo its action. Pushing one onto it should mean it has been executed.
    /// </summary>
    private Stack<SpaceCommandBase> commandStack = new Stack<SpaceCommandBase>();


    public BoardInputStack() {
    }


    public void Reset() {
      commandStack.Clear();
    }


    /// <summary>
    /// Will execute the command.
    /// </summary>
    public void Add(SpaceCommandBase command) {
      if (command == null) { return; }

      // Only commands that report success are pushed, so Undo never reverses an action that did
      // not happen.
      if (command.Execute()) {
        commandStack.Push(command);
      }
    }


    /// <summary>
    /// Does nothing on an empty stack.
    /// </summary>
    public void Undo() {
      if (commandStack.Count == 0) { return; }

      // Undo runs before Pop, so the command stays on the stack while its Undo executes.
      SpaceCommandBase commandToUndo = commandStack.Peek();
      commandToUndo.Undo();

      commandStack.Pop();
    }


    /// <summary>
    /// True when the given command would reverse the most recent one, letting a move back onto the
    /// previous space act as an undo.
    /// </summary>
    public bool IsLastCommandUndoneBy(SpaceCommandBase otherCommand) {
      return commandStack.Count > 0 && commandStack.Peek().DoesOtherCommandUndoMe(otherCommand);
    }

  }

}
