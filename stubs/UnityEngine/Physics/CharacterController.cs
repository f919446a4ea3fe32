// Stand-in for Unity's UnityEngine.CharacterController: a capsule collider (radius 0.5, height 2) that reports a velocity; nothing here moves it.
namespace UnityEngine
{
    public class CharacterController : Collider
    {
        [System.NonSerialized] private Vector3 m_Velocity;

        public Vector3 velocity
        {
            get { return m_Velocity; }
        }

        internal override Bounds LocalBox
        {
            get { return CapsuleCollider.CapsuleBox(Vector3.zero, 0.5f, 2f, 1); }
        }
    }
}
