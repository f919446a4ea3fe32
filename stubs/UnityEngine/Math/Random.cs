// Stand-in for Unity's UnityEngine.Random: a seedable xorshift128 generator.
using System;

namespace UnityEngine
{
    public static class Random
    {
        /// <summary>The generator's whole state; save and restore it to replay a sequence.</summary>
        [Serializable]
        public struct State
        {
            internal uint s0;
            internal uint s1;
            internal uint s2;
            internal uint s3;
        }

        private static State current = Seeded(Environment.TickCount);

        private static State Seeded(int seed)
        {
            State s = new State();
            s.s0 = (uint)seed;
            s.s1 = s.s0 * 1812433253u + 1u;
            s.s2 = s.s1 * 1812433253u + 1u;
            s.s3 = s.s2 * 1812433253u + 1u;
            return s;
        }

        private static uint Next()
        {
            uint t = current.s0 ^ (current.s0 << 11);
            current.s0 = current.s1;
            current.s1 = current.s2;
            current.s2 = current.s3;
            current.s3 = current.s3 ^ (current.s3 >> 19) ^ t ^ (t >> 8);
            return current.s3;
        }

        /// <summary>An int in [min, max); min when they are equal; in (max, min] when max is below min.</summary>
        public static int Range(int min, int max)
        {
            if (min < max)
            {
                return (int)(min + Next() % (long)((long)max - min));
            }
            if (min > max)
            {
                return (int)(min - Next() % (long)((long)min - max));
            }
            return min;
        }
    }
}
