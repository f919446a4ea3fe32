/*
 * Controls one player in the fish bowl minigame. Initialize stores a hidden template bowl, the
 * bowl count, the score box and the exhausted callback, then spawns the first held bowl. After
 * OnGameStart enables input, horizontal input turns the player and the A button throws the held
 * bowl, giving it a Steer and starting the retrieval animation. The retrieval animator reports
 * through Alert: it spawns the next bowl partway through, fades the thrown bowl near the end, and
 * at the end decides whether another throw is allowed. OnGameEnd removes held and in-flight bowls
 * and turns the character around.
 */
using input;
using player;
using shared;
using shared.move;
using shared.objectWith;
using core.command;
using minigame.common;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using core;

namespace minigame.FishBowl {

	public class FishBowlPlayer : MinigamePlayer, IObserver {
		/// <summary>
		/// This is the turn limit in degrees to each side. Aim turns at up to angleDeltaMax_c times
		/// input per time step; input 0.5 with deltaTime 0.02 turns 1 degree.
		/// </summary>
		public const float angleMax_c = 20;
		private float angleCurrent = 0;

		public const float angleDeltaMax_c = 100;

		private GameObject bowlBase;
		/// <summary>
		/// Counts bowls left, including the one held, and drops by one on each throw.
		/// </summary>
		private int numBowls;

		/// <summary>
		/// This is the held bowl, or null when none is held. Aim and ThrowBowl do nothing while it
		/// is null.
		/// </summary>
		private GameObject currentBowlObject;
		/// <summary>
		/// Holds the Steer of the most recent thrown bowl. It is not cleared after retrieval ends.
		/// </summary>
		private Steer throwBowlMovement;
		private Vector3 bowlVelocity;
		private Transform bowlHoldTarget;

		private Box<double> scorer;
		private core.Callbacks.VInt onBowlsExhausted;


		private ICommand throwBowlCommand;
		private ICommand<float> aimCommand;
		private bool canThrow;
		private bool isGameOver;


		#region 
		[Header("Required components")]
		[SerializeField]
		private Animator retrievalAnimator;
		[SerializeField]
		private GameObject cursorObject;

		[Header("Inspector parameters")]
		[SerializeField]
		private float throwSpeed;
		[SerializeField]
		[Tooltip("This bowl icon will be colored this player's color.")]
		private Graphic bowlsRemainingIcon;
		[SerializeField]
		[Tooltip("No extra formatting is needed.")]
		private Text bowlsRemainingOutput;
		#endregion


		#region Properties
		public float BowlSpeed { get { return bowlVelocity.magnitude; } }
		#endregion


		#region Initialization
		public void Initialize (GameObject bowlBase, player.PlayerProfile playerProfile, int numBowls, core.Callbacks.VInt onBowlsExhausted, Box<double> scorer) {
			Initialize(playerProfile);

			// Save how many bowls this player will have and how to handle score storage.
			this.bowlBase = bowlBase;
			// The template is recolored once and then hidden. Each bowl is an activated copy, so
			// it keeps the player's colors.
			this.bowlBase.GetComponentInChildren<Renderer>().RecolorMainTexture(playerProfile.GetPrimaryColor(), playerProfile.GetSecondaryColor(), addTexture: true);
			this.bowlBase.SetActive(false);
			this.scorer = scorer;
			this.numBowls = numBowls;
			this.onBowlsExhausted = onBowlsExhausted;

			cursorObject.SetActive(false);

			// Prepare the input commands.
			throwBowlCommand = new core.command.ExecuteCommandPausable(ThrowBowl);
			aimCommand = new core.command.ExecuteWithArgsCommand<float>(1, Aim);

			// Initialize appearance.
			var characterObject = GetComponentInChildren<shared.initialize.IInitializeWithPlayerProfile>();
			characterObject.Initialize(playerProfile);
			// Throws if the character has no Animator.
			characterAnimator = (characterObject as Component).gameObject.GetComponentInChildrenOrThrow<Animator>();
			characterAnimator.GetComponentInChildren<PlayerFaceAnimator>().Initialize();
			characterAnimator.SetTrigger("FishBowl_Ready");
			characterAnimator.SetTrigger("UpperBody_Neutral");
			characterAnimator.SetBool("IsGameOver", false);
			bowlHoldTarget = characterAnimator.GetComponentInChildren<HoldObjectContainerTag>().transform;

			bowlVelocity = Vector3.forward * throwSpeed;

			// Needs characterAnimator and bowlHoldTarget, which are set just above.
			SpawnBowl();

			canThrow = true;

			bowlsRemainingIcon.color = playerProfile.GetPrimaryColor();
			bowlsRemainingOutput.color = playerProfile.GetPrimaryColorLighter();
			bowlsRemainingIcon.enabled = false;
			bowlsRemainingOutput.text = string.Empty;
			// Spreads the HUD across players: index 0 moves by +0.75, 1 by +0.25, 2 by -0.25 and 3
			// by -0.75 along x.
			bowlsRemainingIcon.transform.position = bowlsRemainingIcon.transform.position.AddTo(0.75f - (0.5f * playerIndex), 0, 0);
			bowlsRemainingOutput.transform.position = bowlsRemainingOutput.transform.position.AddTo(0.75f - (0.5f * playerIndex), 0, 0);
		}
		#endregion


