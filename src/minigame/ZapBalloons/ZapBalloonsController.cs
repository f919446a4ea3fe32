/*
 * Runs a minigame in which each player is spawned at its own spawn point and gets a heart icon.
 * Each player's finish is reported to a finish-order ranking that ends the game. The intro runs as
 * a chain of callbacks: ambience plays, after 2.3 seconds the camera sweeps in, then the
 * instructions show, then Ready/Go starts play. During play, OnUpdate switches on the shuffled
 * bisectors one at a time as game time passes each entry in bisectionTimes. Every non-human player
 * is driven by an OrderedStateful built from the heuristics in CreateAIStates, and is rebuilt
 * whenever its AI type changes mid-game.
 */
using UnityEngine;
using player;
using core;
using input;
using input.ai;
using System.Collections.Generic;
using shared.initialize;
using shared;
using System;
using minigame.common;
using System.Collections;
using audio;
using UnityEngine.UI;
using Random = core.Random;

namespace minigame.ZapBalloons
{
	public class ZapBalloonsController : MinigameController
	{
		[SerializeField]
		[Tooltip("Presumably one per player. Rotation is also used.")]
		private List<Transform> playerSpawnPoints = null;
		[SerializeField]
		[Tooltip("In player order, the heart icons. They should have the same number of hearts as the health to use.")]
		private List<RawImage> heartIcons = null;

		[SerializeField]
		[Tooltip("The pairs of orbs that eventually will spawn lightning to bisect the stage. Order will be shuffled.")]
		private List<ZapBalloonsBisector> bisectors = null;
		[SerializeField]
		[Tooltip("Times at which bisection should occur. Expected to match the number of bisectors. Times are from game start.")]
		private List<float> bisectionTimes = null;
		/// <summary>
		/// Index of the next bisector to activate, which is also the number activated so far; the
		/// music's "Chippiness" parameter is set to it.
		/// </summary>
		private int lowestInactiveBisector = 0;

		/// <summary>
		/// Created in Initialize; each spawned player's finish callback feeds it, and its own
		/// callback ends the minigame.
		/// </summary>
		private RankByFinish rankByFinish = null;

		[SerializeField]
		private Camera mainCamera = null;
		[SerializeField]
		[Tooltip("Used for the intro sequence.")]
		private Transform mainCameraPosition = null;
		[SerializeField]
		[Tooltip("Used for the intro sequence.")]
		private Transform intermediateCameraPosition = null;
		[SerializeField]
		[Tooltip("The walls scroll up to look like the elevator is descending, but that shouldn't start until after the intro.")]
		private Rigidbody wallRigidbody = null;
		[SerializeField]
		private AudioPlayer sfxIntroAmbience = null;
		[SerializeField]
		private AudioPlayer sfxIntroWoosh = null;





		/// <summary>
		/// Filled in the order of currentPlayers. ChangeAIInputSourcesMidGame indexes it by
		/// PlayerIndex, so that order must match each profile's PlayerIndex.
		/// </summary>
		private List<ZapBalloonsPlayer> players = new List<ZapBalloonsPlayer>();





		protected override void Initialize(IList<PlayerProfile> currentPlayers)
		{
			base.Initialize(currentPlayers);

			rankByFinish = new RankByFinish(currentPlayers.Count, false, 0.5f, () => { FinishMinigame(); });

			for(int i = 0; i < currentPlayers.Count; ++i)
			{
				// Needs at least as many spawn points and heart icons as players, since both lists
				// are indexed by i.
				GameObject gameObject = ResourceLoader.Instantiate("Minigame/ZapBalloons/Player", false, transform, playerSpawnPoints[i].position, playerSpawnPoints[i].rotation);
				IInitializeWithPlayerProfile[] initializeWithPlayerProfiles = gameObject.GetComponentsInChildren<IInitializeWithPlayerProfile>();
				for(int j = 0; j < initializeWithPlayerProfiles.Length; ++j)
				{
					initializeWithPlayerProfiles[j].Initialize(currentPlayers[i]);
				}

				ZapBalloonsPlayer player = gameObject.GetComponentOrThrow<ZapBalloonsPlayer>();
				// The callback records gameLifetime at the moment the player finishes. autolog is
				// read when the callback runs, not here, so it is already assigned by the end of
				// Initialize.
				player.Initialize(currentPlayers[i], heartIcons[i], (playerIndex) => {
					rankByFinish.ReportFinish(playerIndex, gameLifetime);

					autolog.ReportPlayerFinish(playerIndex, gameLifetime);
				});
				players.Add(player);

				ActuallySetAIInput(currentPlayers[i], player);
			}

			// bisectionTimes is not shuffled, so the i-th time goes to whichever bisector lands in
			// slot i after the shuffle.
			bisectors.Shuffle();

			// Players were instantiated under this transform above, so any IInitializeMyself
			// components on them are initialized here as well.
			IInitializeMyself[] initializeMyselfs = GetComponentsInChildren<IInitializeMyself>();
			for(int i = 0; i < initializeMyselfs.Length; ++i)
			{
				initializeMyselfs[i].Initialize();
			}

			// Hearts stay hidden through the intro; StartMinigame turns them back on.
			for(int i = 0;i < heartIcons.Count; ++i)
			{
				heartIcons[i].enabled = false;
			}





			sfxIntroAmbience.Play();
			sfxIntroAmbience.SetParameter("Volume", 0.6f);
			// DoIntro starts by fading this ambience down from the same 0.6 volume set here.
			StartCoroutine(Coroutines.DoIn(2.3f, () => { DoIntro(); }));





			autolog = new AutoLog("Zaptitude Test");

			// Each hurt box prefab is instantiated and destroyed straight away, so no copy stays
			// in the scene.
			GameObject damageHitbox_Player = ResourceLoader.Instantiate("Minigame/ZapBalloons/HurtBox_Player", true);
			Destroy(damageHitbox_Player);

			GameObject damageHitbox_Bouns = ResourceLoader.Instantiate("Minigame/ZapBalloons/HurtBox_Bonus", true);
			Destroy(damageHitbox_Bouns);
		}

