/*
 * Runs a scene-transition wipe on a camera with a depth-only mesh. Initialize picks one mesh by
 * weighted odds and sets it up. StartWipe shrinks the mesh to zero, reports that the wipe-out is
 * done, and keeps the object alive across the scene load so it can grow the mesh back afterwards.
 * The sceneLoaded handler unsubscribes itself so it runs once, then destroys the object; when the
 * loaded scene is named MainMenu, it skips the wipe-in.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

using shared;

namespace ui {
	[RequireComponent(typeof(Camera))]
	public class WipeController : MonoBehaviour {
		[System.Serializable]
		private class WipeType {
			[Tooltip("One of these will be selected randomly to use for both the wipe out and the wipe back in.")]
			public Mesh mesh;
			[Tooltip("Give an initial (local) scale for each corresponding Mesh here, just large enough so that the regular viewport is completely visible.")]
			public Vector3 initialLocalScale;

			public float odds;
		}

		[SerializeField]
		private List<WipeType> possibleWipes;

		[SerializeField][Tooltip("This should use a DepthOnly shader. It will be applied to the selected mesh, in case it isn't used already.")]
		private Material depthOnly;
		[SerializeField][Tooltip("This Transform will be scaled. Expected to also have a MeshRenderer.")]
		private MeshFilter wipeMeshFilter;

		[SerializeField]
		private float wipeDurationOut;
		[SerializeField]
		private float wipeDurationIn;

		private int selectedMeshIndex;

		private core.Callbacks.Void onWipeOutComplete;
		private core.Callbacks.Void onWipeInComplete;

		#region LOGIC METHODS
		public void Initialize(core.Callbacks.Void onWipeOutComplete, core.Callbacks.Void onWipeInComplete = null) {
			this.onWipeOutComplete = onWipeOutComplete;
			this.onWipeInComplete = onWipeInComplete;

			// Weighted pick: with odds 1 and 3 the sum is 4. A roll of 2.5 drops to 1.5, then to
			// -1.5, and picks index 1; a roll of 0.5 picks index 0. If no entry brings the roll to
			// zero, selectedMeshIndex keeps its previous value, 0 by default.
			var possibleWipesOddsSum = possibleWipes.Sum((WipeType wt) => { return wt.odds; });
			var roll = core.Random.Range(0f, possibleWipesOddsSum);
			for(int wipeIndex = 0; wipeIndex < possibleWipes.Count; wipeIndex++) {
				roll -= possibleWipes[wipeIndex].odds;
				if(roll <= 0) {
					selectedMeshIndex = wipeIndex;
					break;
				}
			}
			
			// The mesh is cloned so the wipe changes its own copy, and every submesh gets the same
			// clone of the depth-only material.
			wipeMeshFilter.mesh = Instantiate(possibleWipes[selectedMeshIndex].mesh);
			wipeMeshFilter.transform.localScale = possibleWipes[selectedMeshIndex].initialLocalScale;
			var meshRenderer = wipeMeshFilter.GetComponent<MeshRenderer>();
			var depthOnlyMaterial = Instantiate(depthOnly);
			var allMaterials = new Material[wipeMeshFilter.mesh.subMeshCount];
			for(int i = 0; i < allMaterials.Length; i++) {
				// A mesh can have a material for each submesh. In ours, they should all be the same
				allMaterials[i] = depthOnlyMaterial;
			}
			meshRenderer.materials = allMaterials;
		}

		public void StartWipe() {
			StartCoroutine(Coroutines.LerpScale(wipeMeshFilter.transform, Vector3.zero, wipeDurationOut, CoroutineLerps.NineTenths, onWipeOutComplete));
			// Keeps this object alive through the scene change so StartWipeIn can still run when
			// the next scene loads.
			DontDestroyOnLoad(gameObject);
			SceneManager.sceneLoaded += StartWipeIn;
		}

		private void StartWipeIn(Scene scene, LoadSceneMode alsoUnused) {
			SceneManager.sceneLoaded -= StartWipeIn;
			if(!scene.name.Equals("MainMenu")) {
				StartCoroutine(Coroutines.LerpScale(wipeMeshFilter.transform, possibleWipes[selectedMeshIndex].initialLocalScale, wipeDurationIn, CoroutineLerps.Linear, () => {
					if(onWipeInComplete != null) {
						onWipeInComplete();
					}

					Destroy(gameObject);
				}));
			}
			else {
				Destroy(gameObject);
			}
		}

		#endregion
	}
}
