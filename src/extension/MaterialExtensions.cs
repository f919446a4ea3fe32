namespace UnityEngine
{
    /// <summary>
    /// Recolouring of materials. "Just" changes the material itself; "Get" leaves it and returns a
    /// changed copy.
    /// </summary>
    public static class MaterialExtensions
    {
        /// <summary>
        /// Sets the material's main colour, which tints its whole surface; the texture is left
        /// alone.
        /// </summary>
        public static void JustRecolorWhole(this Material material, Color color)
        {
            material.color = color;
        }

        /// <summary>
        /// A copy of the material with its main colour set.
        /// </summary>
        public static Material GetRecoloredWhole(this Material material, Color color)
        {
            Material copy = new Material(material);
            copy.color = color;
            return copy;
        }

        /// <summary>
        /// A copy of the material whose main texture is recoloured by sections (see
        /// TextureExtensions); a tertiary colour left out leaves that section alone.
        /// </summary>
        public static Material GetRecoloredSections(this Material material, Color primary, Color secondary, Color tertiary = default(Color))
        {
            Material copy = new Material(material);
            copy.mainTexture = material.mainTexture.GetRecoloredSections(primary, secondary, tertiary);
            return copy;
        }
    }
}
