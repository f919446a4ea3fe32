// Stand-in for Unity's UnityEngine.BoxCollider: a box given by center and size in the object's space.
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        [SerializeField] private Vector3 m_Center = Vector3.zero;
        [SerializeField] private Vector3 m_Size = Vector3.one;

        public Vector3 center
        {
            get { return m_Center; }
            set { m_Center = value; }
        }

        public Vector3 size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }

        internal override Bounds LocalBox
        {
            get { return new Bounds(m_Center, new Vector3(Mathf.Abs(m_Size.x), Mathf.Abs(m_Size.y), Mathf.Abs(m_Size.z))); }
        }
    }
}
