using System.Collections;
using core;
using UnityEngine;

namespace shared
{
    /// <summary>
    /// Coroutines to hand to StartCoroutine, or to yield from another coroutine: delays, sequences
    /// and lerps of transforms, UI and arbitrary values.
    /// </summary>
    /// <remarks>
    /// A lerp reads its start value when it starts running, not when it is made, so a lerp placed
    /// later in a sequence starts from wherever the earlier steps left things. It sets the exact
    /// end value on its last step, then calls onComplete. With isTimeScaled (isRelative for
    /// LerpArbitrary) true it runs on game time, which stops while the game is paused; false runs
    /// on real time, for menus and prompts shown during a pause. A null lerp function means
    /// CoroutineLerps.Linear. A lerp stops quietly if its target is destroyed.
    /// </remarks>
    public static class Coroutines
    {
        /// <summary>
        /// Waits the given game-time seconds, then calls the callback, if any. With no callback it is
        /// just a wait to put in a sequence.
        /// </summary>
        public static IEnumerator DoIn(float seconds, Callbacks.Void callback = null)
        {
            return Wait(seconds, true, callback);
        }

        /// <summary>
        /// As DoIn, on real time: the wait goes on through pauses and time-scale changes.
        /// </summary>
        public static IEnumerator DoInRealtime(float seconds, Callbacks.Void callback = null)
        {
            return Wait(seconds, false, callback);
        }

        /// <summary>
        /// Runs the coroutines one after another; null entries are skipped.
        /// </summary>
        public static IEnumerator DoCoroutineSequence(params IEnumerator[] sequence)
        {
            for (int i = 0; i < sequence.Length; i++)
            {
                if (sequence[i] != null)
                {
                    yield return sequence[i];
                }
            }
        }

        public static IEnumerator LerpPosition(Transform transform, Vector3 targetPosition, bool isTimeScaled = true,
            float duration = 1f, bool isLocal = false, CoroutineLerps.LerpFunction<Vector3> lerpFunction = null,
            Callbacks.Void onComplete = null)
        {
            if (transform == null)
            {
                yield break;
            }
            Vector3 start = isLocal ? transform.localPosition : transform.position;
            CoroutineLerps.LerpFunction<Vector3> lerp = lerpFunction ?? CoroutineLerps.Linear;
            yield return Run(transform, duration, isTimeScaled, progress =>
            {
                Vector3 position = lerp(start, targetPosition, progress);
                if (isLocal)
                {
                    transform.localPosition = position;
                }
                else
                {
                    transform.position = position;
                }
            }, onComplete);
        }

        public static IEnumerator LerpRotation(Transform transform, Quaternion targetRotation, bool isTimeScaled = true,
            float duration = 1f, bool isLocal = false, CoroutineLerps.LerpFunction<Quaternion> lerpFunction = null,
            Callbacks.Void onComplete = null)
        {
            if (transform == null)
            {
                yield break;
            }
            Quaternion start = isLocal ? transform.localRotation : transform.rotation;
            CoroutineLerps.LerpFunction<Quaternion> lerp = lerpFunction ?? CoroutineLerps.Linear;
            yield return Run(transform, duration, isTimeScaled, progress =>
            {
                Quaternion rotation = lerp(start, targetRotation, progress);
                if (isLocal)
                {
                    transform.localRotation = rotation;
                }
                else
                {
                    transform.rotation = rotation;
                }
            }, onComplete);
        }

        /// <summary>
        /// Lerps the local scale, on game time.
        /// </summary>
        public static IEnumerator LerpScale(Transform transform, Vector3 targetScale, float duration = 1f,
            CoroutineLerps.LerpFunction<Vector3> lerpFunction = null, Callbacks.Void onComplete = null)
        {
            if (transform == null)
            {
                yield break;
            }
            Vector3 start = transform.localScale;
            CoroutineLerps.LerpFunction<Vector3> lerp = lerpFunction ?? CoroutineLerps.Linear;
            yield return Run(transform, duration, true, progress => transform.localScale = lerp(start, targetScale, progress), onComplete);
        }

