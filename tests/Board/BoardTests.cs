using System.Linq;
using board;
using player;
using ui;
using UnityEngine;
using Xunit;
using Human = player.PlayerProfile.PlayerType;

namespace Tests.Board
{
    public class BoardTests : BoardScene
    {
        [Fact]
        public void SettingUpLaysOutTheBoardPlacesThePlayersAndAsksAboutTheTutorial()
        {
            SetUpBoard(1, 3, new[] { 2, 1, 3, 4 }, Human.Human, Human.Human, Human.Human, Human.Human);

            board.Board theBoard = EnterBoard();
            Frames(1);

            Assert.Empty(Host.Exceptions);
            SpaceBase[] spaces = Object.FindObjectsOfType<SpaceBase>();
            Assert.Equal(17, spaces.Length);
            SpaceBase start = Space("Start");
            for (int i = 0; i < 4; i++)
            {
                Assert.Same(start, Player(i).CurrentlyOverSpace);
            }
            Assert.Equal(4, start.NumOccupants);
            GameObject prompt = GameObject.Find("BoardInstructionsPrompt(Clone)");
            Assert.NotNull(prompt);
            Frames(40);
            MenuCursor cursor = prompt.GetComponentInChildren<MenuCursor>();
            Assert.Equal(1, cursor.playerIndex);
            Assert.Equal("Yes", cursor.currentlyOverElement.name);
        }
    
        [Fact]
        public void PlayersDraftLowestRankFirstTiesToTheLowerScoreUntilNoOneCanDraft()
        {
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

            Walk(0, "Space03");
            Assert.Equal(9, player.MovesLeft.Value);
            Assert.Equal(0, Space("Space02").NumOccupants);
            Assert.Equal(2, Space("Space03").NumOccupants);
            Walk(0, "Space02");
            Assert.Equal(10, player.MovesLeft.Value);
            Assert.Equal(1, Space("Space02").NumOccupants);
            PressA(0);
            Assert.Equal(9, player.MovesLeft.Value);
            PressB(0);
            Assert.Equal(10, player.MovesLeft.Value);
            Walk(0, "Space03");
            PressB(0);
            Assert.True(RunUntil(() => player.CurrentlyOverSpace == Space("Space02"), 5f));
            Assert.Equal(10, player.MovesLeft.Value);
            Walk(1, "Space04");
            Assert.Equal(9, Player(1).MovesLeft.Value);

            foreach (string space in new[] { "Space03", "Space04", "Park", "Space06", "Space07", "Space08", "Museum", "Space10", "Space11", "Space12" })
            {
                Walk(0, space);
            }
            Assert.Equal(0, player.MovesLeft.Value);
            Push(0, 180);
            Frames(30);
            Assert.Same(Space("Space12"), player.CurrentlyOverSpace);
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
            Data.Players[0].Monsters.Add(new board.monster.MonsterInstanceData(board.monster.MonsterData.GetMonster("Blorp")));
            EnterBoard();
            DraftAll();
            BoardPlayer player = Player(0);
            board.monster.MonsterInstanceData blorp = Data.Players[0].Monsters[0];

            Walk(0, "Park");
            PressA(0);
            Assert.Equal(new[] { false, true }, blorp.GoalsMet);
            Assert.Equal(new[] { null, "Park" }, blorp.VisitedLocations);
            Assert.Equal(new[] { "Park" }, Data.Players[0].VisitedLocations);
            Assert.Equal(8, player.MovesLeft.Value);
            Assert.True(RunUntil(() => !player.GetPlayerAnimator().GetBool("IsLocationStop"), 10f));
            foreach (string space in new[] { "Space04", "Space03", "Space02", "Market" })
            {
                Walk(0, space);
            }
            PressA(0);
            Assert.True(blorp.HaveGoalsAllBeenMet);
            Assert.Equal(new[] { "Market", "Park" }, blorp.VisitedLocations);
            Assert.True(RunUntil(() => !player.GetPlayerAnimator().GetBool("IsLocationStop"), 10f));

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
            SetUpBoard(2, 5, new[] { 2, 1, 4, 3 }, Human.AI_Easy, Human.AI_Medium, Human.AI_Hard, Human.AI_Hard);

            EnterBoard();
            Assert.True(RunUntil(() => GameObject.Find("PostBoardMenu(Clone)") != null, 60f));

            Assert.Empty(Host.Exceptions);
            for (int i = 0; i < 4; i++)
            {
                Assert.Equal(1, Data.Players[i].Monsters.Count + Data.Players[i].ScoredMonsters.Count);
                Assert.Equal(0, Player(i).MovesLeft.Value);
                Assert.NotEqual(2 + i, Data.Players[i].CurrentSpace);
            }
        }
    }
}
