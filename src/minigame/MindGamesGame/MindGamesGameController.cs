/*
 * Runs a round-based minigame in which each player picks one of two or three object groups and
 * scores that group's per-player share. Initialize builds a score and a player object for each
 * profile, then plays a camera and animation intro. The instructions and a ready prompt then lead
 * to StartMinigame. Each round is a chain of timed coroutines: AnimateRoundTransition,
 * AdvanceRound_Spawn, AdvanceRound_Players, ReportSelection, ShowPlayerSelections and EndRound.
 * These steps share currentGroups and the group containers. Once ten rounds have passed, the spawn
 * step calls FinishMinigame, and the rankings come from the scorer.
 */
using player;
using shared;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ui;
using UnityEngine;
using UnityEngine.UI;

using Random = core.Random;

namespace minigame.MindGamesGame
{
    public class MindGamesGameController : MinigameController
    {
        /// <summary>
        /// Holds one score per player index, each bound to its on-screen display; EndRound adds to
        /// it and DetermineRankings ranks by it.
        /// </summary>
        private Scorer scorer;
        private IList<PlayerProfile> playerProfiles;
        /// <summary>
        /// A player's position in this list matches its index into playerPositions, scoreDisplays
        /// and playerProfiles; ReportSelection also uses the reported player index to look players
        /// up here.
        /// </summary>
        private List<MindGamesGamePlayer> players = new List<MindGamesGamePlayer>();
        /// <summary>
        /// Groups of the round in progress; a group's position in this list is the selection index
        /// players report (0 left, 1 right, 2 middle).
        /// </summary>
        private List<MindGamesGroup_base> currentGroups = new List<MindGamesGroup_base>();

        #region Level Designation Info

        [SerializeField]
        private RectTransform scoreDisplayContainer;
        [SerializeField, Tooltip("Score displays in player order.")]
        private BoxedValueDisplayer_Double[] scoreDisplays;
        [SerializeField, Tooltip("Score output, with all of the text.")]
        private Text roundDisplay;

        [SerializeField, Tooltip("Player positions in order. Player objects will be nested under these.")]
        private Transform[] playerPositions;
        /// <summary>
        /// RunIntro reads only the first two entries and moves only the first two players from
        /// them.
        /// </summary>
        [SerializeField, Tooltip("Two positions from which P1 and P2 do the intro sequence.")]
        private Transform[] playerIntroPositions;
        [SerializeField, Tooltip("Position at which to center a spawned plate group before it moves on-screen. That object is then moved towards x=0.")]
        private Transform newGroupPosition;

        [SerializeField]
        private Camera mainCamera;

        [SerializeField]
        private Transform introObjectContainer;
        [SerializeField]
        private Transform introCameraPos_0;
        [SerializeField]
        private Transform introCameraPos_1;
        [SerializeField]
        private Transform mainCameraPos;

        #endregion

        private int currentRound;
        public const int numRounds_c = 10;
        /// <summary>
        /// The setter keeps the round label in step: values 1 to 10 show "RoundFull n/10", and any
        /// later value clears the text.
        /// </summary>
        private int CurrentRound
        {
            get { return currentRound; }
            set
            {
                currentRound = value;
                roundDisplay.text = (currentRound <= numRounds_c) ? string.Format("RoundFull {0}/{1}", currentRound, numRounds_c) : string.Empty;
            }
        }

        /// <summary>
        /// AdvanceRound_Spawn copies this into oldGroupsContainer before it builds a new container,
        /// so AnimateRoundTransition can slide the previous round's groups away.
        /// </summary>
        private Transform currentGroupsContainer;
        private Transform oldGroupsContainer;

        /// <summary>
        /// Icon rows of the current groups, kept in the same order as currentGroups, so a player's
        /// CurrentSelection picks the row for its icon.
        /// </summary>
        private List<HorizontalLayoutGroup> playerIconDisplayContainers = new List<HorizontalLayoutGroup>();

