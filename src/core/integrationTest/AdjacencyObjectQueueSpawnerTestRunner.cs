/*
 * On Start, builds an AdjacentObjectQueueSpawner from the serialized objects. Its velocity action
 * is velocityToApply times axis. The spawner is not stored here.
 */
using System.Collections.Generic;
using UnityEngine;

namespace core.integrationTest
{
	public class AdjacencyObjectQueueSpawnerTestRunner : MonoBehaviour
	{
		[SerializeField] 
		private GameObject[] gameObjects;
		
		[SerializeField] 
		private Transform spawnedObjectParent;
		
		[SerializeField]
		private bool shouldLoopQueue;
		
		[SerializeField]
		private Vector3 axis;
		
		[SerializeField]
		[Tooltip ("Should be positive.")]
		private float velocityToApply;
		
		public void Start ()
		{
			// A Queue built from the array keeps array order, so gameObjects[0] is dequeued first.
			new AdjacentObjectQueueSpawner (
				new Queue <GameObject> (gameObjects),
				spawnedObjectParent, 
				shouldLoopQueue, 
				axis,
				new shared.doOnGameObject.AddVelocityToGameObject (velocityToApply * axis));
		}
	}
}
