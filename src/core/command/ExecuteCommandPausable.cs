namespace core.command
{
    /// <summary>
    /// Does nothing while the game is paused.
    /// </summary>
    public class ExecuteCommandPausable : ExecuteCommand
    {
        public ExecuteCommandPausable(params DoOnInput[] doOnInput) : base(doOnInput)
        {
        }

        public override void Execute()
        {
            if (!time.Time.IsPaused())
            {
                base.Execute();
            }
        }
    }
}
