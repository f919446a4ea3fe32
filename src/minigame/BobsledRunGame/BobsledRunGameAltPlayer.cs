/*
 * A racer with a charged boost. Drag is swapped for dragWhileBoosting and a sound plays while
 * charging, and both are restored when charging ends. Steering speeds up at low velocity. Crossing
 * the finish line disables input, plays the finish animation and brakes once per round, until
 * ResetForNewRound clears hasFinished.
 */
namespace minigame.BobsledRunGame
{
	using System.Collections;
	using core;
	using input;
	using shared;
	using shared.move;
	using UnityEngine;
	using audio;

	public class BobsledRunGameAltPlayer : BobsledRunPlayer
	{
		[SerializeField, Tooltip("This should be specified so that it can be initialized properly.")]
		private PropelForward_WithBoost propelBoost = null;

		private TurnTowardsInput turnTowardsInput;

		public const float boostChargeTime_c = 0.7f;

		[SerializeField]
		private float dragWhileBoosting = 0f;

		float origDrag;
		float origAngleDelta;

		[SerializeField]
		private AudioPlayer sfxCharge = null;

		protected override float GetGroundCastDistance { get { return 1f; } }

		protected override void FudgePlayerMovement()
		{
			// Steering rate grows at low speed. At speed 5 the rating is (17-5)/12 = 1, which
			// doubles AngleDelta; at 11 it is 0.5, giving 1.5×; at 17 or more the original value
			// is used.
			float fudgeRating = Mathf.Clamp01((17f - this.myRigidbody.velocity.magnitude) / 12f);
			this.turnTowardsInput.AngleDelta = this.origAngleDelta * (1f + fudgeRating);
		}

		protected override void InitializeAdditional(player.PlayerProfile controllingPlayer)
		{
			this.propelBoost.Initialize(controllingPlayer, BobsledRunGameAltPlayer.boostChargeTime_c,
				this.OnChargeStart, this.OnChargeFinish);
			// Base drag and turn rate are captured once so that OnChargeFinish, OnHitFinishLine
			// and FudgePlayerMovement can scale or restore them.
			this.origDrag = this.myRigidbody.drag;

			this.turnTowardsInput = this.gameObject.GetComponentOrThrow<TurnTowardsInput>();
			this.origAngleDelta = this.turnTowardsInput.AngleDelta;
		}

		public override bool IsOnGround { get { return true; } }

		public void ResetForNewRound()
		{
			this.penguinAnimator.SetTrigger("Reset");
			this.hasFinished = false;
		}

		public override void OnGameStart()
		{
		}

		public void OnRoundStart()
		{
			this.EnableInput();
		}

		public override void OnGameEnd()
		{
			this.hasFinished = true;
			base.OnGameEnd();
		}

		protected override void EnableInput()
		{
			base.EnableInput();
			this.penguinAnimatorTrackTurn.Disable();

			// An AI input source's state machine is started and stopped together with input.
			if (this.playerProfile.inputSource is input.ai.StateMachine)
			{
				(this.playerProfile.inputSource as input.ai.StateMachine).OnMinigameStart();
			}
		}

		public override void DisableInput()
		{
			base.DisableInput();

			if (this.playerProfile.inputSource is input.ai.StateMachine)
			{
				(this.playerProfile.inputSource as input.ai.StateMachine).OnMinigameEnd();
			}
		}

		private void OnChargeStart()
		{
			this.myRigidbody.drag = this.dragWhileBoosting;
			this.sfxCharge.Play();
		}

		private void OnChargeFinish()
		{
			this.myRigidbody.drag = this.origDrag;
			this.sfxCharge.Stop(false, 0.4f);
		}

		public void OnHitFinishLine()
		{
			if (this.hasFinished) { return; }

			this.DisableInput();
			penguinAnimator.SetTrigger("Finished");
			this.StartCoroutine(this.HitTheBrakes(i => { }));
			this.hasFinished = true;
			// Restores base drag in case the finish came in the middle of a charge.
			this.myRigidbody.drag = this.origDrag;
		}

		protected override IEnumerator AfterBrakesHit()
		{
			yield return null;
		}
	}
}
