/*
 * Turns on a hurt box that splits the arena, after a flickering spark lead-in. Activate starts a
 * coroutine that plays a sound, enables the hurt box, and toggles the spark objects on a fixed
 * schedule before enabling the hurt box's first child. Deactivate stops that coroutine and turns
 * everything off. hasActivated means each call acts only from the opposite state.
 */
using core;

using UnityEngine;
using audio;


namespace minigame.ZapBalloons
{
    public class ZapBalloonsBisector : MonoBehaviour
    {
        [SerializeField, Tooltip("The spark effect objects, which are only enabled when the bisecting hurt box is turned on.")]
        private GameObject[] sparkEffectObjects;
        [SerializeField, Tooltip("The hurt box to be enabled, causing bisection of the arena.")]
        private GameObject hurtBox;
        [SerializeField, Tooltip("A 2D SFX to begin playing when this begins to flicker.")]
        private AudioPlayer arenaSFX;

        private bool hasActivated;

        /// <summary>
        /// Calling this again while active only logs a warning.
        /// </summary>
        public void Activate()
        {
            if (!this.hasActivated)
            {
                this.hasActivated = true;
                this.StartCoroutine(this.FlickerThenActivate());
            }
            else
            {
                core.Logger.Warning("ZapBalloonsBisector \"" + this.gameObject.name + "\" is already active!");
            }         
        }
        private System.Collections.IEnumerator FlickerThenActivate()
        { 
            this.arenaSFX.Play(0f);
            // The hurt box root is enabled at once; its first child is enabled only after the last
            // flicker.
            this.hurtBox.SetActive(true);
            this.Flicker(true);
            yield return new WaitForSeconds(0.2f);
            this.Flicker(false);
            yield return new WaitForSeconds(0.1f);
            this.Flicker(true);
            yield return new WaitForSeconds(0.2f);
            this.Flicker(false);
            yield return new WaitForSeconds(0.5f);
            this.Flicker(true);
            yield return new WaitForSeconds(0.1f);
            this.Flicker(false);
            yield return new WaitForSeconds(0.2f);
            this.Flicker(true);
            // Waiting for the end of the frame gives a flash lasting a single frame.
            yield return new WaitForEndOfFrame();
            this.Flicker(false);
            yield return new WaitForSeconds(0.1f);
            this.Flicker(true);
            yield return new WaitForEndOfFrame();
            this.Flicker(false);
            yield return new WaitForSeconds(0.15f);
            this.Flicker(true);
            this.hurtBox.transform.GetChild(0).gameObject.SetActive(true);
        }
        private void Flicker(bool isOn)
        {
            for (int i = 0; i < this.sparkEffectObjects.Length; i++)
            {
                this.sparkEffectObjects[i].SetActive(isOn);
            }
        }
        public void Deactivate()
        {
            if (this.hasActivated)
            {
                // Because the coroutine may be stopped mid-flicker, every piece is reset
                // explicitly so Activate can run again.
                this.StopAllCoroutines();
                this.Flicker(false);
                this.hurtBox.transform.GetChild(0).gameObject.SetActive(false);
                this.hurtBox.gameObject.SetActive(false);
                this.hasActivated = false;
            }
        }
    }
}
