/*
 * A player made of two linked bodies, a waking chopper and a dream character, that share one
 * health Box owned by dreamHealthBox. Holding A makes the chopper chop, which drains health over
 * time and blocks fruit. A fruit that arrives while A is up costs a fixed amount of health and
 * bounces. When health runs out, the HealthBox death callback reports the player index, removes
 * input and plays the defeat sequence. EnableInput and DisableInput add and remove the button
 * commands on the profile.
 */
using core;
using player;
using shared;
using shared.initialize;
using shared.move;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace minigame.Dreams {
	public class DreamsPlayer : MinigamePlayer, IHaveCollisionProxy {
		// Two objects each with a different MovementComponentBase, so you can have different movement in each.

		[SerializeField]
		private GameObject wakingPlayerObject;
		[SerializeField]
		private GameObject dreamPlayerObject;
		[Tooltip("The HealthBox of the dream object, whose health will be used for both sides.")]
		[SerializeField]
		private common.HealthBox dreamHealthBox;
		[Tooltip("Movement component of the dream object.")]
		[SerializeField]
		private MovementComponentBase dreamMovementComponent;
		[Tooltip("Both player objects will display a health bar, though they display the same value. Should be Filled.")]
		[SerializeField]
		private List<Image> healthBars;

		/// <summary>
		/// Both health bars read this same box, so one health pool covers both sides.
		/// </summary>
		private Box<double> health;
		/// <summary>
		/// Stays true until health runs out. It decides whether the victory animation plays and is
		/// passed to fruit.Bounce.
		/// </summary>
		private bool isAsleep = true;
		private bool isButtonDown;

		// -- Constants

		const double healthInitial_c = 100D;
		const double healthDrainPerSecond_c = 2.5;

		Callbacks.VInt onDeath;
		bool isGameOver;

		core.command.ICommand aButtonHitCommand;
		core.command.ICommand aButtonReleasedCommand;

		// -- Other Components

		Animator characterAnimator_waking;
		Animator characterAnimator_dream;
		AnimatorSetMove animatorDreamMoveSpeedTracker;

		[SerializeField]
		[Tooltip("These override the default voice effect behavior since there need to be two sources.")]
		private audio.AudioPlayer sfxVoiceWaking;
		[SerializeField]
		[Tooltip("These override the default voice effect behavior since there need to be two sources.")]
		private audio.AudioPlayer sfxVoiceDream;

		// -- Initialize

		public void Initialize(
			PlayerProfile controllingPlayer,
			Vector3 wakingSpawnPos,
			Vector3 dreamSpawnPos,
			Image wakingHealthBar,
			Callbacks.VInt onDeath
		) {
			Initialize(controllingPlayer);

			wakingPlayerObject.transform.position = wakingSpawnPos;
			dreamPlayerObject.transform.position = dreamSpawnPos;

			this.onDeath = onDeath;

			// Initialize components

			var initializeComponents = GetComponentsInChildren<IInitializeWithPlayerProfile>();
			for (int i = 0; i < initializeComponents.Length; i++) {
				initializeComponents[i].Initialize(controllingPlayer);
			}

			// This depends on child order: the first IInitializeWithPlayerProfile must be under
			// the waking body and the second under the dream body.
			characterAnimator_waking = (initializeComponents[0] as Component).gameObject.GetComponentInChildrenOrThrow<Animator>();
			characterAnimator_dream = (initializeComponents[1] as Component).gameObject.GetComponentInChildrenOrThrow<Animator>();

			characterAnimator_waking.SetTrigger("Snoozy_Enter");

			characterAnimator_waking.gameObject.GetComponent<PlayerFaceAnimator>().Initialize();
			characterAnimator_dream.gameObject.GetComponent<PlayerFaceAnimator>().Initialize();

			sfxVoiceWaking.AudioEventPath = "event:/Voice/" + playerProfile.CharacterName;
			sfxVoiceWaking.Initialize();
			sfxVoiceDream.AudioEventPath = "event:/Voice/" + playerProfile.CharacterName;
			sfxVoiceDream.Initialize();

			dreamHealthBox.Initialize(
				healthInitial_c,
				go => {
					sfxVoiceDream.SetParameter("Voice Index", 8f);
					sfxVoiceDream.Play();
					return DreamsNightmare.dreamingDamage_c;
				},
				characterAnimator_dream.gameObject.GetComponentOrThrow<AnimatorAlerter>(),
				() => {
					this.onDeath(playerIndex);
					DisableInput();
					OnHealthGone();
					isAsleep = false;
				}
			);
			health = dreamHealthBox.Health;
			// Every health change refreshes all bars, including the waking bar added just below.
			health.onChanged += UpdateHealthBars;
			healthBars.Add(wakingHealthBar);

			// Initialize movement/inputs

			aButtonHitCommand = new core.command.ExecuteCommandPausable(OnButtonDown);
			aButtonReleasedCommand = new core.command.ExecuteCommandPausable(OnButtonUp);

			dreamMovementComponent.Initialize(controllingPlayer);

			var dreamRigidbody = dreamPlayerObject.GetComponent<Rigidbody>();
			// Track the dream player's movement and translate it into a set-paramter for the dream-character animation.
			animatorDreamMoveSpeedTracker = new AnimatorSetMove(
				characterAnimator_dream,
				controllingPlayer.WalkAnimationStepDistance,
				controllingPlayer.RunAnimationStepDistance,
				0.1f,
				() => {
					// The animation parameter is speed divided by the movement Value, halved. For
					// example, a speed of 4 with a Value of 2 gives 1.
					float base_ = ((Movement2D)dreamMovementComponent).Value;
					return dreamRigidbody.velocity.magnitude / base_ / 2f;
				},
				() => {
					return dreamRigidbody.velocity.magnitude / transform.lossyScale.x;
				}
			);
			
			animatorDreamMoveSpeedTracker.Enable();

			GetComponentInChildren<AdjustBlobShadowSize>().gameObject.SetActive(false);
		}

		public void OnDestroy() {
			StopAllCoroutines();

			animatorDreamMoveSpeedTracker.Dispose();
		}

		// -- Control

		protected override void EnableInput() {
			// Once health is zero, later EnableInput calls do nothing, so a defeated player stays
			// without control.
			if (health.Value <= 0) {
				return;
			}
			playerProfile.OnAButtonHit.Add(aButtonHitCommand);
			playerProfile.OnAButtonReleased.Add(aButtonReleasedCommand);

			dreamMovementComponent.EnableMovement();
		}

		public override void DisableInput() {
			playerProfile.OnAButtonHit.Remove(aButtonHitCommand);
			playerProfile.OnAButtonReleased.Remove(aButtonReleasedCommand);

			dreamMovementComponent.DisableMovement();
			
			animatorDreamMoveSpeedTracker.Disable();

			// Clears the chopping state so the health drain in Update stops as soon as input is
			// removed.
			OnButtonUp();
		}

		// -- Events

		public override void OnGameStart() {
			EnableInput();
		}

		public override void OnGameEnd() {
			DisableInput();
			isGameOver = true;

			dreamHealthBox.OnGameEnd();
		}

		private void OnButtonDown() {
			isButtonDown = true;
			characterAnimator_waking.SetBool("Snoozy_IsChopping", true);
		}

		private void OnButtonUp() {
			isButtonDown = false;
			characterAnimator_waking.SetBool("Snoozy_IsChopping", false);
		}

		public void Update() {
			if (isGameOver) {
				return;
			}

			if (isButtonDown) {
				// Holding for 2 seconds drains 5 health, the same as one fruit hit.
				health.Value -= time.Time.deltaTime * healthDrainPerSecond_c;
			}
		}

		// -- Collisions

		public void HandleCollisionEnter(UnityEngine.GameObject other, string args) {
			var fruit = other.GetComponent<DreamsFruit>();
			if (fruit == null)
				return;
			// Without chopping, the fruit deals 5 damage and bounces. While chopping, it is
			// blocked at no cost.
			if (!isButtonDown) {
				health.Value -= DreamsNightmare.dreamingDamage_c;

				characterAnimator_waking.SetTrigger("Damage");

				fruit.Bounce(isAsleep);
			}
			else {
				fruit.Block();
			}
		}

		public void HandleCollisionExit(UnityEngine.GameObject other, string args) {
			
		}

		private void UpdateHealthBars() {
			for (int h = 0; h < healthBars.Count; h++) {
				// The (int) cast drops the fraction before dividing, so 57.9 health fills 0.57.
				// Negative health shows as an empty bar.
				healthBars[h].fillAmount = (float)Math.Max(0, (int)health.Value / healthInitial_c);
			}
		}

		public GameObject CreateChildOfWaking(string name) {
			var obj = new GameObject(name);
			obj.transform.SetParent(wakingPlayerObject.transform);
			return obj;
		}

		public GameObject CreateChildOfDreaming(string name) {
			var obj = new GameObject(name);
			obj.transform.SetParent(dreamPlayerObject.transform);
			return obj;
		}

		public override void OnGameWin(bool shouldVoiceBeDelayed) {
			base.OnGameWin(shouldVoiceBeDelayed);
			// The victory animation and voice play only if health never ran out.
			if (isAsleep) {
				characterAnimator_waking.SetTrigger("IsVictorious");

				sfxVoiceWaking.SetParameter("Voice Index", 11f);
				sfxVoiceWaking.Play();
			}
		}

		private void OnHealthGone() {
			characterAnimator_waking.SetTrigger("IsDefeated");
			// The dream animator is frozen, and the collider above it is turned off so no more
			// hits register.
			characterAnimator_dream.speed = 0f;
			characterAnimator_dream.GetComponentInParent<Collider>().enabled = false;

			// Make the dream disappear relatively quickly.
			StartCoroutine(Coroutines.LerpPosition(
				dreamPlayerObject.transform,
				dreamPlayerObject.transform.position + Vector3.up * -5f,
				true,
				1.8f,
				false,
				CoroutineLerps.SmoothStep
			));
			this.StartCoroutineSequence(
				Coroutines.DoIn(1f),
				Coroutines.LerpScale(
					dreamPlayerObject.transform,
					Vector3.zero,
					0.8f,
					CoroutineLerps.SmoothStep
				)
			);

			for (int h = 0; h < healthBars.Count; h++) {
				// Each bar needs a CanvasGroup on its immediate parent, which is faded to
				// invisible over 1.2 seconds.
				var canvasGroup = healthBars[h].gameObject.GetComponentInImmediateParentOrThrow<CanvasGroup>();
				// Make the health bars disappear relatively quickly.
				StartCoroutine(Coroutines.LerpCanvasAlpha(canvasGroup, 0f, true, 1.2f));
			}

			sfxVoiceWaking.SetParameter("Voice Index", 10f);
			sfxVoiceWaking.Play();
		}
	}
}
