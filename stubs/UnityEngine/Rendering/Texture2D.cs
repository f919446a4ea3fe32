// Stand-in for Unity's UnityEngine.Texture2D: real pixels (RGBA, 8 bits a channel, row 0 at the bottom) that the code reads and writes; Apply uploads nothing.
using System;

namespace UnityEngine
{
    public class Texture2D : Texture
    {
        [SerializeField] private Color32[] m_Pixels;
        [SerializeField] private TextureFormat m_Format;

        public Texture2D(int width, int height)
            : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        /// <summary>
        /// mipChain is ignored and pixels are kept as RGBA whatever the format, while Unity builds
        /// mip levels and stores pixels in the given format.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            if (width < 0 || height < 0)
            {
                throw new ArgumentException("Texture2D needs a size of 0 or more.");
            }
            m_Width = width;
            m_Height = height;
            m_Format = textureFormat;
            m_Pixels = new Color32[width * height];
        }

        public TextureFormat format
        {
            get { return m_Format; }
        }

        /// <summary>Coordinates outside the texture wrap around (Unity's default repeat mode).</summary>
        public Color GetPixel(int x, int y)
        {
            if (m_Pixels.Length == 0)
            {
                return Color.clear;
            }
            return m_Pixels[Index(Wrap(x, width), Wrap(y, height))];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= width || y >= height)
            {
                return;
            }
            m_Pixels[Index(x, y)] = color;
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            CheckBlock(x, y, blockWidth, blockHeight);
            Color[] result = new Color[blockWidth * blockHeight];
            for (int row = 0; row < blockHeight; row++)
            {
                for (int column = 0; column < blockWidth; column++)
                {
                    result[row * blockWidth + column] = m_Pixels[Index(x + column, y + row)];
                }
            }
            return result;
        }

        public void SetPixels(Color[] colors)
        {
            SetPixels(0, 0, width, height, colors);
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            CheckBlock(x, y, blockWidth, blockHeight);
            CheckLength(colors == null ? 0 : colors.Length, blockWidth * blockHeight);
            for (int row = 0; row < blockHeight; row++)
            {
                for (int column = 0; column < blockWidth; column++)
                {
                    m_Pixels[Index(x + column, y + row)] = colors[row * blockWidth + column];
                }
            }
        }

        public Color32[] GetPixels32()
        {
            return (Color32[])m_Pixels.Clone();
        }

        public void SetPixels32(Color32[] colors)
        {
            SetPixels32(0, 0, width, height, colors);
        }

        public void SetPixels32(int x, int y, int blockWidth, int blockHeight, Color32[] colors)
        {
            CheckBlock(x, y, blockWidth, blockHeight);
            CheckLength(colors == null ? 0 : colors.Length, blockWidth * blockHeight);
            for (int row = 0; row < blockHeight; row++)
            {
                Array.Copy(colors, row * blockWidth, m_Pixels, Index(x, y + row), blockWidth);
            }
        }

        public void Apply()
        {
        }

        private int Index(int x, int y)
        {
            return y * width + x;
        }

        private static int Wrap(int value, int size)
        {
            int wrapped = value % size;
            return wrapped < 0 ? wrapped + size : wrapped;
        }

        private void CheckBlock(int x, int y, int blockWidth, int blockHeight)
        {
            if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > width || y + blockHeight > height)
            {
                throw new ArgumentException("The pixel block lies outside the texture.");
            }
        }

        private static void CheckLength(int given, int needed)
        {
            if (given < needed)
            {
                throw new ArgumentException("Too few pixels given: " + given + " for " + needed + ".");
            }
        }
    }
}