		/// <summary>
		/// Left empty because input sources are assigned per player in Initialize through
		/// ActuallySetAIInput.
		/// </summary>
		protected override void SetInputSourcesOnSceneEnter(IEnumerable<PlayerProfile> playerProfiles)
		{
		}



		/// <summary>
		/// Looks up each player by its profile's PlayerIndex in players, which relies on spawn
		/// order matching player index.
		/// </summary>
		protected override void ChangeAIInputSourcesMidGame(params PlayerProfile[] updatedPlayers)
		{
			for(int i = 0; i < updatedPlayers.Length; ++i)
			{
				ActuallySetAIInput(updatedPlayers[i], players[updatedPlayers[i].PlayerIndex]);
			}
		}

		/// <summary>
		/// Removes this profile's existing OrderedStateful before anything else, so repeated calls
		/// never leave two AI drivers. Iterating backwards keeps RemoveAt from skipping entries. A
		/// profile switched to Human only gets the removal, so its AI stops being updated.
		/// </summary>
		private void ActuallySetAIInput(PlayerProfile playerProfile, ZapBalloonsPlayer currentPlayer)
		{
			//Delete old stuff if necessary
			for(int i = minigameStateWanters.Count - 1; i >= 0; --i)
			{
				if (minigameStateWanters[i] is OrderedStateful && (minigameStateWanters[i] as OrderedStateful).targetPlayer == playerProfile)
				{
					minigameStateWanters.RemoveAt(i);
				}
			}

			if (playerProfile.inputSourceType != PlayerProfile.PlayerType.Human)
			{
				OrderedStateful inputSource = new OrderedStateful(playerProfile, playerProfile.inputSourceType, CreateAIStates(playerProfile, currentPlayer));

				playerProfile.SetInputSource(inputSource, playerProfile.inputSourceType, false);

				minigameStateWanters.Add(inputSource);
			}
		}





		/// <summary>
		/// Plays the woosh and fades the ambience from 0.6 to 0. The camera moves to the
		/// intermediate position and then to the main one, and the instructions show only once the
		/// second move finishes.
		/// </summary>
		protected override void DoIntro()
		{
			sfxIntroWoosh.Play();

			StartCoroutine(Coroutines.LerpArbitrary(
				delegate (float value)
				{
					sfxIntroAmbience.SetParameter("Volume", value);
				},
				0.6f, 0f, true, 1f, CoroutineLerps.Quadratic));
			this.StartCoroutineSequence(
				Coroutines.LerpPosRot(mainCamera.transform, intermediateCameraPosition, 1.2f, CoroutineLerps.Linear, CoroutineLerps.Linear),
				Coroutines.LerpPosRot(mainCamera.transform, mainCameraPosition, 1f, CoroutineLerps.QuadraticReverse, CoroutineLerps.SmoothStep,
					() => { ShowTheInstructions(); })
					);
		}

		/// <summary>
		/// Dismissing the instructions calls DoReadyGo, continuing the intro chain.
		/// </summary>
		private void ShowTheInstructions()
		{
			ShowInstructions("ZapBalloons", "ZapBalloons_name", MinigameInstructionDisplayer.GifDisplayType.Double, true, "ZapBalloons_instructions1", "ZapBalloons_instructions2",
				() => { DoReadyGo(); },
				false,
				false);
		}

