// Stand-in for Unity's UnityEngine.Joint (addable as it is): ties its object to connectedBody; PhysicsWorld keeps the offset it had from connectedBody when they were joined.
namespace UnityEngine
{
    public class Joint : Component
    {
        [SerializeField] private Rigidbody m_ConnectedBody;

        [System.NonSerialized] private Rigidbody m_HeldBy;
        [System.NonSerialized] private Vector3 m_LocalOffset;

        public Rigidbody connectedBody
        {
            get { return m_ConnectedBody; }
            set { m_ConnectedBody = value; }
        }

        /// <summary>Moves this object so that it keeps its place relative to connectedBody.</summary>
        internal void Hold()
        {
            if (m_ConnectedBody == null)
            {
                m_HeldBy = null;
                return;
            }
            Transform other = m_ConnectedBody.transform;
            if (!ReferenceEquals(m_HeldBy, m_ConnectedBody))
            {
                m_HeldBy = m_ConnectedBody;
                m_LocalOffset = other.InverseTransformPoint(transform.position);
                return;
            }
            transform.position = other.TransformPoint(m_LocalOffset);
        }
    }
}
