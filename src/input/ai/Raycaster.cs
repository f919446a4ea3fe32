using System.Collections.Generic;
using UnityEngine;
using static core.Callbacks;

namespace input.ai {
	/// <summary>
	/// Casts a set of rays from a transform and sorts what they meet into good and bad. Offsets and
	/// directions are in the transform's local space, so the rays turn with it. Along each ray the
	/// hits are taken nearest first, and the first object that is good (checked first) or bad
	/// decides that ray; objects that are neither are looked through. Either predicate may be
	/// null, meaning nothing is of that kind.
	/// </summary>
	public class Raycaster {
		private struct RaySpec {
			public Vector3 offset;
			public Vector3 direction;
			public float length;
		}

		private struct RayResult {
			public Vector3 worldDirection;
			public GameObject detected;
			public bool isGood;
		}

		private Transform origin;
		private BGO isGood;
		private BGO isBad;
		private List<RaySpec> rays = new List<RaySpec>();

		public Raycaster(Transform origin, BGO isGood, BGO isBad) {
			this.origin = origin;
			this.isGood = isGood;
			this.isBad = isBad;
		}

		public void AddRay(Vector3 offset, Vector3 direction, float length) {
			rays.Add(new RaySpec { offset = offset, direction = direction, length = length });
		}

		/// <summary>
		/// Adds a fan: the centre ray, then for k = 1 to numRaysPerSide the ray turned by k times
		/// rayAngle degrees about upAxis one way and then the other, so rays nearer the centre come
		/// first.
		/// </summary>
		public void AddRays(Vector3 offset, Vector3 centerDirection, Vector3 upAxis, int numRaysPerSide, float rayAngle, float length) {
			AddRay(offset, centerDirection, length);
			for(int k = 1; k <= numRaysPerSide; k++) {
				AddRay(offset, Quaternion.AngleAxis(k * rayAngle, upAxis) * centerDirection, length);
				AddRay(offset, Quaternion.AngleAxis(-k * rayAngle, upAxis) * centerDirection, length);
			}
		}

		/// <summary>
		/// True when any ray found something good (detected: the good objects, once each, in ray
		/// order); otherwise false when any found something bad (detected: the bad objects); null
		/// when none found either (detected is empty).
		/// </summary>
		public bool? Evaluate(out GameObject[] detected) {
			List<RayResult> results = Cast();
			List<GameObject> goods = new List<GameObject>();
			List<GameObject> bads = new List<GameObject>();
			for(int i = 0; i < results.Count; i++) {
				List<GameObject> list = results[i].isGood ? goods : bads;
				if(!list.Contains(results[i].detected)) {
					list.Add(results[i].detected);
				}
			}

			if(goods.Count > 0) {
				detected = goods.ToArray();
				return true;
			}
			if(bads.Count > 0) {
				detected = bads.ToArray();
				return false;
			}
			detected = new GameObject[0];
			return null;
		}

		/// <summary>
		/// A world direction to steer in: each ray that found something good pulls along it by
		/// goodWeight, each that found something bad pushes away from it by badWeight, and the sum
		/// is normalized (zero if the pulls cancel out). defaultVector is returned unchanged when no
		/// ray found anything.
		/// </summary>
		public Vector3 Evaluate(Vector3 defaultVector, float goodWeight, float badWeight) {
			List<RayResult> results = Cast();
			if(results.Count == 0) {
				return defaultVector;
			}

			Vector3 sum = Vector3.zero;
			for(int i = 0; i < results.Count; i++) {
				sum += results[i].worldDirection * (results[i].isGood ? goodWeight : -badWeight);
			}
			return sum.sqrMagnitude > 0f ? sum.normalized : Vector3.zero;
		}

		private List<RayResult> Cast() {
			List<RayResult> results = new List<RayResult>();
			for(int i = 0; i < rays.Count; i++) {
				Vector3 start = origin.TransformPoint(rays[i].offset);
				Vector3 worldDirection = origin.TransformDirection(rays[i].direction).normalized;
				RaycastHit[] hits = Physics.RaycastAll(start, worldDirection, rays[i].length);
				System.Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));

				for(int j = 0; j < hits.Length; j++) {
					GameObject hitObject = hits[j].collider.gameObject;
					bool isHitGood = isGood != null && isGood(hitObject);
					if(isHitGood || (isBad != null && isBad(hitObject))) {
						results.Add(new RayResult { worldDirection = worldDirection, detected = hitObject, isGood = isHitGood });
						break;
					}
				}
			}
			return results;
		}
	}
}
