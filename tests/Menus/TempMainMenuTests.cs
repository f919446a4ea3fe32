/*
 * Exercises TempMainMenu built by hand inside its loaded scene. Sliders for each player's
 * character and type are assigned to its public fields, and its callbacks are called directly with
 * those sliders. The outcome is read from the game's current players, the scene changer's history
 * and the save data on disk. The first test covers slider choices and queued minigames; the second
 * covers a new game replacing a saved board.
 */
using ui;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests.Menus
{
    public class TempMainMenuTests : MenuScene
    {
        [Fact]
        public void SliderChoicesReachThePlayersAndQueuedMinigamesFollowTheChosenOne()
        {
            // Loaded first so the active scene is the menu's own, which the queued-minigame check
            // compares against.
            SceneManager.LoadScene("Scenes/Board/TempMainMenu");
            TempMainMenu menu = Make<TempMainMenu>("TempMainMenu");
            Set(menu, "continueButtonObject", new GameObject("Continue"));
            Set(menu, "nonMinigameContainer", new GameObject("Board"));
            Set(menu, "minigameContainer", new GameObject("Minigames"));
            Toggle queueUp = Make<Toggle>("QueueUp");
            Set(menu, "queueUp", queueUp);
            // Each assignment both sets the menu field and yields the slider for the array, so the
            // loop below can set ranges on all eight.
            Slider[] characters = { menu.p1Character = Make<Slider>("P1"), menu.p2Character = Make<Slider>("P2"), menu.p3Character = Make<Slider>("P3"), menu.p4Character = Make<Slider>("P4") };
            Slider[] types = { menu.p1Ai = Make<Slider>("P1Ai"), menu.p2Ai = Make<Slider>("P2Ai"), menu.p3Ai = Make<Slider>("P3Ai"), menu.p4Ai = Make<Slider>("P4Ai") };
            for (int i = 0; i < 4; i++)
            {
                characters[i].maxValue = 5;
                types[i].minValue = 1;
                types[i].maxValue = 4;
            }
            // The test never sets these slider values, so the 3 and the 1 read after this frame
            // come from the menu itself.
            Frames(1);
            Assert.Equal(3f, characters[3].value);
            Assert.Equal(1f, types[0].value);

            characters[1].value = 4;
            menu.OnToggle_P2Character(characters[1]);
            // A type value of 3 ends as AI_Medium on the third player. In the second test a 4
            // gives AI_Hard, and the untouched first player stays Human.
            types[2].value = 3;
            menu.OnToggle_P3Type(types[2]);
            // While queueUp is on, each call only queues its scene and the active scene stays the
            // menu. Once it is turned off, the next call loads its scene straight away.
            queueUp.isOn = true;
            menu.OnButton_JustMinigame("Scenes/Minigame/FishBowl");
            menu.OnButton_JustMinigame("Scenes/Minigame/ZapBalloons");
            Assert.Equal("Assets/Scenes/Board/TempMainMenu.unity", ActiveScene());
            queueUp.isOn = false;
            menu.OnButton_JustMinigame("Scenes/Minigame/Lumbersmack");

            Assert.Equal("Knute", game.CurrentPlayers[1].CharacterName);
            Assert.Equal(player.PlayerProfile.PlayerType.AI_Medium, game.CurrentPlayers[2].inputSourceType);
            Assert.Equal(player.PlayerProfile.PlayerType.Human, game.CurrentPlayers[0].inputSourceType);
            Assert.Equal("Assets/Scenes/Minigame/Lumbersmack.unity", ActiveScene());
            // The queue is a stack: the one queued last is played next.
            game.SceneChanger.ReturnToPreviousScene();
            Assert.Equal("Assets/Scenes/Minigame/ZapBalloons.unity", ActiveScene());
            game.SceneChanger.ReturnToPreviousScene();
            Assert.Equal("Assets/Scenes/Minigame/FishBowl.unity", ActiveScene());
            // After the two queued scenes, the history leads back to the menu.
            game.SceneChanger.ReturnToPreviousScene();
            Assert.Equal("Assets/Scenes/Board/TempMainMenu.unity", ActiveScene());
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void NewGameStoresAFreshBoardWithTheChosenPlayers()
        {
            // A board already at turn 3 is saved to file, so NewGame must overwrite both the
            // in-memory board and the file.
            game.Save.saveData.GetDefaultBoard().CurrentTurn = 3;
            game.Save.RequestSave();
            SceneManager.LoadScene("Scenes/Board/TempMainMenu");
            TempMainMenu menu = Make<TempMainMenu>("TempMainMenu");
            Set(menu, "continueButtonObject", new GameObject("Continue"));
            Slider character = Make<Slider>("Character");
            character.maxValue = 5;
            Slider type = Make<Slider>("Type");
            type.maxValue = 4;
            // One slider serves every player field. Because each handler is handed the slider
            // directly, setting its value just before a call decides what that call stores.
            menu.p1Character = menu.p2Character = menu.p3Character = menu.p4Character = character;
            menu.p1Ai = menu.p2Ai = menu.p3Ai = menu.p4Ai = type;
            Frames(1);

            character.value = 4;
            menu.OnToggle_P2Character(character);
            type.value = 4;
            menu.OnToggle_P3Type(type);
            menu.OnButton_NewGame();

            board.BoardData data = game.Save.saveData.GetDefaultBoard();
            Assert.Equal(0, data.CurrentTurn);
            Assert.Equal("Knute", data.Players[1].Character);
            Assert.Equal(player.PlayerProfile.PlayerType.AI_Hard, data.Players[2].InputType);
            // Reading the save file shows the fresh board was written to disk, not only kept in
            // memory.
            Assert.Contains("CurrentTurn: 0", System.IO.File.ReadAllText(SaveFilePath));
            Assert.Equal("Knute", game.CurrentPlayers[1].CharacterName);
        }
    }
}
