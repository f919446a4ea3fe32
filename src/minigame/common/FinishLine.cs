/*
 * Reports players reaching a trigger: after Initialize, each collision with an object carrying a
 * player index calls the callback with that index, and in one-shot mode the component removes
 * itself after the first report. Collisions before Initialize are ignored.
 */
using core;
using player;
using UnityEngine;

namespace minigame.common
{
    public class FinishLine : shared.CollisionBehaviour
    {
        Callbacks.VInt onPlayerDetected;
        bool isOneShot;

        bool hasInitialized;

        public void Initialize(Callbacks.VInt onPlayerDetected, bool isOneShot)
        {
            this.onPlayerDetected = onPlayerDetected;
            this.isOneShot = isOneShot;

            hasInitialized = true;
        }

        protected override void HandleCollisionEnter(GameObject other)
        {
            if (!hasInitialized)
            {
                return;
            }

            IHavePlayerIndex havePlayerIndex = other.GetComponent<IHavePlayerIndex>();
            if (havePlayerIndex != null)
            {
                onPlayerDetected.Invoke(havePlayerIndex.playerIndex);
                if (isOneShot)
                {
                    // Only this component is destroyed; its GameObject remains.
                    Destroy(this);
                }
            }
        }

        protected override void HandleCollisionExit(GameObject other)
        {
        }
    }
}
