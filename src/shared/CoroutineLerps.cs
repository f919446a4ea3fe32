using System;
using UnityEngine;

namespace shared
{
    /// <summary>
    /// Interpolations for the Coroutines lerps. Each takes the start, the end and the progress of
    /// time (0 to 1) and gives the value at that point; they differ in how progress is eased.
    /// The generic ones work on float, double, int, Vector2/3/4, Quaternion, Color, Color32 and
    /// Rect.
    /// </summary>
    public static class CoroutineLerps
    {
        public delegate T LerpFunction<T>(T from, T to, float progress);

        /// <summary>
        /// 1 - (1 - p)^k with (1/2)^k = 1/10: nine tenths of the change is done at half the time.
        /// </summary>
        private static readonly float nineTenthsExponent = (float)(Math.Log(0.1) / Math.Log(0.5));

        public static T Linear<T>(T from, T to, float progress)
        {
            return Interpolate(from, to, progress);
        }

        /// <summary>
        /// Starts and ends slowly (3p² - 2p³).
        /// </summary>
        public static T SmoothStep<T>(T from, T to, float progress)
        {
            return Interpolate(from, to, progress * progress * (3f - 2f * progress));
        }

        /// <summary>
        /// Starts slowly and speeds up (p²).
        /// </summary>
        public static T Quadratic<T>(T from, T to, float progress)
        {
            return Interpolate(from, to, progress * progress);
        }

        /// <summary>
        /// Starts quickly and slows down (1 - (1 - p)²).
        /// </summary>
        public static T QuadraticReverse<T>(T from, T to, float progress)
        {
            return Interpolate(from, to, EaseOut(progress));
        }

        public static T NineTenths<T>(T from, T to, float progress)
        {
            return Interpolate(from, to, 1f - Mathf.Pow(1f - progress, nineTenthsExponent));
        }

        /// <summary>
        /// A curved path in x and y: x eases out while y eases in, so the point swoops toward the
        /// end; z moves linearly.
        /// </summary>
        public static Vector3 SwoopIn2D(Vector3 from, Vector3 to, float progress)
        {
            return new Vector3(
                Mathf.LerpUnclamped(from.x, to.x, EaseOut(progress)),
                Mathf.LerpUnclamped(from.y, to.y, progress * progress),
                Mathf.LerpUnclamped(from.z, to.z, progress));
        }

        private static float EaseOut(float progress)
        {
            return 1f - (1f - progress) * (1f - progress);
        }

        /// <summary>
        /// The value a fraction t of the way from one value to the other; ints round.
        /// </summary>
        private static T Interpolate<T>(T from, T to, float t)
        {
            object a = from;
            object b = to;
            object result;
            if (a is float)
            {
                result = Mathf.LerpUnclamped((float)a, (float)b, t);
            }
            else if (a is double)
            {
                result = (double)a + ((double)b - (double)a) * t;
            }
            else if (a is int)
            {
                result = Mathf.RoundToInt(Mathf.LerpUnclamped((int)a, (int)b, t));
            }
            else if (a is Vector2)
            {
                result = Vector2.LerpUnclamped((Vector2)a, (Vector2)b, t);
            }
            else if (a is Vector3)
            {
                result = Vector3.LerpUnclamped((Vector3)a, (Vector3)b, t);
            }
            else if (a is Vector4)
            {
                Vector4 va = (Vector4)a;
                result = va + ((Vector4)b - va) * t;
            }
            else if (a is Quaternion)
            {
                result = Quaternion.SlerpUnclamped((Quaternion)a, (Quaternion)b, t);
            }
            else if (a is Color)
            {
                Color ca = (Color)a;
                result = ca + ((Color)b - ca) * t;
            }
            else if (a is Color32)
            {
                Color ca = (Color32)a;
                result = (Color32)(ca + ((Color)(Color32)b - ca) * t);
            }
            else if (a is Rect)
            {
                Rect ra = (Rect)a;
                Rect rb = (Rect)b;
                result = new Rect(Mathf.LerpUnclamped(ra.x, rb.x, t), Mathf.LerpUnclamped(ra.y, rb.y, t),
                                  Mathf.LerpUnclamped(ra.width, rb.width, t), Mathf.LerpUnclamped(ra.height, rb.height, t));
            }
            else
            {
                throw new NotSupportedException("CoroutineLerps cannot interpolate " + typeof(T).Name + ".");
            }
            return (T)result;
        }
    }
}
