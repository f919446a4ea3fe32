/*
 * Scales the velocity of each Rigidbody that touches or enters this object by its distance now
 * compared with its distance on entry. Distances are measured only along velocityMask. FixedUpdate
 * rewrites the velocities every physics step from each body's entry velocity, and exit stops
 * tracking the body.
 */
using System.Collections.Generic;
using UnityEngine;

namespace shared
{
    /// <summary>
    /// Slow down other objects, proportional to distance from the center of this object.
    /// </summary>
    public class SlowAndSpeedUpCollided : MonoBehaviour
    {
        /// <summary>
        /// A snapshot taken on entry: the body, its velocity at that moment, and its masked
        /// distance at that moment, which later steps divide by.
        /// </summary>
        struct SlowedObject
        {
            public Rigidbody rigidbody;
            public Vector3 objectOriginalVelocity;

            public float originalDistanceFromSlower;

            public SlowedObject(Rigidbody rigidbody, Vector3 ownerPosition, Vector3 ownerVelocityMask)
            {
                this.rigidbody = rigidbody;
                objectOriginalVelocity = rigidbody.velocity;
                originalDistanceFromSlower
                    = (Vector3.Scale(rigidbody.position, ownerVelocityMask)
                        - Vector3.Scale(ownerPosition, ownerVelocityMask)).magnitude;
            }
        }

        [SerializeField]
        float normalizedSlowFactor;

        [SerializeField]
        Vector3 velocityMask;

        List<SlowedObject> slowedObjects = new List<SlowedObject>();

        public void FixedUpdate()
        {
            // Destroyed bodies compare equal to null in Unity and are dropped before use.
            slowedObjects.RemoveAll(s => s.rigidbody == null);
            foreach (SlowedObject slowedObj in slowedObjects)
            {
                float currentDistanceFromSlowerNormalized =
                    (Vector3.Scale(slowedObj.rigidbody.position, velocityMask)
                     - Vector3.Scale(transform.position, velocityMask)).magnitude / slowedObj.originalDistanceFromSlower;
                // Example with normalizedSlowFactor 0.25 and entry velocity v: at the centre
                // (ratio 0) the velocity is 0.25v, and at half the entry distance it is 0.625v. At
                // the entry distance it is v, and at twice that distance 1.75v, so bodies moving
                // away speed up.
                slowedObj.rigidbody.velocity = slowedObj.objectOriginalVelocity
                    - slowedObj.objectOriginalVelocity * (1 - normalizedSlowFactor) * (1 - currentDistanceFromSlowerNormalized);
            }
        }

        public void OnCollisionEnter(Collision other)
        {
            HandleCollisionEnter(other.gameObject);
        }

        public void OnTriggerEnter(Collider other)
        {
            HandleCollisionEnter(other.gameObject);
        }

        void HandleCollisionEnter(GameObject other)
        {
            Rigidbody objectRigidbody = other.gameObject.GetComponent<Rigidbody>();
            if (objectRigidbody != null)
            {
                // Each enter adds an entry, and both collision and trigger enters come here, so a
                // body reported by both is tracked twice.
                slowedObjects.Add(new SlowedObject(objectRigidbody, transform.position, velocityMask));
            }
        }

        public void OnCollisionExit(Collision other)
        {
            HandleCollisionExit(other.gameObject);
        }

        public void OnTriggerExit(Collider other)
        {
            HandleCollisionExit(other.gameObject);
        }

        void HandleCollisionExit(GameObject other)
        {
            Rigidbody objectRigidbody = other.gameObject.GetComponent<Rigidbody>();
            if (objectRigidbody != null)
            {
                // Matches by instance ID and removes only the first match.
                for (int i = 0; i < slowedObjects.Count; ++i)
                {
                    if (slowedObjects[i].rigidbody.GetInstanceID() == objectRigidbody.GetInstanceID())
                    {
                        slowedObjects.RemoveAt(i);
                        break;
                    }
                }
            }
        }
    }
}
