/*
 * Moves a conveyor surface at a signed speed that eases toward a target, and lets players flip it
 * or boost it. Update moves currentSpeed toward targetSpeed by maxSpeed per timeToReachSpeed
 * seconds and pushes fill, color and direction to the animators. FixedUpdate displaces the carrier
 * by that speed. A hit reverses the target. Holding doubles the max speed, the target and the
 * acceleration while at least one hold is active.
 */
namespace minigame.BelowTheBelt {
using shared.move;
using UnityEngine;
using UnityEngine.UI;
using shared;
using shared.objectWith;

public class ConveyorController : MovementComponentBase, IInteractable, INormalizedFloat {

	const string conveyorCarrierObjectPath_c = "Shared/Collision/ConveyorCarrierObject";

	[SerializeField]
	float maxSpeed;
	/// <summary>
	/// Base max speed without hold doubling, used by NormalizedValue and CanFlip.
	/// </summary>
	float maxSpeedOrig;
	/// <summary>
	/// Count of active holds. Doubling applies when the count goes from 0 to 1 and is undone when
	/// it goes from 1 to 0.
	/// </summary>
	int numSpeedUps;
	float currentSpeed;
	float targetSpeed;
	Rigidbody myRigidbody;
	[SerializeField]
	bool shouldStartReversed;
	[SerializeField]
	[Tooltip("Relative if not using a Rigidbody.")]
	Vector3 positiveDirection;
	[SerializeField]
	[Tooltip("This is the time to get from zero to speed, so double to get from min to max speed and vice-versa.")]
	float timeToReachSpeed;
	[SerializeField]
	[Tooltip("If true, this conveyor won't accept interactions if it's not at full speed.")]
	bool shouldOnlyInteractAtSpeed;

	[SerializeField]
	[Tooltip("Animate with a separate visual, for aesthetic and so as to simplify the conveyor logic to not require joints and the like. Speed of 1 is forward.")]
	ConveyorAnimator[] conveyorAnimators;
	[SerializeField]
	[Tooltip("Rather than handle speed for all carrier objects, just move a container. It shouldn't get too far from origin, right?")]
	GameObject carrierObjectContainer;

	[SerializeField]
	[Tooltip("SFX played when this conveyor is flipped.")]
	audio.AudioPlayer flipSfxPlayer;

	[SerializeField]
	bool shouldStartEnabled;
	bool hasStarted;

	public float CurrentSpeed {
		get { return currentSpeed; }
	}

	/// <summary>
	/// Maps -maxSpeedOrig..maxSpeedOrig onto 0..1. With max 10, a speed of -5 gives 0.25, and a
	/// boosted speed of 20 gives 1.5.
	/// </summary>
	public float NormalizedValue { get { return ((currentSpeed / maxSpeedOrig + 1) / 2); } }

	/// <summary>
	/// True only at the full base speed in either direction, and also at any boosted speed above
	/// it.
	/// </summary>
	public bool CanFlip { get { return Mathf.Abs(currentSpeed) >= maxSpeedOrig; } }

	public void MultiplyMaxSpeed(float value) {
		// Ignored after Start. Before Start, only maxSpeed matters, because Start copies it into
		// maxSpeedOrig.
		if (hasStarted) { return; }
		maxSpeed *= value;
		maxSpeedOrig *= value;
	}

	public void Start() {
		maxSpeedOrig = maxSpeed;
		currentSpeed = maxSpeed * (shouldStartReversed ? -1 : 1);
		targetSpeed = currentSpeed;
		myRigidbody = GetComponentInChildren<Rigidbody>();
		for (int i = 0; i < conveyorAnimators.Length; i++) {
			if (shouldStartReversed) {
				conveyorAnimators[i].SetArrowDirection(false);
			}
			conveyorAnimators[i].UpdateVisuals(1, CanFlip, currentSpeed);
		}
		if (shouldStartEnabled) {
			EnableMovement();
		}
		hasStarted = true;
	}

