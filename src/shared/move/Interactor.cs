/*
 * Lets a player trigger nearby interactables with the A or B button. Collision enter and exit keep
 * a list of the IInteractable components currently overlapped. Button presses call InteractHit on
 * each one. Hold starts and releases are stored and then forwarded as InteractHold once, in the
 * next unpaused Update. Initialize must run before EnableMovement, because it stores the profile
 * and creates the commands. EnableMovement and DisableMovement add and remove those commands on
 * the profile's button events, according to the four flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using core;
using core.command;
using player;
using time;
using UnityEngine;
using UnityEngine.Serialization;

namespace shared.move
{
    public class Interactor : MovementComponentBase, IHaveCollisionProxy
    {
        /// <summary>
        /// Kept in order of entry. Entering the same object twice adds it twice, and each exit
        /// removes one occurrence.
        /// </summary>
        private List<IInteractable> currentlyOverInteractables = new List<IInteractable>();
        private PlayerProfile playerProfile;
        /// <summary>
        /// One command object is shared by the A and B press flags, so enabling both registers the
        /// same command on both events.
        /// </summary>
        private ICommand pressCommand;
        private ICommand holdStartCommand;
        private ICommand holdEndCommand;
        [SerializeField] private CollisionProxy collisionProxy;

        [FormerlySerializedAs("shouldUseA")]
        [SerializeField] private bool shouldUsePressA;
        [FormerlySerializedAs("shouldUseB")]
        [SerializeField] private bool shouldUsePressB;

        [Tooltip("Some interactors might need some sort of behavior on holding a button and not just pressing.")]
        [SerializeField] private bool shouldUseHoldA;
        [Tooltip("Some interactors might need some sort of behavior on holding a button and not just pressing.")]
        [SerializeField] private bool shouldUseHoldB;
        /// <summary>
        /// Tri-state value: true means a hold started, false means a release happened, and null
        /// means nothing is waiting for Update.
        /// </summary>
        private bool? isInputHeld;

        public override void Initialize(PlayerProfile playerProfile)
        {
            base.Initialize(playerProfile);
            this.playerProfile = playerProfile;

            if (shouldUsePressA || shouldUsePressB)
            {
                // Commands are created only for the enabled flags. The enable and disable methods
                // test the same flags, so they never add or remove a command that was not created.
                pressCommand = new ExecuteCommandPausable(OnInputHit);
            }

            if (shouldUseHoldA || shouldUseHoldB)
            {
                holdStartCommand = new ExecuteCommandPausable(OnInputHoldStart);
                holdEndCommand = new ExecuteCommand(OnInputHoldEnd);
            }
        }

        public override void EnableMovement()
        {
            bool wasMovementEnabled = IsMovementEnabled;
            base.EnableMovement();

            if (wasMovementEnabled)
            {
                return;
            }

            // Added only when movement was off, so enabling twice keeps one copy for DisableMovement
            // to remove.
            if (shouldUsePressA)
            {
                playerProfile.OnAButtonHit.Add(pressCommand);
            }

            if (shouldUsePressB)
            {
                playerProfile.OnBButtonHit.Add(pressCommand);
            }

            if (shouldUseHoldA)
            {
                playerProfile.OnAButtonHit.Add(holdStartCommand);
                playerProfile.OnAButtonReleased.Add(holdEndCommand);
            }

            if (shouldUseHoldB)
            {
                playerProfile.OnBButtonHit.Add(holdStartCommand);
                playerProfile.OnBButtonReleased.Add(holdEndCommand);
            }
        }

        public override void DisableMovement()
        {
            // Don't bother disabling again if already disabled
            if (IsMovementEnabled)
            {
                // Removal mirrors EnableMovement exactly, flag by flag, so every command added
                // there is taken off here.
                if (shouldUsePressA)
                {
                    playerProfile.OnAButtonHit.Remove(pressCommand);
                }

                if (shouldUsePressB)
                {
                    playerProfile.OnBButtonHit.Remove(pressCommand);
                }

                if (shouldUseHoldA)
                {
                    playerProfile.OnAButtonHit.Remove(holdStartCommand);
                    playerProfile.OnAButtonReleased.Remove(holdEndCommand);
                }

                if (shouldUseHoldB)
                {
                    playerProfile.OnBButtonHit.Remove(holdStartCommand);
                    playerProfile.OnBButtonReleased.Remove(holdEndCommand);
                }
            }

            // Runs even when movement was already disabled.
            base.DisableMovement();
        }

        private void OnInputHit()
        {
            for (int i = 0; i < currentlyOverInteractables.Count; i++)
            {
                currentlyOverInteractables[i].InteractHit(this);
            }
        }

        private void OnInputHoldStart()
        {
            isInputHeld = true;
        }

        private void OnInputHoldEnd()
        {
            isInputHeld = false;
        }

        public void Update()
        {
            // An early return leaves a pending hold value in place, so it is delivered on the
            // first Update after unpausing.
            if (!IsMovementEnabled || time.Time.IsPaused())
            {
                return;
            }

            // Each change of hold state reaches interactables once, not every frame. If a press
            // and a release both arrive before one Update, only the release (false) is forwarded.
            if (isInputHeld == true)
            {
                for (int i = 0; i < currentlyOverInteractables.Count; i++)
                {
                    currentlyOverInteractables[i].InteractHold(this, true);
                }

                isInputHeld = null;
            }
            else if (isInputHeld == false)
            {
                for (int i = 0; i < currentlyOverInteractables.Count; i++)
                {
                    currentlyOverInteractables[i].InteractHold(this, false);
                }

                isInputHeld = null;
            }
        }

        public void HandleCollisionEnter(GameObject other, string args)
        {
            var monoBehs = other.GetComponents<MonoBehaviour>();

            // Only components on the other object itself are checked, not its parents or children.
            var interactables = monoBehs.Where(mb => mb is IInteractable);

            currentlyOverInteractables.AddRange(interactables.Select(mb => mb as IInteractable));
        }

        public void HandleCollisionExit(GameObject other, string args)
        {
            if (other == null)
            {
                // A destroyed MonoBehaviour compares equal to null through UnityEngine.Object's
                // Equals, so this removes interactables whose objects are gone.
                currentlyOverInteractables.RemoveAll(i => i.Equals(null));
                return;
            }

            var monoBehs = other.GetComponents<MonoBehaviour>();

            var interactables = monoBehs.Where(mb => mb is IInteractable);

            foreach (var interactable in interactables)
            {
                currentlyOverInteractables.Remove(interactable as IInteractable);
            }
        }
    }
}
