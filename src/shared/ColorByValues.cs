using System.Collections.Generic;
using UnityEngine;

namespace shared
{
    /// <summary>
    /// Maps a value to a colour from keyed entries: between two keys the colour is blended, below
    /// the lowest key it is the lowest key's colour and above the highest the highest's.
    /// </summary>
    public class ColorByValues
    {
        private readonly List<ColorMaterialByValues.MapEntry> entries;

        public ColorByValues(IEnumerable<ColorMaterialByValues.MapEntry> entries)
        {
            this.entries = entries == null ? new List<ColorMaterialByValues.MapEntry>() : new List<ColorMaterialByValues.MapEntry>(entries);
            this.entries.Sort((a, b) => a.value.CompareTo(b.value));
        }

        /// <summary>
        /// With no entries the colour is white.
        /// </summary>
        public Color Get(double value)
        {
            if (entries.Count == 0)
            {
                return Color.white;
            }
            if (value <= entries[0].value)
            {
                return entries[0].color;
            }
            for (int i = 1; i < entries.Count; i++)
            {
                if (value <= entries[i].value)
                {
                    ColorMaterialByValues.MapEntry low = entries[i - 1];
                    ColorMaterialByValues.MapEntry high = entries[i];
                    float t = high.value > low.value ? (float)((value - low.value) / (high.value - low.value)) : 1f;
                    return Color.Lerp(low.color, high.color, t);
                }
            }
            return entries[entries.Count - 1].color;
        }
    }
}
