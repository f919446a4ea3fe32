using core;
using System.Diagnostics;
using UnityEngine;

namespace time
{
    /* 
     * Anims that keep running during pauses, driven by unscaled time.
     */
    public class AnimatorNoPause : MonoBehaviour
    {
        [SerializeField]
        private Animator myAnimator = null;

        public void Awake()
        {
            // Unscaled time keeps the animator running when the time scale is 0.
            this.myAnimator.updateMode = AnimatorUpdateMode.UnscaledTime;
        }
    }

    /* 
     * Times how long it takes to process a frame, from the start of FixedUpdate until FrameTimer_Stop calls Stop during LateUpdate.
     * Only measures while ShouldBeActive is set, and reports the elapsed time in seconds through the callback given to Initialize.
    */
    public class FrameTimer_Start : MonoBehaviour
    {
        private Stopwatch stopwatch = new Stopwatch();
        private bool hasFrameEnded = false;
        private Callbacks.VDouble onTimeElapsed = null;

        public bool ShouldBeActive { private get; set; }

        public void Initialize(Callbacks.VDouble onTimeElapsed)
        {
            this.onTimeElapsed = onTimeElapsed;
            this.ShouldBeActive = false;
            // Starts marked ended, so the first active FixedUpdate begins a measurement.
            this.hasFrameEnded = true;
        }

        public void FixedUpdate()
        {
            // Starts only when the last measurement has finished, so several FixedUpdates in one
            // frame do not restart the stopwatch.
            if (this.hasFrameEnded && this.ShouldBeActive)
            {
                this.stopwatch.Reset();
                this.stopwatch.Start();
                this.hasFrameEnded = false;
            }
        }

        public void Stop()
        {
            if (!hasFrameEnded)
            {
                this.hasFrameEnded = true;
                this.stopwatch.Stop();

                // Assumes 10,000,000 ticks per second; e.g. 160,000 ticks reports as 0.016
                // seconds.
                this.onTimeElapsed(this.stopwatch.ElapsedTicks * 1e-7);
            }
        }
    }

    /* 
     * Tells its instance of FrameTimer_Start to Stop.
     * */
    public class FrameTimer_Stop : MonoBehaviour
    {
        private FrameTimer_Start start = null;

        public void Initialize(FrameTimer_Start start)
        {
            this.start = start;
        }

        public void LateUpdate()
        {
            // Initialize must run before the first LateUpdate, or start is null.
            this.start.Stop();
        }
    }

    /* 
     * Particle systems that keep running during pauses, driven by deltaTimeNoPause.
     * */
    public class ParticleSystemNoPause : MonoBehaviour
    {
        [SerializeField]
        private ParticleSystem myParticleSystem = null;

        public void Update()
        {
            // Restart is false, so each frame adds this step to the existing simulation.
            this.myParticleSystem.Simulate(time.Time.deltaTimeNoPause, true, false);
        }
    }
}
