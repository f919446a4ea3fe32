/*
 * Runs a twelve-round reaction game. Each round adds cupcakes to the plates, shows a copy of one
 * as the target, and after a random delay lights the plates so players can choose the plate that
 * holds it. Rounds chain through delayed callbacks: AdvanceRound_Spawn, then AdvanceRound_Ready,
 * then the lights, then each player's ReportSelection, CheckForAllInputs, ShowPlayerSelections,
 * EndRound and AnimateRoundTransition, which leads back to spawning. A bitmask tracks who has yet
 * to choose, and playersBySpeed keeps the order of answers given after the lights. A timer held
 * negative until the lights come on turns each answer into a reaction time. Computer players
 * receive the correct plate and the delay through MindGamesAltAI.
 */
using audio;
using core;
using Rewired;
using shared;
using System;
using System.Collections;
using System.Collections.Generic;
using time;
using ui;
using UnityEngine;
using UnityEngine.UI;
using static shared.Coroutines;

namespace minigame.MindGamesGame
{
    public class MindGamesAltController : MinigameController
    {
        protected override void Initialize(IList<player.PlayerProfile> currentPlayers)
        {
            #region same
            base.Initialize(currentPlayers);
            this.playerProfiles = currentPlayers;
            scorer = new Scorer();
            for (int i = 0; i < currentPlayers.Count; i++)
            {
                // Display i is bound to the i-th profile, so scoreDisplays, timeDisplays and
                // playerPositions need at least as many entries as there are players. Score boxes
                // stay hidden until AlertPlayersOfMinigameEnd.
                scorer.CreateScoreFor(currentPlayers[i].PlayerIndex, 0, scoreDisplays[i]);
                scoreDisplays[i].gameObject.SetActive(false);
                timeDisplays[i].text = string.Empty;

                // Instantiate new player.
                MindGamesAltPlayer newPlayer = ResourceLoader.Instantiate("Minigame/MindGamesGame_alt/PlayerObject").GetComponentOrThrow<MindGamesAltPlayer>();
                newPlayer.transform.SetParent(playerPositions[i], false);

                // Add player-associated gameObject, which contains animator.
                player.AddGameObjectForPlayerIndex playerObjectAdder = newPlayer.gameObject.GetComponentInChildrenOrThrow<player.AddGameObjectForPlayerIndex>();
                playerObjectAdder.Initialize(currentPlayers[i]);
                Animator playerAnimator = playerObjectAdder.gameObject.GetComponentInChildrenOrThrow<Animator>();

                // Set player.
                newPlayer.Initialize(currentPlayers[i], playerAnimator);
                players.Add(newPlayer);
            }
            scoreDisplayContainer.gameObject.SetActive(false);
            
            // Pre-determine all cupcake types.
            List<byte> possibleEncodings = new List<byte>();
            // MindGamesAltGroup turns every byte into a distinct frosting, cake and wrapper
            // combination. Taking the first 80 of all 256 values after a shuffle therefore gives
            // cupcakes that never share a look.
            for (int i = 0; i <= 255; i++)
            {
                possibleEncodings.Add((byte)i);
            }
            possibleEncodings.Shuffle();

            nextCupcakes = new Queue<byte>();
            // A round adds at most 3 cupcakes (a draw of at most 7, halved), so twelve rounds use
            // no more than 36 of these 80.
            for (int i = 0; i < 80; i++)
                nextCupcakes.Enqueue(possibleEncodings[i]);
            #endregion

            // Plates.
            for (int i = 0; i < plateGroups.Count; i++)
                plateGroups[i].Initialize(numRounds_c, i, new Vector2(1.15f, 1.8f));

            // Correct indicator.
            correctIconObject = ResourceLoader.Instantiate("Minigame/MindGamesGame_alt/CorrectIcon");
            correctIconObject.SetActive(false);

            DoIntro();
            autolog = new common.AutoLog("Halves alt");
        }

