/*
 * Drives one player's ship in the Blasteroids minigame. Initialize wires a timed shot spawner, the
 * turning and propulsion components, the engine animator and two B-button commands, and must run
 * first because every other member uses what it sets. OnGameStart attaches input, and
 * DisableInput, reached from OnGameEnd and OnDestroy, detaches it and halts shooting. Each frame
 * Update eases a tilt value toward the current turn angle and feeds it to both animators.
 */
using input;
using UnityEngine;
using core;
using player;
using core.command;
using shared;
using shared.doOnGameObject;
using shared.move;
using audio;

namespace minigame.Blasteroids {
	[RequireComponent(typeof(Rigidbody))]
	public class BlasteroidsPlayer : MinigamePlayer {
		TimedObjectSpawner shotSpawner;
		public const string shotName_c = "Shot";
		GameObject shotBaseObject;

		ICommand shotHitCommand;
		ICommand shotReleasedCommand;

		[SerializeField] TurnTowardsInput turnTowardsInput;
		[SerializeField] PropelForward propelComponent;
		[SerializeField] [Tooltip("Spawning shots inside the player would destroy them immediately.")] Transform shotSpawnPoint;
		[SerializeField] BlasteroidsEngineAnimator engineAnimator;
		[SerializeField] [Tooltip("If a Shot object holds this, the audio will cease on hitting something, so play from the player object instead.")] AudioPlayer shotSfx;

		float shotSpeed = 20f;
		float shotPeriod = 0.2f;
		float currentTiltNormalized = 0.5f;

		public void Initialize(PlayerProfile playerProfile, Animator characterAnimator, float angleIni, GameObject shotBase){
			this.Initialize(playerProfile);

			shotBaseObject = shotBase;

			shotBaseObject.GetComponent<BlasteroidsShot>().Initialize(playerProfile);

			// The composer bundles the actions applied to each spawned shot: a velocity built from
			// transform.up * shotSpeed evaluated at this call, placement at shotSpawnPoint, the
			// name "Shot", and a play of shotSfx.
			shotSpawner = new TimedObjectSpawner(shotBaseObject, transform.parent, new DoOnGameObjectComposer(new AddVelocityToGameObject(transform.up * shotSpeed, shotSpawnPoint), new RepositionTransformOnGameObject(shotSpawnPoint), new RenameGameObject(shotName_c), new AnonymousAcceptingGameObject((go) => shotSfx.Play())), shotPeriod);
			// Spawning stays off until the first B press, so nothing fires before the game starts.
			shotSpawner.ShouldEnableSpawning(false);

			this.characterAnimator = characterAnimator;
			characterAnimator.SetBool("Blasteroids", true);

			engineAnimator.Initialize(this.playerProfile);

			transform.rotation = Quaternion.AngleAxis(angleIni, -Vector3.forward);

			turnTowardsInput.Initialize(playerProfile);
			propelComponent.Initialize(playerProfile);

			// These instances are kept in fields so the same objects can be removed from the
			// profile's B-button lists in DisableInput.
			shotHitCommand = new ExecuteCommand(new ExecuteCommand.DoOnInput(StartShooting));
			shotReleasedCommand = new ExecuteCommand(new ExecuteCommand.DoOnInput(StopShooting));

			GetComponentInChildren<AdjustBlobShadowSize>().gameObject.SetActive(false);	// not something that looks good in this context; remove the shadow
		}

		/// <summary>
		/// Ending the game on destruction takes this player's commands off the profile's lists and
		/// stops the spawner.
		/// </summary>
		public void OnDestroy(){
			OnGameEnd();
		}

		public override void OnGameStart(){
			EnableInput();
		}

		public override void OnGameEnd(){
			this.DisableInput();
			GetComponent<Rigidbody>().drag = 10;	// quick stop
		}

		protected override void EnableInput(){
			turnTowardsInput.EnableMovement();
			propelComponent.EnableMovement();
			playerProfile.OnBButtonHit.Add(shotHitCommand);
			playerProfile.OnBButtonReleased.Add(shotReleasedCommand);
			engineAnimator.Enable();
		}

		public override void DisableInput(){
			turnTowardsInput.DisableMovement();
			propelComponent.DisableMovement();
			playerProfile.OnBButtonHit.Remove(shotHitCommand);
			playerProfile.OnBButtonReleased.Remove(shotReleasedCommand);
			// A B button still held at this point would otherwise leave the spawner firing,
			// because the release command has just been removed.
			StopShooting();
			engineAnimator.Disable();
		}

		void StartShooting(){
			shotSpawner.ShouldEnableSpawning(true);
			shotSpawner.DepleteTimer();	// force shooting even on initial press
		}

		void StopShooting(){
			shotSpawner.ShouldEnableSpawning(false);
		}

		public void Update(){
			float tiltAngle = 30f;
			// Maps the turn angle to [0, 1]: -30 degrees or less gives 0, 0 gives 0.5, 30 or more
			// gives 1, and 15 gives (0.5 + 1) / 2 = 0.75.
			float targetTiltNormalized = (Mathf.Clamp(turnTowardsInput.CurrentAngle / tiltAngle, -1f, 1f) + 1f) / 2f;

			float currentTiltDelta = Mathf.Sign(targetTiltNormalized - currentTiltNormalized);
			float maxTiltThisFrame = time.Time.deltaTime * 3f;
			// Moves at most 3 units per second toward the target without overshooting; from 0.5
			// toward 0.75 with deltaTime 0.02 the step is 0.06, giving 0.56.
			float tiltToApply = Mathf.Min(maxTiltThisFrame, Mathf.Abs(targetTiltNormalized - currentTiltNormalized)) * currentTiltDelta;
			currentTiltNormalized += tiltToApply;

			characterAnimator.SetFloat("HeadOnly_Blend", currentTiltNormalized);

			engineAnimator.UpdateAngle(currentTiltNormalized);
		}

		public override void OnGameWin(bool shouldVoiceBeDelayed){
			base.OnGameWin(shouldVoiceBeDelayed);

			engineAnimator.OnControllingPlayerWins();
		}

		public override void OnGameLose(){
			base.OnGameLose();
		}
	}
}
