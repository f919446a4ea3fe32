using System;

namespace core.command
{
    /// <summary>
    /// Something done on an input. Commands are equal when they would do the same thing.
    /// </summary>
    public interface ICommand : IEquatable<ICommand>
    {
        void Execute();
    }

    public interface ICommand<T>
    {
        void Execute(params T[] args);
    }
}