        protected override void SetInputSourcesOnSceneEnter(IEnumerable<player.PlayerProfile> playerProfiles)
        {
            foreach (var profile in playerProfiles)
            {
                if (profile.inputSourceType != player.PlayerProfile.PlayerType.Human)
                {
                    // Each non-human profile gets its own MindGamesAltAI at that profile's
                    // difficulty. Human profiles keep their input source.
                    profile.SetInputSource(new MindGamesAltAI(profile.inputSourceType), profile.inputSourceType, false);
                }
            }
        }

        protected override void ChangeAIInputSourcesMidGame(params player.PlayerProfile[] updatedPlayers)
        {
            base.ChangeAIInputSourcesMidGame(updatedPlayers);
            // Outside a round no one is waiting on a prompt, so a swapped AI is first prompted at
            // the next AdvanceRound_Ready.
            if (!isRunningRound) return;

            // If a profile needs to get its input source reset, re-set it.
            foreach (var profile in updatedPlayers)
            {
                // Bit n stands for player n. For example, a mask of 0b0101 means players 0 and 2
                // still have to answer. A cleared bit means the player already answered, and that
                // player is left alone.
                bool playerIndicated = (playerInputsRemaining & (int)Mathf.Pow(2, profile.PlayerIndex)) == 0;
                if (playerIndicated) continue;

                int playerIndex = profile.PlayerIndex;
                players[playerIndex].PromptForSelection(plateGroups, CurrentRound, ReportSelection);

                // Only AI players read input from the manager.
                if (players[playerIndex].playerProfile.inputSource is MindGamesAltAI)
                {
                    // While the lights are off, -timer is the time left until they come on.
                    // Afterwards it is zero or less and the 1.1 s floor applies: 3 s before the
                    // lights gives 3, and 0.5 s after gives 1.1.
                    float lightsDelayLessReact = Mathf.Max(-timer, 1.1f);
                    (players[playerIndex].playerProfile.inputSource as MindGamesAltAI).PromptForSelection(correctPlate, lightsDelayLessReact, (float)CurrentRound / numRounds_c, currentTarget);
                }
            }
        }

        protected override void DoIntro()
        {
            // Place players in starting positions.
            for (int i = 0; i < players.Count && i < playerIntroPositions.Length; i++)
            {
                players[i].transform.position = playerIntroPositions[i].position;
                players[i].transform.rotation = playerIntroPositions[i].rotation;
            }

            // Hide other objects.
            uiContainer.gameObject.SetActive(false);

            mainCamera.transform.position = introCameraPos_0.position;
            mainCamera.transform.rotation = introCameraPos_0.rotation;

            plateLightsContainer.SetActive(false);
            StartCoroutine(RunIntro());
        }

