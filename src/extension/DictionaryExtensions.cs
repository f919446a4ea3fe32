namespace System.Collections.Generic
{
    public static class DictionaryExtensions
    {
        /// <summary>
        /// Every value once, in a random order drawn from core.Random; take as many as are wanted.
        /// </summary>
        public static IEnumerable<TValue> SelectUniqueRandomEntries<TKey, TValue>(this IDictionary<TKey, TValue> dictionary)
        {
            List<TValue> values = new List<TValue>(dictionary.Values);
            values.Shuffle();
            return values;
        }
    }
}
