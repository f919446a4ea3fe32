using System;
using System.Collections.Generic;
using shared;
using UnityEngine;

namespace core
{
    /// <summary>
    /// Shared part of the object spawners: what to spawn (one object to copy, or a chance file of
    /// prefab resource paths), where to put it, what to do to each spawned object, and whether
    /// spawning is on. Spawned objects are parented to the parent transform, keeping their own
    /// local position; the doOnSpawn action runs after parenting.
    /// </summary>
    public abstract class ObjectSpawnerBase : IDisposable
    {
        /// <summary>
        /// One line of a chance file: a prefab resource path and its relative weight.
        /// </summary>
        public class SpawnChance
        {
            public string ResourcePath { get; set; }
            public float Chance { get; set; }
        }

        protected readonly Transform parent;
        protected readonly IDoOnGameObject doOnSpawn;
        protected bool isSpawningEnabled = true;

        private readonly GameObject objectToSpawn;
        private readonly List<SpawnChance> spawnChances;
        private readonly bool shouldCacheChanceObjects;
        private readonly bool hadParent;

        public bool IsDisposed { get; private set; }

        /// <summary>
        /// chanceResourcePath: if given (not empty), a YAML list of SpawnChance under Resources;
        /// each spawn then picks one of its prefabs by weight instead of copying objectToSpawn.
        /// </summary>
        protected ObjectSpawnerBase(GameObject objectToSpawn, Transform parent, IDoOnGameObject doOnSpawn,
                                    string chanceResourcePath = null, bool shouldCacheChanceObjects = false)
        {
            this.objectToSpawn = objectToSpawn;
            this.parent = parent;
            this.doOnSpawn = doOnSpawn;
            this.shouldCacheChanceObjects = shouldCacheChanceObjects;
            hadParent = parent != null;

            if (!string.IsNullOrEmpty(chanceResourcePath))
            {
                spawnChances = YamlHandler.LoadYamlResource<List<SpawnChance>>(chanceResourcePath);
                if (spawnChances == null || spawnChances.Count == 0)
                {
                    throw new ArgumentException("Chance file lists nothing to spawn: " + chanceResourcePath);
                }
            }
        }

        public void ShouldEnableSpawning(bool shouldEnable)
        {
            isSpawningEnabled = shouldEnable;
        }

        /// <summary>
        /// True once the parent the spawner was given has been destroyed (for example by leaving
        /// the scene), so a spawner nobody disposes can stop itself.
        /// </summary>
        protected bool IsParentGone
        {
            get { return hadParent && parent == null; }
        }

        /// <summary>
        /// Spawns the object this spawner was set up with: a pick from the chance file if it has
        /// one, else a copy of objectToSpawn.
        /// </summary>
        protected GameObject Spawn()
        {
            if (spawnChances != null)
            {
                GameObject spawned = ResourceLoader.Instantiate(PickChancePath(), shouldCacheChanceObjects, parent, false);
                return AfterSpawn(spawned);
            }
            return Spawn(objectToSpawn);
        }

        protected GameObject Spawn(GameObject toCopy)
        {
            return AfterSpawn(ResourceLoader.Clone(toCopy, parent, false));
        }

        private GameObject AfterSpawn(GameObject spawned)
        {
            if (doOnSpawn != null)
            {
                doOnSpawn.DoOnGameObject(spawned);
            }
            return spawned;
        }

        private string PickChancePath()
        {
            float total = 0f;
            for (int i = 0; i < spawnChances.Count; i++)
            {
                total += spawnChances[i].Chance;
            }
            float roll = Random.Range(0f, total);
            for (int i = 0; i < spawnChances.Count; i++)
            {
                roll -= spawnChances[i].Chance;
                if (roll < 0f)
                {
                    return spawnChances[i].ResourcePath;
                }
            }
            return spawnChances[spawnChances.Count - 1].ResourcePath;
        }

        /// <summary>
        /// Stops all spawning for good. Safe to call more than once.
        /// </summary>
        public void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }
            IsDisposed = true;
            isSpawningEnabled = false;
            OnDispose();
        }

        protected virtual void OnDispose()
        {
        }
    }
}
