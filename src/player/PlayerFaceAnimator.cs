using System;
using System.Collections.Generic;
using UnityEngine;

namespace player {
	/// <summary>
	/// Shows a character's expression by putting a face's eye and mouth materials on the face
	/// renderer (material slots 1 and 2). A face is looked up by its name under the current tag (a
	/// mood such as "default", "scored" or "incorrect"), else under "default"; names and tags
	/// ignore case. A face not found leaves the face as it is. Changing the tag shows the current
	/// face under the new tag.
	/// </summary>
	public class PlayerFaceAnimator : MonoBehaviour {
		[Serializable]
		public class Face {
			[Tooltip("The mood this version of the face belongs to.")]
			public string tag = defaultTag_c;
			public string name;
			public Material eyes;
			public Material mouth;
		}

		private const string defaultTag_c = "default";
		private const string defaultFace_c = "Default";
		private const int eyeMaterialIndex_c = 1;
		private const int mouthMaterialIndex_c = 2;

		[SerializeField]
		[Tooltip("Every face of this character, per tag.")]
		private List<Face> faces = new List<Face>();
		[SerializeField]
		[Tooltip("If empty, the first SkinnedMeshRenderer in this object's children.")]
		private Renderer faceRenderer;

		private string currentTag = defaultTag_c;
		private string currentFace = defaultFace_c;

		/// <summary>
		/// Back to the "Default" face under the "default" tag.
		/// </summary>
		public void Initialize() {
			currentTag = defaultTag_c;
			currentFace = defaultFace_c;
			ShowCurrentFace();
		}

		public void ChangeFace(string faceName) {
			currentFace = faceName;
			ShowCurrentFace();
		}

		public void ChangeTag(string tag) {
			currentTag = tag;
			ShowCurrentFace();
		}

		private void ShowCurrentFace() {
			Face face = FindFace(currentTag, currentFace) ?? FindFace(defaultTag_c, currentFace);
			if (face == null) {
				return;
			}
			if (faceRenderer == null) {
				faceRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
				if (faceRenderer == null) {
					return;
				}
			}
			Material[] materials = faceRenderer.sharedMaterials;
			if (materials.Length <= mouthMaterialIndex_c) {
				Array.Resize(ref materials, mouthMaterialIndex_c + 1);
			}
			materials[eyeMaterialIndex_c] = face.eyes;
			materials[mouthMaterialIndex_c] = face.mouth;
			faceRenderer.sharedMaterials = materials;
		}

		private Face FindFace(string tag, string faceName) {
			for (int i = 0; i < faces.Count; ++i) {
				if (string.Equals(faces[i].tag, tag, StringComparison.OrdinalIgnoreCase)
					&& string.Equals(faces[i].name, faceName, StringComparison.OrdinalIgnoreCase)) {
					return faces[i];
				}
			}
			return null;
		}
	}
}
