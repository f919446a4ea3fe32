// Stand-in for Unity's UnityEngine.MonoBehaviour: scripts with messages, coroutines and Invoke.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return CoroutineScheduler.Start(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            CoroutineScheduler.Stop(this, routine);
        }

        public void StopAllCoroutines()
        {
            CoroutineScheduler.StopAll(this);
        }

        public void Invoke(string methodName, float time)
        {
            Invoker.Add(this, methodName, time, -1f);
        }
    }
}
