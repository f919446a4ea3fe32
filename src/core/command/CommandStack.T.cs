using System.Collections.Generic;

namespace core.command
{
    /// <summary>
    /// As CommandStack, for commands that take input values: each is executed, the one added last first.
    /// </summary>
    public class CommandStack<T>
    {
        private List<ICommand<T>> commands = new List<ICommand<T>>();

        public void Add(ICommand<T> command)
        {
            commands.Add(command);
        }

        public void Remove(ICommand<T> command)
        {
            int index = commands.LastIndexOf(command);
            if (index >= 0)
            {
                commands.RemoveAt(index);
            }
        }

        public void Execute(params T[] args)
        {
            ICommand<T>[] toExecute = commands.ToArray();
            for (int i = toExecute.Length - 1; i >= 0; i--)
            {
                toExecute[i].Execute(args);
            }
        }
    }
}
