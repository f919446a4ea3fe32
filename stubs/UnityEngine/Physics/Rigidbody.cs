// Stand-in for Unity's UnityEngine.Rigidbody: a body that PhysicsWorld moves by its velocity (and gravity) each fixed step; no collision response.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        [SerializeField] private float m_Mass = 1f;
        [SerializeField] private float m_Drag = 0f;
        [SerializeField] private float m_AngularDrag = 0.05f;
        [SerializeField] private bool m_UseGravity = true;
        [SerializeField] private bool m_IsKinematic = false;
        [SerializeField] private RigidbodyConstraints m_Constraints = RigidbodyConstraints.None;

        [System.NonSerialized] private Vector3 m_Velocity;
        [System.NonSerialized] private Vector3 m_AngularVelocity;
        [System.NonSerialized] private Vector3 m_CenterOfMass;
        private float m_SleepThreshold = 0.005f;

        public Vector3 velocity
        {
            get { return m_Velocity; }
            set { m_Velocity = value; }
        }

        /// <summary>Radians per second about each world axis.</summary>
        public Vector3 angularVelocity
        {
            get { return m_AngularVelocity; }
            set { m_AngularVelocity = value; }
        }

        public float mass
        {
            get { return m_Mass; }
            set { m_Mass = value; }
        }

        public float drag
        {
            get { return m_Drag; }
            set { m_Drag = value; }
        }

        public float angularDrag
        {
            get { return m_AngularDrag; }
            set { m_AngularDrag = value; }
        }

        public bool useGravity
        {
            get { return m_UseGravity; }
            set { m_UseGravity = value; }
        }

        public bool isKinematic
        {
            get { return m_IsKinematic; }
            set { m_IsKinematic = value; }
        }

        public RigidbodyConstraints constraints
        {
            get { return m_Constraints; }
            set { m_Constraints = value; }
        }

        public Vector3 centerOfMass
        {
            get { return m_CenterOfMass; }
            set { m_CenterOfMass = value; }
        }

        public float sleepThreshold
        {
            get { return m_SleepThreshold; }
            set { m_SleepThreshold = value; }
        }

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public Quaternion rotation
        {
            get { return transform.rotation; }
            set { transform.rotation = value; }
        }

        public void MovePosition(Vector3 position)
        {
            // The transform moves at once, whereas Unity applies MovePosition during the next
            // physics step.
            transform.position = position;
        }

        public void MoveRotation(Quaternion rot)
        {
            transform.rotation = rot;
        }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            m_AngularVelocity += Change(torque, mode);
        }

        private Vector3 Change(Vector3 amount, ForceMode mode)
        {
            // Torque here is scaled by the inverse mass alone, whereas Unity scales it by the
            // inverse of the body's inertia tensor.
            float inverseMass = m_Mass > 0f ? 1f / m_Mass : 0f;
            switch (mode)
            {
                case ForceMode.Force:
                    return amount * (inverseMass * Time.fixedDeltaTime);
                case ForceMode.Acceleration:
                    return amount * Time.fixedDeltaTime;
                case ForceMode.Impulse:
                    return amount * inverseMass;
                default:
                    return amount;
            }
        }

        /// <summary>One fixed step: gravity, drag, constraints, then the move itself.</summary>
        internal void Integrate(float dt)
        {
            if (m_UseGravity)
            {
                m_Velocity += Physics.gravity * dt;
            }
            m_Velocity *= Mathf.Clamp01(1f - m_Drag * dt);
            m_AngularVelocity *= Mathf.Clamp01(1f - m_AngularDrag * dt);
            m_Velocity = new Vector3(
                (m_Constraints & RigidbodyConstraints.FreezePositionX) != 0 ? 0f : m_Velocity.x,
                (m_Constraints & RigidbodyConstraints.FreezePositionY) != 0 ? 0f : m_Velocity.y,
                (m_Constraints & RigidbodyConstraints.FreezePositionZ) != 0 ? 0f : m_Velocity.z);
            m_AngularVelocity = new Vector3(
                (m_Constraints & RigidbodyConstraints.FreezeRotationX) != 0 ? 0f : m_AngularVelocity.x,
                (m_Constraints & RigidbodyConstraints.FreezeRotationY) != 0 ? 0f : m_AngularVelocity.y,
                (m_Constraints & RigidbodyConstraints.FreezeRotationZ) != 0 ? 0f : m_AngularVelocity.z);

            if (m_Velocity != Vector3.zero)
            {
                transform.position += m_Velocity * dt;
            }
            float angle = m_AngularVelocity.magnitude * dt * Mathf.Rad2Deg;
            if (angle > 0f)
            {
                transform.rotation = Quaternion.AngleAxis(angle, m_AngularVelocity.normalized) * transform.rotation;
            }
        }
    }
}
