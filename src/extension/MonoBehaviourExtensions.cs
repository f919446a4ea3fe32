using System.Collections;

namespace UnityEngine
{
    public static class MonoBehaviourExtensions
    {
        /// <summary>
        /// Runs the coroutines one after another on this behaviour: each starts when the one before
        /// it has finished.
        /// </summary>
        public static Coroutine StartCoroutineSequence(this MonoBehaviour behaviour, params IEnumerator[] sequence)
        {
            return behaviour.StartCoroutine(shared.Coroutines.DoCoroutineSequence(sequence));
        }
    }
}
