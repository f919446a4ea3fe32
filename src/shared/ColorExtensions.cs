using System.Globalization;
using UnityEngine;

namespace shared
{
    public static class ColorExtensions
    {
        /// <summary>
        /// Reads "RRGGBB" or "RRGGBBAA", with or without a leading '#'; alpha is 1 when not given.
        /// </summary>
        public static Color GetFromHex(this string hex)
        {
            hex = hex.TrimStart('#');
            byte alpha = hex.Length >= 8 ? ReadByte(hex, 6) : (byte)255;
            return new Color32(ReadByte(hex, 0), ReadByte(hex, 2), ReadByte(hex, 4), alpha);
        }

        /// <summary>
        /// "RRGGBBAA", as rich text colour tags take it.
        /// </summary>
        public static string ToHex(this Color32 color)
        {
            return string.Format("{0:X2}{1:X2}{2:X2}{3:X2}", color.r, color.g, color.b, color.a);
        }

        /// <summary>
        /// Adds to each channel, clamped to 0..255 (as Color32's AddTo extension; this form is named
        /// through the class).
        /// </summary>
        public static Color32 AddTo(Color32 color, int r, int g, int b, int a = 0)
        {
            return ColorArithmeticExtensions.AddTo(color, r, g, b, a);
        }

        private static byte ReadByte(string hex, int start)
        {
            return byte.Parse(hex.Substring(start, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        }
    }
}
