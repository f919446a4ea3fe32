using System.Collections.Generic;
using shared;
using UnityEngine;

namespace core
{
    /// <summary>
    /// Spawns the objects of a queue one behind the other along an axis, as on a conveyor. The
    /// first is spawned at once, where doOnSpawn puts it: that place is the spawn point. Each
    /// later one is spawned as soon as the last spawned object's back edge (its bounds along the
    /// axis) has moved past the spawn point, and is placed with its front edge against that back
    /// edge, so the objects stay adjacent however far the last one moved in a frame. If the last
    /// spawned object is destroyed, the next is spawned at the spawn point. With shouldLoopQueue
    /// each entry goes back to the end of the queue; otherwise the spawner disposes itself once
    /// the queue is empty. It keeps itself running through the game's Updater until disposed, or
    /// until its parent is destroyed.
    /// </summary>
    public class AdjacentObjectQueueSpawner : ObjectSpawnerBase
    {
        private readonly Queue<GameObject> objectsToSpawn;
        private readonly bool shouldLoopQueue;
        private readonly Vector3 axis;
        private Vector3 spawnPoint;
        private GameObject lastSpawned;

        /// <summary>
        /// axis: the direction the spawned objects move in (doOnSpawn gives them their velocity);
        /// only its direction counts.
        /// </summary>
        public AdjacentObjectQueueSpawner(Queue<GameObject> objectsToSpawn, Transform parent, bool shouldLoopQueue,
                                          Vector3 axis, IDoOnGameObject doOnSpawn)
            : base(null, parent, doOnSpawn)
        {
            this.objectsToSpawn = objectsToSpawn;
            this.shouldLoopQueue = shouldLoopQueue;
            this.axis = axis.normalized;

            GameObject first = SpawnNext();
            if (first != null)
            {
                spawnPoint = first.transform.position;
            }
            if (!IsDisposed)
            {
                Game.Instance.Updater.RegisterForUpdate(OnUpdate);
            }
        }

        private void OnUpdate(float dt)
        {
            if (IsParentGone)
            {
                Dispose();
                return;
            }
            if (!isSpawningEnabled)
            {
                return;
            }
            if (lastSpawned == null)
            {
                GameObject spawned = SpawnNext();
                if (spawned != null)
                {
                    spawned.transform.position = spawnPoint;
                }
                return;
            }

            float lastHalf = HalfLengthAlongAxis(lastSpawned);
            Vector3 lastPosition = lastSpawned.transform.position;
            if (Vector3.Dot(lastPosition - spawnPoint, axis) - lastHalf < 0f)
            {
                return;
            }
            GameObject next = SpawnNext();
            if (next != null)
            {
                next.transform.position = lastPosition - axis * (lastHalf + HalfLengthAlongAxis(next));
            }
        }

        /// <summary>
        /// Spawns the queue's next object; disposes the spawner once the queue is used up.
        /// </summary>
        private GameObject SpawnNext()
        {
            if (objectsToSpawn.Count == 0)
            {
                Dispose();
                return null;
            }
            GameObject next = objectsToSpawn.Dequeue();
            if (shouldLoopQueue)
            {
                objectsToSpawn.Enqueue(next);
            }
            lastSpawned = Spawn(next);
            if (objectsToSpawn.Count == 0)
            {
                Dispose();
            }
            return lastSpawned;
        }

        /// <summary>
        /// Half the object's length along the axis: from its renderers' bounds, else its
        /// colliders', else zero.
        /// </summary>
        private float HalfLengthAlongAxis(GameObject spawned)
        {
            Bounds bounds;
            if (!TryGetBounds(spawned.GetComponentsInChildren<Renderer>(), out bounds)
                && !TryGetBounds(spawned.GetComponentsInChildren<Collider>(), out bounds))
            {
                return 0f;
            }
            Vector3 extents = bounds.extents;
            return Mathf.Abs(axis.x) * extents.x + Mathf.Abs(axis.y) * extents.y + Mathf.Abs(axis.z) * extents.z;
        }

        private static bool TryGetBounds(Renderer[] renderers, out Bounds bounds)
        {
            bounds = new Bounds();
            for (int i = 0; i < renderers.Length; i++)
            {
                if (i == 0)
                {
                    bounds = renderers[i].bounds;
                }
                else
                {
                    bounds.Encapsulate(renderers[i].bounds);
                }
            }
            return renderers.Length > 0;
        }

        private static bool TryGetBounds(Collider[] colliders, out Bounds bounds)
        {
            bounds = new Bounds();
            for (int i = 0; i < colliders.Length; i++)
            {
                if (i == 0)
                {
                    bounds = colliders[i].bounds;
                }
                else
                {
                    bounds.Encapsulate(colliders[i].bounds);
                }
            }
            return colliders.Length > 0;
        }

        protected override void OnDispose()
        {
            Game.Instance.Updater.UnregisterForUpdate(OnUpdate);
        }
    }
}