        /// <summary>
        /// Moves the world position and rotation to those the target has when this starts, on game
        /// time.
        /// </summary>
        public static IEnumerator LerpPosRot(Transform transform, Transform target, float duration,
            CoroutineLerps.LerpFunction<Vector3> positionLerpFunction = null,
            CoroutineLerps.LerpFunction<Quaternion> rotationLerpFunction = null, Callbacks.Void onComplete = null)
        {
            if (transform == null || target == null)
            {
                yield break;
            }
            Vector3 startPosition = transform.position;
            Quaternion startRotation = transform.rotation;
            Vector3 targetPosition = target.position;
            Quaternion targetRotation = target.rotation;
            CoroutineLerps.LerpFunction<Vector3> positionLerp = positionLerpFunction ?? CoroutineLerps.Linear;
            CoroutineLerps.LerpFunction<Quaternion> rotationLerp = rotationLerpFunction ?? CoroutineLerps.Linear;
            yield return Run(transform, duration, true, progress =>
            {
                transform.position = positionLerp(startPosition, targetPosition, progress);
                transform.rotation = rotationLerp(startRotation, targetRotation, progress);
            }, onComplete);
        }

        /// <summary>
        /// Lerps the anchored position. With isRelative the target is an offset from where the
        /// rectangle is when this starts; otherwise it is the anchored position to reach.
        /// </summary>
        public static IEnumerator LerpUIPosition(RectTransform rectTransform, Vector2 target, bool isRelative = false,
            bool isTimeScaled = true, float duration = 1f, CoroutineLerps.LerpFunction<Vector3> lerpFunction = null,
            Callbacks.Void onComplete = null)
        {
            if (rectTransform == null)
            {
                yield break;
            }
            Vector3 start = rectTransform.anchoredPosition;
            Vector3 end = isRelative ? (Vector2)start + target : target;
            CoroutineLerps.LerpFunction<Vector3> lerp = lerpFunction ?? CoroutineLerps.Linear;
            yield return Run(rectTransform, duration, isTimeScaled, progress => rectTransform.anchoredPosition = lerp(start, end, progress), onComplete);
        }

        public static IEnumerator LerpCanvasAlpha(CanvasGroup canvasGroup, float targetAlpha, bool isTimeScaled = true,
            float duration = 1f, Callbacks.Void onComplete = null)
        {
            if (canvasGroup == null)
            {
                yield break;
            }
            float start = canvasGroup.alpha;
            yield return Run(canvasGroup, duration, isTimeScaled, progress => canvasGroup.alpha = Mathf.LerpUnclamped(start, targetAlpha, progress), onComplete);
        }

        /// <summary>
        /// Hands each step's value, from "from" to "to", to the setter. isRelative: true runs on game
        /// time, false on real time.
        /// </summary>
        public static IEnumerator LerpArbitrary<T>(Callbacks.VoidT<T> setter, T from, T to, bool isRelative = true,
            float duration = 1f, CoroutineLerps.LerpFunction<T> lerpFunction = null, Callbacks.Void onComplete = null)
        {
            CoroutineLerps.LerpFunction<T> lerp = lerpFunction ?? CoroutineLerps.Linear;
            return Run(null, duration, isRelative, progress => setter(lerp(from, to, progress)), onComplete);
        }

        #region The same lerps under the parameter names some callers use
        /// <summary>
        /// LerpPosition, with the lerp function named customLerpFunction.
        /// </summary>
        public static IEnumerator LerpPosition(Transform transform, Vector3 targetPosition, bool isTimeScaled, float duration,
            bool isLocal, CoroutineLerps.LerpFunction<Vector3> customLerpFunction)
        {
            return LerpPosition(transform, targetPosition, isTimeScaled, duration, isLocal, customLerpFunction, null);
        }

        /// <summary>
        /// LerpPosition in world space, with the duration named transitionDuration and the lerp
        /// function lerpAlgo.
        /// </summary>
        public static IEnumerator LerpPosition(Transform transform, Vector3 targetPosition, bool isTimeScaled,
            float transitionDuration, CoroutineLerps.LerpFunction<Vector3> lerpAlgo)
        {
            return LerpPosition(transform, targetPosition, isTimeScaled, transitionDuration, false, lerpAlgo, null);
        }

