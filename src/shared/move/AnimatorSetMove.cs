/*
 * Bundles three AnimatorSetFloat drivers for locomotion: a normalized move speed, and walk and run
 * playback rates derived from absolute speed. Enable, Disable and Dispose forward to all three,
 * each guarded by a flag so repeated calls have no effect. The finalizer disables and then
 * disposes anything that was not already released.
 */
using System;
using core;
using UnityEngine;

namespace shared.move
{
    public class AnimatorSetMove : IDisposable
    {
        private AnimatorSetFloat moveSpeedSetter;
        private AnimatorSetFloat walkPlaybackSetter;
        private AnimatorSetFloat runPlaybackSetter;

        private bool hasBeenDisposed;
        private bool isEnabled;

        public AnimatorSetMove(Animator myAnimator, float walkStepDistance, float runStepDistance, float lerpTime,
            Callbacks.Float howToGetNormalizedMoveSpeed, Callbacks.Float howToGetAbsoluteMoveSpeed)
        {
            moveSpeedSetter =
                new AnimatorSetFloat(myAnimator, "Move_Speed", lerpTime, howToGetNormalizedMoveSpeed);

            // Playback rate is absolute speed divided by step distance. For example, a speed of 3
            // with walkStepDistance 1.5 plays the walk at 2×. A speed of exactly 0 gives rate 1
            // rather than 0.
            walkPlaybackSetter = new AnimatorSetFloat(myAnimator, "WalkAnimationSpeed", lerpTime,
                () =>
                {
                    var absMoveSpeed = howToGetAbsoluteMoveSpeed();
                    var walkAnimationSpeed = absMoveSpeed == 0 ? 1f : absMoveSpeed / walkStepDistance;
                    return walkAnimationSpeed;
                });

            // Same formula as the walk rate, but using runStepDistance.
            runPlaybackSetter = new AnimatorSetFloat(myAnimator, "RunAnimationSpeed", lerpTime, () =>
            {
                var absMoveSpeed = howToGetAbsoluteMoveSpeed();
                var walkAnimationSpeed = absMoveSpeed == 0 ? 1f : absMoveSpeed / runStepDistance;
                return walkAnimationSpeed;
            });
        }

        public void Dispose()
        {
            // The flag makes a second Dispose call, such as the one from the finalizer, do
            // nothing.
            if (!hasBeenDisposed)
            {
                moveSpeedSetter.Dispose();
                walkPlaybackSetter.Dispose();
                runPlaybackSetter.Dispose();

                hasBeenDisposed = true;
            }
        }

        ~AnimatorSetMove()
        {
            Disable();
            Dispose();
        }

        public void Enable()
        {
            if (!isEnabled)
            {
                moveSpeedSetter.Enable();
                walkPlaybackSetter.Enable();
                runPlaybackSetter.Enable();
                
                isEnabled = true;
            }
        }

        public void Disable()
        {
            if (isEnabled)
            {
                moveSpeedSetter.Disable();
                walkPlaybackSetter.Disable();
                runPlaybackSetter.Disable();
                
                isEnabled = false;
            }
        }
    }
}
