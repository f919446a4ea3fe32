using core.random;
using UnityEngine;

namespace core
{
    /// <summary>
    /// The game's random numbers, from a source that can be seeded (a board replays its seed) or replaced.
    /// </summary>
    public static class Random
    {
        public static IRandom Instance { get; set; } = new SeededRandom();

        public static void SetSeed(int seed)
        {
            Instance.SetSeed(seed);
        }

        /// <summary>
        /// From min up to but not including max, as UnityEngine.Random; min when the range is empty.
        /// </summary>
        public static int Range(int min, int max)
        {
            if (max <= min)
            {
                return min;
            }
            return (int)(min + (long)(Instance.NextDouble() * ((long)max - min)));
        }

        public static float Range(float min, float max)
        {
            return min + (float)Instance.NextDouble() * (max - min);
        }

        public static double Range(double min, double max)
        {
            return min + Instance.NextDouble() * (max - min);
        }

        public static Vector3 RangeVector(Vector3 min, Vector3 max)
        {
            return new Vector3(Range(min.x, max.x), Range(min.y, max.y), Range(min.z, max.z));
        }

        /// <summary>
        /// True by chance, about once per range seconds: the chance is the time given (by default
        /// this frame's game time) out of range.
        /// </summary>
        public static bool RangeTimed(float range, float elapsed)
        {
            return Range(0f, range) < elapsed;
        }

        public static bool RangeTimed(float range)
        {
            return RangeTimed(range, time.Time.deltaTime);
        }

        /// <summary>
        /// -1 or 1, evenly.
        /// </summary>
        public static int Sign()
        {
            return Bool() ? 1 : -1;
        }

        public static bool Bool()
        {
            return Instance.NextDouble() < 0.5;
        }
    }
}
