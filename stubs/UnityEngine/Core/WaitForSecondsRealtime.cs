// Stand-in for Unity's UnityEngine.WaitForSecondsRealtime: waits in unscaled time.
namespace UnityEngine
{
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        double until = -1;

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        public float waitTime { get; set; }

        public override bool keepWaiting
        {
            get
            {
                if (until < 0)
                {
                    until = Time.unscaledTimeExact + waitTime;
                }
                bool wait = Time.unscaledTimeExact < until;
                if (!wait)
                {
                    until = -1;
                }
                return wait;
            }
        }

        public override void Reset()
        {
            until = -1;
        }
    }
}
