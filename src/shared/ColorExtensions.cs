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

        private static readonly Color[] roygbvPastels_c =
        {
            new Color32(255, 179, 186, 255),
            new Color32(255, 223, 186, 255),
            new Color32(255, 255, 186, 255),
            new Color32(186, 255, 201, 255),
            new Color32(186, 225, 255, 255),
            new Color32(221, 196, 255, 255),
        };

        /// <summary>
        /// A pastel red, orange, yellow, green, blue or violet for index 0 to 5; any other index
        /// (e.g. -1) gives one of the six at random.
        /// </summary>
        public static Color GetROYGBVPastel(int index)
        {
            if (index < 0 || index >= roygbvPastels_c.Length)
            {
                index = core.Random.Range(0, roygbvPastels_c.Length);
            }
            return roygbvPastels_c[index];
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
