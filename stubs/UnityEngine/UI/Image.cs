// Stand-in for Unity's UnityEngine.UI.Image: a sprite with fill amount and origin.
using UnityEngine;

namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;
        [SerializeField] private int m_FillOrigin = 0;

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }

        public int fillOrigin
        {
            get { return m_FillOrigin; }
            set { m_FillOrigin = value; }
        }

        public override Texture mainTexture
        {
            // Without a sprite this is null; Unity returns a white texture.
            get { return m_Sprite != null ? m_Sprite.texture : null; }
        }
    }
}
