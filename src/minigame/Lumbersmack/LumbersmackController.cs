/*
 * Runs the Lumbersmack round: it builds one shared sequence of logs and gaps, picks a cut-line
 * position for each log, and spawns a character and a log spawner for each player. Each player's
 * log detector calls back into the controller, which counts down the logs left across all players.
 * When the count reaches zero, it waits three seconds and finishes the minigame. Rankings then
 * come from the scorer that every player's hand adds points to. The intro runs first, hiding the
 * UI, showing the instructions, then a ready-go display that calls StartMinigame.
 */
using UnityEngine;
using minigame.common;
using shared.initialize;
using player;
using core;
using UnityEngine.UI;
using core.command;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using shared;

namespace minigame.Lumbersmack
{
public class LumbersmackController : MinigameController
{
    private const int numLogsToSpawn_c = 15;
    /// <summary>
    /// This is the total still to be detected across all players, not a per-player count; the
    /// display divides it back out.
    /// </summary>
    private int numLogsRemaining;

    [SerializeField]
    private List<ui.BoxedValueDisplayer_Double> scoreDisplayers;
    [SerializeField]
    private Text logsRemainingDisplay;
    [SerializeField]
    private Vector3 distanceBetweenPlayers;
    [SerializeField]
    private LumbersmackLogSpawnerContainer logSpawnerContainer;
    [SerializeField, Tooltip("Specify so that it can stop after the blur out, so that it doesn't completely scroll while waiting for input on a freeplay menu.")]
    private ApplyVelocityOnStart skyboxMovement;

    private Scorer scorer = new Scorer();
    private List<LumbersmackPlayer> players = new List<LumbersmackPlayer>();

    protected override void Initialize(IList<PlayerProfile> currentPlayers)
    {
        base.Initialize(currentPlayers);

        // The queue starts with 12 null slots, then puts a run of nulls before each log: 10 before
        // the first, then a random run from core.Random.Range(12, 40). The first log is therefore
        // entry 22. Every spawner gets this same list, so all players face the same log timing.
        var logPrefabQueue = new List<GameObject>(Enumerable.Repeat((GameObject)null, 12));
        for (int logNum = 0; logNum < numLogsToSpawn_c; logNum++)
        {
            int gap = (logNum == 0) ? 10 : core.Random.Range(12, 40);
            logPrefabQueue.AddRange(Enumerable.Repeat((GameObject)null, gap));
            logPrefabQueue.Add(ResourceLoader.Get<GameObject>("Minigame/Lumbersmack/Log"));
        }

        // There is one line position per log, kept in 0.1–0.9 of the log's length. All players
        // share it, because the container divides its running index by the number of spawners.
        var normalizedLogLinePositions = new List<float>();
        for (int logNum = 0; logNum < numLogsToSpawn_c; logNum++)
        {
            normalizedLogLinePositions.Add(core.Random.Range(0.1f, 0.9f));
        }
        logSpawnerContainer.NormalizedLogLinePositions = normalizedLogLinePositions;
        logSpawnerContainer.NormalizedLogLineIndex = 0;

        for (int playerIndex = 0; playerIndex < currentPlayers.Count; playerIndex++)
        {
            var player = ResourceLoader.Instantiate("Minigame/Lumbersmack/Player", false, transform);
            player.GetComponentInChildren<IInitializeWithPlayerProfile>().Initialize(currentPlayers[playerIndex]);

            // scoreDisplayers is indexed by loop position, so it needs at least as many entries as
            // there are players.
            var score = scorer.CreateScoreFor(currentPlayers[playerIndex].PlayerIndex, 0, scoreDisplayers[playerIndex]);
            scoreDisplayers[playerIndex].SetDisplayedObject(score);
            player.GetComponent<LumbersmackPlayer>()
                .Initialize(currentPlayers[playerIndex], player.GetComponentInChildrenOrThrow<Animator>(), score, OnLogDetected);
            // The x and z offsets grow with each player, and the y offsets are centred around the
            // start point. With three players and a y spacing of 2, the offsets are +2, 0 and -2.
            player.transform.position = player.transform.position.AddTo
            (
                distanceBetweenPlayers.x * playerIndex,
                (distanceBetweenPlayers.y * (currentPlayers.Count - 1) / 2f) - (distanceBetweenPlayers.y * playerIndex),
                distanceBetweenPlayers.z * playerIndex
            );
            players.Add(player.GetComponent<LumbersmackPlayer>());

            // The spawner is offset by the player's final position, so each player's logs arrive
            // in that player's own lane.
            logSpawnerContainer.AddLogSpawner(logPrefabQueue, player.transform.position, currentPlayers[playerIndex].PlayerIndex);
        }

        numLogsRemaining = numLogsToSpawn_c * currentPlayers.Count;
        UpdateLogsRemainingDisplay();

        DoIntro();
        autolog = new AutoLog("Lumbersmack");
    }

