// Stand-in for Unity's UnityEngine.UI.RawImage: shows a texture.
using UnityEngine;

namespace UnityEngine.UI
{
    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture m_Texture;

        public Texture texture
        {
            get { return m_Texture; }
            set { m_Texture = value; }
        }

        public override Texture mainTexture
        {
            get { return m_Texture; }
        }

        /// <summary>Sizes the RectTransform to the texture's pixels.</summary>
        public void SetNativeSize()
        {
            if (m_Texture != null && rectTransform != null)
            {
                rectTransform.sizeDelta = new Vector2(m_Texture.width, m_Texture.height);
            }
        }
    }
}
