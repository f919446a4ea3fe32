using System.Collections;
using core;
using player;
using shared;
using shared.move;
using UnityEngine;

namespace minigame.BobsledRunGame
{
	/// <summary>
	/// A rider on a sled. Its movement components (steering, propulsion) take the controlling
	/// player's input while input is enabled; crossing the finish line or the end of the game
	/// brakes it to a stop and then reports the rider's index to whoever waits on the finish
	/// animation.
	/// </summary>
	public class BobsledRunPlayer : MinigamePlayer, IActOnRespawn
	{
		[SerializeField, Tooltip("Defaults to a Rigidbody on this object if unassigned.")]
		protected Rigidbody myRigidbody;

		[SerializeField, Tooltip("The penguin's animator: turning, finishing and flailing are shown here.")]
		protected Animator penguinAnimator;

		[SerializeField, Tooltip("The camera following this rider. Holds the CanvasGroup used to fade out on a respawn.")]
		private Camera myCamera;

		[SerializeField, Tooltip("Trails the camera behind the rider; told when the rider falls onto a kill plane.")]
		private CameraDriftyTrack cameraTracker;

		[SerializeField, Tooltip("Where the camera starts for the intro; it moves from here to its place behind the rider. Skipped if unset.")]
		private Transform introCameraStart;

		private const float introCameraDuration_c = 2f;
		private const float brakeDuration_c = 1f;
		private const float afterBrakesDuration_c = 1f;

		/// <summary>
		/// Eases the animator's "Turn" parameter toward the horizontal input while input is enabled.
		/// </summary>
		protected AnimatorSetFloat penguinAnimatorTrackTurn;

		protected bool hasFinished;

		private bool hasStopped;

		/// <summary>
		/// Finish-line reports for a rider that slid over the line while braking for the game's
		/// end; called once it has stopped.
		/// </summary>
		private Callbacks.VInt onBrakingDone;

		private MovementComponentBase[] movementComponents;

		/// <summary>
		/// Called with this rider's index when braking at the end of the game is done. Set by the
		/// controller for riders that had not crossed the line when time ran out; may be null.
		/// </summary>
		public Callbacks.VInt reportEndingAnimationFinish;

		public Camera MyCamera
		{
			get { return myCamera; }
		}

		/// <summary>
		/// How far below the rider the ground may be for it to count as grounded.
		/// </summary>
		protected virtual float GetGroundCastDistance { get { return 2f; } }

		/// <summary>
		/// True when ground (an object with a GroundTag) lies within GetGroundCastDistance below
		/// the rider.
		/// </summary>
		public virtual bool IsOnGround
		{
			get
			{
				RaycastHit[] hits = Physics.RaycastAll(transform.position, -transform.up, GetGroundCastDistance, ~0, QueryTriggerInteraction.Ignore);
				for (int i = 0; i < hits.Length; i++)
				{
					if (hits[i].collider.GetComponentInParent<GroundTag>() != null)
					{
						return true;
					}
				}
				return false;
			}
		}

		public new void Initialize(PlayerProfile controllingPlayer)
		{
			base.Initialize(controllingPlayer);
			if (myRigidbody == null)
			{
				myRigidbody = gameObject.GetComponentOrThrow<Rigidbody>();
			}

			movementComponents = GetComponents<MovementComponentBase>();
			for (int i = 0; i < movementComponents.Length; i++)
			{
				movementComponents[i].Initialize(controllingPlayer);
			}

			penguinAnimatorTrackTurn = new AnimatorSetFloat(penguinAnimator, "Turn", 0.1f,
				() => playerProfile.inputSource.GetHorizontalInput());

			InitializeAdditional(controllingPlayer);
		}

		/// <summary>
		/// Variant set-up, run at the end of Initialize.
		/// </summary>
		protected virtual void InitializeAdditional(PlayerProfile controllingPlayer)
		{
		}

		/// <summary>
		/// Runs every frame while input is enabled, to adjust movement to the rider's state.
		/// </summary>
		protected virtual void FudgePlayerMovement()
		{
		}

		public void Update()
		{
			if (movementComponents != null && !hasFinished && movementComponents.Length > 0 && movementComponents[0].IsMovementEnabled)
			{
				FudgePlayerMovement();
			}
		}

		public void OnDestroy()
		{
			if (penguinAnimatorTrackTurn != null)
			{
				penguinAnimatorTrackTurn.Dispose();
			}
		}