        protected override void Initialize(IList<PlayerProfile> currentPlayers)
        {
            base.Initialize(currentPlayers);

            this.playerProfiles = currentPlayers;

            scorer = new Scorer();
            // For player i this creates a zero score tied to scoreDisplays[i], tints that text,
            // spawns a player object under playerPositions[i] and hooks up its character animator.
            for (int i = 0; i < currentPlayers.Count; i++)
            {
                scorer.CreateScoreFor(currentPlayers[i].PlayerIndex, 0, scoreDisplays[i]);
                scoreDisplays[i].GetComponent<Text>().color = currentPlayers[i].GetPrimaryColorLighter();

                MindGamesGamePlayer newPlayerObject = ResourceLoader.Instantiate("Minigame/MindGamesGame/PlayerObject").GetComponentOrThrow<MindGamesGamePlayer>();
                newPlayerObject.transform.SetParent(playerPositions[i], false);

                AddGameObjectForPlayerIndex ag = newPlayerObject.gameObject.GetComponentInChildrenOrThrow<AddGameObjectForPlayerIndex>();
                ag.Initialize(currentPlayers[i]);
                newPlayerObject.transform.SetAsFirstSibling();
                newPlayerObject.Initialize(currentPlayers[i], ag.gameObject.GetComponentInChildrenOrThrow<Animator>());

                players.Add(newPlayerObject);
            }
            // Scores stay hidden through the intro and instructions; StartMinigame shows them.
            scoreDisplayContainer.gameObject.SetActive(false);

            DoIntro();

            autolog = new common.AutoLog("Halves and Halve-Nots");
        }

        protected override void SetInputSourcesOnSceneEnter(IEnumerable<PlayerProfile> playerProfiles)
        {
            foreach (PlayerProfile playerProfile in playerProfiles)
            {
                // Each non-human profile gets a MindGamesAI built from its own input type, while
                // human profiles keep their input source.
                if (playerProfile.inputSourceType != PlayerProfile.PlayerType.Human)
                {
                    playerProfile.SetInputSource(new MindGamesAI(playerProfile.inputSourceType), playerProfile.inputSourceType, false);
                }
            }
        }

        protected override void ChangeAIInputSourcesMidGame(params PlayerProfile[] updatedPlayers)
        {
            base.ChangeAIInputSourcesMidGame(updatedPlayers);

            // An AI that takes over mid-round starts choosing at once against the groups and round
            // already on screen, so it does not wait for the next prompt.
            foreach (PlayerProfile playerProfile in updatedPlayers)
            {
                if (playerProfile.inputSource is MindGamesAI)
                {
                    (playerProfile.inputSource as MindGamesAI).StartNewSelection(currentGroups, currentRound);
                }
            }
        }

        /// <summary>
        /// Places the first players on the intro spots and the camera at the first intro view, then
        /// hands the timed sequence to RunIntro.
        /// </summary>
        protected override void DoIntro()
        {
            // Put players in the right place.
            for (int i = 0; i < players.Count && i < playerIntroPositions.Length; i++)
            {
                players[i].transform.position = playerIntroPositions[i].position;
                players[i].transform.rotation = playerIntroPositions[i].rotation;
            }
            mainCamera.transform.position = introCameraPos_0.position;
            mainCamera.transform.rotation = introCameraPos_0.rotation;

            StartCoroutine(RunIntro());
        }

