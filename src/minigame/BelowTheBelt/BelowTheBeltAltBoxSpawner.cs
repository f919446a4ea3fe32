namespace minigame.BelowTheBelt {
// Just something to spawn boxes. Consider using for falling blocks? I don't really care about the performance of having two scripts instead of one, and the original is getting cluttered.

using core;
using shared;
using shared.doOnGameObject;
using System;
using UnityEngine;

/// <summary>
/// Spawns boxes with a random material and a set velocity every spawnPeriod, starting after delay.
/// </summary>
public class BelowTheBeltAltBoxSpawner : MonoBehaviour {
	[SerializeField]
	GameObject boxObject;
	[SerializeField]
	Material[] possibleMaterials;
	[SerializeField]
	public float spawnPeriod;
	[SerializeField]
	public float delay;
	[SerializeField]
	Vector3 velocity;
	float spawnerLifetime;
	bool isSpawnerInstantiated;

	TimedObjectSpawner mySpawner;

	/// <summary>
	/// Starts counting only once the spawner exists; for example, with a 3 second period and 7
	/// seconds of lifetime, this gives 1.
	/// </summary>
	public float TimeSinceLastSpawn { get { return spawnerLifetime % spawnPeriod; } }

	Material GetRandomMaterial() {
		return possibleMaterials[core.Random.Range(0, possibleMaterials.Length)];
	}

	public void Start() {
		StartCoroutine(Coroutines.DoIn(delay,
			delegate () {
				mySpawner = new TimedObjectSpawner(boxObject, transform,
					new DoOnGameObjectComposer(
						new ChangeMaterial(GetRandomMaterial, false),
						new AddVelocityToGameObject(velocity)
					),
					spawnPeriod, 0, true, false, null
				);
				isSpawnerInstantiated = true;
			}
		));
	}

	public void Update() {
		if (isSpawnerInstantiated) {
			spawnerLifetime += time.Time.deltaTime;
		}
	}

	public void OnDestroy() {
		// Null if the object is destroyed before the delay has created the spawner.
		if (mySpawner != null) {
			mySpawner.Dispose();
		}
	}
}
}
