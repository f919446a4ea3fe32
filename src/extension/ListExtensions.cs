namespace System.Collections.Generic
{
    /// <summary>
    /// Shuffles and tallies on lists. Shuffles draw from core.Random, so a seeded game repeats
    /// them.
    /// </summary>
    public static class ListExtensions
    {
        /// <summary>
        /// Shuffles the whole list in place (Fisher-Yates).
        /// </summary>
        public static void Shuffle<T>(this IList<T> list)
        {
            list.Shuffle(0, list.Count - 1);
        }

        /// <summary>
        /// Shuffles only the entries from first to last, both included, in place; the rest stay
        /// where they are.
        /// </summary>
        public static void Shuffle<T>(this IList<T> list, int first, int last)
        {
            for (int i = last; i > first; i--)
            {
                int j = core.Random.Range(first, i + 1);
                T swap = list[i];
                list[i] = list[j];
                list[j] = swap;
            }
        }

        /// <summary>
        /// A queue of the entries in a random order; the source is left as it was.
        /// </summary>
        public static Queue<T> ShuffleToQueue<T>(this IEnumerable<T> source)
        {
            List<T> copy = new List<T>(source);
            copy.Shuffle();
            return new Queue<T>(copy);
        }

        /// <summary>
        /// Removes later repeats in place, keeping the first of each value and the order.
        /// </summary>
        public static void RemoveDuplicates<T>(this List<T> list)
        {
            HashSet<T> seen = new HashSet<T>();
            list.RemoveAll(entry => !seen.Add(entry));
        }

        /// <summary>
        /// How often each value occurs in the whole list.
        /// </summary>
        public static Dictionary<T, int> GetCounts<T>(this IList<T> list)
        {
            return list.GetCounts(0, list.Count);
        }

        /// <summary>
        /// How often each value occurs from index start up to, not including, end.
        /// </summary>
        public static Dictionary<T, int> GetCounts<T>(this IList<T> list, int start, int end)
        {
            Dictionary<T, int> counts = new Dictionary<T, int>();
            for (int i = start; i < end; i++)
            {
                int count;
                counts.TryGetValue(list[i], out count);
                counts[list[i]] = count + 1;
            }
            return counts;
        }
    }
}
