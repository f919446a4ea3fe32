// Stand-in for Unity's UnityEngine.Collider: a shape whose world bounds the physics queries and overlap messages test. A bare Collider is a unit box.
namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private bool m_IsTrigger = false;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public bool isTrigger
        {
            get { return m_IsTrigger; }
            set { m_IsTrigger = value; }
        }

        public Rigidbody attachedRigidbody
        {
            get { return GetComponentInParent<Rigidbody>(); }
        }

        /// <summary>The world-space box around the collider.</summary>
        public Bounds bounds
        {
            get { return ComputeBounds(); }
        }

        /// <summary>The shape's box in the object's own space.</summary>
        internal virtual Bounds LocalBox
        {
            get { return new Bounds(Vector3.zero, Vector3.one); }
        }

        internal virtual Bounds ComputeBounds()
        {
            return TransformBox(transform, LocalBox);
        }

        /// <summary>The world box around a local box carried by t (position, rotation and scale).</summary>
        internal static Bounds TransformBox(Transform t, Bounds local)
        {
            Vector3 c = local.center;
            Vector3 e = local.extents;
            Bounds result = new Bounds(t.TransformPoint(c - e), Vector3.zero);
            for (int i = 1; i < 8; i++)
            {
                Vector3 corner = new Vector3(
                    (i & 1) != 0 ? c.x + e.x : c.x - e.x,
                    (i & 2) != 0 ? c.y + e.y : c.y - e.y,
                    (i & 4) != 0 ? c.z + e.z : c.z - e.z);
                result.Encapsulate(t.TransformPoint(corner));
            }
            return result;
        }
    }
}
