/*
 * Temporarily disables each movement component on a colliding object. A separate coroutine is
 * started for each component. The renderer can flicker during the disabled period, and afterwards
 * the component is re-enabled if it still exists. Leaving the collision does nothing.
 */
using System.Collections;
using UnityEngine;

namespace shared.move
{
    public class DisableMovementOnCollision : CollisionBehaviour
    {
        [SerializeField] private float disableDuration;

        [Tooltip("If non-zero and a renderer is found on the colliding object, it will flicker while disabled, " +
                 "like invincibility frames.")]
        [SerializeField] private float flickerRate;

        protected override void HandleCollisionEnter(GameObject other)
        {
            // Only components on the colliding object itself are found, not those on its children.
            var movementCmps = other.GetComponents<MovementComponentBase>();
            for (int i = 0; i < movementCmps.Length; i++)
            {
                // The coroutine runs on this component, so it stops early if this object is
                // destroyed or deactivated.
                StartCoroutine(DisableForDuration(movementCmps[i]));
            }
        }

        private IEnumerator DisableForDuration(MovementComponentBase movementToDisable)
        {
            // If it's already disabled, don't interrupt
            if (!movementToDisable.enabled)
            {
                yield break;
            }

            movementToDisable.enabled = false;

            var movementRenderer = movementToDisable.gameObject.GetComponentInChildren<Renderer>();

            if (flickerRate <= 0 || movementRenderer == null)
            {
                yield return new WaitForSeconds(disableDuration);
            }
            else
            {
                var t = 0f;
                while (t < disableDuration)
                {
                    // Time advances in whole flicker steps, so the disabled period rounds up. For
                    // example, a duration of 1 with a rate of 0.3 loops four times: 1.2 s and four
                    // toggles.
                    t += flickerRate;
                    yield return new WaitForSeconds(flickerRate);
                    movementRenderer.enabled = !movementRenderer.enabled;
                }

                // Forces the renderer visible whatever the number of toggles was.
                movementRenderer.enabled = true;
            }

            // The component may have been destroyed during the wait, in which case Unity's null
            // check skips it.
            if (movementToDisable != null)
            {
                movementToDisable.enabled = true;
            }
        }

        protected override void HandleCollisionExit(GameObject other)
        {
        }
    }
}