        private IEnumerator RunIntro()
        {
            // Pre-calls P1/P2 intro animations.
            Animator[] pAnimators = new Animator[2];
            // The intro reads players[2] and players[3] directly, so it needs at least four
            // players.
            pAnimators[0] = players[3].GetComponentInChildren<player.PlayerFaceAnimator>().gameObject.GetComponentOrThrow<Animator>();
            pAnimators[1] = players[2].GetComponentInChildren<player.PlayerFaceAnimator>().gameObject.GetComponentOrThrow<Animator>();

            pAnimators[0].SetTrigger("HalvesIntro_Left");
            pAnimators[1].SetTrigger("HalvesIntro_Right");

            yield return new WaitForSeconds(0.8f);

            // Turn on lights.
            plateLightsContainer.SetActive(true);
            sfxLightsOn.Play();
            yield return new WaitForSeconds(0.5f);

            // Move camera.
            yield return LerpPosRot(mainCamera.transform, introCameraPos_1, 0.4f, CoroutineLerps.SmoothStep, CoroutineLerps.SmoothStep);
            // The lerp is followed by an exact snap so the camera ends precisely at
            // introCameraPos_1.
            mainCamera.transform.position = introCameraPos_1.position;
            mainCamera.transform.rotation = introCameraPos_1.rotation;
            yield return new WaitForSeconds(0.55f);

            // Main players eye-rolls.
            for (int i = 2; i <= 3; i++)
            {
                players[i].SfxCharacterVoice.SetParameter("Voice Index", 14);
                players[i].SfxCharacterVoice.Play();
            }
            yield return new WaitForSeconds(0.85f);

            // P1/P2 back to normal.
            for (int i = 0; i <= 1; i++)
                pAnimators[i].SetTrigger("IsIdle");

            yield return new WaitForSeconds(0.2f);

            // This time, they run to target position, no matter what. They also rotate to their stations.
            for (int i = 2; i <= 3; i++)
            {
                Vector3 lookDirection = playerPositions[i].position - players[i].transform.position;

                StartCoroutine(LerpRotation(players[i].transform, Quaternion.LookRotation(lookDirection, Vector3.up), false, 0.4f));

                Animator currAnim = pAnimators[i - 2];
                StartCoroutine(LerpArbitrary<float>((float f) => currAnim.SetFloat("Move_Speed", f), 0, 0.7f, false, 0.2f, CoroutineLerps.Linear));
                StartCoroutine(LerpPosition(players[i].transform, playerPositions[i].position, true, 1, false, CoroutineLerps.SmoothStep));
            }
            yield return new WaitForSeconds(1.2f);

            // Hurry P1 & P2 along.
            for (int i = 0; i <= 1; i++)
            {
                StartCoroutine(LerpPosition(players[i].transform, playerPositions[i].position, true, 0.3f, false, CoroutineLerps.SmoothStep));
            }

            for (int i = 2; i <= 3; i++)
            {
                // Players 2 and 3 are snapped onto their stations before the final turn, whatever
                // point the one-second move reached.
                players[i].transform.position = playerPositions[i].position;
                StartCoroutine(LerpRotation(players[i].transform, playerPositions[i].rotation, false, 0.4f));
                Animator currAnim = pAnimators[i - 2];
                StartCoroutine(LerpArbitrary<float>((float f) => currAnim.SetFloat("Move_Speed", f), 0.5f, 0, false, 0.4f, CoroutineLerps.Linear));
            }
            yield return new WaitForSeconds(0.2f);

            // The lights go dark again so that the first round's lights cue starts from off.
            plateLightsContainer.SetActive(false);
            sfxLightsOn.Play();

            StartCoroutine(LerpRotation(mainCamera.transform, mainCameraPos.rotation, false, 0.4f));
            // Waiting on the 0.9 s position lerp, which outlasts the 0.4 s rotation, keeps the
            // instructions from appearing while the camera is still moving.
            yield return LerpPosition(mainCamera.transform, mainCameraPos.position, true, 0.9f, false, CoroutineLerps.SmoothStep);
            yield return new WaitForSeconds(0.3f);

            ShowTheInstructions();
        }

        private void ShowTheInstructions()
        {
            ShowInstructions("MindGamesGame_alt", "MindGames_alt_name", MinigameInstructionDisplayer.GifDisplayType.Single, false,
            "MindGames_alt_instructions1",
            "MindGames_alt_instructions1",
            () =>
            {
                // The callback given to ShowInstructions builds the ready-go display, and that
                // display is what calls StartMinigame.
                new ReadyGoDisplayer(StartMinigame, mainCanvas.GetComponent<RectTransform>(), "Get ready...", 30, "Get ready...", 30, false);
            }, false, false);

            // Before the game is started, the player is given the chance to see
            // the UI that's coming up and the instructions.
            uiContainer.gameObject.SetActive(true);
        }

        #region game logic
        protected override void StartMinigame()
        {
            base.StartMinigame();

            scoreDisplayContainer.gameObject.SetActive(true);
            // The first round starts through the same transition used between rounds, which ends
            // in AdvanceRound_Spawn.
            AnimateRoundTransition();
        }

        protected override void OnUpdate(float dt)
        {
            // AdvanceRound_Ready sets this to minus the delay, so it passes zero exactly as the
            // lights come on.
            timer += dt;
        }

