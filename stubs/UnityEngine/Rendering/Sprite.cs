// Stand-in for Unity's UnityEngine.Sprite: the texture it shows.
namespace UnityEngine
{
    public class Sprite : Object
    {
        [SerializeField] private Texture2D m_Texture;

        public Texture2D texture
        {
            get { return m_Texture; }
            set { m_Texture = value; }
        }
    }
}
