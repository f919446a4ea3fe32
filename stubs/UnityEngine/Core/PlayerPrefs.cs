// Stand-in for Unity's UnityEngine.PlayerPrefs: kept in memory for the run.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static void SetInt(string key, int value)
        {
            values[key] = value;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            object v;
            return values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
        }

        public static void DeleteAll()
        {
            values.Clear();
        }
    }
}
