// Stand-in for Unity's UnityEngine.CapsuleCollider: a capsule given by center, radius, height and axis direction (0 x, 1 y, 2 z); its bounds are the box around it.
namespace UnityEngine
{
    public class CapsuleCollider : Collider
    {
        [SerializeField] private Vector3 m_Center = Vector3.zero;
        [SerializeField] private float m_Radius = 0.5f;
        [SerializeField] private float m_Height = 2f;
        [SerializeField] private int m_Direction = 1;

        internal override Bounds LocalBox
        {
            get { return CapsuleBox(m_Center, m_Radius, m_Height, m_Direction); }
        }

        internal static Bounds CapsuleBox(Vector3 center, float radius, float height, int direction)
        {
            float r = Mathf.Abs(radius);
            float along = Mathf.Max(Mathf.Abs(height), 2f * r);
            Vector3 size = new Vector3(2f * r, 2f * r, 2f * r);
            size[direction] = along;
            return new Bounds(center, size);
        }
    }
}
