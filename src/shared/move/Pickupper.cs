using System.Collections.Generic;
using core.command;
using player;
using UnityEngine;

namespace shared.move
{
    /// <summary>
    /// Picks up with the A button the PickupableBase it touches (collision or trigger) and carries
    /// it as a child of holdPoint; A again puts it down where it is, if it allows.
    /// </summary>
    public class Pickupper : MovementComponentBase
    {
        [SerializeField, Tooltip("Where carried objects are held; this object when unset.")]
        private Transform holdPoint;

        private PlayerProfile playerProfile;
        private ICommand pickupCommand;
        /// <summary>
        /// The touching objects that belong to a pickupable (an object of several colliders is in
        /// reach while any of them touches).
        /// </summary>
        private List<GameObject> inReach = new List<GameObject>();
        private PickupableBase heldObject;
        private Transform heldObjectOriginalParent;

        public override void Initialize(PlayerProfile playerProfile)
        {
            base.Initialize(playerProfile);
            this.playerProfile = playerProfile;
            pickupCommand = new ExecuteCommandPausable(OnPickupInput);
            if (holdPoint == null)
            {
                holdPoint = transform;
            }
        }

        public override void EnableMovement()
        {
            if (IsMovementEnabled)
            {
                return;
            }
            base.EnableMovement();
            playerProfile.OnAButtonHit.Add(pickupCommand);
        }

        public override void DisableMovement()
        {
            base.DisableMovement();
            playerProfile.OnAButtonHit.Remove(pickupCommand);
        }

        public void OnCollisionEnter(Collision collision)
        {
            AddInReach(collision.gameObject);
        }

        public void OnCollisionExit(Collision collision)
        {
            RemoveInReach(collision.gameObject);
        }

        public void OnTriggerEnter(Collider other)
        {
            AddInReach(other.gameObject);
        }

        public void OnTriggerExit(Collider other)
        {
            RemoveInReach(other.gameObject);
        }

        private void AddInReach(GameObject other)
        {
            if (other.GetComponentInParent<PickupableBase>() != null && !inReach.Contains(other))
            {
                inReach.Add(other);
            }
        }

        private void RemoveInReach(GameObject other)
        {
            inReach.Remove(other);
        }

        /// <summary>
        /// Puts down what is held, if it allows; otherwise picks up the nearest free object in
        /// reach.
        /// </summary>
        private void OnPickupInput()
        {
            if (heldObject != null)
            {
                if (heldObject.CanPutDown())
                {
                    heldObject.transform.SetParent(heldObjectOriginalParent, true);
                    PickupableBase putDown = heldObject;
                    heldObject = null;
                    putDown.OnPutDown(this);
                }
                return;
            }

            inReach.RemoveAll(p => p == null);
            PickupableBase nearest = null;
            float nearestDistance = float.MaxValue;
            foreach (GameObject touching in inReach)
            {
                PickupableBase candidate = touching.GetComponentInParent<PickupableBase>();
                if (candidate == null)
                {
                    continue;
                }
                float distance = (candidate.transform.position - holdPoint.position).sqrMagnitude;
                if (!candidate.IsHeld && distance < nearestDistance)
                {
                    nearest = candidate;
                    nearestDistance = distance;
                }
            }

            if (nearest != null)
            {
                heldObject = nearest;
                heldObjectOriginalParent = nearest.transform.parent;
                nearest.transform.SetParent(holdPoint, false);
                nearest.transform.localPosition = Vector3.zero;
                nearest.OnPickup(this);
            }
        }
    }
}
