/*
 * Tints a shot for its player: the renderer gets the player's lighter primary color scaled by a
 * random 0.8 to 1.0, and its particles the same color scaled by a random 0.3 to 0.5.
 */
using UnityEngine;
using player;
using core;

namespace minigame.Blasteroids {
	public class BlasteroidsShot : MonoBehaviour {
		[SerializeField] Renderer rendererWithMaterialToRecolor;
		[SerializeField] ParticleSystem particles;

		public void Initialize(PlayerProfile controllingPlayer){
			rendererWithMaterialToRecolor.RecolorMainTexture(controllingPlayer.GetPrimaryColorLighter().MultiplyBy(core.Random.Range(0.8f, 1.0f)));
			ParticleSystem.MainModule main = particles.main;
			main.startColor = new ParticleSystem.MinMaxGradient(controllingPlayer.GetPrimaryColorLighter().MultiplyBy(core.Random.Range(0.3f, 0.5f)));
		}
	}
}
