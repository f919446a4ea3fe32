/*
 * Alerts every registered observer when an object with a MinigamePlayer component enters this
 * region, passing the player index as a string. After alerting, the component disables itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using core;
using shared;

namespace minigame.common {
	public class WinRegion : shared.CollisionBehaviour, IObservable {

		List<IObserver> observers = new List<IObserver>();

		public void AddObserver(IObserver observer) {
			// Duplicate observers are ignored, so each one is alerted once per entry.
			if(!observers.Contains(observer)) observers.Add(observer);
		}

		public void RemoveObserver(IObserver observer) {
			observers.Remove(observer);
		}

		protected override void HandleCollisionEnter(GameObject other) {
			CheckForWinner(other);
		}

		protected override void HandleCollisionExit(GameObject other) {
		}

		private void CheckForWinner(GameObject other) {
			MinigamePlayer player = other.GetComponent<MinigamePlayer>();
			if(player!=null) {
				for(int i=0; i<observers.Count; i++) {
					observers[i].Alert(this, player.playerIndex.ToString());
				}
				enabled = false;
			}
		}
	}
}
