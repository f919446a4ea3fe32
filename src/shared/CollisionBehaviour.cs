using UnityEngine;

namespace shared
{
    /// <summary>
    /// Turns collision and trigger messages into one pair of calls, HandleCollisionEnter and
    /// HandleCollisionExit, with the other object. While this component is disabled nothing is
    /// passed on (Unity still sends collision messages to disabled behaviours).
    /// </summary>
    public abstract class CollisionBehaviour : MonoBehaviour
    {
        protected abstract void HandleCollisionEnter(GameObject other);

        protected abstract void HandleCollisionExit(GameObject other);

        public void OnCollisionEnter(Collision collision)
        {
            if (enabled)
            {
                HandleCollisionEnter(collision.gameObject);
            }
        }

        public void OnCollisionExit(Collision collision)
        {
            if (enabled)
            {
                HandleCollisionExit(collision.gameObject);
            }
        }

        public void OnTriggerEnter(Collider other)
        {
            if (enabled)
            {
                HandleCollisionEnter(other.gameObject);
            }
        }

        public void OnTriggerExit(Collider other)
        {
            if (enabled)
            {
                HandleCollisionExit(other.gameObject);
            }
        }
    }
}
