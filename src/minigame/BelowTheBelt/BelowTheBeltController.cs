/*
 * Runs a timed round in which players flip conveyors to steer falling blocks onto their own score
 * objects. Initialize builds one spawner per spawn point and one score box and cursor per player,
 * then wires each player's shuffled set of score objects to that player's box. It also starts the
 * conveyors and enables spawning 2.5 s later. Non-human players get AI input that steers their
 * cursor. After the intro and the ready-go countdown, StartMinigame enables cursors and a 75 s
 * timer that calls FinishMinigame. At the end, movement stops, spawners are disposed and scores
 * are revealed. Rankings wait until the remaining blocks settle or 7 s pass.
 */
namespace minigame.BelowTheBelt {

using core; // Box
using shared.move;
using player;
using shared;
using shared.doOnGameObject;
using shared.objectWith;
using System; // IDispose
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BelowTheBeltController : MinigameController {

	const string spawnObjectChanceFile_c = "Minigame/BelowTheBelt/ChanceFile";
	const string cursorObjectPrefab_c = "Minigame/BelowTheBelt/Cursor";
	/// <summary>
	/// Kept so OnPlayerWin can turn a player index into a character name.
	/// </summary>
	IList<PlayerProfile> currentPlayers;

	[SerializeField]
	[Tooltip("Purely used to set the position and parent object for the spawned score objects.")]
	List<Transform> spawnerObjects;
	/// <summary>
	/// Filled in Initialize, one per entry in spawnerObjects, and disposed both at game end and in
	/// OnDestroy.
	/// </summary>
	List<core.ObjectSpawnerBase> spawners = new List<core.ObjectSpawnerBase>();
	[SerializeField]
	List<Transform> cursorSpawnPoints;
	/// <summary>
	/// Filled in the order of currentPlayers. SetInputSourcesOnSceneEnter indexes it by
	/// PlayerIndex, so the two orders must match.
	/// </summary>
	List<Transform> playerCursors = new List<Transform>();
	/// <summary>
	/// Holds every movement component of every cursor in one flat list. They are enabled in
	/// StartMinigame and disabled at game end.
	/// </summary>
	List<shared.move.MovementComponentBase> playerCursorMovements = new List<shared.move.MovementComponentBase>();

	Scorer scorer;
	[SerializeField]
	[Tooltip("Assuming that all possible score objects begin in the scene, list them here in player order.")]
	List<ScoreOnCollision.ListOf> scoreObjectsPerPlayer;
	[SerializeField]
	GameObject conveyorContainer;
	[SerializeField]
	[Tooltip("Shared resource for player AI. Uses detectors to determine target conveyor positions by player index.")]
	AIController aiController;
	[SerializeField]
	[Tooltip("Assumed to be in player order. Their GameObjects will begin disabled and will be revealed at the end of the minigame.")]
	List<ui.BoxedValueDisplayer_Double> scoreOutputs;
	[SerializeField]
	Text timerOutput;
	List<IDisposable> disposeOnEnd = new List<IDisposable>();

	const float minigameDuration_c = 75f;

	[SerializeField]
	[Tooltip("There are no bespoke player objects, so this will have to play the victory clip for the winning player.")]
	audio.AudioPlayer sfxCharacterVoice;

	[SerializeField]
	[Tooltip("Specify so that they can stop after the blur out, so that it doesn't completely scroll while waiting for input on a freeplay menu.")]
	Rigidbody[] otherwiseEndlessMovements;

	protected override void Initialize(IList<PlayerProfile> currentPlayers) {
		base.Initialize(currentPlayers);
		this.currentPlayers = currentPlayers;
		shared.initialize.IInitializeMyself[] initializables = GetComponentsInChildren<shared.initialize.IInitializeMyself>();
		for (int i = 0; i < initializables.Length; i++) {
			initializables[i].Initialize();
		}
		for (int i = 0; i < spawnerObjects.Count; i++) {
			AnonymousAcceptingGameObject ago = new AnonymousAcceptingGameObject(delegate (GameObject go) {
				// A sleep threshold of 0 stops physics from putting each spawned block to sleep
				// while it rests.
				go.GetComponent<Rigidbody>().sleepThreshold = 0f;
			});
			TimedObjectSpawner newSpawner = new TimedObjectSpawner(null, spawnerObjects[i], ago, 2.5f, 0.5f, true, true, spawnObjectChanceFile_c);
			spawners.Add(newSpawner);
			// Each spawner starts disabled. The delayed coroutine below enables all of them
			// together.
			newSpawner.ShouldEnableSpawning(false);
		}

		scorer = new Scorer();
		// Reassigns which set of score objects in the scene belongs to which player. Player i gets
		// entry i, so this list, scoreOutputs and cursorSpawnPoints each need at least one entry
		// per player.
		ListExtensions.Shuffle(scoreObjectsPerPlayer);
		for (int i = 0; i < currentPlayers.Count; i++) {
			Box<double> scoreBox = scorer.CreateScoreFor(currentPlayers[i].PlayerIndex, 0, scoreOutputs[i]);
			scoreOutputs[i].GetComponent<Text>().color = currentPlayers[i].GetPrimaryColorLighter();
			for (int j = 0; j < scoreObjectsPerPlayer[i].scoreOnCollisions.Count; j++) {
				scoreObjectsPerPlayer[i].scoreOnCollisions[j].SetScoreObject(scoreBox);
				scoreObjectsPerPlayer[i].scoreOnCollisions[j].gameObject.GetComponentInChildren<Renderer>().RecolorMainTexture(currentPlayers[i].GetPrimaryColor());
				// Uses the loop position, while the score box above is keyed by the profile's
				// PlayerIndex.
				scoreObjectsPerPlayer[i].scoreOnCollisions[j].gameObject.GetComponentInChildren<PlayerIndex>().playerIndex = i;
			}
			GameObject newCursor = ResourceLoader.Instantiate(cursorObjectPrefab_c, false, transform, cursorSpawnPoints[i].position);
			playerCursors.Add(newCursor.transform);
			// The first SpriteRenderer found, including inactive ones, serves as this player's
			// crown.
			GameObject crownObject = newCursor.GetComponentInChildren<SpriteRenderer>(true).gameObject;
			// The scorer passes whether this player is leading, and the crown is shown or hidden
			// to match.
			scorer.AddCallbackOnceWinningFor(currentPlayers[i].PlayerIndex, delegate (bool leading) {
				crownObject.SetActive(leading);
			});
			MovementComponentBase[] movements = newCursor.GetComponents<MovementComponentBase>();
			foreach (var m in movements) {
				m.Initialize(currentPlayers[i]);
				playerCursorMovements.Add(m);
			}
			shared.initialize.IInitializeWithPlayerProfile[] initializables2 = newCursor.GetComponentsInChildren<shared.initialize.IInitializeWithPlayerProfile>();
			foreach (var init in initializables2) {
				init.Initialize(currentPlayers[i]);
			}
		}

		// Conveyors start moving now, during the intro. Cursors stay disabled until StartMinigame.
		MovementComponentBase[] conveyors = conveyorContainer.GetComponentsInChildren<MovementComponentBase>();
		for (int i = 0; i < conveyors.Length; i++) {
			conveyors[i].EnableMovement();
		}

		CameraTrackUntilDestroyed cameraTrack = GameObject.FindObjectOfType<CameraTrackUntilDestroyed>();
		cameraTrack.Initialize(DoIntro, 5f);

		// Block spawning begins 2.5 s after initialization.
		StartCoroutine(shared.Coroutines.DoIn(2.5f,
			delegate () {
				for (int i = 0; i < spawners.Count; i++) {
					spawners[i].ShouldEnableSpawning(true);
				}
			}
		));
		autolog = new common.AutoLog("Below the Belt");
	}

	protected override void SetInputSourcesOnSceneEnter(IEnumerable<PlayerProfile> playerProfiles) {
		foreach (var pp in playerProfiles) {
			// Only non-human profiles get an input source here. Each AI state machine is also
			// added to minigameStateWanters.
			if (pp.inputSourceType != PlayerProfile.PlayerType.Human) {
				AISelectConveyor ais = new AISelectConveyor(playerCursors[pp.PlayerIndex], pp.PlayerIndex, aiController, pp.inputSourceType);
				input.ai.StateMachine aiSpec = new input.ai.StateMachine(ais, pp, pp.inputSourceType);
				pp.SetInputSource(aiSpec, pp.inputSourceType);
				minigameStateWanters.Add(aiSpec);
			}
		}
	}

	protected override void DoIntro() {
		ShowInstructions("BelowTheBelt", "BelowTheBelt_name", MinigameInstructionDisplayer.GifDisplayType.Double, false,
			"BelowTheBelt_instructions1",
			"BelowTheBelt_instructions2",
			delegate () {
				// The countdown calls StartMinigame when it finishes.
				new ReadyGoDisplayer(StartMinigame, mainCanvas.GetComponent<RectTransform>(), "Ready...", 30, "GO!", 42);
			}
		);
	}

	protected override void StartMinigame() {
		base.StartMinigame();
		for (int i = 0; i < playerCursorMovements.Count; i++) {
			playerCursorMovements[i].EnableMovement();
		}
		// Counts down minigameDuration_c (75 s), shown as two whole digits, then calls
		// FinishMinigame.
		ui.TimerDisplay.AddTo(timerOutput, minigameDuration_c, true, ui.TimerDisplay.NoDecimal_TwoDigits_Ceil, FinishMinigame, true);
	}

	protected override void AlertPlayersOfMinigameEnd() {
		for (int i = 0; i < playerCursorMovements.Count; i++) {
			playerCursorMovements[i].DisableMovement();
		}
		// Disabling stops the carrier displacement in FixedUpdate. OnGameEnd sets the target speed
		// to 0, and the ungated Update then keeps easing speed and visuals down to zero.
		MovementComponentBase[] components = conveyorContainer.GetComponentsInChildren<MovementComponentBase>();
		foreach (var c in components) {
			c.DisableMovement();
			if (c is ConveyorController) {
				(c as ConveyorController).OnGameEnd();
			}
		}
		// Disposing stops new spawns; blocks already spawned stay in the scene.
		for (int i = 0; i < spawners.Count; i++) {
			spawners[i].Dispose();
		}
		for (int i = 0; i < scoreOutputs.Count; i++) {
			scoreOutputs[i].gameObject.SetActive(true);
		}
		for (int i = 0; i < playerCursors.Count; i++) {
			// Each cursor must carry a BelowTheBeltCursorAnimator, or this throws.
			playerCursors[i].GetComponent<BelowTheBeltCursorAnimator>().OnGameEnd();
		}
	}

	protected override void DetermineRankings() {
		// Rankings are deferred to a coroutine so that blocks still in motion can finish landing
		// first.
		StartCoroutine(WaitForBlocksToStop());
	}

	protected override void OnPlayerWin(int playerIndex) {
		// The event path is built from the winner's character name, looking up currentPlayers by
		// playerIndex.
		sfxCharacterVoice.AudioEventPath = "event:/Voice/" + currentPlayers[playerIndex].CharacterName;
		sfxCharacterVoice.Initialize();
		//Hack to select the victory segment without having to add a script at runtime, since the Voice/<characterName> doesn't handle this in a similar way to other events with layered clips.
		sfxCharacterVoice.SetParameter("Voice Index", 1);
		sfxCharacterVoice.Play();
	}

	protected override void OnPlayerLose(int playerIndex) {
	}

	IEnumerator WaitForBlocksToStop() {
		List<Rigidbody> blocks = new List<Rigidbody>();
		// Collects every rigidbody under each Double object present at this moment. Blocks spawned
		// afterwards are not watched.
		shared.objectWith.Double[] allBlocks = FindObjectsOfType<shared.objectWith.Double>(); // Consider PerClassPersistentRefs. (N+1) Scan through all blocks created.
		for (int i = 0; i < allBlocks.Length; i++) {
			blocks.AddRange(allBlocks[i].GetComponentsInChildren<Rigidbody>()); // Expensive?
		}
		// Iterates in reverse so RemoveAt keeps the remaining indices valid. The 0.01 sleep
		// threshold replaces the 0 set at spawn.
		for (int i = blocks.Count - 1; i >= 0; i--) {
			if (blocks[i] == null) {
				blocks.RemoveAt(i); continue;
			}
			blocks[i].drag = 0.05f;
			blocks[i].angularDrag = 0.2f;
			blocks[i].sleepThreshold = 0.01f;
		}
		float timeout = 7;
		float endDetectedTimer = 0;
		// Ends once no block has moved faster than 0.0001 for 0.5 s in a row, or after 7 s
		// overall. Any block still moving resets the 0.5 s count, so steady motion ends only by
		// timeout.
		while (endDetectedTimer < 0.5f && timeout > 0) {
			timeout -= time.Time.deltaTime;
			endDetectedTimer += time.Time.deltaTime;
			for (int i = 0; i < blocks.Count; i++) {
				if (blocks[i].velocity.magnitude >= 0.0001f || blocks[i].angularVelocity.magnitude >= 0.0001f) {
					endDetectedTimer = 0;
					break;
				}
			}
			yield return null;
			// Drops blocks destroyed during the frame so the next check does not read them.
			blocks.RemoveAll(rb => rb == null);
		}

		DeclareWinners(scorer.GetRankings());
		autolog.LogScorerScores(scorer);
	}

	protected override void OnVictorySequenceStart() {
		//Things can fall forever at the parallax laser, so just end it for everyone, since this is just bonus stuff anyway.
		StartCoroutine(shared.Coroutines.DoIn(2, () => {
			// Two seconds after the victory sequence starts, each listed body is made kinematic,
			// which stops its physics movement.
			for (int i = 0; i < otherwiseEndlessMovements.Length; i++) { otherwiseEndlessMovements[i].isKinematic = true; }
		}));
	}

	public void OnDestroy() {
		// Disposes spawners here too, so spawning stops if the scene is destroyed before the
		// game-end path runs.
		for (int i = 0; i < spawners.Count; i++) {
			spawners[i].Dispose();
		}
		//Just in case of pausing this:
		for (int i = 0; i < disposeOnEnd.Count; i++) {
			disposeOnEnd[i].Dispose();
		}
	}
}
}