        private IEnumerator RunIntro()
        {
            // Needs at least two players; only the face animators of players 0 and 1 play the
            // intro.
            Animator[] pAnimators = new Animator[2]
            {
                players[0].GetComponentInChildren<PlayerFaceAnimator>().gameObject.GetComponentOrThrow<Animator>(),
                players[1].GetComponentInChildren<PlayerFaceAnimator>().gameObject.GetComponentOrThrow<Animator>()
            };

            pAnimators[0].SetTrigger("HalvesIntro_Left");
            pAnimators[1].SetTrigger("HalvesIntro_Right");

            yield return new WaitForSeconds(.5f);
            yield return new WaitForSeconds(.8f);

            // Move to look at board.
            yield return Coroutines.LerpPosRot(mainCamera.transform, introCameraPos_1, 0.3f, CoroutineLerps.SmoothStep, CoroutineLerps.SmoothStep);

            yield return new WaitForSeconds(.55f);

            for (int i = 0; i <= 1; i++)
            {
                players[i].SfxCharacterVoice.SetParameter("Voice Index", 14);
                players[i].SfxCharacterVoice.Play();
            }

            yield return new WaitForSeconds(.85f);

            for (int i = 0; i <= 1; i++)
            {
                pAnimators[i].SetTrigger("IsIdle");
            }

            yield return new WaitForSeconds(.2f);

            // Look at your spots and move to them.
            for (int i = 0; i <= 1; i++)
            {
                // Each of the two faces its spot over 0.4s and ramps Move_Speed from 0 to 1 over
                // 0.2s. Over 1s it moves toward a point half the distance beyond the spot, which
                // is 1.5 times the way from where it stands.
                Vector3 dirAndDist = playerPositions[i].position - players[i].transform.position;

                StartCoroutine(Coroutines.LerpRotation(players[i].transform, Quaternion.LookRotation(dirAndDist, Vector3.up), false, 0.4f));

                Animator currAnim = pAnimators[i];
                StartCoroutine(Coroutines.LerpArbitrary<float>
                    ((float blendVal) =>
                    {
                        currAnim.SetFloat("Move_Speed", blendVal);
                    }, 0, 1, false, 0.2f, CoroutineLerps.Linear));

                Vector3 targetPos = playerPositions[i].position + (dirAndDist * 0.5f);
                StartCoroutine(Coroutines.LerpPosition(players[i].transform, targetPos, true, 1f, false, CoroutineLerps.SmoothStep));
            }

            // This wait of 1.2s outlasts the 1s move; the remaining players then glide to their
            // spots over 0.3s, and the intro props slide off and are destroyed.
            yield return new WaitForSeconds(1.2f);

            for (int i = 2; i < players.Count; i++)
            {
                StartCoroutine(Coroutines.LerpPosition(players[i].transform, playerPositions[i].position, true, 0.3f, false, CoroutineLerps.SmoothStep));
            }

            LerpGroupContainerOffscreen(introObjectContainer);

            for (int i = 0; i <= 1; i++)
            {
                // The first two players are snapped exactly onto their spots and rotations, ending
                // the overshoot, and their Move_Speed falls from 1 to 0 over 0.4s.
                players[i].transform.position = playerPositions[i].position;
                players[i].transform.rotation = playerPositions[i].rotation;

                Animator currAnim = pAnimators[i];
                StartCoroutine(Coroutines.LerpArbitrary<float>
                    ((float blendVal) =>
                    {
                        currAnim.SetFloat("Move_Speed", blendVal);
                    }, 1, 0, false, 0.4f, CoroutineLerps.Linear));
            }

            yield return new WaitForSeconds(.2f);

            // The camera turns and moves to the main view at the same time; only the 0.9s position
            // move is waited on before the instructions appear.
            StartCoroutine(Coroutines.LerpRotation(mainCamera.transform, this.mainCameraPos.rotation, false, 0.4f));
            yield return Coroutines.LerpPosition(mainCamera.transform, this.mainCameraPos.position, true, 0.9f, false, CoroutineLerps.SmoothStep);

            ShowTheInstructions();
        }

        private void ShowTheInstructions()
        {
            // The callback creates a ReadyGoDisplayer given StartMinigame, so the first round is
            // reached only through that displayer.
            ShowInstructions("MindGamesGame", "MindGames_name", MinigameInstructionDisplayer.GifDisplayType.Single, false, "MindGames_instructions1", "MindGames_instructions1",
                () =>
                {
                    new ReadyGoDisplayer(StartMinigame, mainCanvas.GetComponent<RectTransform>(), "Get ready...", 30, "Get ready...", 30, false);
                });
        }

        protected override void StartMinigame()
        {
            base.StartMinigame();

            scoreDisplayContainer.gameObject.SetActive(true);

            // The first round enters through the same path as every later round.
            AnimateRoundTransition();
        }

        #region Advance Rounds

        private void AdvanceRound_Spawn()
        {
            currentGroups.Clear();
            oldGroupsContainer = currentGroupsContainer;

            // The post-increment through the property compares the old value. At round 10 the
            // setter stores 11 and clears the label, 10 >= 10 finishes the game, and no new
            // container is made, so the old one can still slide away.
            if (CurrentRound++ >= numRounds_c)
            {
                FinishMinigame();
                return;
            }

            // Rounds 1 to 6 use two groups and rounds 7 to 10 use three. Rounds 4 to 6 also add 3
            // to the base count, so round 5 starts from Random.Range(7, 12).
            int numGroups = (CurrentRound <= 6) ? 2 : 3;

            List<int> counts = GetRandomCounts(numGroups, (3 < currentRound && currentRound <= 6) ? 3 : 0);

            // The indices 0 to 5 are shuffled and taken from the front, so groups in one round
            // never share a material index.
            List<int> materialIndices = new List<int>(new int[] { 0, 1, 2, 3, 4, 5 });
            materialIndices.Shuffle();

            GameObject groupsContainerObj = new GameObject("GroupsContainer" + currentRound);
            currentGroupsContainer = groupsContainerObj.transform;
            // The container starts at newGroupPosition, and AnimateRoundTransition later slides it
            // in.
            currentGroupsContainer.transform.position = newGroupPosition.position;

            playerIconDisplayContainers.Clear();
            for (int i = 0; i < numGroups; i++)
            {
                MindGameGroup group = ResourceLoader.Instantiate("Minigame/MindGamesGame/GroupObject").GetComponentOrThrow<MindGameGroup>();

                group.Initialize(counts[i], materialIndices[i], i, Vector2.one * 1.15f);

                currentGroups.Add(group);
                playerIconDisplayContainers.Add(group.PlayerIconDisplay);

                group.transform.SetParent(currentGroupsContainer, false);
                // Local x is -8 and 8 with two groups. With three, index 0 sits at -12, index 1 at
                // 12 and index 2 at 0 in the middle, matching left, right and up or down input.
                group.transform.localPosition = new Vector3((numGroups == 2 ? ((-8) + (16 * i)) : ((i >= 2) ? 0 : (((-12) + (24 * i))))), 0, 0);
            }
        }

