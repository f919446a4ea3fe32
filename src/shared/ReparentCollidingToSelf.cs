/*
 * Parents each colliding object to parentTransform while contact lasts. On exit it restores the
 * previous parent held in originalParents, keeping world positions both ways.
 */
using System.Collections.Generic;
using UnityEngine;

namespace shared
{
    public class ReparentCollidingToSelf : CollisionBehaviour
    {
        [SerializeField, Tooltip("The object to parent to, which could be something other than this one.")]
        Transform parentTransform;

        Dictionary<GameObject, Transform> originalParents = new Dictionary<GameObject, Transform>();

        protected override void HandleCollisionEnter(GameObject other)
        {
            // Dictionary.Add throws if the same object enters again before it has exited.
            originalParents.Add(other, other.transform.parent);
            other.transform.SetParent(parentTransform, true);
        }

        protected override void HandleCollisionExit(GameObject other)
        {
            other.transform.SetParent(originalParents[other], true);
            originalParents.Remove(other);
        }
    }
}
