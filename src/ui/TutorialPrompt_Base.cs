/*
 * Base for a tutorial popup that fades in once its display condition holds, can pause the game,
 * then waits for input to close it. Each unpaused frame, Update runs OnUpdate, which does nothing
 * until hasInitialized is set, so conditionToDisplay and conditionToDismiss must both be assigned
 * before then. The fade-in ends in EnableInput, which, after an optional real-time delay, gives a
 * MenuCursor the OnInput callback. OnInput sets canDismiss once the dismiss condition holds, and
 * the next OnUpdate fades the prompt out and calls DestroyNow.
 */
using UnityEngine;

using shared;

namespace ui {
	public abstract class TutorialPrompt_Base : MonoBehaviour {
		[SerializeField][Tooltip("If true, once this has faded in, it will pause.")]
		protected bool shouldPauseWhileDisplayed;

		[SerializeField][Tooltip("The main display. Needs a MenuCursor under it.")]
		protected RectTransform displaySequenceObject;

		[SerializeField][Tooltip("You might want to show some icon of some kind to indicate when input is actually accepted. Begin disabled.")]
		protected RectTransform arrowIconContainer;

		[SerializeField][Tooltip("An invisible dummy selectable that will just be used (and reused) to advance the prompt.")]
		protected SelectableBase mainSelectable;

		[SerializeField][Tooltip("Used to fade the prompt in and out.")]
		protected CanvasGroup myCanvasGroup;

		[SerializeField]
		protected float fadeInTime = 0.3f;

		protected player.PlayerProfile controllingPlayer;
		protected bool hasInitialized;
		protected bool isDisplaying;
		protected bool canDismiss;
		protected bool isDismissing;
		protected bool isInputEnabled;
		protected bool shouldAlwaysShowArrows;
		protected bool shouldDelayInput = true;
		protected virtual float inputDelayTime { get { return 0.7f; } }

		protected core.Callbacks.Bool conditionToDisplay;
		protected core.Callbacks.Bool conditionToDismiss;

		#region LOGIC METHODS
		#region UPDATE METHODS
		public void Update() {
			OnUpdate(time.Time.deltaTimeNoPause);
		}

		protected virtual void OnUpdate(float dt) {
			if(!hasInitialized) {
				return;
			}

			// isDisplaying stays true afterwards, so the fade-in, the pause component and
			// OnDisplay happen only once per prompt.
			if(!isDisplaying && conditionToDisplay()) {
				displaySequenceObject.gameObject.SetActive(true);
				StartCoroutine(Coroutines.LerpCanvasAlpha(myCanvasGroup, 1f, false, fadeInTime, new core.Callbacks.Void(EnableInput)));
				if(shouldPauseWhileDisplayed) {
					gameObject.AddComponent<time.PauseWhilePresent>();
				}

				isDisplaying = true;
				OnDisplay();
			}

			// isDismissing stops the fade-out from being started again on every frame while it
			// runs.
			if(canDismiss && !isDismissing) {
				StartCoroutine(Coroutines.LerpCanvasAlpha(myCanvasGroup, 0f, false, fadeInTime, new core.Callbacks.Void(DestroyNow)));
				isDismissing = true;
			}

			// Arrows show only while input is accepted and, unless shouldAlwaysShowArrows is set,
			// only while the prompt could actually be dismissed.
			arrowIconContainer.gameObject.SetActive(isInputEnabled && (shouldAlwaysShowArrows || conditionToDismiss()));
		}

		private void EnableInput() {
			if(shouldDelayInput) {
				StartCoroutine(Coroutines.DoInRealtime(inputDelayTime, new core.Callbacks.Void(ActuallyEnableInput)));
			}
			else {
				ActuallyEnableInput();
			}
		}

		private void ActuallyEnableInput() {
			var cursor = displaySequenceObject.GetComponentInChildren<MenuCursor>();
			cursor.Initialize(controllingPlayer, OnInput, mainSelectable, false, null, false);
			isInputEnabled = true;

			OnInputActuallyEnabled();
		}

		/// <summary>
		/// Input that comes before the dismiss condition holds only re-activates the cursor's
		/// GameObject, so the player can press again.
		/// </summary>
		private void OnInput(MenuCursor cursor, SelectableBase selected) {
			if(conditionToDismiss()) {
				canDismiss = true;
				isInputEnabled = false;
			}
			else {
				cursor.gameObject.SetActive(true);
			}
		}
		#endregion

		#region MISC METHODS
		protected virtual void DestroyNow() {
			Destroy(gameObject);
		}

		protected virtual bool DisplayCondition() {
			return true;
		}

		protected virtual bool DismissCondition() {
			return true;
		}

		protected virtual void OnInputActuallyEnabled() { }
		protected virtual void OnDisplay() { }
		#endregion
		#endregion
	}
}