		public void OnDestroy () {
			// Removes the commands so the profile's input lists no longer call into this destroyed
			// object.
			DisableInput();
		}

		#region Game state managemenet
		public override void OnGameStart () {
			EnableInput();
			UpdateBowlsRemainingOutput(true);
		}
		public override void OnGameEnd () {
			isGameOver = true;
			canThrow = false;
			UpdateBowlsRemainingOutput(false);

			// Pop in current bowl.
			if (currentBowlObject != null) {
				// The local copy lets the lambda destroy this bowl after the field is cleared.
				var popBowl = currentBowlObject;
				StartCoroutine(Coroutines.LerpScale(popBowl.transform, Vector3.zero, 0.3f, CoroutineLerps.Linear, () => Destroy(popBowl)));
				currentBowlObject = null;
			}

			DisableInput();

			// Force-destruct a current throwing-bowl.
			if (throwBowlMovement != null) {
				throwBowlMovement.gameObject.DisableDestroy();
				// The in-flight bowl is ended through the FishBowlBowl on the Steer's immediate
				// parent; this throws if there is none.
				throwBowlMovement.gameObject.GetComponentInImmediateParentOrThrow<FishBowlBowl>().ForceEnd();
			}

			characterAnimator.SetBool("IsGameOver", true);
			TurnAroundAtGameEnd(true);
		}
		private void TurnAroundAtGameEnd (bool shouldCheckMoveSpeed) {
			// This runs only after game over. OnGameEnd passes true and skips while Move_Speed >
			// 0, leaving the turn to AnimateBowlRetrieval_end, which passes false.
			if (!isGameOver || (shouldCheckMoveSpeed && characterAnimator.GetFloat("Move_Speed") > 0)) {
				return;
			}
			StartCoroutine(Coroutines.DoCoroutineSequence(
				Coroutines.DoIn(0.2f, () => characterAnimator.SetFloat("Move_Speed", 0.5f)),
				Coroutines.LerpRotation(transform, Quaternion.LookRotation(Vector3.back, Vector3.up), isLocal: true, duration: 0.8f, lerpFunc: CoroutineLerps.SmoothStep, then: () => characterAnimator.SetFloat("Move_Speed", 0))
			));
		}
		#endregion
		#region Input management
		protected override void EnableInput () {
			playerProfile.OnAButtonHit.Add(throwBowlCommand);
			playerProfile.OnHorizontalInput.Add(aimCommand);

			cursorObject.SetActive(true);
		}
		public override void DisableInput () {
			playerProfile.OnAButtonHit.Remove(throwBowlCommand);
			playerProfile.OnHorizontalInput.Remove(aimCommand);

			cursorObject.SetActive(false);
		}
		private void Aim (params float[] input) {
			if (currentBowlObject == null || !canThrow) {
				return;
			}
			SetAngle(angleCurrent + input[0] * time.Time.deltaTime * angleDeltaMax_c);
		}
		private void SetAngle (float angle) {
			angleCurrent = Mathf.Clamp(angle, -angleMax_c, angleMax_c);
			transform.localRotation = Quaternion.AngleAxis(angleCurrent, Vector3.up);
		}
		private void ThrowBowl () {
			if (currentBowlObject == null || !canThrow) {
				return;
			}
			// Keeping the world position detaches the bowl from the hand and from later player
			// rotation.
			currentBowlObject.transform.SetParent(transform.parent, worldPositionStays: true);
			StartCoroutine(Coroutines.LerpScale(currentBowlObject.transform, Vector3.one, 0.6f, lerpFunc: CoroutineLerps.Linear));
			// The launch velocity is the forward throwSpeed rotated by the player's current aim.
			currentBowlObject.GetComponent<FishBowlBowl>().Throw(transform.localRotation * bowlVelocity);

			var playerIndexComponent = currentBowlObject.AddComponent<PlayerIndex>();
			playerIndexComponent.playerIndex = playerIndex;

			throwBowlMovement = currentBowlObject.GetComponentInChildrenOrThrow<Steer>();
			throwBowlMovement.Initialize(playerProfile, angleCurrent, 50);
			throwBowlMovement.EnableMovement();
			throwBowlMovement.gameObject.GetComponentInChildren<Canvas>().enabled = true;

			// Clearing these blocks aiming and throwing until AnimateBowlRetrieval_end recomputes
			// canThrow.
			currentBowlObject = null;
			canThrow = false;

			cursorObject.SetActive(false);

			characterAnimator.SetTrigger("FishBowl_Throw");
			StartCoroutine(AnimateBowlRetrieval_start());

			numBowls--;
			sfxCharacterVoice.SetParameter("Voice Index", 12);
			sfxCharacterVoice.Play();
		}
		#endregion

