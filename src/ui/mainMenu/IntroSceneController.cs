/*
 * Entry point of a scene that asks the scene changer for the main menu board scene on every frame
 * and does nothing on entry, on exit or for input setup.
 */
using UnityEngine;

using core;
using player;
using shared;
using System.Collections.Generic;

namespace ui.mainMenu {
	public class IntroSceneController : SceneEntryPoint {
		#region LOGIC METHODS
		public void Update() {
			Game.Instance.SceneChanger.DoSceneChange("Scenes/Board/MainMenu");
		}

		protected override void SetInputSourcesOnSceneEnter(IEnumerable<PlayerProfile> playerProfiles) { }

		// These should be unused here
		public override void OnSceneEnter() { }
		public override void OnSceneExit() { }
		#endregion
	}
}