		private void DoReadyGo()
		{
			// ReadyGoDisplayer calls StartMinigame when it finishes.
			new ReadyGoDisplayer(StartMinigame, mainCanvas.GetComponent<RectTransform>(), "Ready...", 30, "GO!", 42, false);

			//disrupt them
			this.StartCoroutineSequence(

				Coroutines.DoIn(0.5f, () =>
				{
				}),
				Coroutines.LerpArbitrary(
					delegate (Vector3 v)
					{
						// While Ready/Go shows, the walls are jolted after 0.5 seconds: velocity
						// ramps from zero to (4,4,4), swings to (-4,-4,-4), is zeroed, and 0.3
						// seconds later is set to straight up.
						wallRigidbody.velocity = v;
					},
				Vector3.zero, Vector3.one * 4f, false, 0.1f, CoroutineLerps.Linear),
				Coroutines.LerpArbitrary(
					delegate (Vector3 v)
					{
						wallRigidbody.velocity = v;
					},
				Vector3.one * 4f, -Vector3.one * 4f, false, 0.1f, CoroutineLerps.Linear),
				Coroutines.DoIn(0.001f, () =>
				{
					wallRigidbody.velocity = Vector3.zero;
				}),
				Coroutines.DoIn(0.3f, () =>
				{
					// From here on the walls keep this upward velocity, which is the steady scroll
					// the tooltip describes.
					wallRigidbody.velocity = Vector3.up;
				}));
		}

		/// <summary>
		/// Heart icons are enabled by player index, so heartIcons[i] must belong to players[i].
		/// </summary>
		protected override void StartMinigame()
		{
			base.StartMinigame();
			for(int i = 0; i < players.Count; ++i)
			{
				players[i].OnGameStart();
				heartIcons[i].enabled = true;
			}
		}

		protected override void OnUpdate(float dt)
		{
			base.OnUpdate(dt);
			// Bisector timing uses gameLifetime and runs only between start and end of play.
			if (!hasGameStarted || hasGameEnded)
				return;

			// At most one bisector activates per frame. For example, with times {20, 40}: once
			// gameLifetime reaches 20, bisectors[0] activates and Chippiness becomes 1; at 40 it
			// becomes 2; after that the count check stops further activations.
			if(bisectionTimes.Count > lowestInactiveBisector && gameLifetime >= bisectionTimes[lowestInactiveBisector])
			{
				bisectors[lowestInactiveBisector].Activate();
				++lowestInactiveBisector;
				musicPlayer.SetParameter("Chippiness", lowestInactiveBisector);
			}
		}

		protected override void AlertPlayersOfMinigameEnd()
		{
			for (int i = 0; i < players.Count; ++i)
			{
				players[i].OnGameEnd();
			}

			// Every bisector is deactivated, including any that were never activated.
			for(int i = 0; i < bisectors.Count; ++i)
			{
				bisectors[i].Deactivate();
			}
		}

		protected override void DetermineRankings()
		{
			//players are reported finished from within the player scripts

			DeclareWinners(rankByFinish.playerRankings);

			// The log is written out after the winners are declared.
			autolog.Output();
		}

		protected override void OnPlayerWin(int playerIndex)
		{
			players[playerIndex].OnGameWin(false);
		}

		protected override void OnPlayerLose(int playerIndex)
		{
		}


