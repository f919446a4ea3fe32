/*
 * Marks one target region: the first hit from a player who is not ignoring input is reported to
 * that player as a correct interaction tagged with this region's id.
 */
using UnityEngine;

namespace minigame.Smartography
{
    using core;
    using shared;
    using shared.move;
    using shared.objectWith;

    public class SmartographyCorrectRegion : MonoBehaviour, IInteractable
    {
        #region Private Members

        bool hasInteracted;
        int id;

        #endregion


        #region Public Methods

        /// <summary>
        /// The id is the target's position in the round's list of new targets, as passed by the
        /// map.
        /// </summary>
        public void Initialize(int id)
        {
            this.id = id;
        }

        public void InteractHit(Interactor interactor)
        {
            var colliderHolder = interactor.GetComponent<Bool>();
            bool isIgnoringInput = (colliderHolder != null && colliderHolder.Value);
            // hasInteracted latches, so only the first qualifying hit from any player ever scores.
            if (!hasInteracted && !isIgnoringInput)
            {
                SmartographyPlayer player = interactor.GetComponent<SmartographyPlayer>();
                player.ReceiveInteraction(true, id);
                hasInteracted = true;
            }
        }
        public void InteractHold(Interactor interactor, bool isStartingHold) { }

        #endregion
    }
}
