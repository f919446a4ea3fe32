using System;
using System.Collections.Generic;
using UnityEngine;

namespace minigame.common {
	/// <summary>
	/// Breaks renderers' meshes into flying pieces of a few triangles each (see
	/// ExplodeIntoTrisTri). One instance is shared by a whole minigame: MaxPoolSize caps how many
	/// pieces may be flying at once, and pieces beyond the cap are not made. Each explosion gets its
	/// own container object, which its first piece destroys when it lands.
	/// </summary>
	public class ExplodeIntoTris : IDisposable {
		private Transform poolContainer;
		private readonly List<Explosion> explosions = new List<Explosion>();

		public int MaxPoolSize { get; set; }

		private class Explosion {
			public GameObject container;
			public int pieceCount;
		}

		/// <summary>
		/// poolContainer: parent of the explosion containers (null for the scene root).
		/// </summary>
		public void Initialize(Transform poolContainer, int maxPoolSize) {
			this.poolContainer = poolContainer;
			MaxPoolSize = maxPoolSize;
		}

		/// <summary>
		/// Explodes each renderer's mesh (from the MeshFilter beside it) where the renderer stands.
		/// trianglesPerPiece: how many consecutive triangles make one piece. scale: the uniform
		/// scale of the explosion, so pieces match the object's size. With no speed ticks, every
		/// piece flies by speed (per axis, relative to its centre) over lifetime; otherwise the
		/// ticks are its legs.
		/// </summary>
		public void ExplodeObject(int trianglesPerPiece, float scale, Vector3 speed, float lifetime, Renderer[] renderers,
								  params ExplodeIntoTrisTri.SpeedTick[] speeds) {
			trianglesPerPiece = Mathf.Max(1, trianglesPerPiece);
			for (int r = 0; r < renderers.Length; r++) {
				MeshFilter filter = renderers[r].GetComponent<MeshFilter>();
				Mesh mesh = filter != null ? filter.sharedMesh : null;
				if (mesh == null) {
					continue;
				}
				int[] triangles = mesh.triangles;
				int triangleCount = triangles.Length / 3;
				int pieceCount = Mathf.Min((triangleCount + trianglesPerPiece - 1) / trianglesPerPiece, MaxPoolSize - CountLivePieces());
				if (pieceCount <= 0) {
					continue;
				}

				GameObject container = new GameObject("ExplodeIntoTris");
				container.transform.SetParent(poolContainer, false);
				container.transform.position = renderers[r].transform.position;
				container.transform.rotation = renderers[r].transform.rotation;
				container.transform.localScale = Vector3.one * scale;
				explosions.Add(new Explosion() { container = container, pieceCount = pieceCount });

				Vector3[] vertices = mesh.vertices;
				Vector3[] normals = mesh.normals;
				bool hasNormals = normals.Length == vertices.Length;
				Material[] materials = renderers[r].sharedMaterials;
				for (int p = 0; p < pieceCount; p++) {
					int firstIndex = p * trianglesPerPiece * 3;
					int indexCount = Mathf.Min(trianglesPerPiece * 3, triangles.Length - firstIndex);
					Vector3[] pieceVertices = new Vector3[indexCount];
					Vector3[] pieceNormals = new Vector3[hasNormals ? indexCount : 0];
					int[] pieceTriangles = new int[indexCount];
					for (int i = 0; i < indexCount; i++) {
						pieceVertices[i] = vertices[triangles[firstIndex + i]];
						if (hasNormals) {
							pieceNormals[i] = normals[triangles[firstIndex + i]];
						}
						pieceTriangles[i] = i;
					}
					Mesh pieceMesh = new Mesh();
					pieceMesh.vertices = pieceVertices;
					pieceMesh.normals = pieceNormals;
					pieceMesh.triangles = pieceTriangles;

					GameObject piece = new GameObject("Tri");
					piece.transform.SetParent(container.transform, false);
					piece.AddComponent<MeshFilter>().mesh = pieceMesh;
					piece.AddComponent<MeshRenderer>().sharedMaterials = materials;
					ExplodeIntoTrisTri tri = piece.AddComponent<ExplodeIntoTrisTri>();
					if (speeds.Length > 0) {
						tri.Initialize(lifetime, p == 0, speeds);
					}
					else {
						tri.Initialize(speed, lifetime, p == 0);
					}
				}
			}
		}

		/// <summary>
		/// Pieces of explosions whose container still exists.
		/// </summary>
		private int CountLivePieces() {
			explosions.RemoveAll(e => e.container == null);
			int count = 0;
			for (int i = 0; i < explosions.Count; i++) {
				count += explosions[i].pieceCount;
			}
			return count;
		}

		/// <summary>
		/// Removes every explosion still flying.
		/// </summary>
		public void Dispose() {
			for (int i = 0; i < explosions.Count; i++) {
				if (explosions[i].container != null) {
					UnityEngine.Object.Destroy(explosions[i].container);
				}
			}
			explosions.Clear();
		}
	}
}