        private void AdvanceRound_Spawn()
        {
            // The check compares the value before the increment. Starting from 0, rounds 1 through
            // 12 run. When the value is 12 it becomes 13 and the game finishes, and 13 blanks the
            // round text.
            if (CurrentRound++ >= numRounds_c)
            {
                FinishMinigame();
                return;
            }

            // Update number of cupcakes.
            var early = CurrentRound <= 3;
            var late = CurrentRound >= 9;

            // Integer halving of the draw sets the count. Early rounds draw 2 to 4 (1 or 2
            // cupcakes) and middle rounds draw 2 to 6 (1 to 3). Late rounds start at 3, which
            // makes a single cupcake less likely.
            for (int i = core.Random.Range(late ? 3 : 2, (early ? 4 : 6) + 1) / 2; i > 0; i--)
            {
                // The shuffled bag persists across rounds, so every plate gets one cupcake before
                // any plate gets another.
                if (availablePlatesToAdd.Count == 0)
                {
                    for (int plateGroupIndex = 0; plateGroupIndex < plateGroups.Count; plateGroupIndex++)
                    {
                        availablePlatesToAdd.Add(plateGroupIndex);
                    }
                    availablePlatesToAdd.Shuffle();
                }

                (plateGroups[availablePlatesToAdd[0]] as MindGamesAltGroup).AddNewCupcake(nextCupcakes.Dequeue());
                availablePlatesToAdd.RemoveAt(0);
            }

            // Reset/advance target, which uses a copy object.
            if (currentTargetCopycake != null)
                currentTargetCopycake.SetActive(false);

            // The loop retries until it draws a target that is not in recentTargets.
            while (true)
            {
                do
                {
                    // Spawning always adds at least one cupcake, so some plate is non-empty and
                    // this loop ends.
                    correctPlate = core.Random.Range(0, plateGroups.Count);
                }
                while (plateGroups[correctPlate].CupcakeCount == 0);

                currentTargetCopycake = (plateGroups[correctPlate] as MindGamesAltGroup).CopyRandomTarget(out currentTarget);
                if (recentTargets.Contains(currentTarget))
                {
                    // A rejected copy is deactivated so that it neither shows nor counts in
                    // MindGamesAltAI's FindObjectsOfType scan, which skips inactive objects.
                    currentTargetCopycake.SetActive(false);
                }
                else
                {
                    recentTargets.Enqueue(currentTarget);
                    // With a limit of 1, only the previous target is kept, so the same cupcake is
                    // never the target two rounds in a row.
                    if (recentTargets.Count > recentTargetMax_c)
                        recentTargets.Dequeue();
                    break;
                }
            }

            currentTargetCopycake.transform.SetParent(targetCopycakePosition, false);
            currentTargetCopycake.transform.localPosition = Vector3.zero;
            // The copy loses its CupcakeTag so it is not taken for a plate cupcake. The removal
            // completes long before the AI scans the scene 0.6 s later.
            UnityEngine.Object.Destroy(currentTargetCopycake.GetComponent<CupcakeTag>());

            // Mark target to be accessed later.
            currentTarget.GetComponent<CupcakeTag>().HasBeenTarget = true;

            // Reset display of the "correct target".
            correctIconObject.transform.SetParent(currentTarget.transform);
            // The local transform is reset so the marker sits exactly on the target, whatever its
            // previous parent was.
            correctIconObject.transform.localPosition = Vector3.zero;
            correctIconObject.transform.localRotation = Quaternion.identity;
            correctIconObject.transform.localScale = Vector3.one;

            // Clearing these per round keeps ShowPlayerSelections and EndRound limited to this
            // round's answers.
            playersBySpeed.Clear();
            correctPlayerIcons.Clear();

            staticDisplay.gameObject.SetActive(true);
            sfxStatic.Play();
            // Static covers the target view for 0.6 s, and then the ready phase begins.
            StartCoroutine(DoIn(0.6f, () =>
            {
                staticDisplay.gameObject.SetActive(false);
                sfxStatic.Stop(false, 0.4f);
                sfxStaticEnd.Play();
                AdvanceRound_Ready();
            }));
        }

