// Not an FMOD type: lets the program that plays the engine's part say how long an event lasts, since no banks are loaded.
using System.Collections.Generic;

namespace FMOD.Studio
{
    public static class HostEvents
    {
        private static readonly Dictionary<string, int> lengths = new Dictionary<string, int>();

        /// <summary>
        /// The event at this path lasts this many milliseconds and stops by itself at its end.
        /// An event whose length was never set has length 0 and plays until it is stopped.
        /// </summary>
        public static void SetLength(string path, int milliseconds)
        {
            lengths[path] = milliseconds;
        }

        /// <summary>Forgets every length set.</summary>
        public static void Reset()
        {
            lengths.Clear();
        }

        internal static int LengthOf(string path)
        {
            int length;
            return lengths.TryGetValue(path, out length) ? length : 0;
        }
    }
}
