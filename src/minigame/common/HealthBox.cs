using core;
using shared;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace minigame.common
{
    /// <summary>
    /// Health holder that buffers damage from collisions, applies it once per physics step, plays a
    /// damage animation, and then flickers while invincible. Initialize must run before collisions
    /// arrive.
    /// </summary>
    public class HealthBox : MonoBehaviour, IHaveCollisionProxy, IObserver
    {
        #region External object indicating damage stuff

        #region External components for damage reactions.

        /*
            These components are primarily for stopping input or movement-based scripts from executing while
            the damage animation plays.
        */
        [SerializeField]
        [Tooltip("Any movement or input components that should be disabled during the animation for taking damage.")]
        List<MonoBehaviour> disableForDamageAnimation;

        #endregion

        #region The animation for a damage reaction.

        /*
            For the animation indicating damage, we need a few things, but often they exist on the same other prefab.
        */
        [SerializeField]
        [Tooltip("This should, in itself or some child, contain the Animator that will indicate damage.")]
        GameObject damageAnimatorContainer;
        Animator damageAnimator;

        /*
            If we've specified this damageAnimator as needing a "trigger" for after-the-fact input, instead of
            simply being a one-shot that starts playing when it's enabled, we use this value. (I assume
            that the trigger has a returning "idle" animation.)
        */
        [SerializeField]
        [Tooltip("If this trigger name is specified, instead of assuming the damageAnimator is a one-shot, damageAnimator.SetTrigger(this name) will be called.")]
        string damageAnimationTriggerName;

        /*
            The damage animation ideally reports when it's done, so we know to reenable all the other
            scripts. This is our ally.
        */
        AnimatorAlerter animationDoneAlerter;

        #endregion

        [SerializeField]
        [Tooltip("A visual component of the object with health, so it can flicker for invincibility frames. Leave out if undesired.")]
        GameObject visualObjectContainer;
        Renderer visualObject;

        bool isDamageAnimatorAOneShot { get { return string.IsNullOrEmpty(damageAnimationTriggerName); } }

        #endregion

        #region Invincibility frames

        bool isInvincible;
        [SerializeField]
        [Tooltip("If using I-frames, for how long to be invincible.")]
        float invincibilityTime = 1f;
        /// <summary>
        /// Seconds between flickers. Each flicker hides the renderer for about one frame.
        /// </summary>
        float timeBetweenFlickers_c = 0.2f;

        #endregion

        [SerializeField]
        [Tooltip("If true, only the last of any simultaneous damage sources will apply its damage. (Which one is last might not be well-defined.)")]
        bool shouldIgnoreMultipleSources;

        #region Do stuff when health is gone.

        Callbacks.Void onHealthGone;

        #endregion

        public Box<double> Health { get; set; }

        #region Collision!!!

        double outstandingDamage;
        /// <summary>
        /// Sources already counted since the last FixedUpdate, so a source that touches twice in
        /// one step is not counted twice.
        /// </summary>
        List<GameObject> wasDamagedBy = new List<GameObject>();

        #region Handles different types of ways to get damage.

        public delegate double GetDamage(GameObject go);
        GetDamage howToGetDamage;

        /// <summary>
        /// Reads the damage from a shared.objectWith.Double component on the colliding object.
        /// </summary>
        public static double GetDamageDefault(GameObject go)
        {
            return go.GetComponent<shared.objectWith.Double>().Value;
        }

        #endregion

        #endregion

        /*
            For games specifically in last man standing mode, we have this, to prevent the game running after the win condition has occurred.
        */
        bool isGameRunning;
        
        public void Initialize(double initialHealth, GetDamage howToGetDamage, AnimatorAlerter animatorAlerter, Callbacks.Void onHealthGone)
        {
            Health = new Box<double>(initialHealth);

            // When no damage function is given, GetDamageDefault is used.
            this.howToGetDamage = howToGetDamage ?? new GetDamage(GetDamageDefault);
            animationDoneAlerter = animatorAlerter;
            this.onHealthGone = onHealthGone;

            // Lets changes made to Health from outside also lead to the health-gone handling.
            Health.onChanged += CheckForExternalDeath;

            damageAnimator = damageAnimatorContainer.GetComponentInChildrenOrThrow<Animator>();
            // A SkinnedMeshRenderer is preferred over any other Renderer.
            visualObject = visualObjectContainer == null ? null :
                     visualObjectContainer.GetComponentInChildren<SkinnedMeshRenderer>() ??
                     visualObjectContainer.GetComponentInChildren<Renderer>();

            isGameRunning = true;
        }

        public void OnDestroy()
        {
            Health.onChanged -= CheckForExternalDeath;
        }

        public void HandleCollisionEnter(GameObject other, string args)
        {
            if (isGameRunning &&
                    !isInvincible && !wasDamagedBy.Contains(other))
            {
                double mydmg = howToGetDamage(other);
                if (shouldIgnoreMultipleSources)
                {
                    // With this option, the last source counted in this step replaces the earlier
                    // ones instead of adding to them.
                    outstandingDamage = mydmg;
                }
                else
                {
                    outstandingDamage += mydmg;
                }
                wasDamagedBy.Add(other);
            }
        }

        public void HandleCollisionExit(GameObject other, string args)
        {
        }

        public void FixedUpdate()
        {
            if (!isGameRunning)
            {
                return;
            }
            if (outstandingDamage != 0)
            {
                // Positive damage is applied only when not invincible and starts invincibility and
                // the animation. Negative values act as healing and are applied even while
                // invincible, without any animation.
                if (!isInvincible && outstandingDamage > 0)
                {
                    Health.Value -= outstandingDamage;
                    isInvincible = true;
                    AnimateDamage();
                }
                else if (outstandingDamage < 0)
                {
                    Health.Value -= outstandingDamage;
                }
                // Any positive damage arriving during invincibility is dropped, not carried into a
                // later step.
                outstandingDamage = 0;
                wasDamagedBy.Clear();
            }
        }

        void AnimateDamage()
        {
            // The observer is removed again only on the surviving path in Alert.
            animationDoneAlerter.AddObserver(this);

            if (isDamageAnimatorAOneShot)
            {
                damageAnimator.enabled = true;

                // This will cause the animation to start the aniation from 0% of the way through, in normalized time. 
                damageAnimator.Play(0, 0, 0);
            }
            else
            {
                damageAnimator.SetTrigger(damageAnimationTriggerName);
            }

            SetDisableStates(true);
        }

        public void Alert(IObservable alerter, string msg)
        {
            // Any alert whose message lacks this text is ignored.
            if (!msg.Contains("Damage animation finished"))
            {
                return;
            }
            if (!isGameRunning)
            {
                return;
            }
            if (alerter is AnimatorAlerter && (alerter as AnimatorAlerter) == animationDoneAlerter)
            {
                // At zero or below, the disabled behaviours stay disabled and onHealthGone is
                // called instead of recovering.
                if (Health.Value <= 0)
                {
                    onHealthGone();
                }
                else
                {
                    SetDisableStates(false);
                    if (isDamageAnimatorAOneShot)
                    {
                        damageAnimator.enabled = false;
                    }
                    animationDoneAlerter.RemoveObserver(this);
                    if (visualObject != null)
                    {
                        StartCoroutine(FlickerIFrames());
                    }
                    else
                    {
                        // With no renderer there is no flicker, so invincibility ends right away.
                        isInvincible = false;
                    }
                }
            }
        }

        // All this does is set the behaviours in this.disableForDamageAnimation to either enabled or disabled.
        void SetDisableStates(bool shouldDisable)
        {
            for (int i = 0; i < disableForDamageAnimation.Count; i++)
            {
                disableForDamageAnimation[i].enabled = !shouldDisable;
            }
        }

        IEnumerator FlickerIFrames()
        {
            float t = 0;
            float tFlicker = 0;
            // Invincibility lasts about invincibilityTime, counted with time.Time.deltaTime. It
            // ends when this coroutine finishes.
            while (t <= invincibilityTime)
            {
                if (tFlicker > timeBetweenFlickers_c)
                {
                    tFlicker -= timeBetweenFlickers_c;
                    visualObject.enabled = false;
                    // Hidden for one frame, then shown after a second frame. Time still
                    // accumulates across both frames.
                    yield return null;

                    t += time.Time.deltaTime;
                    tFlicker += time.Time.deltaTime;

                    yield return null;

                    visualObject.enabled = true;
                }
                else
                {
                    yield return null;
                }
                t += time.Time.deltaTime;
                tFlicker += time.Time.deltaTime;
            }
            isInvincible = false;
            CheckForExternalDeath();
        }

        /// <summary>
        /// Health dropped to zero or below from outside while no damage was pending. A tiny
        /// positive amount is queued so FixedUpdate takes the damage path, which plays the
        /// animation and then calls onHealthGone.
        /// </summary>
        void CheckForExternalDeath()
        {
            if (outstandingDamage != 0)
            {
                return;
            }
            if (Health.Value > 0)
            {
                return;
            }
            outstandingDamage = 0.00001;
        }

        public void OnGameEnd()
        {
            isGameRunning = false;
        }
    }
}