		/// <summary>
		/// Builds one AI player's heuristic list. Tuning is chosen by difficulty, and any type that
		/// is not Hard or Medium gets the easy numbers. chargeRate is how long each charge press is
		/// held: Hard 0.2 s, Medium about 0.286 s, otherwise about 0.417 s. minDelay and maxDelay
		/// bound the reaction pauses.
		/// </summary>
		private static List<OrderedStateful.Heuristic> CreateAIStates(PlayerProfile aiPlayerProfile, ZapBalloonsPlayer aiPlayer)
		{
			PlayerProfile.PlayerType aiType = aiPlayerProfile.inputSourceType;

			float chargeRate = aiType == PlayerProfile.PlayerType.AI_Hard ? (1f / 5) : aiType == PlayerProfile.PlayerType.AI_Medium ? (2 * (1f / 7)) : (5f / 12);
			float minDelay = aiType == PlayerProfile.PlayerType.AI_Hard ? 0.05f : aiType == PlayerProfile.PlayerType.AI_Medium ? 0.15f : 0.25f;
			float maxDelay = aiType == PlayerProfile.PlayerType.AI_Hard ? 0.15f : aiType == PlayerProfile.PlayerType.AI_Medium ? 0.50f : 0.8f;
			float moveSpeed = aiType == PlayerProfile.PlayerType.AI_Hard ? 0.85f : aiType == PlayerProfile.PlayerType.AI_Medium ? 0.75f : 0.50f;

			// A condition delegate writes these just before returning true, and that heuristic's
			// action delegate casts them back. They are shared by ShootAnticipatedWalkInMedium_New
			// and ShootAIIfMaxCharge_New.
			object working = null;
			object working2 = null;

			// Written by the two cancel-charge conditions and read by their actions to decide
			// whether to add a forced release first.
			bool isInputDown = false;

			//Charge up while the charge is low
			OrderedStateful.Heuristic GoToBattlegroundIfNotChargingAndAtOnePreciousHeart_New = new OrderedStateful.Heuristic(
				delegate
				{
					return aiPlayer.GetCurrentCharge() <= 3;
				},
				delegate
				{
					int chargeToUse = aiPlayer.GetCurrentCharge();
					// The lower the current charge, the more presses are queued. At charge 3 the
					// bounds are 8 and 15; at charge 0 they are 11 and 18, as core.Random.Range
					// interprets them.
					int range = Random.Range(11 - chargeToUse, 16 - chargeToUse + 2);

					// Holds one entry per press and one per release. Each press lasts chargeRate
					// seconds and is followed by a 0.001 s release.
					PressButtonsOverTime.InputState[] backwardsStates = new PressButtonsOverTime.InputState[range * 2];
					for (int i = 0; i < range * 2; i+=2)
					{
						backwardsStates[i] = new PressButtonsOverTime.InputState(chargeRate, false, true, 0, 0);
						backwardsStates[i + 1] = new PressButtonsOverTime.InputState(0.001f, false, false, 0, 0);
					}

					return new List<State>()
					{
						new RandomDelay(minDelay, maxDelay),
						new PressButtonsOverTime(null, backwardsStates)
					};
				});

			//Shoot if anyone else is in the line of fire
			OrderedStateful.Heuristic ShootIfFacingOpponentEasy = new OrderedStateful.Heuristic(
				delegate
				{
					if (aiPlayer.GetCurrentCharge() < 3)
						return false;

					float myZapHurtboxScale = aiPlayer.GetZapHurtboxScale();
					// Example: with a scale of 2 the radius is 0.6, the cast starts 0.6 in front
					// of the player along Visual.forward, and it reaches 10 units.
					float hitboxRadius = myZapHurtboxScale / 2 * 0.6f;

					RaycastHit[] hits = Physics.SphereCastAll(aiPlayer.transform.position + aiPlayer.Visual.forward * hitboxRadius, hitboxRadius, aiPlayer.Visual.forward, myZapHurtboxScale * 5f, LayerMask.GetMask("DefaultPlayer"), QueryTriggerInteraction.Collide);
					for (int i = 0; i < hits.Length; ++i)
					{
						IHavePlayerIndex hasPlayerIndex = hits[i].collider.gameObject.GetComponentInParent<IHavePlayerIndex>();
						// Hits on the AI's own colliders are skipped; any other hit on the
						// DefaultPlayer layer counts as someone in the line of fire.
						if (hasPlayerIndex != null && hasPlayerIndex.playerIndex == aiPlayer.playerIndex)
							continue;

						return true;
					}

					return false;
				},
				delegate
				{
					// Waits a random reaction time, taps the fire input for 0.01 s, then waits
					// ShootDuration so no other plan starts mid-shot.
					return new List<State>
					{
						new RandomDelay(minDelay, maxDelay),
						new PressButtonsOverTime(null, new PressButtonsOverTime.InputState(0.01f, true, false, 0, 0), new PressButtonsOverTime.InputState(0.01f, false, false, 0, 0)),
						new RandomDelay(ZapBalloonsPlayer.ShootDuration, ZapBalloonsPlayer.ShootDuration)
					};
				}
				);

			//Move away if touching something on the AI layer
			OrderedStateful.Heuristic CancelChargeInSelfDefenseIfYoureChargingAndFullCharge_New = new OrderedStateful.Heuristic(
				delegate
				{
					// Counts the button as held if it has not been released or was hit this frame,
					// so the action knows to force a release.
					isInputDown = !(aiPlayer.playerProfile.inputSource as IBReleased).IsBButtonReleased() || (aiPlayer.playerProfile.inputSource as IBHit).IsBButtonHit();

					Collider[] currentCollisions = Physics.OverlapBox(aiPlayer.transform.position, Vector3.one * 0.5f, aiPlayer.transform.rotation, LayerMask.GetMask("AI"), QueryTriggerInteraction.Collide);
					// The box has half-extents of 0.5 around the player, and the check also needs
					// core.Random.RangeTimed(maxDelay) to return true. The AI's own colliders are
					// then filtered out, so only other objects on the AI layer trigger the
					// retreat.
					if (currentCollisions.Length > 0 && Random.RangeTimed(maxDelay))
					{
						List<Collider> remainingCollisions = new List<Collider>(currentCollisions);

						for (int i = remainingCollisions.Count - 1; i >= 0; --i)
						{
							IHavePlayerIndex hasPlayerIndex = remainingCollisions[i].GetComponentInParent<IHavePlayerIndex>();
							if (hasPlayerIndex != null && hasPlayerIndex.playerIndex == aiPlayer.playerIndex)
							{
								remainingCollisions.RemoveAt(i);
							}
						}

						return remainingCollisions.Count > 0;
					}

					return false;
				},
				delegate
				{
					// If FindSafePosition finds nothing, it returns the current position and
					// toShift is zero.
					Vector3 movementIfAvailable = FindSafePosition(aiPlayer, aiPlayer.transform.position);
					Vector3 toShift = movementIfAvailable - aiPlayer.transform.position;

					List<State> temp = new List<State>();

					//Force stop
					if (isInputDown)
						temp.Add(new PressButtonsOverTime(new PressButtonsOverTime.InputState(0, false, true, 0, 0),
							null,
							new PressButtonsOverTime.InputState(0.01f, false, false, 0, 0)));

					// Moves at full moveSpeed toward the safe spot, then pauses for a reaction
					// delay.
					temp.Add(new TravelAtLeastDistance(null, aiPlayer.transform, toShift, toShift.magnitude, null, moveSpeed, Vector3.right, Vector3.forward, null, 2f));
					temp.Add(new RandomDelay(minDelay, maxDelay));

					return temp;
				}
				);

			// Its condition is always true, so this is the fallback and is added last.
			OrderedStateful.Heuristic WanderSafelyInCaseSomeoneElseIsCharging_New = new OrderedStateful.Heuristic(
				delegate
				{
					return true;
				},
				delegate
				{
					//Slow down the move speed slightly in case someone else wants to shoot you
					float temporaryMoveSpeedToAvoidOthers = moveSpeed * (aiType == PlayerProfile.PlayerType.AI_Hard ? 0.55f : aiType == PlayerProfile.PlayerType.AI_Medium ? 0.7f : 1f);

					return GetSafeWanderStates(aiPlayer, 0f, 0f, temporaryMoveSpeedToAvoidOthers);
				}
				);

			OrderedStateful.Heuristic ShootIfFightingWhileFull = new OrderedStateful.Heuristic(
				delegate
				{
					// Needs a charge of at least 4. Opponents are checked in shuffled order, and
					// the first one in range is enough.
					if (aiPlayer.GetCurrentCharge() < 4)
						return false;

					List<ZapBalloonsPlayer> opponents = new List<ZapBalloonsPlayer>(FindObjectsOfType<ZapBalloonsPlayer>());
					opponents.Shuffle();
					while(opponents.Count > 0)
					{
						ZapBalloonsPlayer opponent = opponents[0];
						opponents.RemoveAt(0);

						if (opponent.playerIndex == aiPlayer.playerIndex)
							continue;

						// Aims at where the opponent will be in 0.8 seconds at its current
						// Rigidbody velocity, not where it is now.
						if (IsOpponentInAttackRange(aiPlayer, opponent.transform.position + opponent.GetComponent<Rigidbody>().velocity * 0.8f))
						{
							return true;
						}
					}

					return false;
				},
				delegate
				{
					return new List<State>
					{
						new PressButtonsOverTime(null, new PressButtonsOverTime.InputState(0.01f, true, false, 0, 0), new PressButtonsOverTime.InputState(0.01f, false, false, 0, 0)),
						new RandomDelay(ZapBalloonsPlayer.ShootDuration, ZapBalloonsPlayer.ShootDuration),
						new RandomDelay(minDelay, maxDelay),
					};
				}
				);

			//Shoot if someone is close, or walk to a spot near them that isn't blocked and shoot from there
			OrderedStateful.Heuristic ShootAnticipatedWalkInMedium_New = new OrderedStateful.Heuristic(
				delegate
				{
					// Needs a charge of at least 4 and ignores opponents that are charging.
					if (aiPlayer.GetCurrentCharge() < 4)
						return false;

					List<ZapBalloonsPlayer> opponents = new List<ZapBalloonsPlayer>(FindObjectsOfType<ZapBalloonsPlayer>());
					opponents.Shuffle();
					while (opponents.Count > 0)
					{
						ZapBalloonsPlayer opponent = opponents[0];
						opponents.RemoveAt(0);

						if (opponent.playerIndex == aiPlayer.playerIndex)
							continue;

						if (opponent.CurrentState != ZapBalloonsPlayer.State.charging)
						{
							// Here hitboxRadius is the full reach (5 × scale), the same length
							// IsOpponentInAttackRange uses as its far limit.
							float hitboxRadius = aiPlayer.GetZapHurtboxScale() * 5f;

							// Despite its name, this vector points from the opponent to the AI.
							Vector3 toOpponent = aiPlayer.transform.position - opponent.transform.position;

							if (hitboxRadius > toOpponent.magnitude)
							{
								// Already in reach: the zero vector makes the travel step cover no
								// distance, so the action only aims and fires.
								working = Vector3.zero;
								working2 = opponent.transform;
								return true;
							}

							if (aiPlayer.GetCurrentCharge() <= 3)
								return false;

							// Picks the point at full reach from the opponent on the AI's side.
							// Example: AI at (10,0,0), opponent at the origin, scale 1.5: reach
							// 7.5, point (7.5,0,0), so the move is (-2.5,0,0).
							Vector3 extrapolatedToOpponent = Quaternion.AngleAxis(Random.Range(0f, 0f), Vector3.up) * toOpponent.normalized * hitboxRadius + opponent.transform.position;

							//draw a ray to their destination...
							Vector3 allowedToPosition = extrapolatedToOpponent - aiPlayer.transform.position;
							RaycastHit[] hits2 = Physics.SphereCastAll(aiPlayer.transform.position, 0.75f, allowedToPosition, allowedToPosition.magnitude, LayerMask.GetMask("AI"), QueryTriggerInteraction.Collide);
							// Stays true only if every hit along the path belongs to the AI
							// itself, meaning the path is clear.
							bool anyNotBeingChangedHit = true;
							foreach (RaycastHit hit in hits2)
							{
								IHavePlayerIndex hasPlayerIncludex = hit.collider.gameObject.GetComponentInParent<IHavePlayerIndex>();
								if (hasPlayerIncludex != null && hasPlayerIncludex.playerIndex == aiPlayer.playerIndex)
								{
									continue;
								}

								anyNotBeingChangedHit = false;
								break;
							}

							if (anyNotBeingChangedHit)
							{
								working = allowedToPosition;
								working2 = opponent.transform;
								return true;
							}
						}
					}

					return false;
				},
				delegate
				{
					List<State> temp = new List<State>();
					temp.Add(new RandomDelay(minDelay, maxDelay));

					// Only valid because this heuristic's condition set both values just before
					// returning true.
					Vector3 toTarget = (Vector3)working;
					Transform targetTransform = (Transform)working2;

					Transform visual = aiPlayer.transform.FindChild("Visual");

					temp.Add(new RandomDelay(minDelay, maxDelay));
					// Walks at three quarters of moveSpeed and zeroes the Rigidbody velocity when
					// the walk ends, so the AI stops before aiming.
					temp.Add(new TravelAtLeastDistance(null, aiPlayer.transform, toTarget, toTarget.magnitude, delegate (State unused) { aiPlayer.GetComponent<Rigidbody>().velocity = Vector3.zero; }, moveSpeed * 0.75f, Vector3.right, Vector3.forward, null, 2f));
					// Turns the visual toward the target's current position before the shot goes
					// off.
					temp.Add(new StayAimedAt(null, () => { return visual.forward; }, () => { return targetTransform.position - visual.position; }, Vector3.up, 5f, 540f, true, false, null, false, true));
					temp.Add(new PressButtonsOverTime(null, new PressButtonsOverTime.InputState(0.01f, true, false, 0, 0), new PressButtonsOverTime.InputState(0.01f, false, false, 0, 0)));
					temp.Add(new RandomDelay(ZapBalloonsPlayer.ShootDuration, ZapBalloonsPlayer.ShootDuration));

					return temp;
				}
				);

			//cancel your charge and get away if a charging opponent is aiming at you
			OrderedStateful.Heuristic CancelChargeIfInOpponentsAim = new OrderedStateful.Heuristic(
				delegate
				{
					isInputDown = !(aiPlayer.playerProfile.inputSource as IBReleased).IsBButtonReleased() || (aiPlayer.playerProfile.inputSource as IBHit).IsBButtonHit();

					List<ZapBalloonsPlayer> opponents = new List<ZapBalloonsPlayer>(FindObjectsOfType<ZapBalloonsPlayer>());
					for (int i = 0; i < opponents.Count; ++i)
					{
						if (opponents[i].playerIndex == aiPlayer.playerIndex)
							continue;

						// Only charging opponents count, and the AI's own position is tested
						// against each one's attack box.
						if (opponents[i].CurrentState == ZapBalloonsPlayer.State.charging && IsOpponentInAttackRange(opponents[i], aiPlayer.transform.position))
							return true;
					}

					return false;
				},
				delegate
				{
					List<State> temp = new List<State>();

					//Force stop
					if (isInputDown)
						temp.Add(new PressButtonsOverTime(new PressButtonsOverTime.InputState(0, false, true, 0, 0),
							null,
							new PressButtonsOverTime.InputState(0.01f, false, false, 0, 0)));

					// After any forced release, retreats to a safe spot at half moveSpeed.
					temp.AddRange(GetSafeWanderStates(aiPlayer, 0f, 0f, moveSpeed / 2f));

					return temp;
				}
				);

			//go to a nearby opponent and shoot if you're at full charge....
			OrderedStateful.Heuristic ShootAIIfMaxCharge_New = new OrderedStateful.Heuristic(
				delegate
				{
					// Acts only when the charge is exactly 16.
					if (aiPlayer.GetCurrentCharge() != 16)
						return false;

					ZapBalloonsPlayer[] hyperboxes = FindObjectsOfType<ZapBalloonsPlayer>();

					for (int i = 0; i < hyperboxes.Length; ++i)
					{
						if (hyperboxes[i].playerIndex == aiPlayer.playerIndex)
							continue;

						//closer than...
						if ((hyperboxes[i].transform.position - aiPlayer.transform.position).sqrMagnitude < 3.5f * 3.5f && hyperboxes[i].CurrentState != ZapBalloonsPlayer.State.shooting)
						{
							Vector3 toOpponent = hyperboxes[i].transform.position - aiPlayer.transform.position;

							//you're not interrupted along the way...
							if (!Physics.SphereCast(new Ray(aiPlayer.transform.position, toOpponent), 0.75f, toOpponent.magnitude, LayerMask.GetMask("AI"), QueryTriggerInteraction.Collide))
							{
								working = hyperboxes[i].transform;
								return true;
							}
						}
					}

					return false;
				},
				delegate
				{
					return new List<State>
					{
						new RandomDelay(minDelay, maxDelay),
						new GoToPosAndDoThing(null, aiPlayer.transform, (Transform)working, null, 2f, null, moveSpeed, Vector3.right, Vector3.forward, null, 1.5f),
						new PressButtonsOverTime(null, new PressButtonsOverTime.InputState(0.01f, true, false, 0, 0), new PressButtonsOverTime.InputState(0.01f, false, false, 0, 0)),
						new RandomDelay(ZapBalloonsPlayer.ShootDuration, ZapBalloonsPlayer.ShootDuration)
					};
				}
				);

			// The order in which heuristics are added is the order handed to OrderedStateful. Easy
			// gets 4 entries: self-defence, ShootIfFacingOpponentEasy, charge-up, wander. Medium
			// gets 5: self-defence, cancel-if-aimed-at, ShootIfFightingWhileFull, charge-up,
			// wander. Hard gets 7, adding the anticipated walk-in after cancel-if-aimed-at and the
			// max-charge attack after ShootIfFightingWhileFull.
			List<OrderedStateful.Heuristic> states = new List<OrderedStateful.Heuristic>()
			{
				CancelChargeInSelfDefenseIfYoureChargingAndFullCharge_New,
			};

			//cancel charge when in someone elses blast box
			if (aiType != PlayerProfile.PlayerType.AI_Easy)
			{
				states.Add(CancelChargeIfInOpponentsAim);
			}

			//shoot anticipated walk in
			if (aiType == PlayerProfile.PlayerType.AI_Hard)
			{
				states.Add(ShootAnticipatedWalkInMedium_New);
			}

			if (aiType != PlayerProfile.PlayerType.AI_Easy)
			{
				states.Add(ShootIfFightingWhileFull);
			}
			else
			{
				//easy AI only shoots what is straight ahead
				states.Add(ShootIfFacingOpponentEasy);
			}

			if (aiType == PlayerProfile.PlayerType.AI_Hard)
			{
				states.Add(ShootAIIfMaxCharge_New);
			}

			//wander
			states.Add(GoToBattlegroundIfNotChargingAndAtOnePreciousHeart_New);
			states.Add(WanderSafelyInCaseSomeoneElseIsCharging_New);

			return states;
		}

