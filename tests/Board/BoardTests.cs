/*
 * Tests the board scene end to end through xUnit. Each test calls SetUpBoard with four player
 * types and, where it passes them, the rankings. It then enters the board, advances frames and
 * drives the players with simulated input (Walk, PressA, PressB, Push). Finally it checks the
 * saved data, the board's components and fields, and the active scene. Private fields are read by
 * name through Get. Every test also requires Host.Exceptions to be empty, so any exception logged
 * during the run fails it.
 */
using System.Collections.Generic;
using System.Linq;
using board;
using player;
using ui;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Human = player.PlayerProfile.PlayerType;

namespace Tests.Board
{
    public class BoardTests : BoardScene
    {
        [Fact]
        public void SettingUpLaysOutTheBoardPlacesThePlayersAndAsksAboutTheTutorial()
        {
            // Passing {2, 1, 3, 4} gives player 1 rank 1. That is why player 1 later owns the
            // prompt's cursor and is the first to draft.
            SetUpBoard(1, 3, new[] { 2, 1, 3, 4 }, Human.Human, Human.Human, Human.Human, Human.Human);

            board.Board theBoard = EnterBoard();
            Frames(1);

            Assert.Equal(17, Object.FindObjectsOfType<SpaceBase>().Length);
            SpaceLocation market = (SpaceLocation)Space("Market");
            Assert.Equal(new[] { board.monster.Types.Food, board.monster.Types.Shopping }, market.locationData.ProvidedTypes);
            Assert.Equal(new[] { "Space02", "Space16" }, market.NeighborSpaces.Select(n => n.neighbor.name));
            Assert.Equal(new Vector3(-6, 0, 6), market.transform.position);
            Assert.Equal(new[] { "Zib" }, theBoard.MonstersExcluded);
            SpaceBase start = Space("Start");
            for (int i = 0; i < 4; i++)
            {
                Assert.Same(start, Player(i).CurrentlyOverSpace);
            }
            Assert.Equal(4, start.NumOccupants);
            Assert.Equal(new Vector3(0.5f, 0, 0.5f), Player(1).PlayerObject.transform.position);
            GameObject prompt = GameObject.Find("BoardInstructionsPrompt(Clone)");
            Assert.NotNull(prompt);
            Frames(40);
            MenuCursor cursor = prompt.GetComponentInChildren<MenuCursor>();
            Assert.Equal(1, cursor.playerIndex);
            Assert.Equal("Yes", cursor.currentlyOverElement.name);

            // Player 1 answers Yes. This closes the prompt, sets the IsInTutorial flag to 1.0 and
            // opens a tutorial prompt, which a second A press dismisses before drafting starts
            // with player 1.
            PressA(1);
            Assert.Null(GameObject.Find("BoardInstructionsPrompt(Clone)"));
            Assert.Equal(1.0, game.Save.saveData.Flags["IsInTutorial"]);
            Assert.NotNull(Object.FindObjectOfType<BoardTutorialPrompt_Base>());
            Frames(30, 0.05f);
            PressA(1);
            Frames(10, 0.05f);
            Assert.Null(Object.FindObjectOfType<BoardTutorialPrompt_Base>());
            Assert.Equal(1, theBoard.CurrentDraftingPlayer);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void PlayersDraftLowestRankFirstTiesToTheLowerScoreUntilNoOneCanDraft()
        {
            // The rankings {3, 1, 1, 4} tie players 1 and 2 at rank 1. Their scores of 5 and 2
            // break the tie toward the lower score, so player 2 drafts before player 1. Player 0
            // (rank 3) and player 3 (rank 4) follow, giving {2, 1, 0, 3}.
            SetUpBoard(2, 5, new[] { 3, 1, 1, 4 }, Human.Human, Human.Human, Human.Human, Human.Human);
            Data.Players[1].Score = 5;
            Data.Players[2].Score = 2;

            EnterBoard();
            var order = DraftAll();

            Assert.Empty(Host.Exceptions);
            Assert.Equal(new[] { 2, 1, 0, 3 }, order);
            for (int i = 0; i < 4; i++)
            {
                Assert.Single(Data.Players[i].Monsters);
                Assert.Equal(10, Player(i).MovesLeft.Value);
            }
            // After four picks a single monster is left in the pool and the draft ends. Every
            // player holds one monster, and the rankings are left unchanged.
            Assert.Single(TheBoard.DraftableMonsterData);
            Assert.Equal(new[] { 3, 1, 1, 4 }, Rankings);
        }

        [Fact]
        public void PlayersMoveAtMostTheirMovesSpacesRunTheirCommandsAndUndoRestores()
        {
            SetUpBoard(2, 5, new[] { 1, 2, 3, 4 }, Human.Human, Human.Human, Human.Human, Human.Human);
            EnterBoard();
            DraftAll();
            BoardPlayer player = Player(0);

            // Walking onto Space03 costs one move (10 to 9) and empties Space02. Walking back onto
            // Space02 refunds it (9 to 10).
            Walk(0, "Space03");
            Assert.Equal(9, player.MovesLeft.Value);
            Assert.Equal(0, Space("Space02").NumOccupants);
            Assert.Equal(2, Space("Space03").NumOccupants);
            Walk(0, "Space02");
            Assert.Equal(10, player.MovesLeft.Value);
            Assert.Equal(1, Space("Space02").NumOccupants);
            // Pressing A takes the count to 9, and B brings it back to 10, so B undoes the A
            // action.
            PressA(0);
            Assert.Equal(9, player.MovesLeft.Value);
            PressB(0);
            Assert.Equal(10, player.MovesLeft.Value);
            Walk(0, "Space03");
            // Pressing B here sends the player back to Space02 over several frames rather than at
            // once, hence the RunUntil with a 5-second limit. The move it cost is restored.
            PressB(0);
            Assert.True(RunUntil(() => player.CurrentlyOverSpace == Space("Space02"), 5f));
            Assert.Equal(10, player.MovesLeft.Value);
            Walk(1, "Space04");
            Assert.Equal(9, Player(1).MovesLeft.Value);

            // These ten walks spend exactly the ten moves, ending on Space12 with 0 left.
            foreach (string space in new[] { "Space03", "Space04", "Park", "Space06", "Space07", "Space08", "Museum", "Space10", "Space11", "Space12" })
            {
                Walk(0, space);
            }
            Assert.Equal(0, player.MovesLeft.Value);
            // With no moves left, pushing the stick for 30 frames must not take the player off
            // Space12.
            Push(0, 180);
            Frames(30);
            Assert.Same(Space("Space12"), player.CurrentlyOverSpace);
            // Confirming the stop releases the space, so CurrentlyOverSpace becomes null, and
            // saves 12 as the player's CurrentSpace. playersStillMoving is a private short read by
            // name.
            PressA(0);

            Assert.Empty(Host.Exceptions);
            Assert.Null(player.CurrentlyOverSpace);
            Assert.Equal(12, Data.Players[0].CurrentSpace);
            Assert.Equal(14, Get<short>(TheBoard, "playersStillMoving"));
        }

        [Fact]
        public void MonstersDroppedOffAtALocationMeetTheGoalsItProvidesAndUndoRestoresThem()
        {
            SetUpBoard(2, 5, new[] { 1, 2, 3, 4 }, Human.Human, Human.Human, Human.Human, Human.Human);
            Data.Players[0].CurrentSpace = 4;
            // Blorp is added before the draft, so it stays Monsters[0] after player 0 drafts.
            Data.Players[0].Monsters.Add(new board.monster.MonsterInstanceData(board.monster.MonsterData.GetMonster("Blorp")));
            EnterBoard();
            DraftAll();
            BoardPlayer player = Player(0);
            board.monster.MonsterInstanceData blorp = Data.Players[0].Monsters[0];

            // Stopping at Park meets only Blorp's second goal. Blorp's first visited slot stays
            // null, the player's own list records Park, and the stop leaves 8 moves.
            Walk(0, "Park");
            PressA(0);
            Assert.Equal(new[] { false, true }, blorp.GoalsMet);
            Assert.Equal(new[] { null, "Park" }, blorp.VisitedLocations);
            Assert.Equal(new[] { "Park" }, Data.Players[0].VisitedLocations);
            Assert.Equal(8, player.MovesLeft.Value);
            // Waits for the location-stop animation to finish before walking on.
            Assert.True(RunUntil(() => !player.GetPlayerAnimator().GetBool("IsLocationStop"), 10f));
            // These four walks take the moves from 8 to 4. The Market stop then meets the
            // remaining goal and fills the first slot.
            foreach (string space in new[] { "Space04", "Space03", "Space02", "Market" })
            {
                Walk(0, space);
            }
            PressA(0);
            Assert.True(blorp.HaveGoalsAllBeenMet);
            Assert.Equal(new[] { "Market", "Park" }, blorp.VisitedLocations);
            Assert.True(RunUntil(() => !player.GetPlayerAnimator().GetBool("IsLocationStop"), 10f));

            // Undo reverts only the Market drop-off. The goals and the player's visited list go
            // back to their state after Park, and the moves return to 4, the count after the four
            // walks.
            PressB(0);
            Frames(60);
            Assert.Equal(new[] { false, true }, blorp.GoalsMet);
            Assert.Equal(new[] { "Park" }, Data.Players[0].VisitedLocations);
            Assert.Equal(4, player.MovesLeft.Value);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void BoardAIPlaysAWholeTurnWithNoInput()
        {
            // All four players are AI. The board must reach PostBoardMenu within 60 seconds with
            // no input.
            SetUpBoard(2, 5, new[] { 2, 1, 4, 3 }, Human.AI_Easy, Human.AI_Medium, Human.AI_Hard, Human.AI_Hard);

            EnterBoard();
            Assert.True(RunUntil(() => GameObject.Find("PostBoardMenu(Clone)") != null, 60f, 0.1f));

            Assert.Empty(Host.Exceptions);
            for (int i = 0; i < 4; i++)
            {
                // Each player ends with exactly one monster, held or scored, and has used every
                // move. Each also stands on some space other than 2 + i.
                Assert.Equal(1, Data.Players[i].Monsters.Count + Data.Players[i].ScoredMonsters.Count);
                Assert.Equal(0, Player(i).MovesLeft.Value);
                Assert.NotEqual(2 + i, Data.Players[i].CurrentSpace);
            }
        }

        [Fact]
        public void TurnsGoThroughTheirMinigamesWhoseRankingsDriveTheDraftUntilTheBoardEnds()
        {
            // A new board as the main menu sets it up: turn 1, no minigames drawn yet.
            SetUpBoard(1, 3, null, Human.AI_Hard, Human.AI_Hard, Human.AI_Hard, Human.AI_Hard);
            Data.Minigames.Clear();
            Data.SetInitialBoardState();
            EnterBoard();
            Frames(1);
            // Entering draws three distinct minigames and loads the first of them right away.
            Assert.Equal(3, Data.Minigames.Distinct().Count());
            Assert.Equal("Assets/" + Data.Minigames[0] + ".unity", ActiveScene);

            // Quit and continue: the saved board goes straight back into its minigame.
            Boot();
            EnterBoard();
            Frames(1);
            Assert.Equal(1, Data.CurrentTurn);
            Assert.Equal("Assets/" + Data.Minigames[0] + ".unity", ActiveScene);

            // Each turn's draft goes in ascending rank number. For example, rankings {1, 2, 4, 3}
            // give players 0, 1, 3, 2. The moves array holds player 0's expected MovesLeft for
            // each turn.
            int[][] rankings = { new[] { 4, 3, 2, 1 }, new[] { 1, 2, 4, 3 }, new[] { 2, 1, 3, 4 } };
            int[][] draftOrders = { new[] { 3, 2, 1, 0 }, new[] { 0, 1, 3, 2 }, new[] { 1, 0, 2, 3 } };
            int[] moves = { 12, 12, 15 };
            for (int turn = 1; turn <= 3; turn++)
            {
                FinishMinigame(rankings[turn - 1]);
                // Substring(7, ...) skips the 7 characters of "Assets/".
                Assert.Equal(BoardScenePath, ActiveScene.Substring(7, BoardScenePath.Length));
                List<int> order = new List<int>();
                // Polls the board and records each new drafting player in order. Polling stops
                // once playersStillMoving turns nonzero, and player 0's moves are checked at that
                // point.
                Assert.True(RunUntil(() =>
                {
                    if (TheBoard != null && TheBoard.CurrentDraftingPlayer >= 0 && !order.Contains(TheBoard.CurrentDraftingPlayer))
                    {
                        order.Add(TheBoard.CurrentDraftingPlayer);
                    }
                    return Get<short>(TheBoard, "playersStillMoving") != 0;
                }));
                Assert.Equal(draftOrders[turn - 1], order);
                Assert.Equal(moves[turn - 1], Player(0).MovesLeft.Value);
                // The turn is over once the board scene is left. CurrentTurn and the length of
                // ScoreByTurn then have each advanced by one.
                Assert.True(RunUntil(() => !ActiveScene.Contains("Board/Board"), 60f, 0.2f));
                Assert.Equal(turn + 1, Data.CurrentTurn);
                Assert.Equal(turn, Data.Players[0].ScoreByTurn.Count);
                // After the third turn there is no next minigame; the board end scene follows.
                if (turn < 3)
                {
                    Assert.Equal("Assets/" + Data.Minigames[turn] + ".unity", ActiveScene);
                }
            }
            Assert.Equal("Assets/BoardEnd.unity", ActiveScene);
            Assert.True(Data.IsGameOver());
            // Every final score must be positive and equal to the last ScoreByTurn entry.
            Assert.All(Data.Players, p => Assert.True(p.Score > 0 && p.Score == p.ScoreByTurn.Last()));
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void TheBoardEndShowsResultsByScoreAndVisitedLocationsThenGoesBackToTheMainMenu()
        {
            SetUpBoard(4, 3, null, Human.Human, Human.AI_Easy, Human.AI_Hard, Human.Human);
            // The scores {12, 20, 7, 12} put player 1 first and player 2 fourth. Players 0 and 3
            // tie at 12. Player 3 is the only one given a CountMinigameRanks[0] value and takes
            // second, which leaves player 0 third.
            int[] scores = { 12, 20, 7, 12 };
            for (int i = 0; i < 4; i++)
            {
                Data.Players[i].Score = scores[i];
                // Each history ends at the final score, e.g. 4, 6, 12 for a score of 12, built
                // with integer division.
                Data.Players[i].ScoreByTurn.AddRange(new[] { scores[i] / 3, scores[i] / 2, scores[i] });
            }
            Data.Players[3].CountMinigameRanks[0] = 2;
            // Park is visited twice and Cafe once. So entry 3 (Park) shows player 0's count as
            // "02" and entry 0 (Cafe) shows "01".
            Data.Players[0].VisitedLocations.AddRange(new[] { "Park", "Cafe", "Park" });
            Data.Players[1].ScoredMonsters.Add(new board.monster.MonsterInstanceData.IconTuple("Blorp", "Monster/Blorp/Blorp"));
            Data.Players[1].ScoredMonsters.Add(new board.monster.MonsterInstanceData.IconTuple("Wobble", "Monster/Wobble/Wobble"));

            EnterBoard();
            Frames(1);
            Assert.Equal("Assets/BoardEnd.unity", ActiveScene);
            BoardEndController end = Object.FindObjectOfType<BoardEndController>();
            Assert.Equal(new[] { "OrdinalRankColored3", "OrdinalRankColored1", "OrdinalRankColored4", "OrdinalRankColored2" },
                Get<ui.TextPlus[]>(end, "standingsPlayerRanks").Select(t => t.text));
            Assert.Equal("FirstPlace", Get<ui.TextPlus[]>(end, "playerOrdinalRankTexts")[0].text);
            // Standings slot 0 belongs to player 1 in first place, so its container shows player
            // 1's two scored monster icons.
            Assert.Equal(2, Get<Collider[]>(end, "playerMonsterContainers")[0].GetComponentsInChildren<RawImage>().Length);
            // Sorted by name: Cafe, Market, Museum, Park, Plaza.
            BoardEndVisitedLocationEntry[] entries = Get<GridLayoutGroup>(end, "visitedLocationsContainer").GetComponentsInChildren<BoardEndVisitedLocationEntry>(true);
            Assert.Equal(5, entries.Length);
            Assert.Equal(new[] { "02", "00", "00", "00" }, Get<ui.TextPlus[]>(entries[3], "countOutput").Select(t => t.text));
            Assert.Equal(new[] { "01", "00", "00", "00" }, Get<ui.TextPlus[]>(entries[0], "countOutput").Select(t => t.text));

            RectTransform instructions = Get<RectTransform>(end, "instructionsContainer");
            // Waits up to 40 seconds for the instructions panel to reach y >= 0 before player 3
            // presses A.
            Assert.True(RunUntil(() => instructions.anchoredPosition.y >= 0, 40f, 0.1f));
            Frames(2);
            PressA(3);
            Assert.True(RunUntil(() => ActiveScene == "Assets/" + MainMenuScenePath + ".unity", 5f));
            Assert.Empty(Host.Exceptions);
        }
    }
}
