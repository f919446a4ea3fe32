namespace UnityEngine
{
    /// <summary>
    /// Channel arithmetic and comparison on colours. (Named apart from shared.ColorExtensions, so
    /// files that use both namespaces can still name that class.)
    /// </summary>
    public static class ColorArithmeticExtensions
    {
        /// <summary>
        /// Scales red, green and blue, clamped to 0..255; alpha is kept. 0.25 darkens to a quarter.
        /// </summary>
        public static Color32 MultiplyBy(this Color32 color, float factor)
        {
            return new Color32(ClampToByte(color.r * factor), ClampToByte(color.g * factor), ClampToByte(color.b * factor), color.a);
        }

        /// <summary>
        /// Scales red, green and blue; alpha is kept.
        /// </summary>
        public static Color MultiplyBy(this Color color, float factor)
        {
            return new Color(color.r * factor, color.g * factor, color.b * factor, color.a);
        }

        /// <summary>
        /// Adds to each channel, clamped to 0..255; AddTo(-16, -16, -16) darkens a little.
        /// </summary>
        public static Color32 AddTo(this Color32 color, int r, int g, int b, int a = 0)
        {
            return new Color32(ClampToByte(color.r + r), ClampToByte(color.g + g), ClampToByte(color.b + b), ClampToByte(color.a + a));
        }

        /// <summary>
        /// Exact equality of the channels, leaving alpha out when shouldIgnoreAlpha is true.
        /// </summary>
        public static bool EqualsColor(this Color32 color, Color32 other, bool shouldIgnoreAlpha)
        {
            return color.r == other.r && color.g == other.g && color.b == other.b
                && (shouldIgnoreAlpha || color.a == other.a);
        }

        private static byte ClampToByte(float value)
        {
            return (byte)Mathf.Clamp(Mathf.RoundToInt(value), 0, 255);
        }
    }
}
