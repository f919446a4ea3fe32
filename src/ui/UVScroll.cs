/*
 * Scrolls the main texture of a component's own material copy at a set velocity. It calls the
 * material property accessors through reflection, so it works with UI Images and Renderers alike.
 * Start finds the accessors, applies any material given to SetMaterial earlier, then swaps in a
 * clone with the target tiling. Each frame, Update adds velocity times the game or unpaused delta
 * to the offset and writes it to whatever material is assigned at that moment.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.Serialization;

namespace ui {
	public class UVScroll : MonoBehaviour {
		[SerializeField][FormerlySerializedAs("rendererWithTextureToScroll")]
		private Component somethingWithMaterialToScroll;// To cover Image & Renderer
		private MethodInfo getMaterial;
		private MethodInfo setMaterial;

		[SerializeField]
		private Vector2 scrollVelocity;

		[SerializeField][Tooltip("Use if the material should have a different scale (i.e. tiling) relative to its base.")]
		private Vector2 targetScale = Vector2.one;

		private Vector2 currentOffset;

		private Material pendingMaterial;

		[SerializeField]
		private bool shouldIgnoreTimeDilation;

		#region LOGIC METHODS
		public Vector2 ScrollVelocity { set { scrollVelocity = value; } }

		public void Start() {
			getMaterial = somethingWithMaterialToScroll.GetType().GetMethod("get_material");
			setMaterial = somethingWithMaterialToScroll.GetType().GetMethod("set_material");
			// A component type without a material property leaves these null; the script removes
			// itself instead of failing every frame in Update.
			if(getMaterial == null || setMaterial == null) {
				core.Logger.Warning(gameObject.name + " has a UVScroll without a compatible somethingWithMaterial. Self-destructing...");
				Destroy(this);
				return;
			}

			if(pendingMaterial != null) {// Defer copying this object's material until we know it can be filled in
				setMaterial.Invoke(somethingWithMaterialToScroll, new object[] { pendingMaterial });
			}

			setMaterial.Invoke(somethingWithMaterialToScroll, new object[] { Instantiate(getMaterial.Invoke(somethingWithMaterialToScroll, null) as Material) });
			var tempMaterial = getMaterial.Invoke(somethingWithMaterialToScroll, new object[0]) as Material;
			tempMaterial.mainTextureScale = targetScale;
		}

		public void Update() {
			// The offset is accumulated, not wrapped: at velocity (0.5, 0) and a 0.02 s frame, x
			// grows by 0.01 each frame.
			currentOffset += scrollVelocity * (!shouldIgnoreTimeDilation ? time.Time.deltaTime : time.Time.deltaTimeNoPause);

			// This could have been changed by some other process!
			var targetMaterial = getMaterial.Invoke(somethingWithMaterialToScroll, null) as Material;
			targetMaterial.SetTextureOffset("_MainTex", currentOffset);
		}

		public void SetMaterial(Material material) {
			// setMaterial stays null until Start runs, so a call made earlier is kept in
			// pendingMaterial and applied there.
			if(setMaterial != null) {
				var materialCopy = Instantiate(material);
				materialCopy.mainTextureScale = targetScale;
				setMaterial.Invoke(somethingWithMaterialToScroll, new object[] { materialCopy });
			}
			else {
				pendingMaterial = material;
			}
		}
		#endregion
	}
}
