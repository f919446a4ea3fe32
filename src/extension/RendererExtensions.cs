namespace UnityEngine
{
    /// <summary>
    /// Recolouring of what a renderer shows. Each works on the renderer's own copy of its first
    /// material (Renderer.material), so other renderers sharing the asset are not touched.
    /// </summary>
    public static class RendererExtensions
    {
        /// <summary>
        /// Recolours the main texture by sections (see TextureExtensions) into a new texture, with
        /// shading kept and no blending; the tertiary section is left alone.
        /// </summary>
        /// <param name="secondary">Left out (Color.clear), the secondary section is left alone.</param>
        /// <param name="useDarkenerHack">When the secondary colour equals the primary, darken it by
        /// 16 a channel so the two sections can still be told apart.</param>
        /// <param name="update">Upload the new pixels (Texture2D.Apply).</param>
        /// <param name="addTexture">When the material has no texture, give it a white one to
        /// recolour; otherwise a material without texture just gets the primary colour.</param>
        public static void RecolorMainTexture(this Renderer renderer, Color primary, Color secondary = default(Color),
            bool useDarkenerHack = true, bool update = true, bool addTexture = false)
        {
            if (useDarkenerHack && ((Color32)secondary).EqualsColor(primary, true))
            {
                secondary = ((Color32)secondary).AddTo(-16, -16, -16);
            }
            Recolor(renderer, primary, secondary, default(Color), false, true, update, addTexture);
        }

        /// <summary>
        /// Recolours the main texture's three sections (see TextureExtensions) into a new texture.
        /// </summary>
        public static void RecolorMainTexture(this Renderer renderer, Color primary, Color secondary, Color tertiary,
            bool shouldBlend = false, bool shouldBright = true)
        {
            Recolor(renderer, primary, secondary, tertiary, shouldBlend, shouldBright, true, false);
        }

        /// <summary>
        /// Only tints: sets the material's main colour, leaving the texture's pixels alone. Cheap
        /// enough to call every frame, e.g. to fade by alpha.
        /// </summary>
        public static void JustRecolorMainTexture(this Renderer renderer, Color color)
        {
            renderer.material.color = color;
        }

        private static void Recolor(Renderer renderer, Color primary, Color secondary, Color tertiary,
            bool shouldBlend, bool shouldBright, bool update, bool addTexture)
        {
            Material material = renderer.material;
            Texture2D source = material.mainTexture as Texture2D;
            if (source == null)
            {
                if (!addTexture)
                {
                    material.color = primary;
                    return;
                }
                source = new Texture2D(1, 1);
                source.SetPixel(0, 0, Color.white);
            }

            Texture2D recolored = TextureExtensions.RecolorSectionsWithoutApply(source, primary, secondary, tertiary, shouldBlend, shouldBright);
            if (update)
            {
                recolored.Apply();
            }
            material.mainTexture = recolored;
        }
    }
}
