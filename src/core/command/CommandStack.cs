using System.Collections.Generic;

namespace core.command
{
    /// <summary>
    /// The commands listening to one input. Each is executed, the one added last first, unless
    /// ShouldExecuteOnlyTop: then only the one added last is, so what opens on top (a prompt, a
    /// pause block) takes the input until it removes its command.
    /// </summary>
    public class CommandStack
    {
        private List<ICommand> commands = new List<ICommand>();

        public bool ShouldExecuteOnlyTop { get; set; }

        public void Add(ICommand command)
        {
            commands.Add(command);
        }

        /// <summary>
        /// Removes the latest command equal to the one given, wherever it stands.
        /// </summary>
        public void Remove(ICommand command)
        {
            int index = commands.FindLastIndex(c => c.Equals(command));
            if (index >= 0)
            {
                commands.RemoveAt(index);
            }
        }

        public void Execute()
        {
            if (ShouldExecuteOnlyTop)
            {
                if (commands.Count > 0)
                {
                    commands[commands.Count - 1].Execute();
                }
                return;
            }

            // A copy, so a command may add or remove commands while the input goes round.
            ICommand[] toExecute = commands.ToArray();
            for (int i = toExecute.Length - 1; i >= 0; i--)
            {
                toExecute[i].Execute();
            }
        }
    }
}
