/*
 * On Start, creates a TimedObjectQueueSpawner that takes prefabs in list order and parents them
 * under this transform. It passes a composed action that adds spawnVelocity and repositions to
 * spawnPosition, plus the serialized period, fudge and loop settings, and a fixed false flag.
 */
using System.Collections.Generic;
using shared.doOnGameObject;
using UnityEngine;

namespace core.integrationTest
{
	public class TimedObjectQueueSpawnerTestRunner : MonoBehaviour
	{
		[SerializeField]
		private Vector3 spawnVelocity;
		
		[SerializeField]
		private Vector3 spawnPosition;
		
		[SerializeField]
		private float spawnPeriod;
		
		[SerializeField]
		private float spawnFudge;
		
		[SerializeField]
		private List <GameObject> prefabsToSpawn;
		
		[SerializeField]
		private bool shouldLoopQueue;
		
		public void Start ()
		{
			new TimedObjectQueueSpawner (
				new Queue <GameObject> (prefabsToSpawn),
			
				this.transform, 
			
				new DoOnGameObjectComposer (
					new AddVelocityToGameObject (spawnVelocity),
					new RepositionTransformOnGameObject (spawnPosition)),
			
				spawnPeriod,
			
				spawnFudge,
			
				shouldLoopQueue,
				
				false
			);
		}
	}
}
