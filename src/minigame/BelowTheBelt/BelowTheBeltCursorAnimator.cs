/*
 * Drives a player's cursor hand animation from the conveyor under it and from whether a press is
 * held. The collision proxy's enter and exit calls track which conveyor is under the cursor.
 * ConveyorController calls Press on a hit and HoldPress on a hold. When not holding, LateUpdate
 * shows the holding pose while the watched conveyor can flip, and idle otherwise. A hold disables
 * the cursor's movement until it is released or the cursor leaves the conveyor.
 */
namespace minigame.BelowTheBelt {
// Because I can't get the visual animations in time with the state. I know extracting it from the gameplay controller is a code-smell, but how else?.

using shared.move;
using player;
using shared;
using UnityEngine;

public class BelowTheBeltCursorAnimator : MonoBehaviour, IHaveCollisionProxy {

	ConveyorController watchTarget;

	[SerializeField]
	[Tooltip("Since the cursor visual object isn't created initially, its animator will be dynamically retrieved from here.")]
	GameObject cursorAnimatorContainer;
	PlayerHandAnimator cursorAnimator;

	bool isHoldingPress;

	public void HandleCollisionEnter(GameObject other, string args) {
		// Set from any collider, so this is null when the other object is not a conveyor.
		watchTarget = other.GetComponent<ConveyorController>();
	}

	public void HandleCollisionExit(GameObject other, string args) {
		// Leaving mid-hold ends the hold on both sides: movement returns, and the conveyor undoes
		// its speed-up.
		if (isHoldingPress) {
			isHoldingPress = false;
			GetComponentInChildren<MovementComponentBase>().EnableMovement();
			watchTarget.NotifyForcedHoldEnd();
		}
		watchTarget = null;
	}

	public void Press() {
		//not bothering to actually check if above
		if (!isHoldingPress) {
			// Skipped while holding, so the holding pose stays.
			cursorAnimator.SetState(PlayerHandAnimator.AnimationState.IsPressing);
		}
	}

	public void HoldPress(bool isHolding) {
		isHoldingPress = isHolding;
		if (isHolding) {
			cursorAnimator.SetState(PlayerHandAnimator.AnimationState.IsHoldingPress);
			GetComponentInChildren<MovementComponentBase>().DisableMovement();
		} else {
			GetComponentInChildren<MovementComponentBase>().EnableMovement();
		}
	}

	public void LateUpdate() {
		if (cursorAnimator == null) {
			// Looked up each frame until found, because the visual object is created after this
			// component.
			cursorAnimator = cursorAnimatorContainer.GetComponentInChildren<PlayerHandAnimator>();
		}
		if (isHoldingPress) {
			return;
		} else {
			PlayerHandAnimator.AnimationState state =
				watchTarget != null && watchTarget.CanFlip ?
				PlayerHandAnimator.AnimationState.IsHoldingPress : PlayerHandAnimator.AnimationState.Idle;
			cursorAnimator.SetState(state);
		}
	}

	public void OnGameEnd() {
		cursorAnimator.SetState(PlayerHandAnimator.AnimationState.Idle);
	}
}
}
