namespace core.command
{
    public class ExecuteCommand : ICommand
    {
        public delegate void DoOnInput();

        private DoOnInput doOnInput;

        public ExecuteCommand(DoOnInput doOnInput)
        {
            this.doOnInput = doOnInput;
        }

        public virtual void Execute()
        {
            doOnInput();
        }

        public bool Equals(ICommand other)
        {
            return ReferenceEquals(this, other);
        }
    }
}
