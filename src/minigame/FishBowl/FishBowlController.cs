/*
 * Runs a fish-bowling round. Initialize builds a shuffled, cycling queue of spawn points and
 * places one player container, bowl and score box per participant. It then spawns four fish and
 * starts the camera intro. When the camera animation ends, Alert shows the instructions and a
 * Ready/Go prompt leading to StartMinigame, which starts each player and a 75-second timer.
 * OnUpdate spawns fish at short random intervals until the game ends. The round finishes when the
 * timer expires or when every player's bit is cleared from the exhausted-bowls mask, and winners
 * are declared only after the bowls are gone or 12 seconds pass.
 */
using core;
using minigame.common;
using player;
using shared;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Random = core.Random;

namespace minigame.FishBowl
{
    public class FishBowlController : MinigameController, IObserver
    {
        private Scorer scorer = new Scorer();

        #region Spawning Fish
        [SerializeField]
        private Transform spawnerBoundsFrontLeft;

        [SerializeField]
        private Transform spawnerBoundsBackRight;

        private Queue<Vector2> selectedSpawnPoints;
        private float timeToNextSpawn = 0f;
        #endregion

        #region UI
        [SerializeField]
        private List<ui.BoxedValueDisplayer_Double> scores;
        [SerializeField]
        private Text timerDisplay;
        #endregion

        [SerializeField]
        private GameObject cameraObject;

        private List<FishBowlPlayer> players = new List<FishBowlPlayer>();

        private const int minigameDuration_c = 75;
        private int numFishSpawnedSoFar = 0;

        /// <summary>
        /// One bit per player index; a set bit means that player still has bowls.
        /// </summary>
        private short playersWhoHaventExhaustedBowls;

