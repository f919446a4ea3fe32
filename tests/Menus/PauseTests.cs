/*
 * Pauses a loaded minigame with a pause screen built in code, then checks resuming, reassigning
 * controllers, quitting to freeplay and closing the reassign panel. The constructor loads the
 * freeplay board scene, changes to the FishBowl minigame and registers the pause screen prefab
 * under pauseScreenPath_c. It then registers the current players for pause with that same path, so
 * a Return press opens the screen. The reassign callback only counts its calls.
 * RegisterPauseScreen must run before RegisterForPause, because RegisterForPause is given the path
 * the prefab is registered under.
 */
using time;
using ui;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests.Menus
{
    public class PauseTests : MenuScene
    {
        private const string pauseScreenPath_c = "Minigame/Shared/PauseScreen";
        private int reassignCalls;

        public PauseTests()
        {
            RegisterFade();
            SceneManager.LoadScene("Scenes/Board/MinigameFreeplay");
            game.SceneChanger.DoSceneChange("Scenes/Minigame/FishBowl");
            RegisterPauseScreen();
            new PauseHandler().RegisterForPause(game.CurrentPlayers, pauseScreenPath_c,
                new PauseScreenController.InitializeData(() => false, players => reassignCalls++));
            Frames(1);
        }

        /// <summary>
        /// The pause screen prefab: resume, reassign, quit and restart in a column, and a reassign
        /// panel with a player type row and a controller row per player. The column's entries keep the
        /// cursor that selects them (a SelectablePlain would destroy it, and the menu reuses it).
        /// </summary>
        private static void RegisterPauseScreen()
        {
            PauseScreenController pause = Make<PauseScreenController>("PauseScreen");
            Transform root = pause.transform;
            string[] entries = { "resumeGame", "reassignMenuOpen", "quitToMenu", "restartGame" };
            SelectableBase[] column = new SelectableBase[entries.Length];
            for (int i = 0; i < entries.Length; i++)
            {
                column[i] = Make<SelectableCallback>(entries[i], root);
                // Entries are placed one unit apart, going down, in the order of entries. This is
                // the order the tests walk with the arrow keys: one Down reaches reassign, and two
                // reach quit.
                column[i].transform.position = new Vector3(0, -i, 0);
                Set(pause, entries[i], column[i]);
            }
            LinkInColumn(column);

            RectTransform reassign = Make<RectTransform>("Reassign", root);
            // ReassignRows fills the panel with the per-player rows. ControllerName reads the
            // Controller<row>/Name text those rows hold.
            MinigameFrame.MinigameScene.ReassignRows(pause, reassign);
            Set(pause, "reassignMenuContainer", reassign);
            Set(pause, "mainMenuCursor", MakeCursor(root, true));
            Set(pause, "reassignMenuCursor", MakeCursor(root, true));
            Set(pause, "backgroundObscuringGame", new GameObject("Obscure"));
            Set(pause, "controllingPlayerName", Make<Text>("Name", root));
            Set(pause, "displayIfAutoSaveIsDisabled", Make<Text>("NoSave", root));
            Set(pause, "handCursors", new[] { Make<RawImage>("Hand0", root), Make<RawImage>("Hand1", root) });
            Set(pause, "reassignPlayerButtonText", Make<TextPlus>("ReassignText", root));
            Host.RegisterResource(pauseScreenPath_c, pause.gameObject);
        }

        private static string ControllerName(int row)
        {
            // Looks up the live pause screen, so it only works while the game is paused.
            return Object.FindObjectOfType<PauseScreenController>().transform.Find("Reassign/Controller" + row + "/Name").GetComponent<Text>().text;
        }

        [Fact]
        public void PausingStopsGameTimeAndResumeRestartsIt()
        {
            Press(KeyCode.Return);
            Assert.True(time.Time.IsPaused());
            Assert.NotNull(Object.FindObjectOfType<PauseScreenController>());
            Frames(30);

            Press(KeyCode.Z);

            Assert.False(time.Time.IsPaused());
            Assert.Null(Object.FindObjectOfType<PauseScreenController>());
            // No reassign took place, so the reassign callback given in the constructor never ran.
            Assert.Equal(0, reassignCalls);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void ReassigningSwapsControllersBetweenPlayers()
        {
            Press(KeyCode.Return);
            Frames(30);
            string firstKeys = ControllerName(0), secondKeys = ControllerName(1);
            // The two players must start with different controllers, or the swap could not be
            // seen.
            Assert.NotEqual(firstKeys, secondKeys);

            Press(KeyCode.DownArrow);
            Press(KeyCode.Z);          // open the reassign panel, over player 1's type
            Press(KeyCode.DownArrow);  // to player 1's controller
            Press(KeyCode.Z);
            Press(KeyCode.RightArrow); // swap with player 2
            Press(KeyCode.Z);

            Assert.Equal(secondKeys, ControllerName(0));
            Assert.Equal(firstKeys, ControllerName(1));
            // After the swap, player index 1's keyboard button map 4 names the key that player 0's
            // controller name began with, which is the part before " + ".
            Assert.Equal(Rewired.ReInput.players.GetPlayer(1).controllers.maps.GetFirstMapInCategory(Rewired.ReInput.controllers.Keyboard, 0).GetButtonMap(4).elementIdentifierName,
                         firstKeys.Substring(0, firstKeys.IndexOf(" + ")));
            Assert.True(time.Time.IsPaused());
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void QuitFromAFreeplayMinigameReturnsToFreeplay()
        {
            game.Save.saveData.Board.SetInitialMinigameOnlyState();
            Press(KeyCode.Return);
            Frames(30);

            // Two Down presses from resume land on quitToMenu, the third entry.
            Press(KeyCode.DownArrow);
            Press(KeyCode.DownArrow);
            Press(KeyCode.Z);
            Frames(60);

            // With the board in the minigame-only state, quitting returns to the freeplay board
            // scene, and time is no longer paused.
            Assert.Equal("Assets/Scenes/Board/MinigameFreeplay.unity", ActiveScene());
            Assert.False(time.Time.IsPaused());
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void CancellingTheReassignPanelReturnsToTheMainColumn()
        {
            Press(KeyCode.Return);
            Frames(30);
            Press(KeyCode.DownArrow);
            Press(KeyCode.Z);           // open the reassign panel
            Press(KeyCode.X);           // and close it again

            Assert.False(Object.FindObjectOfType<PauseScreenController>().transform.Find("Reassign").gameObject.activeSelf);
            // Closing the panel leaves the cursor on the reassign entry, so one Up reaches resume.
            Press(KeyCode.UpArrow);
            Press(KeyCode.Z);           // resume
            Assert.False(time.Time.IsPaused());
            Assert.Null(Object.FindObjectOfType<PauseScreenController>());
        }
    }
}
