using core;
using UnityEngine;

namespace shared
{
    /// <summary>
    /// Keeps this object (a camera or its rig) at a fixed offset from the target, taken when
    /// Initialize is called, until the target is destroyed or the time limit passes; then it stays
    /// where it is and calls the callback once.
    /// </summary>
    public class CameraTrackUntilDestroyed : MonoBehaviour
    {
        [SerializeField, Tooltip("The object to follow.")]
        private Transform target;

        private Vector3 offset;
        private Callbacks.Void onTrackingEnd;
        private float timeLeft;
        private bool hasTimeLimit;
        private bool isTracking;

        /// <summary>
        /// maxTrackTime below zero means no time limit; onTrackingEnd may be null.
        /// </summary>
        public void Initialize(Callbacks.Void onTrackingEnd, float maxTrackTime)
        {
            this.onTrackingEnd = onTrackingEnd;
            timeLeft = maxTrackTime;
            hasTimeLimit = maxTrackTime >= 0f;
            if (target != null)
            {
                offset = transform.position - target.position;
            }
            isTracking = true;
        }

        public void LateUpdate()
        {
            if (!isTracking)
            {
                return;
            }

            if (hasTimeLimit)
            {
                timeLeft -= time.Time.deltaTime;
            }

            if (target == null || (hasTimeLimit && timeLeft <= 0f))
            {
                isTracking = false;
                if (onTrackingEnd != null)
                {
                    onTrackingEnd();
                }
                return;
            }

            transform.position = target.position + offset;
        }
    }
}
