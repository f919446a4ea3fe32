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

        public void StopCoroutine(IEnumerator routine)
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

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Invoker.Add(this, methodName, time, repeatRate);
        }

        public void CancelInvoke()
        {
            Invoker.Cancel(this, null);
        }

        public void CancelInvoke(string methodName)
        {
            Invoker.Cancel(this, methodName);
        }

        public bool IsInvoking()
        {
            return Invoker.IsInvoking(this, null);
        }

        public bool IsInvoking(string methodName)
        {
            return Invoker.IsInvoking(this, methodName);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }
}
