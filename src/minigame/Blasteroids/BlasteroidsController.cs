/*
 * Runs the Blasteroids minigame. It places the players in the corners, scatters a shuffled mix of
 * boxes over one randomly chosen layout, plays a scripted intro, then runs a 75-second timed round
 * and ranks players by score. Initialize fills players, the scorer and the box field, and it
 * schedules DoIntro. RunIntro ends in the instructions and a ready-go display that calls
 * StartMinigame. Points reach the scorer only through AwardPointsToPlayer, which each box calls
 * when its orb is collected. Clearing every object from the box container cuts the round short
 * from OnUpdate.
 */
using core;
using static core.Callbacks;
using input;
using input.ai;
using minigame.common;
using player;
using shared;
using shared.initialize;
using shared.objectWith;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ui;
using UnityEngine;
using UnityEngine.UI;

namespace minigame.Blasteroids
{
	public class BlasteroidsController : MinigameController
	{
		private Material brokenMat1;
		private Material brokenMat2;
		private Material brokenMat3;
		private Material negativeMat;

		private Scorer scorer;

		private List<BlasteroidsPlayer> players = new List<BlasteroidsPlayer>();

		[SerializeField]
		private List<BoxedValueDisplayer_Double> scoreOutputs;

		[SerializeField]
		[Tooltip("One of these lists will be randomly selected as the list of box points to use.")]
		private List<ListOfVectors> possibleBoxSpawnPoints;

		[SerializeField]
		private Text timerText;
		private TimerDisplay timer;
		[SerializeField]
		private Transform boxContainer;

		[SerializeField]
		private Transform pooledObjectContainer;

		[SerializeField]
		private BlasteroidsPlayer introPlayer;
		[SerializeField]
		private Graphic introFade;
		[SerializeField]
		private GameObject introContainer;

		private ExplodeIntoTris explodeIntoTris;

		const int minigameDuration_c = 75;

		protected override void Initialize(IList<PlayerProfile> currentPlayers)
		{
			base.Initialize(currentPlayers);

			scorer = new Scorer();
			explodeIntoTris = new ExplodeIntoTris();
			// A shared pool of 500 used by the box and orb break effects. It is disposed in
			// AlertPlayersOfMinigameEnd.
			explodeIntoTris.Initialize(pooledObjectContainer, 500);

			for (int i = 0; i < currentPlayers.Count; ++i)
			{
				// Even indices go left and odd ones right. The first two players sit on top facing
				// 180 degrees and the rest sit below facing 0. For example, i = 3 gives (17, -10)
				// with rotation 0.
				Vector3 playerPosition = new Vector3(i % 2 == 0 ? -17 : 17, i / 2 == 0 ? 10 : -10, 0);
				float playerRotation = ((i / 2 == 0) ? 180 : 0);

				GameObject player = ResourceLoader.Instantiate("Minigame/Blasteroids/Player", false, transform, playerPosition);

				// Each player gets its own shot object, tagged with that player's index.
				GameObject shot = ResourceLoader.Instantiate("Minigame/Blasteroids/Shot", true);
				shot.GetComponentOrThrow<PlayerIndex>().playerIndex = currentPlayers[i].PlayerIndex;

				Renderer playerRenderer = player.GetComponentInChildren<Renderer>();
				playerRenderer.RecolorMainTexture(currentPlayers[i].GetPrimaryColor(), currentPlayers[i].GetSecondaryColor());

				IInitializeWithPlayerProfile[] initializers = player.GetComponentsInChildren<IInitializeWithPlayerProfile>();
				for (int j = 0; j < initializers.Length; ++j)
				{
					initializers[j].Initialize(currentPlayers[i]);
				}
				player.GetComponent<BlasteroidsPlayer>().Initialize(currentPlayers[i], player.GetComponentInChildrenOrThrow<Animator>(), playerRotation, shot);

				Transform playerHead = player.GetComponentInChildrenOrThrow<HeadTag>().transform;
				// The renderer moves under the head only after the profile initializers and
				// BlasteroidsPlayer.Initialize have run.
				playerRenderer.transform.SetParent(playerHead.transform, false);

				// scoreOutputs needs at least one entry per player. players is filled in loop
				// order, so later lookups by PlayerIndex assume indices match positions.
				scorer.CreateScoreFor(currentPlayers[i].PlayerIndex, 0, scoreOutputs[i]);

				players.Add(player.GetComponent<BlasteroidsPlayer>());

				scoreOutputs[i].GetComponent<Text>().color = currentPlayers[i].GetPrimaryColorLighter();

				// The intro player is dressed as the first player, faces 90 degrees and reuses
				// that player's shot.
				if (i == 0)
				{
					playerRenderer = introPlayer.GetComponentInChildren<Renderer>();
					playerRenderer.RecolorMainTexture(currentPlayers[0].GetPrimaryColor(), currentPlayers[0].GetSecondaryColor());

					initializers = introPlayer.GetComponentsInChildren<IInitializeWithPlayerProfile>();
					for (int j = 0; j < initializers.Length; ++j)
					{
						initializers[j].Initialize(currentPlayers[0]);
					}
					introPlayer.Initialize(currentPlayers[0], introPlayer.GetComponentInChildren<Animator>(), 90, shot);

					playerHead = introPlayer.gameObject.GetComponentInChildrenOrThrow<HeadTag>().transform;
					playerRenderer.transform.SetParent(playerHead, false);
				}
			}

			PrepareBoxes();

			StartCoroutine(Coroutines.DoIn(0.01f, DoIntro));

			autolog = new AutoLog("Blasteroids");
		}

