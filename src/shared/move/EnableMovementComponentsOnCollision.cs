/*
 * When something collides with this object, it calls EnableMovement on a configured list of
 * movement components and on every movement component found under a container object. Either
 * source may be empty, but not both. When isOneShot is set, only this component is removed
 * afterwards, so later collisions do nothing.
 */
using UnityEngine;

namespace shared.move
{
    public class EnableMovementComponentsOnCollision : CollisionBehaviour
    {
        [Tooltip("If MovementComponents are known in advance, specify them here. Can be empty is using " +
                 "componentContainer, but doesn't need to be.")]
        [SerializeField]
        private MovementComponentBase[] componentsToEnable;
        [Tooltip("If MovementComponents are generated at runtime, specify a parent container. Can be null if using " +
                 "componentsToEnable, but doesn't need to be.")]
        [SerializeField]
        private GameObject componentContainer;

        [Tooltip("If true, this component (not object) will destroy itself upon successfully enabling components.")]
        [SerializeField]
        private bool isOneShot;

        protected override void HandleCollisionEnter(GameObject other)
        {
            // When both sources are missing, the method returns before the one-shot removal. The
            // warning therefore repeats on every collision.
            if (componentsToEnable.Length == 0 && componentContainer == null)
            {
                core.Logger.Warning(
                    "EnableMovementComponentsOnCollision expected either explicit components or a parent container, but neither was provided.");

                return;
            }

            for (int i = 0; i < componentsToEnable.Length; i++)
            {
                componentsToEnable[i].EnableMovement();
            }

            if (componentContainer != null)
            {
                // GetComponentsInChildren includes the container object itself. A component that
                // is both listed and under the container has EnableMovement called twice.
                var containerCmps = componentContainer.GetComponentsInChildren<MovementComponentBase>();
                foreach (var movementCmp in containerCmps)
                {
                    movementCmp.EnableMovement();
                }
            }

            if (isOneShot)
            {
                // Runs after enabling, so the current collision still takes effect.
                Destroy(this);
            }
        }

        protected override void HandleCollisionExit(GameObject other)
        {
        }
    }
}
