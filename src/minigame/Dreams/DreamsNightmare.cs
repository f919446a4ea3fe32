/*
 * Colored effect object that fades its renderers in or out each time it enters a trigger carrying
 * a WallTag. Initialize takes its full alpha from the given color, starts fully transparent and
 * tints its particles to a darker shade of that color. Recolor toggles between the two ends and
 * ignores hits while a fade is still running.
 */
using core;
using shared;
using System;
using UnityEngine;
using Random = core.Random;

namespace minigame.Dreams {
	public class DreamsNightmare : MonoBehaviour {
		/// <summary>
		/// DreamsPlayer also uses this as the health lost per fruit hit and as the HealthBox damage
		/// value.
		/// </summary>
		public const double dreamingDamage_c = 5;

		[SerializeField]
		private Renderer[] recolorThese;

		private float currentAlpha;
		private float maxAlpha;

		private Color color;

		private ParticleSystem particles;

		// -- Init

		public void Initialize(Color color) {
			this.color = color;
			maxAlpha = color.a;

			StepRecolor(color, 0f);

			particles = gameObject.GetComponentInChildrenOrThrow<ParticleSystem>();
			var main = particles.main;
			main.startColor = new ParticleSystem.MinMaxGradient(((Color32)color).MultiplyBy(Random.Range(0.3f, 0.5f)));
		}

		// -- Collisions

		public void OnTriggerEnter(Collider other) {
			var poisonDamage = other.GetComponent<common.WallTag>();
			if (poisonDamage != null) {
				
				Recolor(color);
			}
		}

		private void Recolor(Color color) {
			// Any alpha strictly between 0 and maxAlpha means a fade is in progress, so the hit is
			// ignored.
			if (currentAlpha != 0f && currentAlpha != maxAlpha) {
				return;
			}
			if (currentAlpha == maxAlpha) {
				particles.Stop(true, ParticleSystemStopBehavior.StopEmitting);
			}
			this.StartCoroutineSequence(
				Coroutines.DoIn(currentAlpha == 0f ? 0.25f : 0f, () => {
					if (currentAlpha == 0f) {
						particles.Play();
					}
				}),
				Coroutines.LerpArbitrary<float>(
						f => {
							currentAlpha = f;
							StepRecolor(color, f);
						},
						currentAlpha,
						(currentAlpha == maxAlpha ? 0f : maxAlpha),
						true,
						0.25f,
						CoroutineLerps.Linear,
						() => {
							// Snaps the final value into the valid range so the equality checks in
							// Recolor match again on the next hit.
							currentAlpha = Mathf.Clamp(currentAlpha, 0f, maxAlpha);
							StepRecolor(color, currentAlpha);
						}
				)
			);
		}

		private void StepRecolor(Color color, float alpha) {
			color = new Color(color.r, color.g, color.b, alpha);
			for (int c = 0; c < recolorThese.Length; c++) {
				recolorThese[c].JustRecolorMainTexture(color);
			}
		}
	}
}
