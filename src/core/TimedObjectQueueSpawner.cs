using System.Collections.Generic;
using shared;
using UnityEngine;

namespace core
{
    /// <summary>
    /// A timed spawner that takes the object to spawn from a queue, one entry per tick. A null
    /// entry is an empty tick: nothing is spawned and doOnSpawn does not run. With
    /// shouldLoopQueue each entry goes back to the end of the queue; otherwise the spawner
    /// disposes itself once the queue is empty.
    /// </summary>
    public class TimedObjectQueueSpawner : TimedObjectSpawner
    {
        private readonly Queue<GameObject> objectsToSpawn;
        private readonly bool shouldLoopQueue;

        public TimedObjectQueueSpawner(Queue<GameObject> objectsToSpawn, Transform parent, IDoOnGameObject doOnSpawn,
                                       float spawnPeriod, float spawnPeriodFudge = 0f, bool shouldLoopQueue = false,
                                       bool shouldSpawnImmediately = false)
            : base(null, parent, doOnSpawn, spawnPeriod, spawnPeriodFudge, shouldSpawnImmediately)
        {
            this.objectsToSpawn = objectsToSpawn;
            this.shouldLoopQueue = shouldLoopQueue;
        }

        protected override void OnSpawnTick()
        {
            if (objectsToSpawn.Count == 0)
            {
                Dispose();
                return;
            }
            GameObject next = objectsToSpawn.Dequeue();
            if (shouldLoopQueue)
            {
                objectsToSpawn.Enqueue(next);
            }
            if (next != null)
            {
                Spawn(next);
            }
            if (objectsToSpawn.Count == 0)
            {
                Dispose();
            }
        }
    }
}
