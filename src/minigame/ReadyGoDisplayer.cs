/*
 * Shows a "Ready" then "GO" prompt by instantiating a prefab under the given parent and handing
 * DoThingsAfterTimes two timed text changes, at 0.3 and 1.2, plus an action. That action calls the
 * caller's delegate and then starts one of two exit sequences. In both, the prompt is destroyed at
 * the 1.5 step of the exit schedule.
 */
using UnityEngine;
using core;
using static core.Callbacks;
using shared;

namespace minigame
{
	public class ReadyGoDisplayer
	{
		public delegate void OnReadyGo();

		private GameObject readyGoObject;

		private const string readyGoPrefabPath_c = "Minigame/Shared/ReadyGo";
		public ReadyGoDisplayer(OnReadyGo doWhenGoAppears, RectTransform readyGoParent, string readyText="Ready...", int readyFontSize=30, string goText="GO!", int goFontSize=42, bool shouldUseAlternate=false)
		{
			readyGoObject = ResourceLoader.Instantiate(readyGoPrefabPath_c, false, readyGoParent);
			new DoThingsAfterTimes(() => {
				// Unity reports a destroyed object as null here, so if the prompt is already gone,
				// neither the caller's delegate nor an exit sequence runs.
				if(readyGoObject==null) return;
				doWhenGoAppears.Invoke(); 
				if(shouldUseAlternate) { OnGoAppearsAlternate(); }
				else { OnGoAppears(); }
			}, 
				new DoThingsAfterTimes.ThingToDo(0.3f, new shared.doOnGameObject.ChangeTextInGameObject(readyText, readyFontSize), readyGoObject),
				new DoThingsAfterTimes.ThingToDo(1.2f, new shared.doOnGameObject.ChangeTextInGameObject(goText, goFontSize), readyGoObject)
			);
		}

		/// <summary>
		/// The 0.001 step sets the "shouldFlyOut" animator state almost at once. The empty action
		/// means nothing else follows the destroy step.
		/// </summary>
		void OnGoAppears() {
			new DoThingsAfterTimes(() => {
				return;
			}, 
				new DoThingsAfterTimes.ThingToDo(0.001f, new shared.doOnGameObject.ChangeAnimatorStateOnGameObject("shouldFlyOut"), readyGoObject),
				new DoThingsAfterTimes.ThingToDo(1.5f, new shared.doOnGameObject.DestroyGameObject(), readyGoObject)
			);
		}

		void OnGoAppearsAlternate() {
			// Unlike OnGoAppears, this path stops the Animator and fades the CanvasGroup with an
			// argument of 0.40 instead of using the fly-out state.
			readyGoObject.GetComponent<Animator>().enabled = false;
			new DoThingsAfterTimes(() => {
				return;
			}, 
				new DoThingsAfterTimes.ThingToDo(0.001f, new shared.doOnGameObject.FadeOutCanvasGroup(0.40f), readyGoObject),
				new DoThingsAfterTimes.ThingToDo(1.5f, new shared.doOnGameObject.DestroyGameObject(), readyGoObject)
			);
		}
	}
}
