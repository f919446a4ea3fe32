/*
 * Teleports any object that carries a MovableTag by a fixed offset when it enters this collision
 * volume. The offset is applied to world position or to local position, depending on
 * isLocalPosition. Leaving the volume does nothing.
 */
using shared.move;
using UnityEngine;
using UnityEngine.Serialization;

namespace shared
{
    public class WarpVolume : CollisionBehaviour
    {
        [SerializeField] private Vector3 warpTrajectory;
        [SerializeField] private bool isLocalPosition;

        protected override void HandleCollisionEnter(GameObject other)
        {
            // Looks up to 2 levels for a MovableTag; an object without one is not warped.
            var mv = other.GetComponentInParentOrSiblings<MovableTag>(2);
            if (mv == null) return;

            // The same warpTrajectory means a world-space offset here. In the other branch it is
            // relative to the tagged object's parent.
            if (!isLocalPosition)
            {
                mv.transform.position += warpTrajectory;
            }
            else
            {
                mv.transform.localPosition += warpTrajectory;
            }
        }

        protected override void HandleCollisionExit(GameObject other)
        {
            
        }
    }
}