		/// <summary>
		/// Returns false when the scale is approximately 1. Otherwise it moves the target into the
		/// AI's Visual local space and tests a box ahead of it: |x| &lt; 0.3 × scale and 1 &lt; z
		/// &lt; 5 × scale. Example: with scale 2, x must be within ±0.6 and z between 1 and 10.
		/// </summary>
		private static bool IsOpponentInAttackRange(ZapBalloonsPlayer aiPlayer, Vector3 targetPosition)
		{
			float myZapHurtboxScale = aiPlayer.GetZapHurtboxScale();
			if (Mathf.Approximately(myZapHurtboxScale, 1))
				return false;

			float hitboxRadius = myZapHurtboxScale / 2 * 0.6f;
			float maxHitboxDistance = myZapHurtboxScale * 5f;

			targetPosition = aiPlayer.Visual.InverseTransformPoint(targetPosition);

			return (-hitboxRadius < targetPosition.x && targetPosition.x < hitboxRadius) && (1 < targetPosition.z && targetPosition.z < maxHitboxDistance);
		}

		/// <summary>
		/// Returns a single travel state toward FindSafePosition's result; the factory passed as
		/// its first argument builds a RandomDelay from minDelay and maxDelay.
		/// </summary>
		private static List<State> GetSafeWanderStates(ZapBalloonsPlayer aiPlayer, float minDelay, float maxDelay, float moveSpeedNormalized)
		{
			Vector3 safePositionGlobalSpace = FindSafePosition(aiPlayer, aiPlayer.transform.position);
			Vector3 toSafePositionGlobalSpace = safePositionGlobalSpace - aiPlayer.transform.position;

			return new List<State>
				{
					new TravelAtLeastDistance(() =>
					{
						return new RandomDelay(minDelay, maxDelay);
					}, aiPlayer.transform, toSafePositionGlobalSpace, toSafePositionGlobalSpace.magnitude, null, moveSpeedNormalized, Vector3.right, Vector3.forward, null, 2f)
				};
		}

