/*
 * Runs each given callback in order when executed. Equality is by reference, so a stack's Remove
 * takes back only this exact instance.
 */
namespace core.command
{
    public class ExecuteCommand : ICommand
    {
        public delegate void DoOnInput();

        private DoOnInput[] doOnInput;

        public ExecuteCommand(params DoOnInput[] doOnInput)
        {
            this.doOnInput = doOnInput;
        }

        public virtual void Execute()
        {
            foreach (DoOnInput input in doOnInput)
            {
                input();
            }
        }

        public bool Equals(ICommand other)
        {
            return ReferenceEquals(this, other);
        }
    }
}