        protected override void Initialize(IList<PlayerProfile> currentPlayers)
        {
            base.Initialize(currentPlayers);

            // Points are requested inside the rectangle between the two bound markers' X and Z
            // positions, then shuffled.
            List<Vector2> pattern = BSPGenerator.GetRandomPoints(40, Vector2.one * 2, new Vector2(spawnerBoundsFrontLeft.position.x, spawnerBoundsFrontLeft.position.z), new Vector2(spawnerBoundsBackRight.position.x, spawnerBoundsBackRight.position.z));
            pattern.Shuffle();
            selectedSpawnPoints = new Queue<Vector2>(pattern);

            timeToNextSpawn = 0;

            for (int i = 0; i < currentPlayers.Count; i++)
            {
                // Players are spaced 7 units apart and centered. For 3 players, X is -7, 0 and 7,
                // and the score labels sit at -175, 0 and 175.
                Vector3 playerOffset = new Vector3((currentPlayers.Count - 1) * -3.5f + i * 7, 0, 0);
                GameObject playerPrefab = ResourceLoader.Instantiate("Minigame/FishBowl/PlayerContainer", true, this.transform, playerOffset, Quaternion.identity);
                GameObject bowlPrefab = ResourceLoader.Instantiate("Minigame/FishBowl/Bowl");
                core.Box<double> newBox = this.scorer.CreateScoreFor(currentPlayers[i].PlayerIndex, 0, scores[i]);
                scores[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(playerOffset.x * 25, 0);
                scores[i].gameObject.SetActive(true);
                scores[i].GetComponent<Text>().color = currentPlayers[i].GetPrimaryColorLighter();

                #region Set Up the Player Controller
                {
                    FishBowlPlayer correspondingPlayer = playerPrefab.GetComponentInChildren<FishBowlPlayer>();
                    correspondingPlayer.Initialize(bowlPrefab, currentPlayers[i], 16, ReportPlayerBowlsExhausted, newBox);
                    players.Add(correspondingPlayer);
                }
                #endregion
            }

            // Four fish of fixed types are placed before play, taking the first four queued
            // points.
            SpawnNewFish("1");
            SpawnNewFish("1");
            SpawnNewFish("3");
            SpawnNewFish("6");

            DoIntro();

            // Score displays stay hidden until AlertPlayersOfMinigameEnd shows them.
            foreach (ui.BoxedValueDisplayer_Double scoreDisplay in scores)
                scoreDisplay.gameObject.SetActive(false);

            // Example: 3 players give 2^3 - 1 = 7, binary 111.
            this.playersWhoHaventExhaustedBowls = (short)(Math.Pow(2, players.Count) - 1);

            this.autolog = new AutoLog("Fish Bowling");
        }

        protected override void SetInputSourcesOnSceneEnter(IEnumerable<player.PlayerProfile> currentPlayers)
        {
            foreach (PlayerProfile profile in currentPlayers)
            {
                if (profile.inputSourceType == PlayerProfile.PlayerType.Human)
                {
                    // do nothing 
                }
                else
                {
                    // Players are looked up by PlayerIndex, which relies on them having been added
                    // in index order.
                    FishBowlPlayer correspondingPlayer = players[profile.PlayerIndex];
                    input.ai.StateMachine ai = new input.ai.StateMachine(new AIStateFindFish(correspondingPlayer, profile.inputSourceType), profile, profile.inputSourceType);
                    profile.SetInputSource(ai, profile.inputSourceType);
                    this.minigameStateWanters.Add(ai);
                }
            }
        }

        protected override void DoIntro()
        {
            cameraObject.GetComponent<Animator>().SetBool("shouldPlay", true);
            cameraObject.GetComponent<AnimatorAlerter>().AddObserver(this);
        }

        public void Alert(IObservable observee, string additionalInfo)
        {
            if (additionalInfo.Equals("CameraAnimationEnded"))
            {
                cameraObject.GetComponent<AnimatorAlerter>().RemoveObserver(this);
                this.ShowInstructions("FishBowl", "FishBowl_name", MinigameInstructionDisplayer.GifDisplayType.Single, false, "FishBowl_instructions1", null, delegate
                {
                    ReadyGoDisplayer rgDisp = new ReadyGoDisplayer(StartMinigame, mainCanvas.GetComponent<RectTransform>(), "Ready...", 30, "GO!", 42);
                });
            }
        }

        protected override void StartMinigame()
        {
            base.StartMinigame();

            for (int i = 0; i < players.Count; i++)
                players[i].OnGameStart();

            ui.TimerDisplay.AddTo(timerDisplay, minigameDuration_c, true, ui.TimerDisplay.NoDecimal_TwoDigits_Ceil, FinishMinigame);
        }

        protected override void OnUpdate(float dt)
        {
            base.OnUpdate(dt);

            // No fish spawn once the game has ended.
            if (hasGameEnded)
                return;

            timeToNextSpawn -= dt;

            if (timeToNextSpawn < 0)
                SpawnNewFish();
        }

        private void SpawnNewFish(string forceFishResource = null)
        {
            #region pick new spawn point and fish type
            Vector2 spawnPosition = this.selectedSpawnPoints.Dequeue();
            // Re-enqueuing the dequeued point makes the queue cycle through the same positions.
            this.selectedSpawnPoints.Enqueue(spawnPosition);

            float fishDieRoll = Random.Range(0f, 1f);
            float boundaryWidth = (this.spawnerBoundsBackRight.position.z - this.spawnerBoundsFrontLeft.position.z);
            float percentageDown = ((spawnPosition.y - this.spawnerBoundsFrontLeft.position.z) / boundaryWidth);
            // p1 and p2 depend on depth. At the front edge (0), p1 is 0.9 and p2 is 0, so type 1
            // needs a roll up to 0.9, otherwise type 3. At halfway, p1 is 0.225 and p2 is 0.1, so
            // type 1 covers rolls up to 0.225, type 6 up to 0.325, and type 3 the rest. At the
            // back edge, p1 is -0.45 and p2 is 0.5.
            float p1 = 0.9f * (1 - (150f / 100f) * percentageDown);
            float tRaw = percentageDown;
            float p2 = ((-4f / 15) * Mathf.Pow(tRaw, 3) + Mathf.Pow(tRaw, 2) - (7f / 30) * tRaw);
            string fishType = string.IsNullOrEmpty(forceFishResource) ?
                (fishDieRoll <= p1 ? "1" : (fishDieRoll <= Mathf.Clamp01(p1) + p2) ? "6" : "3") : forceFishResource;
            #endregion

            GameObject newFish = ResourceLoader.Instantiate("Minigame/FishBowl/" + fishType, true, this.transform, new Vector3(spawnPosition.x, 0, spawnPosition.y));
            numFishSpawnedSoFar++;
            newFish.name = newFish.name + "_" + numFishSpawnedSoFar;
            // The next spawn comes 0.01 to 0.6 seconds later.
            timeToNextSpawn = Random.Range(0.01f, .6f);
        }

        protected override void AlertPlayersOfMinigameEnd()
        {
            for (int i = 0; i < players.Count; i++)
                players[i].OnGameEnd();

            foreach (ui.BoxedValueDisplayer_Double scoreDisplay in scores)
                scoreDisplay.gameObject.SetActive(true);
        }

        private void ReportPlayerBowlsExhausted(int playerIndex)
        {
            // Clears this player's bit. With mask 7, player 1 leaves 5 (binary 101).
            playersWhoHaventExhaustedBowls = (short) (playersWhoHaventExhaustedBowls & ~((int)Mathf.Pow(2, playerIndex)));

            // The hasGameEnded check keeps the round from finishing twice when the timer has
            // already ended it.
            if (playersWhoHaventExhaustedBowls == 0 && !hasGameEnded)
            {
                // There are only zeros in this byte now, so all contributions must have left the building.
                GameObject.Destroy(timerDisplay.gameObject);
                FinishMinigame();
            }
        }

        // Note: slightly hacky. Gives all players a chance to show off their scores.
        protected override void DetermineRankings()
        {
            this.StartCoroutine(DetermineWinnersAfterBowlsAreGone());
        }

        private IEnumerator DetermineWinnersAfterBowlsAreGone()
        {
            // Winners wait up to 12 seconds for the bowls to be destroyed so scores can settle.
            yield return this.WaitForAllBowls(12);
            DeclareWinners(this.scorer.GetRankings());
            this.autolog.LogScorerScores(this.scorer);
        }

        private IEnumerator WaitForAllBowls(float timeout)
        {
            List<GameObject> bowls = new List<GameObject>();
            for (int i = 0; i < this.players.Count; i++)
            {
                // Every Rigidbody under each player's parent container is gathered, not only
                // bowls.
                Rigidbody[] rbs = this.players[i].transform.parent.gameObject.GetComponentsInChildren<Rigidbody>();
                bowls.AddRange(rbs.Select(bowl => bowl.gameObject));
            }

            while (bowls.Count > 0 && timeout > 0)
            {
                for (int i = 0; i < bowls.Count; i++)
                {
                    // Destroyed Unity objects compare equal to null, so this drops bowls that are
                    // gone. The index is stepped back so the shifted element is not skipped.
                    if (bowls[i] == null)
                    {
                        bowls.RemoveAt(i);
                        i--;
                    }
                }
                // The timeout uses the game's time source and is checked once per frame.
                timeout -= time.Time.deltaTime;
                yield return null;
            }
        }

        protected override void OnPlayerWin(int playerIndex)
        {
            this.players[playerIndex].OnGameWin(true);
        }

        protected override void OnPlayerLose(int playerIndex)
        {
            this.players[playerIndex].OnGameLose();
        }
    }
}