        /// <summary>
        /// LerpPosition in world space on game time over the default second, with the lerp function
        /// named lerpFunc.
        /// </summary>
        public static IEnumerator LerpPosition(Transform transform, Vector3 targetPosition, CoroutineLerps.LerpFunction<Vector3> lerpFunc)
        {
            return LerpPosition(transform, targetPosition, lerpFunction: lerpFunc);
        }

        /// <summary>
        /// LerpRotation under other names: isClockwise is isTimeScaled, turnSpeed the duration,
        /// shouldForceFinish isLocal. (Generic only to stay apart from the signature above.)
        /// </summary>
        public static IEnumerator LerpRotation<TTransform>(TTransform transform, Quaternion targetRotation, bool isClockwise,
            float turnSpeed, bool shouldForceFinish, CoroutineLerps.LerpFunction<Quaternion> lerpFunction,
            Callbacks.Void onComplete) where TTransform : Transform
        {
            return LerpRotation((Transform)transform, targetRotation, isClockwise, turnSpeed, shouldForceFinish, lerpFunction, onComplete);
        }

        /// <summary>
        /// LerpRotation on game time, with the lerp function named lerpFunc and the callback then.
        /// </summary>
        public static IEnumerator LerpRotation(Transform transform, Quaternion targetRotation, bool isLocal, float duration,
            CoroutineLerps.LerpFunction<Quaternion> lerpFunc, Callbacks.Void then)
        {
            return LerpRotation(transform, targetRotation, true, duration, isLocal, lerpFunc, then);
        }

        /// <summary>
        /// LerpRotation in world space, with the duration named transitionDuration and the lerp
        /// function lerpAlgo.
        /// </summary>
        public static IEnumerator LerpRotation(Transform transform, Quaternion targetRotation, bool isTimeScaled,
            float transitionDuration, CoroutineLerps.LerpFunction<Quaternion> lerpAlgo)
        {
            return LerpRotation(transform, targetRotation, isTimeScaled, transitionDuration, false, lerpAlgo, null);
        }

        /// <summary>
        /// LerpRotation in world space on game time over the default second, with the lerp function
        /// named lerpFunc.
        /// </summary>
        public static IEnumerator LerpRotation(Transform transform, Quaternion targetRotation, CoroutineLerps.LerpFunction<Quaternion> lerpFunc)
        {
            return LerpRotation(transform, targetRotation, lerpFunction: lerpFunc);
        }

        /// <summary>
        /// LerpScale with the lerp function named lerpFunc.
        /// </summary>
        public static IEnumerator LerpScale(Transform transform, Vector3 targetScale, float duration, CoroutineLerps.LerpFunction<Vector3> lerpFunc)
        {
            return LerpScale(transform, targetScale, duration, lerpFunc, null);
        }

        /// <summary>
        /// LerpArbitrary with the lerp function named lerpFunc.
        /// </summary>
        public static IEnumerator LerpArbitrary<T>(Callbacks.VoidT<T> setter, T from, T to, bool isRelative, float duration,
            CoroutineLerps.LerpFunction<T> lerpFunc)
        {
            return LerpArbitrary(setter, from, to, isRelative, duration, lerpFunc, null);
        }
        #endregion

        private static IEnumerator Wait(float seconds, bool isTimeScaled, Callbacks.Void callback)
        {
            float elapsed = 0f;
            while (elapsed < seconds)
            {
                yield return null;
                elapsed += DeltaTime(isTimeScaled);
            }
            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// Applies progress 0 now, then once a frame until the duration has passed, then 1 and
        /// onComplete. Stops without onComplete once owner (when given) is destroyed.
        /// </summary>
        private static IEnumerator Run(Object owner, float duration, bool isTimeScaled, Callbacks.VFloat apply, Callbacks.Void onComplete)
        {
            bool hasOwner = owner is object;
            float elapsed = 0f;
            while (elapsed < duration)
            {
                apply(elapsed / duration);
                yield return null;
                if (hasOwner && owner == null)
                {
                    yield break;
                }
                elapsed += DeltaTime(isTimeScaled);
            }
            apply(1f);
            if (onComplete != null)
            {
                onComplete();
            }
        }

        private static float DeltaTime(bool isTimeScaled)
        {
            return isTimeScaled ? time.Time.deltaTime : time.Time.deltaTimeNoPause;
        }
    }
}
