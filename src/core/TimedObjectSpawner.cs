using shared;
using UnityEngine;

namespace core
{
    /// <summary>
    /// Spawns an object every spawnPeriod seconds (game time, so it stops while paused) while
    /// spawning is enabled. Each period is varied by up to plus or minus spawnPeriodFudge. The
    /// timer only runs while enabled. The spawner keeps itself running through the game's Updater
    /// until disposed, or until its parent is destroyed.
    /// </summary>
    public class TimedObjectSpawner : ObjectSpawnerBase
    {
        private readonly float spawnPeriod;
        private readonly float spawnPeriodFudge;
        private float timeUntilSpawn;

        /// <summary>
        /// shouldSpawnImmediately: the first spawn comes on the first update with spawning enabled,
        /// instead of one period later. shouldCacheChanceObjects: whether prefabs named by the
        /// chance file are cached by the ResourceLoader.
        /// </summary>
        public TimedObjectSpawner(GameObject objectToSpawn, Transform parent, IDoOnGameObject doOnSpawn,
                                  float spawnPeriod, float spawnPeriodFudge = 0f, bool shouldSpawnImmediately = false,
                                  bool shouldCacheChanceObjects = false, string chanceResourcePath = null)
            : base(objectToSpawn, parent, doOnSpawn, chanceResourcePath, shouldCacheChanceObjects)
        {
            this.spawnPeriod = spawnPeriod;
            this.spawnPeriodFudge = spawnPeriodFudge;
            timeUntilSpawn = shouldSpawnImmediately ? 0f : NextPeriod();

            Game.Instance.Updater.RegisterForUpdate(OnUpdate);
        }

        /// <summary>
        /// Sets the timer to zero, so the next update with spawning enabled spawns at once.
        /// </summary>
        public void DepleteTimer()
        {
            timeUntilSpawn = 0f;
        }

        /// <summary>
        /// Called on each tick of the timer. Spawns the spawner's object.
        /// </summary>
        protected virtual void OnSpawnTick()
        {
            Spawn();
        }

        private float NextPeriod()
        {
            return spawnPeriod + (spawnPeriodFudge != 0f ? Random.Range(-spawnPeriodFudge, spawnPeriodFudge) : 0f);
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
            timeUntilSpawn -= dt;
            // One spawn per frame at most, so a long frame does not spawn a burst.
            if (timeUntilSpawn <= 0f)
            {
                timeUntilSpawn = Mathf.Max(0f, timeUntilSpawn + NextPeriod());
                OnSpawnTick();
            }
        }

        protected override void OnDispose()
        {
            Game.Instance.Updater.UnregisterForUpdate(OnUpdate);
        }
    }
}