        private void AdvanceRound_Ready()
        {
            // End now if needed.
            if (hasGameEnded)
            {
                // A callback queued before the game ended must not open a new round.
                return;
            }
            isRunningRound = true;

            // Rounds 1 to 4 always give 6 s. Later rounds square a draw between 3 and 4, giving 9
            // to 16 s. The lights then come on at a random time between 1 s and that total.
            float totalReadyTime = CurrentRound < 5 ? 6f : Mathf.Pow(core.Random.Range(3f, 4f), 2);
            float targetCopycakeTime = core.Random.Range(1f, totalReadyTime);

            // Each player gets one set bit. For example, 4 players give 2^4 - 1 = 15 (0b1111).
            playerInputsRemaining = (short)(Mathf.Pow(2, players.Count) - 1);

            for (int i = 0; i < players.Count; i++)
                players[i].GetComponentInChildren<Animator>().SetTrigger("HalvesCount_Enter");

            for (int i = 0; i < players.Count; i++)
            {
                // Inform players of their inputs.
                players[i].PromptForSelection(plateGroups, CurrentRound, ReportSelection);

                // Only AI players read input from the manager.
                if (players[i].playerProfile.inputSource is MindGamesAltAI)
                {
                    (players[i].playerProfile.inputSource as MindGamesAltAI).PromptForSelection(correctPlate, targetCopycakeTime, (float)CurrentRound / numRounds_c, currentTarget);
                }
            }

            StartCoroutine(DoIn(targetCopycakeTime, () =>
            {
                // The target view is switched off while the plates are lit, and EndRound switches
                // it back on.
                targetCamera.enabled = false;

                plateLightsContainer.SetActive(true);
                sfxLightsOn.Play();
                // This covers the case where every player has already answered, all of them early,
                // before the lights.
                CheckForAllInputs();
            }));

            // With a lights delay of 2.5 s, a press at 3.1 s reads +0.60 and a press at 2.0 s
            // reads -0.50.
            timer = -targetCopycakeTime;
        }

        // Called by a player.
        private void ReportSelection(int playerIndex)
        {
            // This clears bit playerIndex. Player 2 turns 15 into 15 & ~4 = 11.
            playerInputsRemaining &= (short)~((int)Mathf.Pow(2f, playerIndex));

            timeDisplays[playerIndex].text = timer.ToString("#0.00<size=30>s</size>");

            // An answer while the plates are dark is a foul. The player gets a foul icon and is
            // kept out of playersBySpeed, so that player earns no points and shows no pulse this
            // round.
            if (!plateLightsContainer.activeSelf)
            {
                var foulObject = ResourceLoader.Instantiate("Minigame/MindGamesGame_alt/FoulIcon");
                foulIcons.Add(foulObject);
                players[playerIndex].Punish(foulObject);
            }
            else
            if (!playersBySpeed.Contains(playerIndex))
            {
                playersBySpeed.Add(playerIndex);
            }

            CheckForAllInputs();
        }

        private void CheckForAllInputs()
        {
            // Both conditions are needed. Reports before the lights defer to the lights callback,
            // and once the lights are on the last report triggers the reveal.
            if (playerInputsRemaining == 0 && plateLightsContainer.activeSelf)
            {
                StartCoroutine(DoIn(0.7f, ShowPlayerSelections));
            }
        }

