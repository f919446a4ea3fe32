// Stand-in for Unity's UnityEngine.WaitForSeconds: resumes a coroutine after scaled time has passed.
namespace UnityEngine
{
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }
}
