/*
 * On Start, creates a TimedObjectSpawner for a single prefab. It is given this transform, a
 * composed action that adds spawnVelocity and repositions to spawnPosition, the serialized period
 * and fudge, two fixed flags and a resource path. The spawner is not kept.
 */
using shared.doOnGameObject;
using UnityEngine;

namespace core.integrationTest
{
	public class TimedObjectSpawnerTestRunner : MonoBehaviour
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
		private GameObject prefabToSpawn;
		
		[SerializeField]
		private string chanceResourcePath;
		
		public void Start ()
		{
			new TimedObjectSpawner (
				prefabToSpawn,
			
				this.transform, 
			
				new DoOnGameObjectComposer (
					new AddVelocityToGameObject (spawnVelocity),
					new RepositionTransformOnGameObject (spawnPosition)),
				 
				spawnPeriod,
			
				spawnFudge,
								
				true,

				false,
				
				chanceResourcePath
			);
		}
	}
}
