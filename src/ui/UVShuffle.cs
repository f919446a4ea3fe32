/*
 * Once, at Start, gives one material slot of a renderer a random main-texture offset from
 * core.Random.RangeVector between minOffset and maxOffset.
 */
using UnityEngine;

namespace ui {
	public class UVShuffle : MonoBehaviour {
		[SerializeField][Tooltip("Only the main material's main texture is affected.")]
		private Renderer rendererWithTextureToScroll;
		[SerializeField]
		private int materialIndex;

		[SerializeField]
		private Vector2 minOffset;
		[SerializeField]
		private Vector2 maxOffset;

		#region LOGIC METHODS
		public void Start() {
			// The materials array is a copy, so the edited array must be assigned back.
			var tempMaterials = rendererWithTextureToScroll.materials;
			tempMaterials[materialIndex].SetTextureOffset("_MainTex", core.Random.RangeVector(minOffset, maxOffset));
			rendererWithTextureToScroll.materials = tempMaterials;
		}
		#endregion
	}
}
