// Stand-in for Unity's UnityEngine.Collision: what an OnCollision message tells about the other collider.
namespace UnityEngine
{
    public class Collision
    {
        private readonly Collider m_Collider;

        internal Collision(Collider other)
        {
            m_Collider = other;
        }

        public Rigidbody rigidbody
        {
            get { return m_Collider != null ? m_Collider.attachedRigidbody : null; }
        }

        public GameObject gameObject
        {
            get { return rigidbody != null ? rigidbody.gameObject : m_Collider != null ? m_Collider.gameObject : null; }
        }
    }
}
