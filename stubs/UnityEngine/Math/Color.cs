// Stand-in for Unity's UnityEngine.Color: an RGBA colour of floats (0..1), with HSV conversions.
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Color : IEquatable<Color>
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public Color(float r, float g, float b)
            : this(r, g, b, 1f)
        {
        }

        public static Color red => new Color(1f, 0f, 0f, 1f);
        public static Color green => new Color(0f, 1f, 0f, 1f);
        public static Color blue => new Color(0f, 0f, 1f, 1f);
        public static Color white => new Color(1f, 1f, 1f, 1f);
        public static Color black => new Color(0f, 0f, 0f, 1f);
        public static Color yellow => new Color(1f, 0.92156863f, 0.015686275f, 1f);
        public static Color cyan => new Color(0f, 1f, 1f, 1f);
        public static Color magenta => new Color(1f, 0f, 1f, 1f);
        public static Color gray => new Color(0.5f, 0.5f, 0.5f, 1f);
        public static Color grey => new Color(0.5f, 0.5f, 0.5f, 1f);
        public static Color clear => new Color(0f, 0f, 0f, 0f);

        public static Color Lerp(Color a, Color b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        /// <summary>Hue, saturation and value, each in 0..1.</summary>
        public static void RGBToHSV(Color rgbColor, out float H, out float S, out float V)
        {
            if (rgbColor.b > rgbColor.g && rgbColor.b > rgbColor.r)
            {
                ToHsv(4f, rgbColor.b, rgbColor.r, rgbColor.g, out H, out S, out V);
            }
            else if (rgbColor.g > rgbColor.r)
            {
                ToHsv(2f, rgbColor.g, rgbColor.b, rgbColor.r, out H, out S, out V);
            }
            else
            {
                ToHsv(0f, rgbColor.r, rgbColor.g, rgbColor.b, out H, out S, out V);
            }
        }

        private static void ToHsv(float offset, float dominant, float c1, float c2, out float H, out float S, out float V)
        {
            V = dominant;
            if (V == 0f)
            {
                S = 0f;
                H = 0f;
                return;
            }
            float smallest = c1 > c2 ? c2 : c1;
            float diff = V - smallest;
            if (diff != 0f)
            {
                S = diff / V;
                H = offset + (c1 - c2) / diff;
            }
            else
            {
                S = 0f;
                H = offset + (c1 - c2);
            }
            H /= 6f;
            if (H < 0f) H += 1f;
        }

        public static Color HSVToRGB(float H, float S, float V)
        {
            if (S == 0f) return new Color(V, V, V, 1f);
            if (V == 0f) return new Color(0f, 0f, 0f, 1f);
            float h = H * 6f;
            int sector = (int)Math.Floor(h);
            float f = h - sector;
            float p = V * (1f - S);
            float q = V * (1f - S * f);
            float t = V * (1f - S * (1f - f));
            switch (((sector % 6) + 6) % 6)
            {
                case 0: return new Color(V, t, p, 1f);
                case 1: return new Color(q, V, p, 1f);
                case 2: return new Color(p, V, t, 1f);
                case 3: return new Color(p, q, V, 1f);
                case 4: return new Color(t, p, V, 1f);
                default: return new Color(V, p, q, 1f);
            }
        }

        public static Color operator +(Color a, Color b) => new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a);
        public static Color operator -(Color a, Color b) => new Color(a.r - b.r, a.g - b.g, a.b - b.b, a.a - b.a);
        public static Color operator *(Color a, float d) => new Color(a.r * d, a.g * d, a.b * d, a.a * d);

        /// <summary>Equal when closer than 1e-5 (as 4D vectors), as in Unity.</summary>
        public static bool operator ==(Color lhs, Color rhs) => (Vector4)lhs == (Vector4)rhs;
        public static bool operator !=(Color lhs, Color rhs) => !(lhs == rhs);

        public static implicit operator Vector4(Color c) => new Vector4(c.r, c.g, c.b, c.a);

        public bool Equals(Color other) => r.Equals(other.r) && g.Equals(other.g) && b.Equals(other.b) && a.Equals(other.a);
        public override bool Equals(object other) => other is Color && Equals((Color)other);
        public override int GetHashCode() => ((Vector4)this).GetHashCode();

        public override string ToString()
        {
            CultureInfo c = CultureInfo.InvariantCulture;
            return "RGBA(" + r.ToString("F3", c) + ", " + g.ToString("F3", c) + ", " + b.ToString("F3", c) + ", " + a.ToString("F3", c) + ")";
        }
    }
}
