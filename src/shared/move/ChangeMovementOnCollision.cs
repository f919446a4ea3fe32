/*
 * When another object collides with or triggers this object, in 3D or 2D, it hands that object a
 * new set of movement components. The other object must expose ICanChangeMovementComponent
 * directly on itself. Optionally the configured Rigidbody is copied onto that object, and then
 * this object and the supplied components are destroyed.
 */
using UnityEngine;

namespace shared.move
{
    public class ChangeMovementOnCollision : MonoBehaviour
    {
        [SerializeField] MovementComponentBase[] movementsToChangeTo;

        [Tooltip("Whether or not to destroy this GameObject after successfully applying the movement.")]
        [SerializeField] bool shouldDestroyAfterChanging;

        [Tooltip("If a Rigidbody should be changed as well, the Rigidbody to copy.")]
        [SerializeField] Rigidbody myRigidbody;

        public void OnCollisionEnter(Collision other)
        {
            CheckForMovementChange(other.gameObject);
        }

        public void OnCollisionEnter2D(Collision2D other)
        {
            CheckForMovementChange(other.gameObject);
        }

        public void OnTriggerEnter(Collider other)
        {
            CheckForMovementChange(other.gameObject);
        }

        public void OnTriggerEnter2D(Collider2D other)
        {
            CheckForMovementChange(other.gameObject);
        }

        private void CheckForMovementChange(GameObject other)
        {
            // Only the colliding object itself is searched, not its parents or children.
            var canChangeMvmtCmp = other.GetComponent<ICanChangeMovementComponent>();

            if (canChangeMvmtCmp != null)
            {
                canChangeMvmtCmp.ReplaceMovementComponents(movementsToChangeTo);

                if (myRigidbody != null)
                {
                    myRigidbody.CopyTo(other);
                }

                if (shouldDestroyAfterChanging)
                {
                    // Unity defers destruction until after the current frame's update, so the loop
                    // below still runs.
                    Destroy(gameObject);

                    for (var i = 0; i < movementsToChangeTo.Length; i++)
                    {
                        Destroy(movementsToChangeTo[i]);
                    }
                }
            }
        }
    }
}