        private void ShowPlayerSelections()
        {
            // Once the round is closed, mid-game AI swaps no longer re-prompt anyone.
            isRunningRound = false;

            // Players in the order of their selections.
            for (int i = 0; i < playersBySpeed.Count; i++)
            {
                int playerIndex = playersBySpeed[i];

                // Spawn icon on the selected plate.
                GameObject platePulse = ResourceLoader.Instantiate("Shared/UI/PopupSquareObject_reverse", true, plateGroups[(players[playerIndex].CurrentSelection)].PlayerIconDisplay.transform, false, null);
                platePulse.GetComponentInChildren<player.SetImageForPlayerIndex>().Initialize(playerIndex);

                // Active pulse.
                platePulse.transform.localScale = Vector3.zero;
                // The pulse grows for 0.2 s, holds for 2.8 s, then shrinks for 0.2 s and destroys
                // itself.
                this.StartCoroutineSequence(
                    LerpScale(platePulse.transform, Vector3.one * 3, 0.2f, CoroutineLerps.Linear),
                    DoIn(2.8f, () => { }),
                    LerpScale(platePulse.transform, Vector3.zero, 0.2f, CoroutineLerps.Linear, () =>
                    {
                        UnityEngine.Object.Destroy(platePulse);
                    })
                );

                bool isCorrect = players[playerIndex].CurrentSelection == correctPlate;
                players[playerIndex].OnResultsDisplayed(isCorrect);

                timeDisplays[playerIndex].enabled = true;
                if (isCorrect)
                    correctPlayerIcons.Add(platePulse.transform);
            }

            // Show the player correct.
            correctIconObject.SetActive(true);

            StartCoroutine(DoIn(1.1f, EndRound));
        }

        private void EndRound()
        {
            // This counts the correct answers seen so far and picks both the score and the
            // matching icon.
            int correctPlayerIndex = 0;
            for (int i = 0; i < playersBySpeed.Count; i++)
            {
                int playerIndex = playersBySpeed[i];
                bool isCorrect = players[playerIndex].CurrentSelection == correctPlate;

                if (isCorrect)
                {
                    // Scores go by rank among correct players only. If players 2, 0 and 3 answered
                    // in that order and player 0 was wrong, player 2 gets 6 and player 3 gets 4.
                    int addScore = scoresByRank_c[correctPlayerIndex];
                    scorer.GetScore(playerIndex).Value += addScore;

                    var pulseObj = TextPopOutThenFade.Factory.Create(correctPlayerIcons[correctPlayerIndex], Vector3.zero, Vector3.up * 2, 3, "+" + addScore,
                        new TextPopOutThenFade.Factory.ApplyDrag(2),
                        new TextPopOutThenFade.Factory.ColorText(players[playerIndex].playerProfile.GetPrimaryColorLighter()),
                        new TextPopOutThenFade.Factory.FontSize(48)
                    );
                    // Unparenting at the same world position lets the popup outlive the pulse
                    // icon, which is destroyed soon after.
                    pulseObj.transform.SetParent(null, true);

                    correctPlayerIndex++;
                }
            }

            // The lights stay on 4 s for viewing. About 1 s after they go off, the next round
            // begins.
            this.StartCoroutineSequence(
            DoIn(4f, () =>
            {
                plateLightsContainer.SetActive(false);
                targetCamera.enabled = true;

                sfxLightsOn.Play();
            }),
            DoIn(1, AnimateRoundTransition)
            );
        }

        private void AnimateRoundTransition()
        {
            correctIconObject.SetActive(false);
            // Foul icons from the round that just ended are removed before the next spawn.
            for (int i = 0; i < foulIcons.Count; i++)
                foulIcons[i].DisableDestroy();
            for (int i = 0; i < timeDisplays.Length; i++)
                timeDisplays[i].enabled = false;

            foulIcons.Clear();

            AdvanceRound_Spawn();
        }

