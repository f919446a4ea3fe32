using System;

namespace core.command
{
    /// <summary>
    /// Passes its input on; the count of values it takes is fixed (2 for vertical then horizontal).
    /// </summary>
    public class ExecuteWithArgsCommand<T> : ICommand<T>
    {
        public delegate void ThingToExecute(params T[] args);

        private int numArgs;
        private ThingToExecute thingToExecute;

        public ExecuteWithArgsCommand(int numArgs, ThingToExecute thingToExecute)
        {
            this.numArgs = numArgs;
            this.thingToExecute = thingToExecute;
        }

        public virtual void Execute(params T[] args)
        {
            if (args.Length != numArgs)
            {
                throw new ArgumentException(string.Format("Expected {0} arguments, got {1}.", numArgs, args.Length));
            }
            thingToExecute(args);
        }
    }
}
