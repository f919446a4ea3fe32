using core;
using UnityEngine;

namespace shared
{
    /// <summary>
    /// Counts the collisions (and trigger entries) that pass a filter and, when the count runs out,
    /// calls back and destroys its object, or only itself.
    /// </summary>
    public class DestroyAfterMultipleCollisions : CollisionBehaviour
    {
        public int numCollisionsRemaining;

        /// <summary>
        /// The collisions counted so far.
        /// </summary>
        public int numCollisionsSoFar;

        private bool shouldDestroyOnlyThisComponent;
        private Callbacks.BGO shouldCount;
        private Callbacks.VGO onDestroyed;
        private Callbacks.VGO onCounted;
        private Callbacks.VGO onFirstCounted;
        private bool hasCountedAny;

        /// <summary>
        /// Each callback gets the colliding object and may be null; a null filter counts
        /// everything. For every counted collision onCounted runs (after onFirstCounted on the
        /// first); on the one that brings the count to 0, onDestroyed runs next and the object (or,
        /// with shouldDestroyOnlyThisComponent, this component) is destroyed at the frame's end.
        /// </summary>
        public static DestroyAfterMultipleCollisions AddTo(GameObject target, int numCollisions, bool shouldDestroyOnlyThisComponent,
            Callbacks.BGO shouldCount, Callbacks.VGO onDestroyed, Callbacks.VGO onCounted = null, Callbacks.VGO onFirstCounted = null)
        {
            DestroyAfterMultipleCollisions destroyer = target.AddComponent<DestroyAfterMultipleCollisions>();
            destroyer.numCollisionsRemaining = numCollisions;
            destroyer.shouldDestroyOnlyThisComponent = shouldDestroyOnlyThisComponent;
            destroyer.shouldCount = shouldCount;
            destroyer.onDestroyed = onDestroyed;
            destroyer.onCounted = onCounted;
            destroyer.onFirstCounted = onFirstCounted;
            return destroyer;
        }

        protected override void HandleCollisionEnter(GameObject other)
        {
            if (numCollisionsRemaining <= 0 || (shouldCount != null && !shouldCount(other)))
            {
                return;
            }

            numCollisionsRemaining--;
            numCollisionsSoFar++;
            if (!hasCountedAny)
            {
                hasCountedAny = true;
                if (onFirstCounted != null)
                {
                    onFirstCounted(other);
                }
            }
            if (onCounted != null)
            {
                onCounted(other);
            }

            if (numCollisionsRemaining <= 0)
            {
                if (onDestroyed != null)
                {
                    onDestroyed(other);
                }
                if (shouldDestroyOnlyThisComponent)
                {
                    Destroy(this);
                }
                else
                {
                    Destroy(gameObject);
                }
            }
        }

        protected override void HandleCollisionExit(GameObject other)
        {
        }
    }
}
