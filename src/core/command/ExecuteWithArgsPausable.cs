/*
 * The pause check comes before the base class checks the argument count. So input while paused is
 * dropped, not queued, and a wrong count then does not throw.
 */
namespace core.command
{
    /// <summary>
    /// Does nothing while the game is paused.
    /// </summary>
    public class ExecuteWithArgsPausable<T> : ExecuteWithArgsCommand<T>
    {
        public ExecuteWithArgsPausable(int numArgs, ThingToExecute thingToExecute) : base(numArgs, thingToExecute)
        {
        }

        public override void Execute(params T[] args)
        {
            if (!time.Time.IsPaused())
            {
                base.Execute(args);
            }
        }
    }
}