    protected override void SetInputSourcesOnSceneEnter(IEnumerable<PlayerProfile> currentPlayers)
    {
        foreach (var playerProfile in currentPlayers)
        {
            if (playerProfile.inputSourceType != PlayerProfile.PlayerType.Human)
            {
                // The players list is filled in currentPlayers order but read here by PlayerIndex,
                // so the two orders must match.
                var player = players[playerProfile.PlayerIndex];
                var initialState = new AISmackLog(player.transform, playerProfile.inputSourceType);
                var inputSourceStateMachine = new input.ai.StateMachine(initialState, playerProfile, playerProfile.inputSourceType);
                playerProfile.SetInputSource(inputSourceStateMachine, playerProfile.inputSourceType);
                minigameStateWanters.Add(inputSourceStateMachine);
            }
        }
    }

    protected override void DoIntro()
    {
        StartCoroutine(ShowTheIntro());
    }

    private IEnumerator ShowTheIntro()
    {
        ShouldEnableUiThings(false, false);
        yield return new WaitForSeconds(2.0f);
        ShowInstructions("Lumbersmack", "Lumbersmack_name", MinigameInstructionDisplayer.GifDisplayType.Single,
        false, "Lumbersmack_instructions1", null,
        delegate
        {
            // The ready-go display owns the rest of the start sequence and calls StartMinigame
            // when it ends. Nothing keeps the local variable.
            var readyGoDisplayer = new ReadyGoDisplayer(StartMinigame, mainCanvas.GetComponent<RectTransform>(), "Get ready...", 30, "Get ready...", 30, false);
        });
    }

    protected override void StartMinigame()
    {
        base.StartMinigame();
        // During play only the logs-remaining counter shows. Score displays stay hidden until the
        // end.
        ShouldEnableUiThings(true, false);
        for (int playerNum = 0; playerNum < players.Count; playerNum++)
        {
            players[playerNum].OnGameStart();
        }
    }

    /// <summary>
    /// This fires once per log reaching any player's detector. Reaching zero starts the delayed
    /// finish.
    /// </summary>
    private void OnLogDetected(Component log)
    {
        numLogsRemaining--;
        UpdateLogsRemainingDisplay();
        if (numLogsRemaining <= 0)
        {
            StartCoroutine(WaitForLogsToFinish());
        }
    }

    private void UpdateLogsRemainingDisplay()
    {
        // The shown count is per player, rounded up. With 2 players, 30 remaining shows 15, and 29
        // remaining also shows 15 (ceil of 14.5).
        logsRemainingDisplay.text = string.Format("{0} {1}", Mathf.CeilToInt((float)numLogsRemaining / (float)players.Count), "LeftOrRemaining");
    }

    private void ShouldEnableUiThings(bool shouldEnableLogDisplay, bool shouldEnableScoreDisplays)
    {
        for (int playerNum = 0; playerNum < scoreDisplayers.Count; playerNum++)
        {
            scoreDisplayers[playerNum].gameObject.SetActive(shouldEnableScoreDisplays);
        }
        logsRemainingDisplay.transform.parent.gameObject.SetActive(shouldEnableLogDisplay);
    }

    private IEnumerator WaitForLogsToFinish()
    {
        yield return new WaitForSeconds(3.0f);
        FinishMinigame();
        // The counter is hidden after FinishMinigame. AlertPlayersOfMinigameEnd only toggles the
        // score displays and the counter together.
        logsRemainingDisplay.transform.parent.gameObject.SetActive(false);
    }

    protected override void AlertPlayersOfMinigameEnd()
    {
        for (int playerNum = 0; playerNum < players.Count; playerNum++)
        {
            players[playerNum].OnGameEnd();
        }
        // At the end the score displays turn on and the log counter turns off.
        ShouldEnableUiThings(false, true);
    }

    protected override void DetermineRankings()
    {
        DeclareWinners(scorer.GetRankings());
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

    protected override void OnVictorySequenceStart()
    {
        // Two seconds into the victory sequence, the skybox's Rigidbody is made kinematic, which
        // stops its scrolling.
        StartCoroutine(shared.Coroutines.DoIn(2.0f, delegate {skyboxMovement.GetComponent<Rigidbody>().isKinematic = true;}));
    }
}
}