        protected override void AlertPlayersOfMinigameEnd()
        {
            for (int i = 0; i < players.Count; i++)
            {
                players[i].OnGameEnd();
                // The per-player score boxes hidden in Initialize appear only once the game has
                // ended.
                scoreDisplays[i].gameObject.SetActive(true);
            }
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
        #endregion

        #region editor setup
#pragma warning disable CS0649
        [SerializeField] private RectTransform scoreDisplayContainer;
        [SerializeField] private RectTransform uiContainer;
        [Tooltip("Score displays in player order.")]
        [SerializeField] private BoxedValueDisplayer_Double[] scoreDisplays;
        [Tooltip("In player order, these will show the time taken for the current target.")]
        [SerializeField] private Text[] timeDisplays;
        [Tooltip("Score output, with all of the text.")]
        [SerializeField] private Text roundDisplay;
        [Tooltip("Player positions in order. Player objects will be nested under these.")]
        [SerializeField] private Transform[] playerPositions;
        [Tooltip("Two positions from which P1 and P2 do the intro sequence.")]
        [SerializeField] private Transform[] playerIntroPositions;

        private int CurrentRound
        {
            get { return currentRound; }
            set
            {
                currentRound = value;
                // Rounds 1 to 12 show their number out of 12. The value 13, set when the game
                // finishes, shows nothing.
                roundDisplay.text = currentRound <= numRounds_c ? string.Format("RoundFull {0}/{1}", currentRound, numRounds_c) : string.Empty;
            }
        }

        [Tooltip("When this is active, the plates will be illuminated")]
        [SerializeField] private GameObject plateLightsContainer;
        [Tooltip("Three are expected: left, right, mid (up). (This matches the base game.)")]
        [SerializeField] private List<MindGamesGroup_base> plateGroups;

        [SerializeField] private Camera mainCamera;
        [SerializeField] private Transform introCameraPos_0, introCameraPos_1, mainCameraPos;

        // Targeting!
        [Tooltip("This will display a copy of the target cupcake.")]
        [SerializeField] private Camera targetCamera;
        [Tooltip("When creating the target copy to display, place it here so the targetCamera sees it.")]
        [SerializeField] private Transform targetCopycakePosition;
        [SerializeField] private RectTransform staticDisplay;

        [SerializeField] private AudioPlayer sfxStatic;
        [SerializeField] private AudioPlayer sfxStaticEnd;
        [SerializeField] private AudioPlayer sfxLightsOn;
#pragma warning restore CS0649
        #endregion

        #region metadata
        public const int numRounds_c = 12;

        private int currentRound;

        private Scorer scorer;
        private List<MindGamesAltPlayer> players = new List<MindGamesAltPlayer>();
        private IList<player.PlayerProfile> playerProfiles;
        /// <summary>
        /// Bit n is set while player n still owes an answer this round.
        /// </summary>
        private short playerInputsRemaining;
        // Determines the order that ranking plates (each player's first attempt). Lower index plays processed in order.
        private List<int> playersBySpeed = new List<int>();
        private int correctPlate;
        private GameObject correctIconObject;
        private List<Transform> correctPlayerIcons = new List<Transform>();
        private List<GameObject> foulIcons = new List<GameObject>();

        private Queue<byte> nextCupcakes;
        // This gets a copy placed next to the camera.
        private GameObject currentTargetCopycake;
        // A reference to the cupcake itself, so we can write that it's been identified as a target.
        private GameObject currentTarget;
        /// <summary>
        /// These are plate indices still to receive a cupcake before the bag is refilled and
        /// reshuffled.
        /// </summary>
        private List<int> availablePlatesToAdd = new List<int>();

        // Points awarded by order among correct players.
        private static readonly List<int> scoresByRank_c = new List<int>() { 6, 4, 2, 1 };
        // A target can't repeat within this many recent targets.
        private const int recentTargetMax_c = 1;
        /// <summary>
        /// This is the cupcakes recently used as targets, oldest first, capped at
        /// recentTargetMax_c.
        /// </summary>
        private Queue<GameObject> recentTargets = new Queue<GameObject>();

        /// <summary>
        /// The timer is negative before the lights and counts up from zero after them.
        /// </summary>
        private float timer;
        /// <summary>
        /// True from AdvanceRound_Ready until ShowPlayerSelections. While it is true,
        /// ChangeAIInputSourcesMidGame re-prompts players who have not answered.
        /// </summary>
        private bool isRunningRound;
        #endregion
    }
}
