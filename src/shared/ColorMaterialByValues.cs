using System;
using UnityEngine;

namespace shared
{
    /// <summary>
    /// Colour keys along a normalized value, as set in the editor; ColorByValues reads them.
    /// </summary>
    public static class ColorMaterialByValues
    {
        /// <summary>
        /// A colour and the normalized value (0 to 1) at which it is reached.
        /// </summary>
        [Serializable]
        public struct MapEntry
        {
            public float value;
            public Color color;

            public MapEntry(float value, Color color)
            {
                this.value = value;
                this.color = color;
            }
        }
    }
}
