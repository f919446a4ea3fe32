// Stand-in for Unity's UnityEngine.Coroutine: a running routine; yielding it waits for it to finish.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait
        {
            None,
            NextFrame,
            Seconds,
            EndOfFrame,
            FixedUpdate,
            Child
        }

        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal Wait wait;
        internal double resumeAt;
        internal int yieldFrame;
        internal Coroutine child;
        internal Coroutine implicitParent;
        internal List<Coroutine> waiters;

        internal Coroutine()
        {
        }
    }
}
