using System.Collections.Generic;
using core;
using shared;
using UnityEngine;

namespace minigame {
	/// <summary>
	/// Does each thing to its object once its time (seconds of game time, counted from creation)
	/// has passed, then calls onAllDone after the last one. A thing whose object has been
	/// destroyed in the meantime is skipped. Runs through the game's Updater, so nothing needs to
	/// hold on to it.
	/// </summary>
	public class DoThingsAfterTimes {
		public class ThingToDo {
			public readonly float time;
			public readonly IDoOnGameObject doThing;
			public readonly GameObject target;

			public ThingToDo(float time, IDoOnGameObject doThing, GameObject target) {
				this.time = time;
				this.doThing = doThing;
				this.target = target;
			}
		}

		private readonly List<ThingToDo> thingsLeft;
		private readonly Callbacks.Void onAllDone;
		private float timeSinceStart;

		public DoThingsAfterTimes(Callbacks.Void onAllDone, params ThingToDo[] thingsToDo) {
			this.onAllDone = onAllDone;
			thingsLeft = new List<ThingToDo>(thingsToDo);
			Game.Instance.Updater.RegisterForUpdate(OnUpdate);
		}

		private void OnUpdate(float dt) {
			timeSinceStart += dt;
			// Things are done in the order given once due; a thing listed after a later one waits
			// for it.
			while (thingsLeft.Count > 0 && thingsLeft[0].time <= timeSinceStart) {
				ThingToDo thing = thingsLeft[0];
				thingsLeft.RemoveAt(0);
				if (thing.target != null) {
					thing.doThing.DoOnGameObject(thing.target);
				}
			}
			if (thingsLeft.Count == 0) {
				Game.Instance.Updater.UnregisterForUpdate(OnUpdate);
				if (onAllDone != null) {
					onAllDone();
				}
			}
		}
	}
}
