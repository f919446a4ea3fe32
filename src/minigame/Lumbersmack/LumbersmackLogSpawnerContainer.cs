/*
 * Keeps one timed spawner per player. Each spawner feeds a private copy of the same log-and-gap
 * sequence, gives each spawned object a leftward velocity and a random turn, and advances a shared
 * counter. Logs read the counter through the static Current to find their line position, so every
 * player's nth log gets the same line.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using shared;
using core;
using System.Linq;

namespace minigame.Lumbersmack
{
using doOnGameObject = shared.doOnGameObject;

public class LumbersmackLogSpawnerContainer : MonoBehaviour
{
    /// <summary>
    /// Current is set in Awake and cleared on destroy only if it still points to this instance.
    /// </summary>
    public static LumbersmackLogSpawnerContainer Current = null;

    private List<LogSpawner> logSpawners = new List<LogSpawner>();

    public List<float> NormalizedLogLinePositions { private get; set; }
    public int NormalizedLogLineIndex { private get; set; }

    public float GetNormalizedLinePosition()
    {
        // Integer division makes each round of spawns, one per spawner, share an entry. With 2
        // spawners the index starts at -2. After one log from each, it is 0, giving entry 0, and
        // after the next two it is 2, giving entry 1. C# truncates -1 / 2 to 0.
        int index = NormalizedLogLineIndex / logSpawners.Count;
        return NormalizedLogLinePositions[index];
    }

    public void IncrementLogLineIndex()
    {
        NormalizedLogLineIndex++;
    }

    public void Awake()
    {
        Current = this;
    }

    public void AddLogSpawner(IEnumerable<GameObject> logPrefabs, Vector3 spawnerOffset, int playerIndex)
    {
        GameObject spawnerObject = ResourceLoader.Instantiate("Minigame/Lumbersmack/LogSpawner", false, transform);
        spawnerObject.transform.position = spawnerObject.transform.position.AddTo(spawnerOffset.x, spawnerOffset.y, spawnerOffset.z);

        LogSpawner spawner = new LogSpawner(logPrefabs, spawnerObject, playerIndex);
        logSpawners.Add(spawner);

        // Each spawner moves the index back by one, which offsets the increments that its spawns
        // will add.
        NormalizedLogLineIndex--;

        float speed = 0.15f;
        float speedInitial = 14f;

        spawner.spawner = new TimedObjectQueueSpawner
        (
            new Queue<GameObject>(spawner.logPrefabQueue),
            spawner.spawnerObject.transform,
            new doOnGameObject.DoOnGameObjectComposer
            (
                new IDoOnGameObject[]
                {
                    new doOnGameObject.AddVelocityToGameObject(Vector3.left * speedInitial, spawner.spawnerObject.transform),
                    new doOnGameObject.AnonymousAcceptingGameObject((go) => {
                        go.transform.localRotation = Quaternion.AngleAxis(core.Random.Range(-180f, 180f), Vector3.up);
                    }),
                    new doOnGameObject.AnonymousAcceptingGameObject((go) => {
                        // The increment comes after the velocity and rotation in the composer. The
                        // log reads the index later, in its own Start.
                        IncrementLogLineIndex();
                    })
                }
            ),
            speed
        );
    }

    public void OnDestroy()
    {
        for (int i = 0; i < logSpawners.Count(); i++)
        {
            // The timed spawners are disposed here so they stop producing logs once the container
            // is gone.
            logSpawners[i].spawner.Dispose();
        }

        if (Current.Equals(this))
        {
            Current = null;
        }
    }

    private class LogSpawner
    {
        public TimedObjectQueueSpawner spawner;
        public IEnumerable<GameObject> logPrefabQueue;
        public GameObject spawnerObject;
        public int playerIndex;

        public LogSpawner(IEnumerable<GameObject> logPrefabQueue, GameObject spawnerObject, int playerIndex)
        {
            this.logPrefabQueue = logPrefabQueue;
            this.spawnerObject = spawnerObject;
            this.playerIndex= playerIndex;
        }
    }
}
}
