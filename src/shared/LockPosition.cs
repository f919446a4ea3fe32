using UnityEngine;

namespace shared
{
    /// <summary>
    /// Holds this object's world position on the chosen axes where it was when Initialize was
    /// called, after everything else has moved it each frame. Destroy the component to release it.
    /// </summary>
    public class LockPosition : MonoBehaviour
    {
        private bool shouldLockX;
        private bool shouldLockY;
        private bool shouldLockZ;
        private Vector3 lockedPosition;
        private bool hasInitialized;

        public void Initialize(bool shouldLockX, bool shouldLockY, bool shouldLockZ)
        {
            this.shouldLockX = shouldLockX;
            this.shouldLockY = shouldLockY;
            this.shouldLockZ = shouldLockZ;
            lockedPosition = transform.position;
            hasInitialized = true;
        }

        public void LateUpdate()
        {
            if (!hasInitialized)
            {
                return;
            }
            Vector3 position = transform.position;
            transform.position = new Vector3(
                shouldLockX ? lockedPosition.x : position.x,
                shouldLockY ? lockedPosition.y : position.y,
                shouldLockZ ? lockedPosition.z : position.z);
        }
    }
}
