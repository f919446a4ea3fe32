/*
 * When the orb is shot, it greys out the orb, swaps in a sad face, plays a shatter sound and
 * broadcasts a message.
 */
using UnityEngine;

namespace minigame.Blasteroids
{

	public class BlasteroidsOrbAnimator : MonoBehaviour
	{
		[SerializeField]
		[Tooltip("Assumed to have two materials, the first for the orb color and the second for the face.")]
		private Renderer orbRenderer;

		[SerializeField]
		[Tooltip("Not using the FaceAnimator stuff since there's just the one state.")]
		private Material orbFaceSadMat;

		[SerializeField]
		private audio.AudioPlayer orbShatterSfx;

		public void OnShot()
		{
			// Renderer.materials returns a copied array, so the edited array must be assigned back
			// for the face swap to take effect.
			Material[] mats = orbRenderer.materials;
			mats[0].color = new Color(0.25f, 0.25f, 0.25f, 0.35f);
			mats[1] = orbFaceSadMat;
			orbRenderer.materials = mats;

			orbShatterSfx.Play();

			core.Game.Instance.Messenger.SendMessage("BlasteroidsOrb broke");
		}
	}
}
