using player;
using UnityEngine;

namespace shared.move
{
    /// <summary>
    /// A component that moves its object from a player's input, or on its own. It starts
    /// disabled: the owner calls Initialize with the player's profile, then EnableMovement and
    /// DisableMovement as play starts and stops.
    /// </summary>
    public abstract class MovementComponentBase : MonoBehaviour
    {
        public bool IsMovementEnabled { get; private set; }

        public virtual void Initialize(PlayerProfile playerProfile)
        {
        }

        public virtual void EnableMovement()
        {
            IsMovementEnabled = true;
        }

        public virtual void DisableMovement()
        {
            IsMovementEnabled = false;
        }
    }
}
