using System.Collections;
using core;
using UnityEngine;

namespace shared
{
    /// <summary>
    /// Coroutines lerps in extension form, e.g. transform.LerpPosition(...). (Coroutines keeps
    /// them as plain static methods so that "using static shared.Coroutines" can call them.)
    /// </summary>
    public static class CoroutineExtensions
    {
        /// <summary>
        /// Coroutines.LerpPosition on this transform.
        /// </summary>
        public static IEnumerator LerpPosition(this Transform transform, Vector3 targetPosition, bool isTimeScaled = true,
            float duration = 1f, bool isLocal = false, CoroutineLerps.LerpFunction<Vector3> lerpFunction = null,
            Callbacks.Void onComplete = null)
        {
            return Coroutines.LerpPosition(transform, targetPosition, isTimeScaled, duration, isLocal, lerpFunction, onComplete);
        }
    }
}
