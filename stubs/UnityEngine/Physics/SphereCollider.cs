// Stand-in for Unity's UnityEngine.SphereCollider: a sphere given by center and radius, scaled by the largest axis of the object's scale.
namespace UnityEngine
{
    public class SphereCollider : Collider
    {
        [SerializeField] private Vector3 m_Center = Vector3.zero;
        [SerializeField] private float m_Radius = 0.5f;

        public float radius
        {
            get { return m_Radius; }
            set { m_Radius = value; }
        }

        internal override Bounds LocalBox
        {
            get { return new Bounds(m_Center, Vector3.one * (2f * Mathf.Abs(m_Radius))); }
        }

        internal override Bounds ComputeBounds()
        {
            Vector3 scale = transform.lossyScale;
            float largest = Mathf.Max(Mathf.Abs(scale.x), Mathf.Max(Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
            return new Bounds(transform.TransformPoint(m_Center), Vector3.one * (2f * Mathf.Abs(m_Radius) * largest));
        }
    }
}
