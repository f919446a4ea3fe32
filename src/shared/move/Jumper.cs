/*
 * Gives the player a variable-height jump with coyote time. Initialize stores the ground check, an
 * optional onJump callback and the A button commands; EnableMovement and DisableMovement attach
 * and detach those commands on the profile. Pressing A starts a jump if the player is grounded or
 * within the coyote window. While A is held, Update forces upward velocity until jumpHoldTime runs
 * out. Releasing A, or disabling the component, ends that push early, so short taps give lower
 * jumps.
 */
using core;
using player;
using UnityEngine;

namespace shared.move
{
    public class Jumper : MovementComponentBase
    {
        private PlayerProfile playerProfile;

        [SerializeField] private Rigidbody myRigidbody;
        [SerializeField] private float jumpSpeed;

        [Tooltip("Max time to allow for holding jump before gravity takes hold.")]
        [SerializeField] private float jumpHoldTime;

        public float JumpSpeed
        {
            get { return jumpSpeed; }
        }

        public float JumpHoldTime
        {
            get { return jumpHoldTime; }
        }

        /// <summary>
        /// Remaining upward-push time. A negative value means no jump is active.
        /// </summary>
        private float jumpLeftTimer = -1;
        private const float coyoteTime_c = 0.15f; // in seconds, allows for jumping right after slipping off ground
        /// <summary>
        /// Remaining coyote time. A positive value still allows StartJump after leaving the ground.
        /// </summary>
        private float coyoteTimeout = -1;

        /// <summary>
        /// Called on every enabled Update, so it must be set. onJump may be null.
        /// </summary>
        private Callbacks.Bool isOnGround;
        private Callbacks.Void onJump;

        private core.command.ICommand jumpCommand_start;
        private core.command.ICommand jumpCommand_end;

        public void Initialize(PlayerProfile playerProfile, Callbacks.Bool isOnGround, Callbacks.Void onJump)
        {
            base.Initialize(playerProfile);

            this.playerProfile = playerProfile;

            jumpCommand_start = new core.command.ExecuteCommandPausable(StartJump);
            jumpCommand_end = new core.command.ExecuteCommandPausable(EndJump);

            this.isOnGround = isOnGround;
            this.onJump = onJump;
        }
        
        public override void EnableMovement()
        {
            // The guard keeps the commands from being added twice.
            if (IsMovementEnabled)
            {
                return;
            }
            base.EnableMovement();

            playerProfile.OnAButtonHit.Add(jumpCommand_start);
            playerProfile.OnAButtonReleased.Add(jumpCommand_end);
        }

        public override void DisableMovement()
        {
            base.DisableMovement();

            playerProfile.OnAButtonHit.Remove(jumpCommand_start);
            playerProfile.OnAButtonReleased.Remove(jumpCommand_end);
            // Stops any upward push that is under way when the component is disabled.
            EndJump();
        }

        /// <summary>
        /// Still goes through StartJump's ground and coyote check, so it does nothing in mid-air
        /// outside the window.
        /// </summary>
        public void ForceJump()
        {
            StartJump();
        }

        private void StartJump()
        {
            // If they're standing on the ground, if they just barely were, or if they're using a Coyote Boost,
            // begin a jump
            if (isOnGround() || coyoteTimeout > 0.0f)
            {
                jumpLeftTimer = jumpHoldTime;
                // Clearing the coyote timer stops a second jump from using the same window.
                coyoteTimeout = -1; // Use up the Coyote timer too, just in case

                if (onJump != null)
                {
                    onJump();
                }
            }
        }

        private void EndJump()
        {
            jumpLeftTimer = -1;
        }

        public void Update()
        {
            if (!IsMovementEnabled)
            {
                return;
            }

            if (jumpLeftTimer > 0.0f)
            {
                // Decremented before the check. With jumpHoldTime 0.3 at 60 fps, velocity is
                // forced on about 17 frames. A jumpHoldTime of 0 never forces it.
                jumpLeftTimer -= time.Time.deltaTime;
                if (jumpLeftTimer > 0.0f)
                {
                    // Only the vertical component is replaced. Horizontal velocity is kept.
                    myRigidbody.velocity = new Vector3(myRigidbody.velocity.x, jumpSpeed, myRigidbody.velocity.z);
                }
            }

            // The window is refreshed every grounded frame with no active jump. In the air it
            // counts down from 0.15 s, and it freezes while movement is disabled.
            if (isOnGround() && jumpLeftTimer < 0.0f)
            {
                coyoteTimeout = coyoteTime_c;
            }
            else
            {
                coyoteTimeout -= time.Time.deltaTime;
            }
        }
    }
}
