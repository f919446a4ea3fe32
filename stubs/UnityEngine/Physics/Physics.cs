// Stand-in for Unity's UnityEngine.Physics: gravity, and ray, sphere-sweep and overlap queries against the world bounds of the active colliders.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        internal static readonly Vector3 DefaultGravity = new Vector3(0f, -9.81f, 0f);

        private static Vector3 s_Gravity = DefaultGravity;

        public static Vector3 gravity
        {
            get { return s_Gravity; }
            set { s_Gravity = value; }
        }

        public static bool queriesHitTriggers { get; set; } = true;

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            RaycastHit hitInfo;
            return Raycast(origin, direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return First(Sweep(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction, false), out hitInfo);
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Sweep(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction, false).ToArray();
        }

        public static bool SphereCast(Ray ray, float radius, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            RaycastHit hitInfo;
            return First(Sweep(ray.origin, ray.direction, radius, maxDistance, layerMask, queryTriggerInteraction, false), out hitInfo);
        }

        /// <summary>Colliders the sphere already overlaps at the start come back with distance 0, point zero and normal against the sweep, as Unity reports them.</summary>
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Sweep(origin, direction, radius, maxDistance, layerMask, queryTriggerInteraction, true).ToArray();
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            List<Collider> result = new List<Collider>();
            foreach (Collider collider in Candidates(layerMask, queryTriggerInteraction))
            {
                // The test is the distance to the collider's axis-aligned world bounds, not to its
                // shape as in Unity. So a sphere near the corner of a round or rotated collider
                // can count as overlapping here.
                if (collider.bounds.SqrDistance(position) <= radius * radius)
                {
                    result.Add(collider);
                }
            }
            return result.ToArray();
        }

        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            Bounds box = new Bounds(center, Vector3.zero);
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = new Vector3(
                    (i & 1) != 0 ? halfExtents.x : -halfExtents.x,
                    (i & 2) != 0 ? halfExtents.y : -halfExtents.y,
                    (i & 4) != 0 ? halfExtents.z : -halfExtents.z);
                // The oriented box becomes the axis-aligned box around its eight rotated corners.
                // A rotated query therefore reaches further than in Unity, which tests the
                // oriented box against each collider's actual shape.
                box.Encapsulate(center + orientation * corner);
            }
            List<Collider> result = new List<Collider>();
            foreach (Collider collider in Candidates(layerMask, queryTriggerInteraction))
            {
                if (collider.bounds.Intersects(box))
                {
                    result.Add(collider);
                }
            }
            return result.ToArray();
        }

        /// <summary>Enabled colliders on active objects whose layer is in the mask, triggers as asked.</summary>
        internal static List<Collider> Candidates(int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            bool hitTriggers = queryTriggerInteraction == QueryTriggerInteraction.Collide
                || (queryTriggerInteraction == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            List<Collider> result = new List<Collider>();
            foreach (Collider collider in PhysicsWorld.ActiveColliders())
            {
                if ((layerMask & (1 << collider.gameObject.layer)) == 0)
                {
                    continue;
                }
                if (collider.isTrigger && !hitTriggers)
                {
                    continue;
                }
                result.Add(collider);
            }
            return result;
        }

        private static bool First(List<RaycastHit> hits, out RaycastHit hitInfo)
        {
            if (hits.Count == 0)
            {
                hitInfo = default(RaycastHit);
                return false;
            }
            hitInfo = hits[0];
            return true;
        }

        /// <summary>
        /// Sweeps a sphere of the given radius (0: a ray) along direction and returns the hits nearest
        /// first. Each collider's bounds are grown by the radius and met by a slab test.
        /// </summary>
        private static List<RaycastHit> Sweep(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction, bool reportStartOverlaps)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            if (direction.sqrMagnitude == 0f)
            {
                return hits;
            }
            Vector3 dir = direction.normalized;
            foreach (Collider collider in Candidates(layerMask, queryTriggerInteraction))
            {
                Bounds box = collider.bounds;
                // Growing the bounds by the radius on every axis leaves square corners. Unity
                // sweeps the true sphere against the collider's shape, so a hit near a corner here
                // can be one that Unity misses.
                Vector3 lo = box.min - Vector3.one * radius;
                Vector3 hi = box.max + Vector3.one * radius;
                float tEnter = float.NegativeInfinity;
                float tExit = float.PositiveInfinity;
                int enterAxis = 0;
                bool missed = false;
                for (int axis = 0; axis < 3; axis++)
                {
                    if (dir[axis] == 0f)
                    {
                        if (origin[axis] < lo[axis] || origin[axis] > hi[axis])
                        {
                            missed = true;
                            break;
                        }
                        continue;
                    }
                    float t1 = (lo[axis] - origin[axis]) / dir[axis];
                    float t2 = (hi[axis] - origin[axis]) / dir[axis];
                    if (t1 > t2)
                    {
                        float swap = t1;
                        t1 = t2;
                        t2 = swap;
                    }
                    if (t1 > tEnter)
                    {
                        tEnter = t1;
                        enterAxis = axis;
                    }
                    if (t2 < tExit)
                    {
                        tExit = t2;
                    }
                }
                if (missed || tEnter > tExit || tExit < 0f)
                {
                    continue;
                }
                if (tEnter < 0f)
                {
                    // The ray starts inside the shape: Unity does not report it, except for the
                    // overlaps a sweep-all finds at its start.
                    if (reportStartOverlaps)
                    {
                        hits.Add(new RaycastHit(collider, Vector3.zero, -dir, 0f));
                    }
                    continue;
                }
                if (tEnter > maxDistance)
                {
                    continue;
                }
                Vector3 normal = Vector3.zero;
                // The normal and point come from a face of the bounds, not from the collider
                // surface as Unity reports them.
                normal[enterAxis] = dir[enterAxis] > 0f ? -1f : 1f;
                Vector3 point = origin + dir * tEnter - normal * radius;
                hits.Add(new RaycastHit(collider, point, normal, tEnter));
            }
            // Hits come back sorted nearest first, while Unity's RaycastAll and SphereCastAll
            // promise no order.
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }
    }
}
