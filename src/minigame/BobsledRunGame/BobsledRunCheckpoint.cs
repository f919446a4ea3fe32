/*
 * Hands out respawn points for one checkpoint so that players don't land on each other. Each point
 * is reserved for 4 seconds after use and becomes free when its timer runs out in Update. If every
 * point is reserved, GetRespawnPoint logs an error and falls back to the checkpoint's own
 * transform.
 */
using System.Collections.Generic;
using UnityEngine;
using core;
using player;
using shared.objectWith;

namespace minigame.BobsledRunGame {
	public class BobsledRunCheckpoint : Int {
		[SerializeField] [Tooltip("Players will need to be respawned so that they aren't splinched into each other.")] Transform[] respawnTransforms;
		List<float> respawnDelayTimes;
		float respawnDelayTime_c = 4f;

		[SerializeField] [Tooltip("If an AI player respawns, it won't know what AINode to target. Specify the nearest next AINode here.")] BobsledRunAINode nextAINode;

		public BobsledRunAINode NextAINode {
			get {
				return nextAINode;
			}
			set {
				if (nextAINode != null) {
					core.Logger.Warning(gameObject.name + "has received a nextAINode when it already had " + nextAINode.name + ".");
				}
				nextAINode = value;
			}
		}

		public void Awake(){
			// One timer per respawn transform, all starting at zero so every point begins free.
			respawnDelayTimes = new List<float>(new float[respawnTransforms.Length]);
		}

		public void Update(){
			for(int i = 0; i < respawnDelayTimes.Count; i++){
				if(respawnDelayTimes[i] > 0)
					respawnDelayTimes[i] -= time.Time.deltaTime;
			}
		}

		public Transform GetRespawnPoint(){
			for(int i = 0; i < respawnTransforms.Length; i++){
				if(respawnDelayTimes[i] <= 0){
					respawnDelayTimes[i] = respawnDelayTime_c;
					return respawnTransforms[i];
				}
			}
			core.Logger.Error("Checkpoint #" + Value + " is out of respawnTransforms!");
			return transform;
		}
	}
}
