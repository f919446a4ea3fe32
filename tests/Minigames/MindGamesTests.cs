/*
 * Tests the MindGames minigame, in which players pick among piles of cupcakes each round and take
 * a share of the pile they chose. Enter creates a board game, registers the player, body, group
 * and cupcake prefabs, and wires the controller's private fields in the scene builder, then
 * returns the controller. Play advances frame by frame. Every frame it first releases all
 * direction keys, then presses each human's chosen pile while groups are shown. Once all four
 * players have picked in a new round, it adds each player's share to a running total. The tests
 * compare these totals with the scorer and with the saved rankings.
 */
using System.Collections.Generic;
using System.Linq;
using minigame.MindGamesGame;
using player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Minigames
{
    public class MindGamesTests : ShortStepMinigameScene
    {
        /// <summary>
        /// The MindGames scene: the controller with its positions, camera and score displays; the
        /// player, pile and cupcake prefabs.
        /// </summary>
        private MindGamesGameController Enter(params PlayerProfile.PlayerType[] types)
        {
            CreateMinigameGame(Mode.Board, types);
            RegisterInstructionVideos("MindGamesGame", 1f);
            // Nothing here moves by physics: one fixed step a frame keeps the long game quick.
            Time.fixedDeltaTime = Step;

            GameObject playerPrefab = Host.NewPrefab("Minigame/MindGamesGame/PlayerObject");
            MindGamesGamePlayer player = playerPrefab.AddComponent<MindGamesGamePlayer>();
            Set(player, "sfxCharacterVoice", Audio(playerPrefab.transform, "Voice"));
            GameObject character = Child(playerPrefab.transform, "Character");
            // The Character child adds a body named MindGamesBody, which the loop below registers
            // under each current player's resources path.
            Set(character.AddComponent<AddGameObjectForPlayerIndex>(), "gameObjectName", "MindGamesBody");
            foreach (PlayerProfile profile in game.CurrentPlayers)
            {
                Child<Animator>(Host.NewPrefab(profile.ResourcesPath + "/MindGamesBody").transform, "Body").gameObject.AddComponent<PlayerFaceAnimator>();
            }

            // The pile prefab: a MindGameGroup whose cupcakes come from the Cupcake path set below
            // and go under its Cupcakes child.
            GameObject groupPrefab = Host.NewPrefab("Minigame/MindGamesGame/GroupObject");
            MindGameGroup group = groupPrefab.AddComponent<MindGameGroup>();
            Set(group, "prefabResourcesPath", "Minigame/MindGamesGame/Cupcake");
            Set(group, "objectInstanceContainer", Child(groupPrefab.transform, "Cupcakes").transform);
            GameObject plate = Child(groupPrefab.transform, "Plate");
            plate.transform.localScale = new Vector3(12f, 1f, 12f);
            Set(group, "groupVisualContainerObject", plate.AddComponent<MeshRenderer>());
            Set(group, "buttonOutput", Child<RawImage>(groupPrefab.transform, "Button"));
            Set(group, "playerIconDisplay", Child<HorizontalLayoutGroup>(groupPrefab.transform, "Icons"));
            Set(group, "frostingMats", Enumerable.Range(0, 6).Select(i => new Material()).ToArray());
            Set(group, "cakeMats", Enumerable.Range(0, 4).Select(i => new Material()).ToArray());
            Set(group, "wrapperMat", new Material());
            GameObject cupcake = Host.NewPrefab("Minigame/MindGamesGame/Cupcake");
            cupcake.AddComponent<MeshRenderer>().materials = new[] { new Material(), new Material(), new Material() };
            Child(Host.NewPrefab("Shared/UI/PopupSquareObject").transform, "Icon").AddComponent<RawImage>().gameObject.AddComponent<SetImageForPlayerIndex>();

            EnterScene("Scenes/Minigame/MindGamesGame", () =>
            {
                MindGamesGameController controller = BuildController<MindGamesGameController>("MindGames");
                Transform root = controller.transform;
                RectTransform scores = Child(root.Find("Canvas"), "Scores").GetComponent<RectTransform>();
                Set(controller, "scoreDisplayContainer", scores);
                Set(controller, "scoreDisplays", ScoreDisplays(scores, 4));
                Set(controller, "roundDisplay", Child<Text>(root.Find("Canvas"), "Round"));
                Set(controller, "playerPositions", Enumerable.Range(0, 4).Select(i => Child(root, "Position" + i).transform).ToArray());
                Set(controller, "playerIntroPositions", Enumerable.Range(0, 4).Select(i => Child(root, "IntroPosition" + i).transform).ToArray());
                Transform newGroup = Child(root, "NewGroup").transform;
                newGroup.position = new Vector3(40f, 0f, 0f);
                Set(controller, "newGroupPosition", newGroup);
                Set(controller, "mainCamera", root.GetComponentInChildren<Camera>());
                Set(controller, "introObjectContainer", Child(root, "Intro").transform);
                foreach (string field in new[] { "introCameraPos_0", "introCameraPos_1", "mainCameraPos" })
                {
                    Set(controller, field, Child(root, field).transform);
                }
            });
            // The builder keeps no reference to the controller, so it is found again in the loaded
            // scene.
            return Object.FindObjectOfType<MindGamesGameController>();
        }

        /// <summary>
        /// Runs the ten rounds. Whenever the humans (by index) are asked to pick, each presses
        /// toward the largest or the smallest pile as chooseLargest says; each round's shares are
        /// recorded as the players took them.
        /// </summary>
        private double[] Play(MindGamesGameController controller, int[] humans, bool[] chooseLargest)
        {
            // Totals per player index, built from the shares observed in each round, so the scorer
            // can be checked against them.
            double[] totals = new double[4];
            ReadyAllPlayers(20f, 5f);
            int recordedRound = 0;
            // players is indexed by player index, the same index used for totals and the key
            // arrays.
            List<MindGamesGamePlayer> players = Get<List<MindGamesGamePlayer>>(controller, "players");
            for (float t = 0f; !Get<bool>(controller, "hasGameEnded"); t += Step)
            {
                Assert.True(t < 120f, "Timed out waiting for the rankings");
                List<MindGamesGroup_base> groups = Get<List<MindGamesGroup_base>>(controller, "currentGroups");
                int round = Get<int>(controller, "currentRound");
                // All direction keys are released first, so only the presses set below are down
                // this frame.
                foreach (KeyCode key in LeftKeys.Concat(RightKeys).Concat(UpKeys))
                {
                    Host.SetKey(key, false);
                }
                // Humans act only while piles are shown and the current round is still one of the
                // game's rounds.
                if (groups.Count > 0 && round <= MindGamesGameController.numRounds_c)
                {
                    List<MindGameGroup> piles = groups.Cast<MindGameGroup>().ToList();
                    for (int h = 0; h < humans.Length; h++)
                    {
                        // OrderBy keeps list order among equal counts. On a tie, Last takes the
                        // last of the largest piles and First takes the first of the smallest.
                        // IndexOf turns the chosen pile back into its index.
                        int pile = chooseLargest[h] ? piles.IndexOf(piles.OrderBy(p => p.NumObjects).Last()) : piles.IndexOf(piles.OrderBy(p => p.NumObjects).First());
                        // Pile 0 is Left, pile 1 is Right, and any other index is Up.
                        Host.SetKey(pile == 0 ? LeftKeys[humans[h]] : pile == 1 ? RightKeys[humans[h]] : UpKeys[humans[h]], true);
                    }
                    // Each round is recorded once: only when it is newer than the last recorded
                    // round and all four players have selected, that is, when the
                    // NumPlayersSelected counts add up to 4.
                    if (round > recordedRound && piles.Sum(p => p.NumPlayersSelected) == 4)
                    {
                        for (int i = 0; i < 4; i++)
                        {
                            // Each player's CurrentSelection indexes the piles, and the
                            // CountPerPlayer of that pile is added as the player's share.
                            totals[i] += piles[players[i].CurrentSelection].CountPerPlayer;
                        }
                        recordedRound = round;
                    }
                }
                Host.Frame(Step);
            }
            // Every round must have been recorded, so the last recorded round equals numRounds_c.
            Assert.Equal(MindGamesGameController.numRounds_c, recordedRound);
            RunUntil(HasDeclaredWinners, 3f, "the winners");
            return totals;
        }

        [Fact]
        public void TenRoundsOfPilesAreRankedByTheSharesThePlayersTook()
        {
            MindGamesGameController controller = Enter(PlayerProfile.PlayerType.Human, PlayerProfile.PlayerType.AI_Easy, PlayerProfile.PlayerType.AI_Medium, PlayerProfile.PlayerType.AI_Hard);

            double[] totals = Play(controller, new[] { 0 }, new[] { true });

            // The saved rankings must be the ones the observed totals imply.
            Assert.Equal(Ranks(totals), Rankings());
            minigame.Scorer scorer = Get<minigame.Scorer>(controller, "scorer");
            // The scorer's scores must equal the shares added up in Play.
            Assert.Equal(totals, Enumerable.Range(0, 4).Select(i => scorer.GetScore(i).Value));
            Assert.Empty(Host.Exceptions);
        }
    
        [Fact]
        public void APlayerAloneOnTheLargestPileWinsAndThoseSharingAPileTie()
        {
            PlayerProfile.PlayerType human = PlayerProfile.PlayerType.Human;
            MindGamesGameController controller = Enter(human, human, human, human);

            // Player 0 goes for the largest pile. Players 1 to 3 all go for the smallest, and
            // because they use the same tie rule they pick the same pile.
            double[] totals = Play(controller, new[] { 0, 1, 2, 3 }, new[] { true, false, false, false });

            // Player 0 ranks first alone, and the three who share a pile tie at 2.
            Assert.Equal(new[] { 1, 2, 2, 2 }, Rankings());
            Assert.True(totals[0] > totals[1]);
            // Sharing the same pile every round gives players 1 and 3 equal totals.
            Assert.Equal(totals[1], totals[3]);
            Assert.Empty(Host.Exceptions);
        }
    }
}