		protected override void SetInputSourcesOnSceneEnter(IEnumerable<PlayerProfile> currentPlayers)
		{
			foreach (PlayerProfile profile in currentPlayers)
			{
				if (profile.inputSourceType != PlayerProfile.PlayerType.Human)
				{
					// Relies on players already being filled and indexed by PlayerIndex.
					BlasteroidsPlayer player = players[profile.PlayerIndex];

					StateMachine movementStateMachine = new StateMachine(new AIStateFindTarget(player.transform, profile.inputSourceType), profile, profile.inputSourceType);
					StateMachine shootStateMachine = new StateMachine(new AIStateShootStuff(player.transform, profile.inputSourceType), profile, profile.inputSourceType);

					InputMultiSource source = new InputMultiSource();
					// The movement machine feeds the sticks and the A button, and the shoot
					// machine feeds only the B button.
					source.AddIHorizontal(movementStateMachine);
					source.AddIVertical(movementStateMachine);

					source.AddIAHit(movementStateMachine);
					source.AddIAReleased(movementStateMachine);
					source.AddIBHit(shootStateMachine);
					source.AddIBReleased(shootStateMachine);

					profile.SetInputSource(source, profile.inputSourceType, false);

					minigameStateWanters.Add(source);
				}
			}
		}

		struct BoxStats
		{
			public int hits;
			public int score;

			public BoxStats(int hits, int score)
			{		
				this.hits = hits;
				this.score = score;
			}
		};
		private void PrepareBoxes()
		{
			int boxSpawningPointsIndex = core.Random.Range(0, possibleBoxSpawnPoints.Count);
			int boxSpawningPointsCount = possibleBoxSpawnPoints[boxSpawningPointsIndex].vector2s.Count;

			List<BoxStats> boxStats = new List<BoxStats>();

			// Builds a pool of (hits, points) stats sized from the spawn point count N. The counts
			// always add up to at least N + 1, so every point gets an entry after the shuffle.
			// With N = 12 the pool holds 5 of (2,1), 4 of (5,5), 4 of (10,10), 2 of (5,6), 1 of
			// (15,20) and 1 of (20,30), 17 in all, and only the first 12 are used. Entries
			// shuffled past N are dropped, so the rare boxes may not appear.
			boxStats.AddRange(Enumerable.Repeat(new BoxStats(2, 1), (boxSpawningPointsCount / 3) + 1));
			boxStats.AddRange(Enumerable.Repeat(new BoxStats(5, 5), (boxSpawningPointsCount / 4) + 1));
			boxStats.AddRange(Enumerable.Repeat(new BoxStats(10, 10), (boxSpawningPointsCount / 4) + 1));
			boxStats.AddRange(Enumerable.Repeat(new BoxStats(5, 6), (boxSpawningPointsCount / 12) + 1));

			boxStats.AddRange(Enumerable.Repeat(new BoxStats(15, 20), (boxSpawningPointsCount / 12)));
			boxStats.Add(new BoxStats(20, 30));
			boxStats.Shuffle();

			for (int i = 0; i < boxSpawningPointsCount; ++i)
			{
				Vector2 position = possibleBoxSpawnPoints[boxSpawningPointsIndex].vector2s[i];
				int hits = boxStats[i].hits;
				int score = boxStats[i].score;

				BlasteroidsBox.Create(
					position,
					boxContainer,
					hits,
					score,
					AwardPointsToPlayer,
					(boxObj) => 
					{
						explodeIntoTris.ExplodeObject(1, boxObj.transform.localScale.x, Vector3.one * 2.0f, 0.7f, boxObj.GetComponentsInChildren<MeshRenderer>());
					},
					(orbObj) => {
						explodeIntoTris.ExplodeObject(1, orbObj.transform.localScale.x, Vector3.zero, 0.8f, orbObj.GetComponentsInChildren<MeshRenderer>(), new ExplodeIntoTrisTri.SpeedTick(Vector3.zero, 0.4f), new ExplodeIntoTrisTri.SpeedTick(Vector3.one * 8.0f, 0.6f));
					});
			}
		}

		private void AwardPointsToPlayer(int playerIndex, int points)
		{
			// Scores freeze once the game has ended, so orbs collected afterwards add nothing.
			if (hasGameEnded)
			{
				return;
			}
			scorer.GetScore(playerIndex).Value += points;
		}

