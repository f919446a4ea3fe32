using UnityEngine;

namespace shared.move
{
    /// <summary>
    /// Something a Pickupper can carry. The Pickupper calls OnPickup and OnPutDown; overrides
    /// should call the base versions, which keep track of the holder.
    /// </summary>
    public abstract class PickupableBase : MonoBehaviour
    {
        protected Pickupper holder;

        public bool IsHeld
        {
            get { return holder != null; }
        }

        /// <summary>
        /// Asked before the holder lets go; false keeps the object held.
        /// </summary>
        public abstract bool CanPutDown();

        public virtual void OnPickup(Pickupper pickupper)
        {
            holder = pickupper;
        }

        public virtual void OnPutDown(Pickupper pickupper)
        {
            holder = null;
        }
    }
}