        private void AdvanceRound_Players()
        {
            // Nothing is prompted if the game ended while the groups were sliding in.
            if (hasGameEnded) { return; }

            // If the player at a position in the bitmask selects, its input. false -> this now has a 0 in its place.
            playerInputsRemaining = (short)((Mathf.Pow(2, players.Count)) - 1);

            // Each player is prompted with ReportSelection as its callback, and players may answer
            // in any order.
            for (int i = 0; i < players.Count; i++)
            {
                players[i].PromptForSelection(currentGroups, currentRound, ReportSelection);
            }
        }

        /// <summary>
        /// Bitmask of players still to choose: bit i set means player i has not picked yet.
        /// </summary>
        private short playerInputsRemaining;
        /// <summary>
        /// Marks the chosen group and clears the reporter's bit; with four players, 15 (1111) minus
        /// player 2 gives 15 &amp; ~4 = 11 (1011). The reported index serves both as the bit
        /// position and as the index into players. Results show 0.7s after the mask reaches 0.
        /// </summary>
        private void ReportSelection(int playerIndex)
        {
            (currentGroups[players[playerIndex].CurrentSelection] as MindGameGroup).OnPlayerSelection();

            // If the player at the selected position in the players list is 1 (true), set it to 0 (false).
            playerInputsRemaining = (short)(playerInputsRemaining & ~((int)Mathf.Pow(2, playerIndex)));
            if (playerInputsRemaining == 0)
            {
                StartCoroutine(Coroutines.DoIn(.7f, ShowPlayerSelections));
            }
        }

        /// <summary>
        /// Draws the first value from Random.Range(4 + bonus, 9 + bonus), and each next value is
        /// the previous one plus Random.Range(2, 7). Shuffling then puts the largest on a random
        /// group: 6, 9, 14 might become 14, 6, 9.
        /// </summary>
        private List<int> GetRandomCounts(int numCounts, int bonus)
        {
            List<int> toReturn = new List<int>();

            toReturn.Add(Random.Range(4 + bonus, 9 + bonus));
            for (int i = 1; i < numCounts; i++)
            {
                toReturn.Add(toReturn[i - 1] + Random.Range(2, 7));
            }

            toReturn.Shuffle();

            return toReturn;
        }

        private void ShowPlayerSelections()
        {
            // The largest per-player share among the groups is the bar against which each pick is
            // judged.
            int max = currentGroups.Max(g => (g as MindGameGroup).CountPerPlayer);

            // The message grows into the prefix plus each player's selection index in player
            // order, e.g. "HalvesSelections: 0 1 1 0" for four players.
            StringBuilder message = new StringBuilder("HalvesSelections:");

            for (int i = 0; i < players.Count; i++)
            {
                // The icon goes into the chosen group's row and is tagged with player i. It grows
                // from scale 0 to 3 in 0.2s, holds for 2.8s, then shrinks and is destroyed.
                GameObject iconObject = ResourceLoader.Instantiate("Shared/UI/PopupSquareObject", true, playerIconDisplayContainers[players[i].CurrentSelection].transform);
                iconObject.GetComponentInChildren<SetImageForPlayerIndex>().Initialize(i);

                iconObject.transform.localScale = Vector3.zero;

                this.StartCoroutineSequence(
                    Coroutines.LerpScale(iconObject.transform, Vector3.one * 3, 0.2f, CoroutineLerps.Linear),
                    Coroutines.DoIn(2.8f, () => { }),
                    Coroutines.LerpScale(iconObject.transform, Vector3.zero, 0.2f, CoroutineLerps.Linear, () => { Destroy(iconObject); })
                );

                MindGameGroup groupForPlayer = (currentGroups[players[i].CurrentSelection] as MindGameGroup);

                message.Append(" " + players[i].CurrentSelection);

                // A player is happy only when its group's share beats half the best share and
                // fewer than three players picked that group. With a best of 8, a share of 5
                // passes (5 > 4) and a share of 4 fails.
                bool isPlayerHappyWithResult = (groupForPlayer.CountPerPlayer > max / 2f) && (groupForPlayer.NumPlayersSelected < 3);
                players[i].OnResultsDisplayed(isPlayerHappyWithResult);
            }

            // EndRound starts after 1.1s, while the icons are still shown; the message is sent
            // right away.
            StartCoroutine(Coroutines.DoIn(1.1f, EndRound));

            core.Game.Instance.Messenger.SendMessage(message.ToString());
        }

