// Stand-in for Unity's UnityEngine.Texture: a size and a filter mode; draws nothing.
namespace UnityEngine
{
    public class Texture : Object
    {
        [SerializeField] internal int m_Width;
        [SerializeField] internal int m_Height;
        [SerializeField] private FilterMode m_FilterMode = FilterMode.Bilinear;

        public int width
        {
            get { return m_Width; }
        }

        public int height
        {
            get { return m_Height; }
        }

        public FilterMode filterMode
        {
            get { return m_FilterMode; }
            set { m_FilterMode = value; }
        }
    }
}