		/// <summary>
		/// Searches rings of candidate points around currentPosition. The ring radii are 1, 2, 4, 6
		/// and 10, holding 6, 8, 10, 12 and 14 evenly spaced points, 50 in all. Each ring starts at
		/// a random angle. The first acceptable point wins; if none is found, currentPosition comes
		/// back unchanged.
		/// </summary>
		private static Vector3 FindSafePosition(ZapBalloonsPlayer aiPlayer, Vector3 currentPosition)
		{
			float distanceCheckRingStart = 1;

			int numberOfChecks = 6;

			//what we are already touching doesn't block the way out
			List<Collider> startingCollisions = new List<Collider>(Physics.OverlapSphere(currentPosition, 0.5f, LayerMask.GetMask("AI"), QueryTriggerInteraction.Collide));

			float distanceCheckRingCurrent = distanceCheckRingStart;
			while (distanceCheckRingCurrent < 13)
			{
				float angle = Random.Range(0f, 360f);
				for (int j = 0; j < numberOfChecks; ++j)
				{
					Vector3 directionForBuffer = Quaternion.AngleAxis(angle + j * 360f / numberOfChecks, Vector3.up) * Vector3.forward * distanceCheckRingCurrent;

					Vector3 possiblePosition = currentPosition + directionForBuffer;

					//Ensure the position isn't within a hitbox
					{
						// A candidate is rejected if a 1-unit sphere at it overlaps any AI-layer
						// collider other than the AI's own.
						Collider[] collision = Physics.OverlapSphere(possiblePosition, 1f, LayerMask.GetMask("AI"), QueryTriggerInteraction.Collide);

						List<Collider> filteredCollision = new List<Collider>(collision);
						for (int k = filteredCollision.Count - 1; k >= 0; --k)
						{
							IHavePlayerIndex filterOut = filteredCollision[k].GetComponentInParent<IHavePlayerIndex>();
							if (filterOut != null && filterOut.playerIndex == aiPlayer.playerIndex)
							{
								filteredCollision.RemoveAt(k);
							}
						}

						if (filteredCollision.Count == 0)
						{
							// The straight ray from the start to the candidate must also be clear,
							// apart from colliders that were already within 0.5 of the start.
							RaycastHit[] impendingCollisions = Physics.RaycastAll(currentPosition, directionForBuffer, directionForBuffer.magnitude, LayerMask.GetMask("AI"), QueryTriggerInteraction.Collide);

							List<RaycastHit> filteredOutImpendingCollisions = new List<RaycastHit>(impendingCollisions);
							for (int k = filteredOutImpendingCollisions.Count - 1; k >= 0; --k)
							{
								if (startingCollisions.Contains(filteredOutImpendingCollisions[k].collider))
								{
									filteredOutImpendingCollisions.RemoveAt(k);
								}
							}

							if (filteredOutImpendingCollisions.Count == 0)
							{
								return possiblePosition;
							}
						}
					}
				}

				numberOfChecks += 2;

				//Grow the ring of checking to go further out
				distanceCheckRingCurrent += distanceCheckRingCurrent < 2 ? 1 : distanceCheckRingCurrent < 5 ? 2 : 4;
			}

			return currentPosition;
		}
	}
}
