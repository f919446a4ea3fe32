using System.Collections.Generic;
using ui.mainMenu;
using UnityEngine;
using Xunit;

namespace Tests.Menus
{
    public class SetupMenuTests : MenuScene
    {
        private Dictionary<string, int> result;
        private int cancels;
        private readonly SetupMenuController setup;

        public SetupMenuTests()
        {
            SetupMenuParts.Register();
            setup = Make<SetupMenuController>("Setup");
            setup.Initialize(data => result = new Dictionary<string, int>(data), () => cancels++, game.MenuPlayer);
            setup.StepSetup();
        }

        [Fact]
        public void PlayersChooseCharactersAndHumanOrComputerAndTheBoardOptionsAreSet()
        {
            Press(KeyCode.Z);           // Mode: board
            Press(KeyCode.LeftArrow);   // Players: 3
            Press(KeyCode.Z);
            SetupMenuParts.EndCharactersIntro();
            Press(KeyCode.Z);           // player 1 takes the first character; the computer's cursor appears
            Press(KeyCode.Z);           // the computer's cursor takes the fourth
            Press(KeyCode.RightArrow);  // its difficulty: hard
            Press(KeyCode.Z);
            Press(KeyCode.F);           // players 2 and 3 take the second and third
            Press(KeyCode.O);
            Press(KeyCode.Z);           // the only board
            Press(KeyCode.RightArrow);  // 15 turns
            Press(KeyCode.Z);
            Assert.Null(result);
            Press(KeyCode.Z);           // ready

            Assert.NotNull(result);
            Assert.Equal(0, result["Mode"]);
            Assert.Equal(2, result["Players"]);
            Assert.Equal(15, result["NumTurns"]);
            Assert.Equal(0, result["BoardSelect"]);
            // Three bits of character index per player, then two bits of player type (0 human, 3 hard).
            Assert.Equal(0 | 1 << 3 | 2 << 6 | 3 << 9 | 3 << 18, result["Characters"]);
            Assert.Equal(0, cancels);
        }

        [Fact]
        public void CancelStepsBackOverSkippedStepsAndOnlySequencesOfferEndlessTurns()
        {
            Press(KeyCode.X);           // B on the first step leaves the setup
            Assert.Equal(1, cancels);
            setup.StepSetup();          // Play again
            Press(KeyCode.RightArrow);  // Mode: sequence, which skips the board
            Press(KeyCode.Z);
            Press(KeyCode.Z);           // Players: 4
            SetupMenuParts.EndCharactersIntro();
            KeyCode[] aKeys = { KeyCode.Z, KeyCode.F, KeyCode.O, KeyCode.Keypad0 };
            foreach (KeyCode key in aKeys)
            {
                Press(key);
            }
            Press(KeyCode.X);           // B on the turn count goes back to the characters
            Assert.Equal(4, Object.FindObjectsOfType<ui.MenuCursor>().Length);
            Assert.Null(result);
            foreach (KeyCode key in aKeys)
            {
                Press(key);
            }
            for (int i = 0; i < 3; i++)
            {
                Press(KeyCode.RightArrow); // 10, 15, 20, endless
            }
            Press(KeyCode.Z);
            Press(KeyCode.Z);           // ready

            Assert.Equal(1, result["Mode"]);
            Assert.Equal(-12345, result["NumTurns"]);
            Assert.Equal(0 | 1 << 3 | 2 << 6 | 3 << 9, result["Characters"]);
            Assert.Equal(1, cancels);
        }
    }
}
