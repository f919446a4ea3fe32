namespace UnityEngine
{
    /// <summary>
    /// Recolouring of textures by sections. A texture marks three sections in its colour
    /// channels: red for the primary section, green for the secondary, blue for the tertiary.
    /// Each call makes a new texture and leaves the source as it was.
    /// </summary>
    /// <remarks>
    /// Per pixel: without blending, the strongest of red, green and blue picks the section (ties
    /// go to the earlier one) and the pixel takes that section's colour; with blending, the three
    /// colours are mixed in proportion to the three channels. With shouldBright the colour is
    /// scaled by the strength of the marking (the strongest channel), so shading in the mask is
    /// kept: a half-red pixel gives a half-bright primary. Alpha is the pixel's alpha times the
    /// colour's. A section whose colour has alpha 0 (such as Color.clear) is not recoloured: its
    /// pixels keep their own colour. A pure white texture thus turns wholly into the primary
    /// colour.
    /// </remarks>
    public static class TextureExtensions
    {
        public static Texture2D RecolorSections(this Texture2D texture, Color primary, Color secondary, Color tertiary,
            bool shouldBlend = false, bool shouldBright = true)
        {
            Texture2D recolored = RecolorSectionsWithoutApply(texture, primary, secondary, tertiary, shouldBlend, shouldBright);
            recolored.Apply();
            return recolored;
        }

        /// <summary>
        /// As RecolorSections, leaving the upload of the new pixels (Apply) to the caller.
        /// </summary>
        internal static Texture2D RecolorSectionsWithoutApply(Texture2D texture, Color primary, Color secondary, Color tertiary,
            bool shouldBlend, bool shouldBright)
        {
            Color32[] pixels = texture.GetPixels32();
            Color[] sectionColors = new Color[] { primary, secondary, tertiary };
            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[i] = RecolorPixel(pixels[i], sectionColors, shouldBlend, shouldBright);
            }

            Texture2D recolored = new Texture2D(texture.width, texture.height);
            recolored.name = texture.name;
            recolored.filterMode = texture.filterMode;
            recolored.SetPixels32(pixels);
            return recolored;
        }

        /// <summary>
        /// A recoloured copy of a Texture2D, without blending and with shading kept; any other
        /// kind of texture (or null) has no pixels to work on and is returned as it is.
        /// </summary>
        public static Texture GetRecoloredSections(this Texture texture, Color primary, Color secondary, Color tertiary = default(Color))
        {
            Texture2D texture2D = texture as Texture2D;
            if (texture2D == null)
            {
                return texture;
            }
            return texture2D.RecolorSections(primary, secondary, tertiary);
        }

        private static Color32 RecolorPixel(Color32 pixel, Color[] sectionColors, bool shouldBlend, bool shouldBright)
        {
            float[] weights = new float[] { pixel.r / 255f, pixel.g / 255f, pixel.b / 255f };
            int strongest = 0;
            for (int k = 1; k < weights.Length; k++)
            {
                if (weights[k] > weights[strongest])
                {
                    strongest = k;
                }
            }
            float brightness = shouldBright ? weights[strongest] : 1f;
            Color original = pixel;

            Color result;
            float total = weights[0] + weights[1] + weights[2];
            if (!shouldBlend || total <= 0f)
            {
                Color sectionColor = sectionColors[strongest];
                if (sectionColor.a <= 0f)
                {
                    return pixel;
                }
                result = new Color(sectionColor.r * brightness, sectionColor.g * brightness, sectionColor.b * brightness,
                                   original.a * sectionColor.a);
            }
            else
            {
                result = new Color(0f, 0f, 0f, 0f);
                for (int k = 0; k < weights.Length; k++)
                {
                    float share = weights[k] / total;
                    Color sectionColor = sectionColors[k];
                    if (sectionColor.a <= 0f)
                    {
                        // An ignored section keeps the pixel's own colour for its share.
                        result += new Color(original.r, original.g, original.b, 1f) * share;
                    }
                    else
                    {
                        result += new Color(sectionColor.r * brightness, sectionColor.g * brightness,
                                            sectionColor.b * brightness, sectionColor.a) * share;
                    }
                }
                result.a *= original.a;
            }
            return result;
        }
    }
}
