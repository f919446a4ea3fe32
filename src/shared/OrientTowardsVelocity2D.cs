using UnityEngine;

using time;

namespace shared
{
    /// <summary>
    /// On LateUpdate, change this object's physical rotation so it points straight ahead.
    /// Like a fish, trout, whatever, or the ball in Sonic rolling around a little.
    /// </summary>
    public class OrientTowardsVelocity2D : MonoBehaviour
    {
        [SerializeField]
        Vector3 axisOfRotation;

        [SerializeField]
        Rigidbody myRigidbody;
        [SerializeField]
        CharacterController myCharacterController;

        [SerializeField, Tooltip("If true, axisOfRotation is treated as relative to current rotation, instead of global direction.")]
        bool shouldUseLocal;

        [SerializeField]
        float minVelocityMagnitude = 0.5f;

        public void LateUpdate()
        {
            // Rigidbody velocity wins over the CharacterController; with neither, velocity is zero
            // and no rotation happens.
            Vector3 velocity = myRigidbody != null
                ? myRigidbody.velocity
                : myCharacterController != null ? myCharacterController.velocity : Vector3.zero;

            // The threshold avoids jittery facing from near-zero velocity, and the rotation
            // freezes while the game is paused.
            if (velocity.magnitude > minVelocityMagnitude
                && !time.Time.IsPaused())
            {
                transform.rotation
                    = Quaternion.LookRotation
                        (
                        velocity.normalized,
                        shouldUseLocal ? transform.TransformDirection(axisOfRotation) : axisOfRotation
                        );
            }
        }
    }
}
