using System;
using core;
using UnityEngine;

namespace shared.move
{
    /// <summary>
    /// While enabled, eases an animator float toward a value read every frame, through the game's
    /// updater (so it holds still while paused).
    /// </summary>
    public class AnimatorSetFloat : IDisposable
    {
        private Animator animator;
        private string parameterName;
        private float lerpTime;
        private Callbacks.Float howToGetValue;
        private bool isEnabled;

        /// <summary>
        /// Each frame the parameter covers dt / lerpTime of the remaining gap to the value, so it
        /// settles in roughly lerpTime; a lerpTime of 0 or less sets the value at once.
        /// </summary>
        public AnimatorSetFloat(Animator animator, string parameterName, float lerpTime, Callbacks.Float howToGetValue)
        {
            this.animator = animator;
            this.parameterName = parameterName;
            this.lerpTime = lerpTime;
            this.howToGetValue = howToGetValue;
        }

        public void Enable()
        {
            if (!isEnabled)
            {
                Game.Instance.Updater.RegisterForUpdate(OnUpdate);
                isEnabled = true;
            }
        }

        public void Disable()
        {
            if (isEnabled)
            {
                Game.Instance.Updater.UnregisterForUpdate(OnUpdate);
                isEnabled = false;
            }
        }

        public void Dispose()
        {
            // The finalizer of an owner may call this after the game is gone.
            if (Game.Instance != null)
            {
                Disable();
            }
        }

        private void OnUpdate(float dt)
        {
            if (animator == null)
            {
                Disable();
                return;
            }

            float target = howToGetValue();
            float current = animator.GetFloat(parameterName);
            float step = lerpTime > 0f ? Mathf.Min(1f, dt / lerpTime) : 1f;
            animator.SetFloat(parameterName, current + (target - current) * step);
        }
    }
}
