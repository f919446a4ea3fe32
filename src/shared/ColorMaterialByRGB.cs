using UnityEngine;

namespace shared
{
    /// <summary>
    /// Colours its renderer's texture by channel: what is red in it takes redOrBaseColor and what
    /// is green takes greenColor. Set the colours at any time; they are applied on the next update.
    /// </summary>
    [RequireComponent(typeof(Renderer))]
    public class ColorMaterialByRGB : MonoBehaviour
    {
        public Color redOrBaseColor = Color.white;
        public Color greenColor = Color.white;

        private Color appliedRed;
        private Color appliedGreen;
        private bool hasApplied;

        public void Update()
        {
            if (hasApplied && appliedRed == redOrBaseColor && appliedGreen == greenColor)
            {
                return;
            }
            GetComponent<Renderer>().RecolorMainTexture(redOrBaseColor, greenColor, false);
            appliedRed = redOrBaseColor;
            appliedGreen = greenColor;
            hasApplied = true;
        }
    }
}