        /// <summary>
        /// Payout is staggered by 0.8s per player. Player i's group sends its objects toward score
        /// display i after i*0.8s. One second later the share is added to the score and a tinted
        /// "+share" pops out.
        /// </summary>
        private void EndRound()
        {
            float increment = 0.8f;
            float playerAnimationDuration = 1;

            for (int i = 0; i < players.Count; i++)
            {
                // This copy gives each closure its own player index; a for-loop variable is shared
                // by all of them.
                int pIndex = i;
                MindGameGroup groupForPlayer = (currentGroups[players[i].CurrentSelection] as MindGameGroup);
                Vector3 worldPositionTarget = scoreDisplays[i].transform.position;

                // A pop-out time of (n - i + 1)*0.8 makes every pop-out end together: i*0.8 + 1 +
                // (n - i + 1)*0.8 = (n + 1)*0.8 + 1, which is 5s for four players.
                float popOutDisplayTime = (players.Count - i + 1) * increment;

                this.StartCoroutineSequence(
                    Coroutines.DoIn(i * increment, () =>
                    {
                        groupForPlayer.SendObjectsToPlayer(worldPositionTarget, playerAnimationDuration);
                    }),
                    Coroutines.DoIn(playerAnimationDuration, () =>
                    {
                        scorer.GetScore(pIndex).Value += groupForPlayer.CountPerPlayer;

                        TextPopOutThenFade.Factory.Create(scoreDisplays[pIndex].transform,
                            Vector3.zero, (scoreDisplays[pIndex].transform.up * -2), popOutDisplayTime,
                            "+" + groupForPlayer.CountPerPlayer,
                            new TextPopOutThenFade.Factory.ITextPopOutThenFadeArgs[]
                            {
                                new TextPopOutThenFade.Factory.ColorText(playerProfiles[pIndex].GetPrimaryColorLighter()),
                                new TextPopOutThenFade.Factory.ScaleForRectTransformParent(5),
                                new TextPopOutThenFade.Factory.ApplyDrag(2)
                            });
                    })
                );
            }

            // The next round starts (n + 1)*0.8s after EndRound begins, 4s with four players, so
            // new groups arrive while the last pop-outs finish.
            StartCoroutine(Coroutines.DoIn((players.Count + 1) * increment, AnimateRoundTransition));
        }

        private void AnimateRoundTransition()
        {
            // Spawning first puts the previous round's container in oldGroupsContainer so it can
            // slide away; on the first round that container is null.
            AdvanceRound_Spawn();

            if (oldGroupsContainer != null)
            {
                LerpGroupContainerOffscreen(oldGroupsContainer);
            }

            // After the last round no new groups exist, so only the old ones leave. Otherwise the
            // new container slides to x = 0 over 1.4s, and players are prompted after 0.9s, before
            // it arrives.
            if (currentRound <= numRounds_c)
            {
                StartCoroutine(Coroutines.LerpPosition(currentGroupsContainer, newGroupPosition.position.MultiplyBy(0, 1, 1), true, 1.4f, true, CoroutineLerps.SmoothStep));
                StartCoroutine(Coroutines.DoIn(.9f, AdvanceRound_Players));
            }
        }

        #endregion

        /// <summary>
        /// Slides a container to newGroupPosition with x negated, over 1.4s, then destroys the
        /// container with all of its groups.
        /// </summary>
        private void LerpGroupContainerOffscreen(Transform container)
        {
            StartCoroutine(Coroutines.LerpPosition(container, newGroupPosition.position.MultiplyBy(-1, 1, 1), true,
                1.4f, false, CoroutineLerps.SmoothStep, () => { Destroy(container.gameObject); }));
        }

        protected override void AlertPlayersOfMinigameEnd()
        {
            for (int i = 0; i < players.Count; i++)
            {
                players[i].OnGameEnd();
            }
        }

        protected override void DetermineRankings()
        {
            // Rankings come straight from the scorer's totals, and the same scores are logged.
            DeclareWinners(this.scorer.GetRankings());
            this.autolog.LogScorerScores(this.scorer);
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