		protected override void DoIntro()
		{
			StartCoroutine(RunIntro());
		}

		private IEnumerator RunIntro()
		{
			// A throwaway intro box, placed far off to the left under the intro container. Its
			// award and orb callbacks do nothing.
			BlasteroidsBox.Create(
				Vector3.left * 1000,
				introContainer.transform,
				0,
				1,
				(playerIndex, arg2) => { },
				(boxObj) => { explodeIntoTris.ExplodeObject(1, boxObj.transform.localScale.x, Vector3.one * 2.0f, 0.7f, boxObj.GetComponentsInChildren<MeshRenderer>());; }, 
				(o) => { });

			// Scripted timing for the intro player's buttons. The four states last 0.4, 0.01, 0.09
			// and 4 seconds.
			PressButtonsOverTime introState = new PressButtonsOverTime(
				null,
				new PressButtonsOverTime.InputState(0.4f, false, true),
				new PressButtonsOverTime.InputState(0.01f, false, false),
				new PressButtonsOverTime.InputState(0.09f, true, false),
				new PressButtonsOverTime.InputState(4, false, false));

			// DoNothing comes first in the state list, before the scripted presses.
			StateMachine introStateMachine = new StateMachine(new State[] { new DoNothing(), introState }, introPlayer.playerProfile, introPlayer.playerProfile.inputSourceType);

			InputInterposer interpose = new InputInterposer(introPlayer.playerProfile, introStateMachine);
			introPlayer.playerProfile.SetInputSource(interpose, introPlayer.playerProfile.inputSourceType);

			introPlayer.OnGameStart();
			introStateMachine.OnMinigameStart();
			yield return new WaitForSeconds(4);

			interpose.Dispose();

			// Fades the overlay in over 0.7 s, hides the intro scene while the overlay is opaque,
			// fades back out, then shows the instructions. The ready-go display then calls
			// StartMinigame.
			this.StartCoroutineSequence(
				Coroutines.LerpArbitrary<float>((x) => { introFade.color = new Color(1, 1, 1, x); }, 0, 1, true, 0.7f, CoroutineLerps.Linear, () => { introContainer.SetActive(false); }),
				Coroutines.LerpArbitrary<float>((x) => { introFade.color = new Color(1, 1, 1, x); }, 1, 0, true, 0.7f, CoroutineLerps.Linear, () => {
					ShowInstructions(
						"Blasteroids",
						"Blasteroids_name",
						MinigameInstructionDisplayer.GifDisplayType.Double,
						true,
						"Blasteroids_instructions1",
						"Blasteroids_instructions2",
						() => { new ReadyGoDisplayer(StartMinigame, mainCanvas.GetComponent<RectTransform>(), "Ready...", 30, "GO!", 42, false); });
				}));
		}

		protected override void StartMinigame()
		{
			base.StartMinigame();

			foreach (BlasteroidsPlayer player in players)
			{
				player.OnGameStart();
			}

			foreach (BoxedValueDisplayer_Double display in scoreOutputs)
			{
				display.gameObject.SetActive(true);
			}
			timerText.gameObject.SetActive(true);

			// FinishMinigame runs when the 75-second timer finishes.
			timer = TimerDisplay.AddTo(timerText, minigameDuration_c, true, TimerDisplay.NoDecimal_TwoDigits_Ceil, FinishMinigame);

			hasGameStarted = true;
		}

		protected override void OnUpdate(float dt)
		{
			base.OnUpdate(dt);
			if (!hasGameStarted || hasGameEnded)
			{
				return;
			}

			// Broken boxes hand their orbs to this container, so it empties only when no box or
			// orb is left under it. The timer is then zeroed and the music stopped, and this
			// repeats each frame until hasGameEnded is set.
			if (boxContainer.childCount == 0)
			{
				timer.TimeElapsed = 0;
				musicPlayer.Stop(false, 0.4f);
			}
		}

		protected override void AlertPlayersOfMinigameEnd()
		{
			foreach (BlasteroidsPlayer player in players)
			{
				player.OnGameEnd();
			}
			explodeIntoTris.Dispose();
		}

		protected override void DetermineRankings()
		{
			IList<int> rankings = scorer.GetRankings();
			DeclareWinners(rankings);
			// Zooms only on a single outright winner, and ties for first skip it. The position of
			// the rank-1 entry is used as an index into players.
			if (rankings.Count(r => r == 1) == 1)
			{
				GameObject winner = players[rankings.IndexOf(1)].gameObject;
				StartCoroutine(ZoomInOnWinner(winner));
			}
			autolog.LogScorerScores(scorer);
		}

		protected override void OnPlayerWin(int playerIndex)
		{
			players[playerIndex].OnGameWin(true);
		}

		protected override void OnPlayerLose(int playerIndex)
		{
			players[playerIndex].OnGameLose();
		}
	}

}