		#region Bowl Retrieval Animation
		private System.Collections.IEnumerator AnimateBowlRetrieval_start () {
			// The observer is added before the clip plays so its alerts reach Alert, and it is
			// removed in AnimateBowlRetrieval_end.
			retrievalAnimator.GetComponent<shared.AnimatorAlerter>().AddObserver(this);

			yield return new WaitForSeconds(0.7f);

			// The animator is enabled only for the retrieval and restarted from time 0.
			ToggleAnimator(true);
			retrievalAnimator.Play("BowlRetrievalAnim", layer: 0, normalizedTime: 0);
			characterAnimator.SetTrigger("IsIdle");
		}
		private void AnimateBowlRetrieval_return () {
			SpawnBowl();
		}
		private void AnimateBowlRetrieval_end () {
			// A throw is allowed only if the game is still running and bowls remain.
			canThrow = !isGameOver && numBowls > 0;
			cursorObject.SetActive(canThrow);
			ToggleAnimator(false);
			SetAngle(0);
			retrievalAnimator.GetComponent<shared.AnimatorAlerter>().RemoveObserver(this);
			if (canThrow) {
				characterAnimator.SetTrigger("FishBowl_Ready");
			}
			else {
				StartCoroutine(Coroutines.LerpArbitrary<float>(f => characterAnimator.SetFloat("Move_Speed", f), from: 1, to: 0, isRelative: true, duration: 0.2f, lerpFunc: CoroutineLerps.Linear));
			}
			characterAnimator.SetTrigger("UpperBody_Neutral");

			if (throwBowlMovement != null) {
				throwBowlMovement.DisableMovement();
				throwBowlMovement.gameObject.SetActive(false);
			}
			// Runs after the last bowl's retrieval, reporting this player's index.
			if (numBowls <= 0) {
				onBowlsExhausted(playerIndex);
				UpdateBowlsRemainingOutput(false);
			}

			// Passing false turns the player even though the Move_Speed fade above has just begun.
			TurnAroundAtGameEnd(false);
			Game.Instance.Messenger.SendMessage(string.Format("RetrievalAnim_ended {0}", playerIndex));
		}
		private void ToggleAnimator (bool shouldEnable) {
			retrievalAnimator.enabled = shouldEnable;
		}
		public void Alert (IObservable observee, string message) {
			// Messages map to retrieval steps: pause spawns the next bowl, nearlyEnded fades the
			// thrown bowl, and ended finishes the retrieval.
			if (message.Equals("RetrievalAnim_shouldPause")) {
				AnimateBowlRetrieval_return();
			}
			else if (message.Equals("RetrievalAnim_ended")) {
				AnimateBowlRetrieval_end();
			}
			else if (message.Equals("RetrievalAnim_nearlyEnded") && throwBowlMovement != null) {
				throwBowlMovement.gameObject.GetComponentInImmediateParentOrThrow<FishBowlBowl>().FadeOut(0.5f);
			}
		}
		#endregion


		private void SpawnBowl () {
			// No bowl is spawned after game over or when none are left, so currentBowlObject stays
			// null.
			if (isGameOver || numBowls <= 0) {
				return;
			}

			currentBowlObject = Instantiate(bowlBase);
			currentBowlObject.transform.SetParent(bowlHoldTarget, worldPositionStays: false);
			currentBowlObject.SetActive(true);
			currentBowlObject.GetComponent<ScoreOnCollision>().SetScoreObject(scorer);
			// When this bowl scores a fish, the fish's first child is moved into a new object
			// under the bowl's rolling child and shrunk to 80%, so the fish appears inside the
			// bowl.
			currentBowlObject.GetComponent<ScoreOnCollision>().SetScoreCallback((bowlSOC, fish, score) => {
				var bowlBottom = new GameObject("Fish in bowl");
				bowlBottom.transform.SetParent(bowlSOC.GetComponentInChildren<RollByDistanceTraveled>().transform, worldPositionStays: false);
				var fishOfCorrectType = fish.transform.GetChild(0);
				fishOfCorrectType.SetParent(bowlBottom.transform, worldPositionStays: false);
				fishOfCorrectType.localScale *= 0.8f;
			});
			currentBowlObject.GetComponent<FishBowlBowl>().Initialize(playerProfile);

			characterAnimator.SetTrigger("UpperBody_HoldBowl");

			UpdateBowlsRemainingOutput(true);
		}
		private void UpdateBowlsRemainingOutput (bool shouldDisplay) {
			bowlsRemainingIcon.enabled = shouldDisplay;
			// Shows the bowls beyond the one held: numBowls 5 shows "x04", and 1 or 0 shows "x00".
			bowlsRemainingOutput.text = shouldDisplay ? "x" + Mathf.Max(0, numBowls - 1).ToString("00") : string.Empty;
		}

	}

}
