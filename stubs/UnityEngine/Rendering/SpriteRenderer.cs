// Stand-in for Unity's UnityEngine.SpriteRenderer: a Renderer holding a sprite and a tint color.
namespace UnityEngine
{
    public class SpriteRenderer : Renderer
    {
        [SerializeField] private Color m_Color = Color.white;

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }
    }
}
