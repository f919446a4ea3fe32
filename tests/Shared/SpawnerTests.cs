/*
 * Checks the spawner test runners. Each A press spawns a player-tagged copy of a prefab with a set
 * velocity, and a queue of blocks of different lengths is placed edge to edge along an axis. Block
 * makes a gravity-free rigidbody whose box collider length on x sets its spacing.
 */
using System.Collections.Generic;
using core.integrationTest;
using input.integrationTest;
using shared.objectWith;
using UnityEngine;
using Xunit;
using static input.integrationTest.InputSourceTimed;

namespace Tests.Shared
{
    public class SpawnerTests : SharedScene
    {
        private static GameObject Block(string name, float length)
        {
            GameObject block = new GameObject(name);
            block.AddComponent<Rigidbody>().useGravity = false;
            block.AddComponent<BoxCollider>().size = new Vector3(length, 1f, 1f);
            return block;
        }

        [Fact]
        public void EachAPressSpawnsAnObjectTaggedWithItsPlayer()
        {
            GameObject prefab = Block("Shot", 1f);
            GameObject runnerObject = new GameObject("Runner");
            // The runner is inactive while its fields are set and is activated once all are in
            // place.
            runnerObject.SetActive(false);
            InputObjectSpawnerTestRunner runner = AddComponent<InputObjectSpawnerTestRunner>(runnerObject,
                "spawnVelocity", new Vector3(0f, 0f, 3f), "spawnPosition", new Vector3(1f, 0f, 0f), "prefabToSpawn", prefab, "playerIndex", 2,
                "inputSequence", new List<InputState> { new InputState(Inputs.AButton, 0.05f, 1f), new InputState(Inputs.AButton, 0.05f, 0f),
                                                        new InputState(Inputs.AButton, 0.05f, 1f) });
            runnerObject.SetActive(true);

            Frames(20, 0.02f);

            PlayerIndex[] shots = runnerObject.GetComponentsInChildren<PlayerIndex>();
            Assert.Equal(2, shots.Length);
            Assert.All(shots, shot => Assert.Equal(2, shot.playerIndex));
            Assert.All(shots, shot => Assert.Equal(3f, shot.GetComponent<Rigidbody>().velocity.z));
            // The tag goes only on the spawned copies, not on the prefab.
            Assert.Null(prefab.GetComponent<PlayerIndex>());
        }

        [Fact]
        public void QueuedObjectsFollowOneAnotherEdgeToEdge()
        {
            GameObject parent = new GameObject("Belt");
            GameObject runnerObject = new GameObject("Runner");
            // The queue of a short and a long block loops, spawning along +x under the belt at
            // speed 3.
            AddComponent<AdjacencyObjectQueueSpawnerTestRunner>(runnerObject, "gameObjects", new[] { Block("Short", 1f), Block("Long", 2f) },
                "spawnedObjectParent", parent.transform, "shouldLoopQueue", true, "axis", Vector3.right, "velocityToApply", 3f);

            Frames(60, 0.02f);

            Rigidbody[] spawned = parent.GetComponentsInChildren<Rigidbody>();
            // After 1.2 s of spawning, three or four blocks are expected.
            Assert.InRange(spawned.Length, 3, 4);
            for (int i = 1; i < spawned.Length; i++)
            {
                float gap = spawned[i - 1].position.x - spawned[i].position.x;
                // Edge to edge means centres are half-lengths apart; for example, Short after Long
                // gives 1 + 0.5 = 1.5.
                float halves = (spawned[i - 1].name.StartsWith("Long") ? 1f : 0.5f) + (spawned[i].name.StartsWith("Long") ? 1f : 0.5f);
                Assert.Equal(halves, gap, 3);
            }
            Assert.Equal(3f, spawned[spawned.Length - 1].velocity.x);
        }
    }
}