		/// <summary>
		/// Moves the camera from the intro start to its place behind the rider.
		/// </summary>
		public IEnumerator DoIntroCamera()
		{
			if (introCameraStart == null)
			{
				yield break;
			}
			Transform cameraTransform = myCamera.transform;
			Vector3 restingPosition = cameraTransform.localPosition;
			Quaternion restingRotation = cameraTransform.localRotation;
			cameraTransform.position = introCameraStart.position;
			cameraTransform.rotation = introCameraStart.rotation;
			Vector3 fromPosition = cameraTransform.localPosition;
			Quaternion fromRotation = cameraTransform.localRotation;
			for (float t = 0f; t < introCameraDuration_c; t += time.Time.deltaTime)
			{
				float progress = CoroutineLerps.SmoothStep(0f, 1f, t / introCameraDuration_c);
				cameraTransform.localPosition = Vector3.Lerp(fromPosition, restingPosition, progress);
				cameraTransform.localRotation = Quaternion.Slerp(fromRotation, restingRotation, progress);
				yield return null;
			}
			cameraTransform.localPosition = restingPosition;
			cameraTransform.localRotation = restingRotation;
		}

		/// <summary>
		/// The ready/go countdown is running.
		/// </summary>
		public void OnGameAboutToStart()
		{
			penguinAnimator.SetTrigger("GetReady");
		}

		public override void OnGameStart()
		{
			EnableInput();
		}

		/// <summary>
		/// A rider still racing brakes to a stop, then reports through reportEndingAnimationFinish.
		/// </summary>
		public override void OnGameEnd()
		{
			DisableInput();
			if (!hasFinished)
			{
				hasFinished = true;
				StartCoroutine(HitTheBrakes(reportEndingAnimationFinish));
			}
		}

		protected override void EnableInput()
		{
			for (int i = 0; i < movementComponents.Length; i++)
			{
				movementComponents[i].EnableMovement();
			}
			penguinAnimatorTrackTurn.Enable();
		}

		public override void DisableInput()
		{
			for (int i = 0; i < movementComponents.Length; i++)
			{
				movementComponents[i].DisableMovement();
			}
			penguinAnimatorTrackTurn.Disable();
		}

		/// <summary>
		/// The rider crossed the finish line in the given place (1 is first): it stops taking
		/// input, brakes, and calls onFinishAnimationDone with its index when done (also when it
		/// was already braking for the game's end).
		/// </summary>
		public void OnHitFinishLine(int place, Callbacks.VInt onFinishAnimationDone)
		{
			if (hasFinished)
			{
				if (hasStopped)
				{
					onFinishAnimationDone(playerIndex);
				}
				else
				{
					onBrakingDone += onFinishAnimationDone;
				}
				return;
			}
			hasFinished = true;
			DisableInput();
			penguinAnimator.SetInteger("FinishPlace", place);
			StartCoroutine(HitTheBrakes(onFinishAnimationDone));
		}

		/// <summary>
		/// Slows the sled to a halt over brakeDuration_c, plays AfterBrakesHit, then reports this
		/// rider's index (if a callback is given).
		/// </summary>
		protected IEnumerator HitTheBrakes(Callbacks.VInt onDone)
		{
			Vector3 startVelocity = myRigidbody.velocity;
			for (float t = 0f; t < brakeDuration_c; t += time.Time.deltaTime)
			{
				myRigidbody.velocity = Vector3.Lerp(startVelocity, Vector3.zero, t / brakeDuration_c);
				yield return null;
			}
			myRigidbody.velocity = Vector3.zero;
			yield return StartCoroutine(AfterBrakesHit());
			hasStopped = true;
			if (onDone != null)
			{
				onDone(playerIndex);
			}
			if (onBrakingDone != null)
			{
				onBrakingDone(playerIndex);
			}
		}

		/// <summary>
		/// What the rider does once stopped, before the finish is reported.
		/// </summary>
		protected virtual IEnumerator AfterBrakesHit()
		{
			penguinAnimator.SetTrigger("Finished");
			yield return new WaitForSeconds(afterBrakesDuration_c);
		}

		/// <summary>
		/// The rider fell onto a kill plane: the camera stops following it down.
		/// </summary>
		public void OnHitKillPlane()
		{
			if (cameraTracker != null)
			{
				cameraTracker.OnPlayerHitKillPlane();
			}
		}

		public void OnRespawn(BobsledRunCheckpoint respawnAt)
		{
			penguinAnimator.SetBool("IsFlailing", false);
		}

		/// <summary>
		/// Back in control: the camera follows the rider's path again.
		/// </summary>
		public void OnRespawnComplete()
		{
			if (cameraTracker != null)
			{
				cameraTracker.ShouldNotCaptureNewPositions = false;
			}
		}
	}
}
