using UnityEngine;

namespace ui {
    /// <summary>
    /// Used (presumably on a per-particle basis) to stop playing particles at a certain time,
    /// for all existing subemitters.
    /// </summary>
    public class ParticleFreeze : MonoBehaviour {

        [SerializeField]
        private ParticleSystem myParticleSystem = null;

        [SerializeField]
        private float timeAtWhichToFreeze = 0f;

        public void OnEnable() {
            myParticleSystem.Play();
        }

        public void OnDisable() {
            // Stopping with clear removes the frozen particles, and OnEnable plays them again from
            // the start.
            myParticleSystem.Stop(false, ParticleSystemStopBehavior.StopEmittingAndClear);
        }

        public void Update() {
            // Pauses instead of stopping, which freezes the particles already alive at that
            // moment; the time check compares seconds of playback.
            if(myParticleSystem.time > timeAtWhichToFreeze && myParticleSystem.isPlaying) {
                myParticleSystem.Pause();
            }
        }
    }
}
