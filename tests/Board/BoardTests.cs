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
    }
}
