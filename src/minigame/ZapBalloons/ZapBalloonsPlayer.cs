/*
 * Runs as a small state machine driven by button commands and Update: Charge moves idle to
 * charging, StopCharging returns to idle, Shoot enters shooting, Update ends a shot after
 * ShootDuration, and TakeHit can end in knockedOut. The movement components are switched off while
 * charging or shooting and switched back on when the player returns to idle. Initialize must run
 * first, since it creates the command objects that EnableInput registers and DisableInput removes.
 * Charge, invincibility and health are the state that hits, shots and the timers in Update share.
 */
using core;
using core.command;
using player;
using shared;
using shared.move;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace minigame.ZapBalloons
{
    /// <summary>
    /// A player of Zap Balloons: moves with the stick, gathers charge with one press of B each
    /// (standing still while B is held), and with A fires a zap straight ahead along Visual.forward
    /// whose hurt box grows with the charge spent. Touching another player's zap or a live bisector
    /// (a trigger on the "AI" layer) costs a heart; with no hearts left the player is out.
    /// </summary>
    public class ZapBalloonsPlayer : MinigamePlayer
    {
        /// <summary>
        /// Only TakeHit sets knockedOut, and no code moves the state out of it again.
        /// </summary>
        public enum State
        {
            idle,
            charging,
            shooting,
            knockedOut
        }

        /// <summary>
        /// Seconds a zap's hurt box lasts; the player cannot move or charge meanwhile.
        /// </summary>
        public const float ShootDuration = 0.5f;

        /// <summary>
        /// Each accepted B press adds one, so sixteen press-and-release cycles reach the cap.
        /// </summary>
        public const int maxCharge_c = 16;
        /// <summary>
        /// The hurt box scale at full charge; with no charge it is 1. The zap is 0.6 of the scale
        /// wide and reaches 5 times the scale ahead.
        /// </summary>
        public const float maxHurtboxScale_c = 3f;

        /// <summary>
        /// These components are all enabled or all disabled together by SetMovement.
        /// </summary>
        [SerializeField]
        private List<MovementComponentBase> movementComponents;
        [SerializeField, Tooltip("Turns toward the input; zaps fire along its forward.")]
        private Transform visual;
        [SerializeField]
        private Rigidbody myRigidbody;
        [SerializeField, Tooltip("Seconds without damage after losing a heart.")]
        private float invincibilityTime = 1.5f;

        public Transform Visual { get { return visual; } }

        public State CurrentState { get; private set; }

        /// <summary>
        /// Stays between 0 and maxCharge_c, and drops to 0 after a shot or a hit.
        /// </summary>
        private int currentCharge;
        private float shootTimeLeft;
        private float invincibilityTimeLeft;
        /// <summary>
        /// When this is false, the player takes no damage and does not get movement back after a
        /// shot.
        /// </summary>
        private bool isGameRunning;

        private RawImage heartIcon;
        private int health;
        private Callbacks.VInt onKnockedOut;

        private ICommand shootCommand;
        private ICommand chargeCommand;
        private ICommand chargeReleasedCommand;

        /// <summary>
        /// The heart icon's children are the hearts, one per point of health.
        /// </summary>
        public void Initialize(PlayerProfile playerProfile, RawImage heartIcon, Callbacks.VInt onKnockedOut)
        {
            Initialize(playerProfile);
            this.heartIcon = heartIcon;
            this.onKnockedOut = onKnockedOut;
            // The starting health is the number of heart children, so an icon with three children
            // gives three hearts.
            health = heartIcon.transform.childCount;

            for (int i = 0; i < movementComponents.Count; ++i)
            {
                movementComponents[i].Initialize(playerProfile);
            }

            // The commands are created once so that DisableInput can remove the same instances
            // that EnableInput added.
            shootCommand = new ExecuteCommand(Shoot);
            chargeCommand = new ExecuteCommand(Charge);
            chargeReleasedCommand = new ExecuteCommand(StopCharging);
            CurrentState = State.idle;
        }

        public int GetCurrentCharge()
        {
            return currentCharge;
        }

        public float GetZapHurtboxScale()
        {
            // The charge is mapped linearly onto the range 1 to 3. For example, a charge of 8
            // gives 8/16 = 0.5 and a scale of 2, while a charge of 16 gives 3.
            return Mathf.Lerp(1f, maxHurtboxScale_c, (float)currentCharge / maxCharge_c);
        }

        public override void OnGameStart()
        {
            isGameRunning = true;
            EnableInput();
        }

        public override void OnGameEnd()
        {
            isGameRunning = false;
            DisableInput();
        }

        protected override void EnableInput()
        {
            playerProfile.OnAButtonHit.Add(shootCommand);
            playerProfile.OnBButtonHit.Add(chargeCommand);
            playerProfile.OnBButtonReleased.Add(chargeReleasedCommand);
            SetMovement(true);
        }

        public override void DisableInput()
        {
            playerProfile.OnAButtonHit.Remove(shootCommand);
            playerProfile.OnBButtonHit.Remove(chargeCommand);
            playerProfile.OnBButtonReleased.Remove(chargeReleasedCommand);
            SetMovement(false);
        }

        public void OnDestroy()
        {
            // The profile is null if Initialize never ran, and this check keeps DisableInput from
            // using it.
            if (playerProfile != null)
            {
                DisableInput();
            }
        }

        private void SetMovement(bool isEnabled)
        {
            for (int i = 0; i < movementComponents.Count; ++i)
            {
                if (isEnabled)
                {
                    movementComponents[i].EnableMovement();
                }
                else
                {
                    movementComponents[i].DisableMovement();
                }
            }

            if (!isEnabled && myRigidbody != null)
            {
                // Without this, the body would keep sliding while the player is meant to stand
                // still.
                myRigidbody.velocity = Vector3.zero;
            }
        }

        private void Charge()
        {
            // A second B press while already charging or shooting is ignored. B must be released
            // (StopCharging) before the next press adds charge.
            if (CurrentState != State.idle)
            {
                return;
            }

            CurrentState = State.charging;
            currentCharge = Mathf.Min(maxCharge_c, currentCharge + 1);
            SetMovement(false);
        }

        private void StopCharging()
        {
            if (CurrentState == State.charging)
            {
                CurrentState = State.idle;
                SetMovement(true);
            }
        }

        private void Shoot()
        {
            // A shot is allowed while charging. It switches the state to shooting, so the later B
            // release changes nothing.
            if (CurrentState == State.shooting || currentCharge <= 0)
            {
                return;
            }

            float scale = GetZapHurtboxScale();
            // A full charge fires the bonus zap.
            GameObject hurtBox = ResourceLoader.Instantiate(currentCharge >= maxCharge_c ? "Minigame/ZapBalloons/HurtBox_Bonus" : "Minigame/ZapBalloons/HurtBox_Player", true, visual, false);
            hurtBox.transform.localRotation = Quaternion.identity;
            // The centre is placed 2.5×scale ahead, which is half of the 5×scale length. At scale
            // 2, the box is 1.2 wide and 10 long, with its centre 5 ahead.
            hurtBox.transform.localPosition = Vector3.forward * scale * 2.5f;
            hurtBox.transform.localScale = new Vector3(scale * 0.6f, 1f, scale * 5f);
            // The box is destroyed on the same duration as shootTimeLeft, so the zap disappears as
            // the shooting state ends.
            DestroyAfterTime.AddTo(hurtBox, ShootDuration);

            currentCharge = 0;
            CurrentState = State.shooting;
            shootTimeLeft = ShootDuration;
            SetMovement(false);
        }

        public void Update()
        {
            if (invincibilityTimeLeft > 0f)
            {
                // The timer may go slightly negative, and the checks only test whether it is above
                // zero.
                invincibilityTimeLeft -= time.Time.deltaTime;
            }

            if (CurrentState == State.shooting)
            {
                shootTimeLeft -= time.Time.deltaTime;
                if (shootTimeLeft <= 0f)
                {
                    CurrentState = State.idle;
                    // If the game ended during the shot, movement stays disabled.
                    if (isGameRunning)
                    {
                        SetMovement(true);
                    }
                }
            }
        }

        public void OnTriggerEnter(Collider other)
        {
            // Routing enter through stay makes the first contact count. Stay then hits again once
            // invincibility runs out while the player is still touching the trigger.
            OnTriggerStay(other);
        }

        public void OnTriggerStay(Collider other)
        {
            if (!isGameRunning || CurrentState == State.knockedOut || invincibilityTimeLeft > 0f || other.gameObject.layer != LayerMask.NameToLayer("AI"))
            {
                return;
            }

            // This player's own zap does not hurt it.
            IHavePlayerIndex owner = other.GetComponentInParent<IHavePlayerIndex>();
            // A trigger with no owner, such as a bisector, always counts as a hit.
            if (owner != null && owner.playerIndex == playerIndex)
            {
                return;
            }

            TakeHit();
        }

        private void TakeHit()
        {
            --health;
            // Health is decremented first, so the index points at the last heart still shown. With
            // three hearts, the first hit hides child 2.
            heartIcon.transform.GetChild(health).gameObject.SetActive(false);
            invincibilityTimeLeft = invincibilityTime;
            // A hit breaks the charge.
            currentCharge = 0;

            if (health <= 0)
            {
                // The flag and state are set before the callback runs, so no further hits or
                // re-enabled movement can follow.
                isGameRunning = false;
                CurrentState = State.knockedOut;
                DisableInput();
                gameObject.SetActive(false);
                onKnockedOut(playerIndex);
            }
            else if (CurrentState == State.charging)
            {
                // A hit while shooting leaves the shot running, and only charging is cancelled
                // back to idle.
                CurrentState = State.idle;
                SetMovement(true);
            }
        }
    }
}
