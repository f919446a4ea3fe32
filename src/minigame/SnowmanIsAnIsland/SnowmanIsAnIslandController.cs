/*
 * Runs a snowman-building minigame. Initialize spawns one player per profile at the matching spawn
 * point, gives each a score from a shared Scorer, and attaches an OrderedStateful AI to every
 * non-human profile. The camera intro animator then drives the intro through Alert messages:
 * "Intro ended" leads to DoIntro, then the instruction screen, then the ready/go display, then
 * StartMinigame, which enables the players and a 90-second timer that calls FinishMinigame. The AI
 * is a list of heuristics, each pairing a condition with a factory of states. The static helpers
 * behind those heuristics scan every snowman in the scene to pick targets, escape vectors and open
 * directions. A static accessory list is loaded in Initialize and cleared when players are told
 * the game ended.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static core.Callbacks;
using audio;
using player;
using shared;
using ui;
using input;
using minigame.common;
using input.ai;

namespace minigame.SnowmanIsAnIsland
{
	public class SnowmanIsAnIslandController : MinigameController, core.IObserver
	{
		/// <summary>
		/// Created in Initialize with one score per player, keyed by the player's index, which
		/// later supplies rankings and log output.
		/// </summary>
		private Scorer scorer;

		/// <summary>
		/// Indexed by player index, so it needs at least as many entries as there are players.
		/// </summary>
		[SerializeField, Tooltip("Initial positions in player order. Rotation is used as well.")]
		private System.Collections.Generic.List<Transform> spawnPositions;
		/// <summary>
		/// Indexed by player index like spawnPositions; each display stays hidden until
		/// StartMinigame.
		/// </summary>
		[SerializeField, Tooltip("Text outputs of scores, in player order.")]
		private List<ui.BoxedValueDisplayer_Double> scoreOutputs;

		[SerializeField] private Text timerOutput;
		private const float minigameDuration_c = 90f;

		/// <summary>
		/// Its "Start audio fade", "Start audio whoosh" and "Intro ended" messages arrive through
		/// Alert.
		/// </summary>
		[SerializeField, Tooltip("Necessary for tracking the intro sequence.")]
		private AnimatorAlerter cameraIntroAnimator;

		#region Intro Fields

		[SerializeField, Tooltip("Used for the intro sequence.")]
		private AudioPlayer sfxIntroWinds;
		[SerializeField, Tooltip("Used for the intro sequence.")]
		private AudioPlayer sfxCameraWhoosh;

		#endregion

		/// <summary>
		/// Filled in spawn order, so list position equals the loop index used for scores and
		/// outputs; ChangeAIInputSourcesMidGame indexes it by PlayerIndex.
		/// </summary>
		private List<SnowmanIsAnIslandPlayer> players = new List<SnowmanIsAnIslandPlayer>();

		#region Initialization

		protected override void Initialize (IList<PlayerProfile> currentPlayers)
		{
			base.Initialize (currentPlayers);
			scorer = new Scorer ();

			// load accessories
			SnowmanIsAnIslandSnowman.SnowmanAccessories_s = core.YamlHandler.LoadYamlResource<SnowmanIsAnIslandSnowmanAccessoryList> ("Minigame/SnowmanIsAnIsland/Accessories/accessories");

			// set up controllers
			for (int i = 0; i < currentPlayers.Count; ++i)
			{
				// create a player from the prefab
				GameObject playerObj = ResourceLoader.Instantiate ("Minigame/SnowmanIsAnIsland/Player", false, transform, spawnPositions [i].position, spawnPositions [i].rotation);
				SnowmanIsAnIslandPlayer player = playerObj.GetComponent<SnowmanIsAnIslandPlayer> ();

				// The score is created and bound to its display before the player receives it.
				scorer.CreateScoreFor (i, 0, scoreOutputs[i]);
				player.Initialize (currentPlayers[i], scorer.GetScore (i));
				scoreOutputs[i].gameObject.SetActive (false);
				players.Add (player);

				scoreOutputs [i].GetComponent<Text> ().color = currentPlayers [i].GetPrimaryColorLighter ();

				// set AI
				ActuallySetAIInput (currentPlayers[i], player);
			}

			// set up callbacks
			cameraIntroAnimator.AddObserver (this);

			// start sounds
			sfxIntroWinds.Play (0.15f);

			// start logging
			autolog = new AutoLog("Snowman");
		}

		/// <summary>
		/// Empty because AI sources are assigned per player inside Initialize, where
		/// ActuallySetAIInput needs the spawned player object to build its heuristics.
		/// </summary>
		protected override void SetInputSourcesOnSceneEnter (IEnumerable<PlayerProfile> playerProfiles)
		{
		}

		protected override void ChangeAIInputSourcesMidGame (params PlayerProfile[] updatedPlayers)
		{
			foreach (PlayerProfile playerToChange in updatedPlayers)
				ActuallySetAIInput (playerToChange, players [playerToChange.PlayerIndex]);
		}

		/// <summary>
		/// Replaces the AI for one profile, so calling it again never leaves two AIs wanting state
		/// for the same player. A human profile only has its old AI removed.
		/// </summary>
		private void ActuallySetAIInput (PlayerProfile playerProfile, SnowmanIsAnIslandPlayer currentPlayer)
		{
			// remove already registered ai
			for (int i = minigameStateWanters.Count - 1; i >= 0; --i)
			{
				// Walks backwards so RemoveAt does not shift unvisited entries and skip one.
				if (minigameStateWanters [i] is OrderedStateful &&
					(minigameStateWanters [i] as OrderedStateful).targetPlayer == playerProfile)
					minigameStateWanters.RemoveAt (i);
			}

			// register new ai
			if (playerProfile.inputSourceType != PlayerProfile.PlayerType.Human) 
			{
				// Heuristics are rebuilt for the current difficulty, so a mid-game difficulty
				// change takes effect.
				OrderedStateful ai = new OrderedStateful (playerProfile, playerProfile.inputSourceType, CreateAIStates (playerProfile, currentPlayer));
				playerProfile.SetInputSource (ai, playerProfile.inputSourceType, false);
				minigameStateWanters.Add (ai);
			}
		}
		#endregion

		#region Intro

		/// <summary>
		/// Receives messages from cameraIntroAnimator, the only observable this class registers
		/// with. Unknown messages are ignored.
		/// </summary>
		public void Alert(core.IObservable observee, string message)
		{
			if (message.Equals ("Intro ended"))
			{
				// Unsubscribing first means a repeated "Intro ended" cannot run DoIntro twice.
				cameraIntroAnimator.RemoveObserver (this);
				DoIntro ();
			}
			else if (message.Equals ("Start audio fade"))
			{
				sfxIntroWinds.Stop (false, 0.15f);
			}
			else if (message.Equals ("Start audio whoosh"))
			{
				sfxCameraWhoosh.SetParameter ("Speed", 0.85f);
				sfxCameraWhoosh.Play ();
			}
		}

		protected override void DoIntro ()
		{
			// kill intro sounds if they are still playing
			sfxCameraWhoosh.Stop (true, 0.4f);
			// Both sounds are stopped here because the intro may end before the earlier fade and
			// whoosh messages finished their work.
			sfxIntroWinds.Stop (true, 0.4f);

			ShowInstructions("SnowmanIsAnIsland", "Snowman_name", MinigameInstructionDisplayer. GifDisplayType.Double, true,
				"Snowman_instructions1", "Snowman_instructions2",
				()=>
				{
					// Runs once the instructions are dismissed; the ready/go display calls
					// StartMinigame when it finishes.
					new ReadyGoDisplayer (StartMinigame, mainCanvas.GetComponent<RectTransform> (), "Ready...", 30, "GO!", 42);
				});
		}

		#endregion

		#region Gameplay

		protected override void StartMinigame()
		{
			base.StartMinigame ();

			// enable players to move
			for (int i = 0; i < players.Count; ++i)
			{
				// Players can move only after this point; the score displays appear at the same
				// time.
				players [i].OnGameStart ();
				scoreOutputs [i].gameObject.SetActive (true);
			}

			// enable the round timer, and show it once the counter starts
			TimerDisplay.AddTo (timerOutput, minigameDuration_c, true, TimerDisplay.NoDecimal_TwoDigits_Ceil, FinishMinigame);
		}

		protected override void AlertPlayersOfMinigameEnd ()
		{
			for (int i = 0; i < players.Count; ++i)
			{
				players [i].OnGameEnd ();
			}

			// The static list is emptied and released so the next Initialize loads a fresh copy.
			SnowmanIsAnIslandSnowman.SnowmanAccessories_s.Accessories.Clear();
			SnowmanIsAnIslandSnowman.SnowmanAccessories_s = null;
		}

		protected override void DetermineRankings()
		{
			DeclareWinners (scorer.GetRankings ());
			autolog.LogScorerScores (scorer);
		}

		protected override void OnPlayerWin (int playerIndex)
		{
			players [playerIndex].OnGameWin (true);
		}

		protected override void OnPlayerLose(int playerIndex)
		{
			players[playerIndex].OnGameLose ();
		}

		protected override void TransitionOutOfScene()
		{
			base.TransitionOutOfScene ();
		}

		#endregion

		/// <summary>
		/// Gets the force that will direct the snowman away from nearby snowpeople. Plus a bit of a force to
		/// the right from the snowman's current perspective. Normalized.
		/// </summary>
		/// <returns>The force away from nearby snowfriends.</returns>
		/// <param name="currentPlayer">Current player.</param>
		/// <param name="playerSnowball">Player snowball.</param>
		/// <param name="maxDistance">Max distance.</param>
		private static Vector3 GetForceAwayFromNearbySnowfriends(Transform currentPlayer, SnowmanIsAnIslandSnowman playerSnowball, float maxDistance, 
			BoolT<SnowmanIsAnIslandSnowman> ignore = null)
		{
			// Adds one push per other snowman within maxDistance, pointing away from it with
			// length 1/distance. For example, a neighbour 2 units away gives a push of 0.5. A
			// fixed 0.3-length term derived from the current position is always appended, so the
			// average divides by at least one. One neighbour at distance 2 therefore yields the
			// sum of 0.5 and 0.3 vectors, divided by 2. The result is clamped to maxDistance.
			List<Vector3> forcesAway = new List<Vector3> ();

			// With no snowball of its own, the player's transform stands in as the origin.
			Vector3 currentPlayerPosition = (playerSnowball != null) ? playerSnowball.GroundCenter.position : currentPlayer.position;

			SnowmanIsAnIslandSnowman[] snows = FindObjectsOfType<SnowmanIsAnIslandSnowman> ();

			// get where everyone else is
			for (int i = 0; i < snows.Length; ++i)
			{
				if (snows [i] == null || (playerSnowball != null && snows [i].Equals (playerSnowball)))
					continue;
				
				// The optional predicate lets callers exclude snowmen; flee uses it to skip empty
				// or unheld ones.
				if (ignore != null && ignore (snows [i]))
					continue;
				
				Vector3 vectorToThem = currentPlayerPosition - snows [i].GroundCenter.position;
				float iSDistance = vectorToThem.magnitude;

				if (iSDistance < maxDistance)
				{
					forcesAway.Add (vectorToThem.normalized * (1 / iSDistance));
				}
			}

			forcesAway.Add (currentPlayerPosition.MultiplyBy (-1, 0, -1).normalized * 0.3f);

			// add up and average the force away
			Vector3 averageForce = Vector3.zero;

			for (int i = 0; i < forcesAway.Count; ++i)
				averageForce += forcesAway [i];

			if (forcesAway.Count > 0)
				averageForce /= forcesAway.Count;

			averageForce = Vector3.ClampMagnitude (averageForce, maxDistance);

			return averageForce;
		}

		/// <summary>
		/// Gets the distance to travel to gain a certain number of circular unit volumes of snow.
		/// </summary>
		/// <returns>The distance to reach size.</returns>
		/// <param name="currentSize">Current size.</param>
		/// <param name="targetSize">Target size.</param>
		private static float GetDistanceToReachSize(float currentSize, float targetSize)
		{
			// Treats size/0.75 as a sphere diameter and uses volume πd³/6. For a current size of
			// 0.75 (d=1, volume 0.524) and a target of 1.5 (d=2, volume 4.189), it returns about
			// 3.67. Because disVal is 1, volume difference equals distance. A smaller target gives
			// a negative result.
			float targetVolume = Mathf.PI / 6f * Mathf.Pow (targetSize / 0.75f, 3);
			float currentVolume = Mathf.PI / 6f * Mathf.Pow (currentSize / 0.75f, 3);
			float disVal = 1f; // a sort of guess

			return (targetVolume - currentVolume) / disVal;
		}

		/// <summary>
		/// Looks for another free snowman (no Joint) with exactly numBallsInSnowman balls within
		/// maxDistance of the player's snowman. workingBall keeps the last candidate examined even
		/// when false is returned.
		/// </summary>
		private static bool IsSnowfriendNearby(SnowmanIsAnIslandPlayer myPlayer, int numBallsInSnowman, float maxDistance, bool shouldBeSmaller, out SnowmanIsAnIslandSnowman workingBall)
		{
			workingBall = null;
			SnowmanIsAnIslandSnowman mySnow = myPlayer.GetComponentInChildren<SnowmanIsAnIslandSnowman> ();

			if (mySnow == null)
				return false;

			SnowmanIsAnIslandSnowman[] snows = FindObjectsOfType<SnowmanIsAnIslandSnowman> ();
			for (int i = 0; i < snows.Length; ++i)
			{
				if (snows [i] == null || snows [i].Equals (mySnow) || snows [i].GetComponent<Joint> () != null || snows [i].NumBalls != numBallsInSnowman)
					continue;

				workingBall = snows [i];
				Vector3 vectorToThem = mySnow.GroundCenter.position - workingBall.GroundCenter.position;
				float iSDistance = vectorToThem.magnitude;

				if (iSDistance < maxDistance)
				{
					// their snowball can't be held and should be smaller
					if ((shouldBeSmaller && workingBall.TopSnowball != null) ? workingBall.TopSnowball.transform.localScale.x * 0.7f > mySnow.transform.localScale.x : workingBall.transform.localScale.x < mySnow.transform.localScale.x)
						return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Returns true for the first other snowman whose top ball is held and whose ground centre
		/// lies within maxDistance. That snowman is left in workingBall.
		/// </summary>
		private static bool IsOpponentNearby(SnowmanIsAnIslandPlayer myPlayer, float maxDistance, out SnowmanIsAnIslandSnowman workingBall)
		{
			workingBall = null;
			SnowmanIsAnIslandSnowman mySnow = myPlayer.GetComponentInChildren<SnowmanIsAnIslandSnowman> ();

			if (mySnow == null)
				return false;

			SnowmanIsAnIslandSnowman[] snows = FindObjectsOfType<SnowmanIsAnIslandSnowman> ();
			for (int i = 0; i < snows.Length; ++i)
			{
				// The NumBalls check precedes the TopSnowball access, so empty snowmen are skipped
				// before their top ball is read.
				if (snows [i] == null || snows [i].Equals (mySnow) || snows [i].NumBalls == 0 || !snows[i].TopSnowball.IsHeld)
					continue;

				Vector3 vectorToThem = mySnow.GroundCenter.position - snows [i].GroundCenter.position;
				float iSDistance = vectorToThem.magnitude;
				workingBall = snows [i];

				if (iSDistance < maxDistance)
					return true;
			}

			return false;
		}

		/// <summary>
		/// Samples up to 8 random headings of length 4 to maxDistance and sphere-casts each from
		/// the snowman's ground centre. A heading is rejected if the cast touches another snowman
		/// or a WallTag. The first clear heading is returned.
		/// </summary>
		private static Vector3 GetRandomOpenDirection(Transform myPlayer, float maxDistance)
		{
			Vector3 dir = Vector3.zero;

			int tries = 8;
			SnowmanIsAnIslandSnowman mySnow = myPlayer.GetComponentInChildren<SnowmanIsAnIslandSnowman> ();

			if (mySnow == null)
				tries = 0;

			// The cast radius is half the snowman's scale plus 0.5, never below 1.5: scale 3 gives
			// 2.0, while scale 1 gives 1.5.
			float mySnowRadius = Mathf.Max (mySnow != null ? mySnow.transform.localScale.x / 2 + 0.5f : 0, 1.5f);

			for (; tries > 0; --tries)
			{
				dir = Quaternion.AngleAxis (core.Random.Range (0f, 360f), Vector3.up) * Vector3.right * core.Random.Range(4f, maxDistance);

				Vector3 start = mySnow.GroundCenter.position.MultiplyBy (1, 0.2f, 1);

				RaycastHit[] hits = Physics.SphereCastAll (start, mySnowRadius, dir, dir.magnitude);

				bool done = false;
				for (int i = 0; i < hits.Length; ++i)
				{
					if (!hits [i].collider.gameObject.Equals (mySnow.gameObject) &&
						(hits [i].collider.GetComponent<SnowmanIsAnIslandSnowman> () != null ||
							hits [i].collider.GetComponent<WallTag> () != null))
					{
						done = true;
						break;
					}
				}

				// The break skips the decrement, so tries stays positive and the fallback below is
				// not taken.
				if (!done) break;
			}

			// Reached when all 8 headings were blocked or the player has no snowman (tries forced
			// to 0). The escape force is used instead.
			if (tries <= 0)
				dir = GetForceAwayFromNearbySnowfriends (myPlayer.transform, mySnow, maxDistance);
			
			return dir;
		}

		/// <summary>
		/// Builds a route that grows the player's snowball to about 0.8 of the target's top ball (±
		/// ballSizeInaccuracy) and then drives onto the target. The player must hold a snowman
		/// child, since mySnow is dereferenced unchecked.
		/// </summary>
		private static List<State> BuildUpAndMoveOnto(SnowmanIsAnIslandSnowman workingBall, SnowmanIsAnIslandPlayer myPlayer, float dNearby, float ballSizeInaccuracy,
			float moveSpeed, float minDelayTime, float maxDelayTime)
		{
			if (workingBall == null)
			{
				core.Logger.Error ("Expected to be given a target snowball from the evaluation function.");
				return new List<State>(new State[]{ new DoNothing ()});
			}
				
			List<State> states = new List<State> ();

			SnowmanIsAnIslandSnowman mySnow = myPlayer.GetComponentInChildren<SnowmanIsAnIslandSnowman> ();
			SnowmanIsAnIslandSnowball mySnowball = workingBall.TopSnowball;
			// get a force away from nearby opponents and put it into the snowman
			Vector3 potentialForce = GetForceAwayFromNearbySnowfriends (myPlayer.transform, mySnow, dNearby);

			// get the length of the chain of these actions
			float distanceToGo = GetDistanceToReachSize (mySnow.transform.localScale.x, mySnowball.transform.localScale.x * core.Random.Range(0.8f - ballSizeInaccuracy, 0.8f + ballSizeInaccuracy));
			// Gap between the two snowman surfaces: centre distance minus both half-scales.
			float disApart = (mySnow.GroundCenter.position - workingBall.GroundCenter.position).magnitude - mySnow.transform.localScale.x / 2f - workingBall.transform.localScale.x / 2f;

			// Rolls only the distance still needed beyond the gap, in segments of at most dNearby.
			// With distanceToGo 20, disApart 5 and dNearby 6, the segments are 6, 6 and 3, giving
			// three pairs of legs. The loop stops once distanceToGo equals disApart.
			while (distanceToGo > disApart)
			{
				float thisSegmentDistance = Mathf.Min (dNearby, distanceToGo - disApart);

				// go in wobble pattern while going back
				Vector3 forceBack = Quaternion.AngleAxis (core.Random.Range (-15f, 15f), Vector3.up) * potentialForce.normalized * thisSegmentDistance * 0.5f;
				// The second leg points roughly opposite the first (165 to 195 degrees), so each
				// pair wobbles near the start instead of drifting far away.
				Vector3 forceRight = Quaternion.AngleAxis (core.Random.Range (165f, 195f), Vector3.up) * potentialForce.normalized * thisSegmentDistance * 0.5f;

				states.Add (new TravelAtLeastDistance (null, mySnow.GroundCenter, forceBack, forceBack.magnitude, moveSpeed: moveSpeed));
				states.Add (new TravelAtLeastDistance (null, mySnow.GroundCenter, forceRight, forceRight.magnitude, moveSpeed: moveSpeed));

				distanceToGo -= thisSegmentDistance;
			}

			// The final move heads to the target's ground centre, which was recorded when the list
			// was built, not when the move runs.
			states.Add (new GoToPosAndDoThing (() => 
				{ return new RandomDelay (minDelayTime, maxDelayTime); }, mySnow.GroundCenter.transform, null, workingBall.GroundCenter.position, 
				0.7f, null, moveSpeed, Vector3.right, Vector3.forward, null, 3f));

			return states;
		}

		/// <summary>
		/// Builds the heuristics for one AI player. workingBall is shared by every closure: a
		/// condition fills it through its out parameter, and the matching factory reads it, so each
		/// factory relies on its own condition having just run.
		/// </summary>
		private static List<OrderedStateful.Heuristic> CreateAIStates (PlayerProfile playerProfile, SnowmanIsAnIslandPlayer myPlayer)
		{
			PlayerProfile.PlayerType pType = playerProfile.inputSourceType;
			List<OrderedStateful.Heuristic> aiStates = new List<OrderedStateful.Heuristic> ();

			SnowmanIsAnIslandSnowman workingBall = null;
			Rigidbody rigidbody = myPlayer.gameObject.GetComponentOrThrow<Rigidbody> ();

			// Only AI_Easy moves slower. Every other type shares full speed.
			float moveSpeed = pType == PlayerProfile.PlayerType.AI_Easy ? 0.85f : 1f;

			// Any type that is not Hard or Medium gets the easy values. Easy waits 0.3 to 1.3 s,
			// tolerates 0.3 size inaccuracy and senses within 6 units. Medium uses 0.15 to 0.65 s,
			// 0.1 and 9 units. Hard uses 0.05 to 0.25 s, 0.05 and 12 units.
			float minDelayTime = pType == PlayerProfile.PlayerType.AI_Hard ? 0.05f : (pType == PlayerProfile.PlayerType.AI_Medium ? 0.15f : 0.3f);
			float maxDelayTime = minDelayTime + (pType == PlayerProfile.PlayerType.AI_Hard ? 0.2f : (pType == PlayerProfile.PlayerType.AI_Medium ? 0.5f : 1f));
			float ballSizeInaccuracy = pType == PlayerProfile.PlayerType.AI_Hard ? 0.05f : (pType == PlayerProfile.PlayerType.AI_Medium ? 0.1f : 0.3f);
			float dNearby = pType == PlayerProfile.PlayerType.AI_Hard ? 12 : (pType == PlayerProfile.PlayerType.AI_Medium ? 9 : 6);

			// Set by findBall and read by cutOff, so each new snowball gets its own random target
			// mass from 0.5 to 0.8.
			core.Box<float> targetNormalizedSize = new core.Box<float> (0f);

			#region Find Ball Rule
			// find a ball to start building up and move over the heads of nearby snowpeople randomly
			OrderedStateful.Heuristic findBall = new OrderedStateful.Heuristic (
				() => { return !(bool)(myPlayer.GetFlag ("HasSnowball") ?? false) ; },
				() =>
				{
					targetNormalizedSize.Value = core.Random.Range (0.5f, 0.8f);

					// get a force away from nearby opponents and put it into the snowman and their snowball
					Vector3 potentialForce = GetForceAwayFromNearbySnowfriends (myPlayer.transform, null, dNearby);
					List<State> states = new List<State>
					{
						new GoToPosAndDoThing (
							() => { return new RandomDelay (0.8f + minDelayTime, 0.8f + maxDelayTime); },
							myPlayer.transform, null, 
							myPlayer.transform.position + potentialForce,
							0.3f, GoToPosAndDoThing.PressA,
							moveSpeed, Vector3.right, Vector3.forward, null)
					};
					states [0].ShouldNotCleanInputOnExit = true;
					return states;
				}
			);
			#endregion

			#region Gather Rule
			OrderedStateful.Heuristic gatherRule = new OrderedStateful.Heuristic (
				() => { return (bool)myPlayer.GetFlag ("HasSnowball"); },
				() =>
				{
					// Gather legs shrink as difficulty rises: 12 units for easy, 8 for medium and
					// 6 for hard.
					float dDest = pType == PlayerProfile.PlayerType.AI_Hard ? 6 : (pType == PlayerProfile.PlayerType.AI_Medium ? 8 : 12);
					SnowmanIsAnIslandSnowman mSnow = myPlayer.GetComponentInChildren<SnowmanIsAnIslandSnowman> ();
					Vector3 dest = GetRandomOpenDirection(myPlayer.transform, dDest);
					Transform startPos = mSnow != null ? mSnow.GroundCenter : myPlayer.transform;
					return new List<State>
					{
						new TravelAtLeastDistance (null, startPos, dest.normalized, dest.magnitude, moveSpeed: moveSpeed, maxTime: 4f),
						// so they don't bump into something and constantly ask for a new state if they can't move in a direction
						new RandomDelay (minDelayTime, maxDelayTime)
					};
				});
			#endregion

			#region Rule Separator - Snowman Has Reached Target
			OrderedStateful.Heuristic cutOff = new OrderedStateful.Heuristic (
				() => { return (bool)(myPlayer.GetFlag ("HasSnowball") ?? false) && (float)(myPlayer.GetFlag ("SnowballMassNormalized") ?? 0) > targetNormalizedSize.Value; },
				() =>
				{
					List<State> states = new List<State>
					{
						new PressButtonsOverTime (()=> { return new RandomDelay(minDelayTime, maxDelayTime); }, new PressButtonsOverTime.InputState[] { new PressButtonsOverTime.InputState (0.1f, true) })
					};
					states [0].ShouldNotCleanInputOnExit = true;
					return states;
				});
			#endregion

			#region Build Up and Move Onto Same Size Snowball
			OrderedStateful.Heuristic buildUpAndMove = new OrderedStateful.Heuristic (
				() =>
				{
					// Matches one-ball snowmen near enough that the player can build up and climb
					// onto them.
					return (bool)(myPlayer.GetFlag ("HasSnowball") ?? false) && IsSnowfriendNearby (myPlayer, 1, dNearby, true, out workingBall);
				}, 
				() => BuildUpAndMoveOnto (workingBall, myPlayer, dNearby, ballSizeInaccuracy, moveSpeed, minDelayTime, maxDelayTime));
			#endregion

			#region Build Up and Move Onto Bigger Snowball
			OrderedStateful.Heuristic buildUpAndMove2 = new OrderedStateful.Heuristic (
				() =>
				{
					SnowmanIsAnIslandSnowball sSnowball = myPlayer.GetComponentInChildren<SnowmanIsAnIslandSnowball> ();
					// Also requires the two-ball snowman's top ball to beat ours by more than 2%:
					// against our 0.5, 0.52 qualifies but 0.51 does not.
					return (bool)(myPlayer.GetFlag ("HasSnowball") ?? false) && IsSnowfriendNearby (myPlayer, 2, dNearby, true, out workingBall) && workingBall.TopSnowball.CurrentMassNormalized > sSnowball.CurrentMassNormalized * 1.02f;
				}, 
				() => BuildUpAndMoveOnto (workingBall, myPlayer, dNearby, ballSizeInaccuracy, moveSpeed, minDelayTime, maxDelayTime));
			#endregion

			#region Move Into Bigger Snowball
			OrderedStateful.Heuristic throwUp = new OrderedStateful.Heuristic (
				() =>
				{
					SnowmanIsAnIslandSnowman snow;
					// A missing IsGathering flag counts as gathering. The opponent must be within
					// half the sensing radius, and a nearby two-ball snowman's top ball must
					// outweigh the opponent's before the AI moves toward it.
					return ((bool)(myPlayer.GetFlag ("HasSnowball") ?? false) || !(bool)(myPlayer.GetFlag ("IsGathering") ?? true)) && IsOpponentNearby (myPlayer, dNearby / 2f, out snow) && IsSnowfriendNearby (myPlayer, 2, dNearby, true, out workingBall) && snow.TopSnowball.CurrentMassNormalized < workingBall.TopSnowball.CurrentMassNormalized;
				}, 
				() =>
				{
					SnowmanIsAnIslandSnowman mySnow = myPlayer.GetComponentInChildren<SnowmanIsAnIslandSnowman> ();
					Transform startPos = mySnow != null ? mySnow.GroundCenter : myPlayer.transform;

					return new List<State>
					{
						new TravelAtLeastDistance (()=> { return new RandomDelay(minDelayTime, maxDelayTime); }, startPos, (workingBall.GroundCenter.position - startPos.position), (workingBall.GroundCenter.position - startPos.position).magnitude, moveSpeed: moveSpeed)
					};
				});
			#endregion

			#region Run Away From Larger Snowmen When Empty
			OrderedStateful.Heuristic flee = new OrderedStateful.Heuristic (
				() =>
				{
					// Fires whenever an opponent holding a top ball is within dNearby.
					return (bool)myPlayer.GetFlag ("HasSnowball") && IsOpponentNearby (myPlayer, dNearby, out workingBall);
				}, 
				() =>
				{
					SnowmanIsAnIslandSnowman mySnow = myPlayer.GetComponentInChildren<SnowmanIsAnIslandSnowman> ();
					Transform startPos = mySnow != null ? mySnow.GroundCenter : myPlayer.transform;
					// Only snowmen with a held top ball push the escape direction. A random turn
					// of up to 30 degrees varies the path.
					Vector3 oppositeDir = GetForceAwayFromNearbySnowfriends (myPlayer.transform, mySnow, dNearby, (mysnow) => { return mysnow.NumBalls == 0 || !mysnow.TopSnowball.IsHeld;});
					oppositeDir = Quaternion.AngleAxis (core.Random.Range (-30, 30), Vector3.up) * oppositeDir;

					return new List<State>
					{
						new TravelAtLeastDistance (()=> { return new RandomDelay(minDelayTime, maxDelayTime); }, startPos, oppositeDir, dNearby, moveSpeed: moveSpeed)
					};
				});
			#endregion

			#region Stay Close to Smaller Snowmen So They Can't Hold Their Snowball
			OrderedStateful.Heuristic guardSmaller = new OrderedStateful.Heuristic (
				() =>
				{
					// With shouldBeSmaller false, this matches two-ball snowmen whose scale is
					// below ours.
					return (bool)myPlayer.GetFlag ("HasSnowball") && IsSnowfriendNearby (myPlayer, 2, dNearby, false, out workingBall);
				}, 
				() =>
				{
					SnowmanIsAnIslandSnowman sSnow = myPlayer.GetComponentInChildren<SnowmanIsAnIslandSnowman> ();
					Transform startPos = sSnow != null ? sSnow.GroundCenter : myPlayer.transform;

					return new List<State>
					{
						new TravelAtLeastDistance (()=> { return new RandomDelay(minDelayTime, maxDelayTime); }, startPos, (workingBall.GroundCenter.position - startPos.position), (workingBall.GroundCenter.position - startPos.position).magnitude, moveSpeed: moveSpeed)
					};
				});
			#endregion

			#region Charge Opponents With Snowball
			OrderedStateful.Heuristic charge = new OrderedStateful.Heuristic (
				() =>
				{
					if ((bool)(myPlayer.GetFlag ("HasSnowball") ?? false)) {
						SnowmanIsAnIslandSnowball sSnowball = myPlayer.GetComponentInChildren<SnowmanIsAnIslandSnowball> ();
						// Both our snowball and the opponent's top ball must exceed 0.4 normalized
						// mass, with the opponent within half the sensing radius.
						return sSnowball.CurrentMassNormalized > 0.4f && IsOpponentNearby (myPlayer, dNearby / 2f, out workingBall) && workingBall.TopSnowball.CurrentMassNormalized > 0.4f;
					} else
						return false;
				}, 
				() =>
				{
					SnowmanIsAnIslandSnowball sSnowball = myPlayer.GetComponentInChildren<SnowmanIsAnIslandSnowball> ();
					return new List<State>
					{
						new TravelAtLeastDistance (null, sSnowball.GroundCenter, workingBall.GroundCenter.position - sSnowball.GroundCenter.position, (workingBall.GroundCenter.position - sSnowball.GroundCenter.position).magnitude, moveSpeed: moveSpeed)
					};
				});
			#endregion

			aiStates.Add (findBall);

			// Easy AIs use findBall, buildUpAndMove2, cutOff, buildUpAndMove and gatherRule.
			// Medium adds throwUp and flee. Hard also adds guardSmaller and charge.
			if (pType != PlayerProfile.PlayerType.AI_Easy)
				aiStates.Add (throwUp);

			aiStates.Add (buildUpAndMove2);

			if (pType == PlayerProfile.PlayerType.AI_Hard)
				aiStates.Add (guardSmaller);

			if (pType == PlayerProfile.PlayerType.AI_Hard)
				aiStates.Add (charge);
			
			aiStates.Add (cutOff);
			aiStates.Add (buildUpAndMove);

			if (pType != PlayerProfile.PlayerType.AI_Easy)
				aiStates.Add (flee);

			aiStates.Add (gatherRule);

			return aiStates;
		}
	}
}
