// Stand-in for Unity's UnityEngine.Collision2D: only the type the 2D collision messages name; there is no 2D physics here.
namespace UnityEngine
{
    public class Collision2D
    {
        private readonly Collider2D m_Collider;

        public GameObject gameObject
        {
            get { return m_Collider != null ? m_Collider.gameObject : null; }
        }
    }
}