	public void FixedUpdate() {
		if (IsMovementEnabled) {
			Vector3 vec = currentSpeed * positiveDirection * time.Time.fixedDeltaTime;
			if (myRigidbody == null) {
				carrierObjectContainer.transform.Translate(vec, Space.Self);
			} else {
				// Steps the body back by vec and then MovePosition forward by vec. The net
				// position is unchanged, but the physics step registers motion by vec.
				myRigidbody.position -= vec;
				myRigidbody.MovePosition(myRigidbody.position + vec);
			}
		}
	}

	public override void EnableMovement() {
		base.EnableMovement();
	}

	public override void DisableMovement() {
		base.DisableMovement();
	}

	public void OnGameEnd() {
		targetSpeed = 0;
	}

	public void Update() {
		if (Mathf.Approximately(currentSpeed, targetSpeed) || time.Time.IsPaused()) { return; }
		// Caps the change per frame. With maxSpeed 10, timeToReachSpeed 1 and deltaTime 0.02,
		// speed changes by at most 0.2 per frame, so reversing from 10 to -10 takes 2 s.
		float max = (time.Time.deltaTime / timeToReachSpeed) * maxSpeed;
		float change = Mathf.Clamp(targetSpeed - currentSpeed, -max, max);
		currentSpeed += change;
		// Detects a sign change across this step. Mathf.Sign(0) is 1, so climbing from negative to
		// exactly 0 also counts.
		bool becameForward = Mathf.Sign(currentSpeed) != Mathf.Sign(currentSpeed - change);
		if (becameForward) {
			for (int i = 0; i < conveyorAnimators.Length; i++) {
				conveyorAnimators[i].SetArrowDirection(currentSpeed >= 0);
			}
		}
		float normalizedArrowFill = (CoroutineLerps.SmoothStep(0, 1, Mathf.Abs(currentSpeed / maxSpeedOrig)) * Mathf.Sign(currentSpeed));
		// Truncates toward zero to eighths, then drops the sign. Both 0.6 and -0.6 become 0.5.
		normalizedArrowFill = Mathf.Abs((int)(normalizedArrowFill * 8) / 8f);
		for (int i = 0; i < conveyorAnimators.Length; i++) {
			conveyorAnimators[i].UpdateVisuals(normalizedArrowFill, CanFlip, currentSpeed);
		}
	}

	public void InteractHit(Interactor interactor) {
		if (IsMovementEnabled) {
			if (!shouldOnlyInteractAtSpeed || CanFlip) {
				// Aims for the opposite direction at the current max speed, which is doubled if a
				// hold is active.
				targetSpeed = -Mathf.Sign(currentSpeed) * maxSpeed;
				interactor.GetComponentInChildren<BelowTheBeltCursorAnimator>().Press();
				flipSfxPlayer.Play();
			}
		}
	}

	//Null if forced.
	public void InteractHold(Interactor interactor, bool isStartingHold) {
		if (!IsMovementEnabled) {
			return;
		}
		const int changeMult = 2;
		if (isStartingHold) {
			numSpeedUps++;
			if (numSpeedUps == 1) {
				maxSpeed *= changeMult;
				timeToReachSpeed /= changeMult;
				targetSpeed *= changeMult;
				for (int i = 0; i < conveyorAnimators.Length; i++) {
					conveyorAnimators[i].OnHoldStart();
				}
			}
			if (interactor != null) {
				interactor.GetComponentInChildren<BelowTheBeltCursorAnimator>().HoldPress(true);
			}
		} else {
			numSpeedUps--;
			if (numSpeedUps == 0) {
				maxSpeed /= changeMult;
				timeToReachSpeed *= changeMult;
				targetSpeed /= changeMult;
				for (int i = 0; i < conveyorAnimators.Length; i++) {
					conveyorAnimators[i].OnHoldEnd();
				}
			}
			// Keeps the count from going below zero when releases outnumber starts.
			if (numSpeedUps < 0) { numSpeedUps = 0; }
			if (interactor != null) {
				interactor.GetComponentInChildren<BelowTheBeltCursorAnimator>().HoldPress(false);
			}
		}
	}

	/// <summary>
	/// Called when a cursor leaves the conveyor mid-hold. The null interactor skips the cursor
	/// animation call.
	/// </summary>
	public void NotifyForcedHoldEnd() {
		InteractHold(null, false);
	}
}
}
