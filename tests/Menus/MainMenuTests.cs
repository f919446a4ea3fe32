/*
 * Drives a hand-built main menu scene through simulated key presses and frame steps, then checks
 * cursor position, camera pose, the active scene and save data. The constructor registers the
 * fade, the setup menu parts and the main menu builder, and only then loads the intro scene.
 * BuildMainMenu fills the controller's serialized fields through Set and keeps it in the menu
 * field, which the tests read back through Get. Each scene test enters the main menu and sends
 * "Animation ended" to both alerters before the menu takes input.
 */
using System.Collections.Generic;
using System.Linq;
using audio;
using shared;
using ui;
using ui.mainMenu;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Menus
{
    public class MainMenuTests : MenuScene
    {
        /// <summary>
        /// The same key registers the builder and is passed to DoSceneChange, so the two uses must
        /// stay identical.
        /// </summary>
        private const string mainMenuScene_c = "Scenes/Board/MainMenu";
        /// <summary>
        /// Assigned only when the registered builder runs, so it stays null until a test changes to
        /// the main menu scene.
        /// </summary>
        private MainMenuController menu;

        public MainMenuTests()
        {
            // Every registration comes before LoadScene, so any scene reached from the intro can
            // already be built from these builders.
            RegisterFade();
            SetupMenuParts.Register();
            Host.RegisterScene(mainMenuScene_c, BuildMainMenu);
            UnityEngine.SceneManagement.SceneManager.LoadScene("Scenes/Intro");
        }

        /// <summary>
        /// The main menu scene: the camera, the logo and menu animators with their alerters, the
        /// menu (continue, play, options, quit), the setup and options menus, the monster background.
        /// </summary>
        private void BuildMainMenu()
        {
            menu = Make<MainMenuController>("MainMenu");
            Transform root = menu.transform;
            Set(menu, "setupMenuController", Make<SetupMenuController>("Setup", root));
            Set(menu, "optionsMenuController", OptionsMenuParts.Build(root));
            Camera camera = Make<Camera>("Camera", root);
            // The test after cancelling setup expects the camera back at exactly this position.
            camera.transform.position = new Vector3(5, 1, -10);
            Set(menu, "mainCamera", camera);
            Set(menu, "logoAnimator", Make<Animator>("Logo", root));
            Set(menu, "logoAnimatorAlerter", Make<AnimatorAlerter>("LogoAlerter", root));
            Set(menu, "menuAnimatorAlerter", Make<AnimatorAlerter>("MenuAlerter", root));
            Set(menu, "playerTitleVoiceClips", Make<AudioPlayer>("Voices", root));
            Set(menu, "musTitleTheme", Make<AudioPlayer>("Theme", root));

            IntegerMenu entries = Make<IntegerMenu>("Menu", root);
            Set(entries, "menuCursorBase", MakeCursor(entries.transform));
            Set(menu, "mainMenu", entries);
            Set(menu, "mainMenuAnimator", entries.gameObject.AddComponent<Animator>());
            List<SelectableBase> selectables = new List<SelectableBase>();
            // Each entry is placed one unit below the previous one, because Count is read before
            // the add: Continue at y 0, Play at -1, Options at -2, Quit at -3.
            foreach (string name in new[] { "Continue", "Play", "Options", "Quit" })
            {
                selectables.Add(MakeSelectable(name, entries.transform, new Vector3(0, -selectables.Count, 0)));
            }
            // Only Continue gets a CanvasGroup, since the tests read its alpha to tell dimmed
            // (0.3) from enabled (1).
            selectables[0].gameObject.AddComponent<CanvasGroup>();
            Set(menu, "mainMenuSelectables", selectables);
            Set(menu, "continueGameButton", selectables[0]);

            MenuBGMonsterSpawner spawner = Make<MenuBGMonsterSpawner>("Monsters", root);
            GameObject icon = Host.NewPrefab("Test/MonsterIcon");
            icon.AddComponent<RectTransform>();
            icon.AddComponent<RawImage>();
            Set(spawner, "monsterPrefab", icon);
            Set(spawner, "monsterIconContainer", Make<RectTransform>("Icons", spawner.transform));
            Set(spawner, "monsterIconContainerPrewarm", Make<RectTransform>("Prewarm", spawner.transform));
            // Six 1x1 textures give the spawner a pool of icons to pick from.
            Set(spawner, "possibleMonsterIcons", Enumerable.Range(0, 6).Select(i => new Texture2D(1, 1)).ToList());
            Set(menu, "menuBGMonsterSpawner", spawner);
            CanvasGroup group = Make<CanvasGroup>("MonsterGroup", root);
            Make<Image>("Scroll", group.transform);
            Set(menu, "menuBGMonsterSpawnerGroup", group);
        }

        private void EnterAndEndTheIntro()
        {
            game.SceneChanger.DoSceneChange(mainMenuScene_c);
            // Two frames let the scene change and the builder complete before the alerters are
            // fired.
            Frames(2);
            Get<AnimatorAlerter>(menu, "logoAnimatorAlerter").AlertObservers("Animation ended");
            Get<AnimatorAlerter>(menu, "menuAnimatorAlerter").AlertObservers("Animation ended");
        }

        private MenuCursor MainMenuCursor()
        {
            // Returns null while no active cursor sits over an element, which is how the tests
            // detect that the menu does not yet accept input.
            return Get<IntegerMenu>(menu, "mainMenu").GetComponentsInChildren<MenuCursor>().FirstOrDefault(c => c.gameObject.activeInHierarchy && c.currentlyOverElement != null);
        }

        [Fact]
        public void TheMenuBuildsAfterItsIntroWithoutContinueAndItsEntriesOpenTheirSubmenus()
        {
            game.SceneChanger.DoSceneChange(mainMenuScene_c);
            Frames(2);
            // Before either animation ends, no cursor is shown.
            Assert.Null(MainMenuCursor());
            Get<AnimatorAlerter>(menu, "logoAnimatorAlerter").AlertObservers("Animation ended");
            // The end of the logo animation enables the menu animator, but the cursor still waits
            // for the menu animation to end.
            Assert.True(Get<Animator>(menu, "mainMenuAnimator").enabled);
            Assert.Null(MainMenuCursor());
            Get<AnimatorAlerter>(menu, "menuAnimatorAlerter").AlertObservers("Animation ended");

            // With no game in progress, the cursor starts on Play and Continue stays dimmed.
            Assert.Equal("Play", MainMenuCursor().currentlyOverElement.name);
            Assert.Equal(0.3f, GameObject.Find("Continue").GetComponent<CanvasGroup>().alpha);
            // Pressing up from Play leaves the cursor on Play, so the dimmed Continue entry is
            // skipped.
            Press(KeyCode.UpArrow);
            Assert.Equal("Play", MainMenuCursor().currentlyOverElement.name);

            Press(KeyCode.DownArrow);   // options
            Press(KeyCode.Z);
            Frames(90);
            OptionsMenuController options = Get<OptionsMenuController>(menu, "optionsMenuController");
            Assert.NotNull(Get<MenuCursor>(options, "myCursor"));
            // The options menu turns the camera half round. The last argument is a rounding
            // precision of one decimal place.
            Assert.Equal(180f, Get<Camera>(menu, "mainCamera").transform.eulerAngles.y, 1);
            Press(KeyCode.X);
            Frames(90);
            // eulerAngles returns values in [0, 360), so the modulo maps a full turn back to 0.
            Assert.Equal(0f, Get<Camera>(menu, "mainCamera").transform.eulerAngles.y % 360f, 1);
            Assert.Equal("Play", MainMenuCursor().currentlyOverElement.name);

            Press(KeyCode.Z);           // play
            Frames(90);
            // Opening setup moves the camera to (0, 1, 0).
            Assert.Equal(new Vector3(0, 1, 0), Get<Camera>(menu, "mainCamera").transform.position);
            Assert.Equal("SETUP_MODE_BOARD", Object.FindObjectOfType<SetupSubmenuDirectional>().GetComponentInChildren<Text>().text);
            Press(KeyCode.X);           // cancelling the setup brings the menu back
            Frames(60);
            Assert.Equal(new Vector3(5, 1, -10), Get<Camera>(menu, "mainCamera").transform.position);
            Assert.Equal("Play", MainMenuCursor().currentlyOverElement.name);
        }

        [Fact]
        public void CompletingSetupStartsTheBoardWithTheChosenPlayers()
        {
            EnterAndEndTheIntro();
            Press(KeyCode.Z);           // play
            Frames(90);
            Press(KeyCode.Z);           // board mode
            Press(KeyCode.Z);           // four players
            SetupMenuParts.EndCharactersIntro();
            // These four presses choose the characters. The names shown afterwards, sorted by
            // object name, become the expected player order.
            foreach (KeyCode key in new[] { KeyCode.Z, KeyCode.F, KeyCode.O, KeyCode.Keypad0 })
            {
                Press(key);
            }
            string[] shown = Object.FindObjectsOfType<CharacterSelectInfo>().OrderBy(i => i.name)
                .Select(i => i.transform.Find("Name").GetComponent<Text>().text).ToArray();
            Press(KeyCode.Z);           // the board
            Press(KeyCode.Z);           // 10 turns
            Press(KeyCode.Z);           // ready
            Frames(60);

            // After ten turns are chosen and ready is confirmed, the board scene loads with turn 1
            // of 10, and every player is human with the characters that were shown.
            Assert.Equal("Assets/Scenes/Board/TicketToMetroBoard.unity", ActiveScene());
            board.BoardData boardData = game.Save.saveData.Board;
            Assert.True(boardData.IsInBoard());
            Assert.Equal(10, boardData.TurnTotal);
            Assert.Equal(1, boardData.CurrentTurn);
            Assert.Equal(shown, boardData.Players.Select(p => p.Character).ToArray());
            Assert.Equal(shown, game.CurrentPlayers.Select(p => p.CharacterName).ToArray());
            Assert.All(game.CurrentPlayers, p => Assert.Equal(player.PlayerProfile.PlayerType.Human, p.inputSourceType));
            Assert.True(game.Save.saveData.IsGameInProgress());
        }

        [Fact]
        public void WithASequenceInProgressContinueLeadsFirstAndResumesTheSequence()
        {
            // Seeding a minigame sequence before entering the menu enables Continue and makes it
            // the first entry.
            game.Save.saveData.Board.SetInitialMinigameSequenceState();
            EnterAndEndTheIntro();
            Assert.Equal("Continue", MainMenuCursor().currentlyOverElement.name);
            Assert.Equal(1f, GameObject.Find("Continue").GetComponent<CanvasGroup>().alpha);

            // Because Continue now leads, Play is one press down.
            Press(KeyCode.DownArrow);   // play, one place further down
            Press(KeyCode.Z);
            Frames(90);
            Assert.NotNull(Object.FindObjectOfType<SetupSubmenuDirectional>());
            Press(KeyCode.X);
            Frames(60);
            Press(KeyCode.Z);           // continue
            Frames(60);

            board.BoardData boardData = game.Save.saveData.Board;
            // Continue resumes the sequence by loading the scene of its first minigame.
            Assert.Equal("Assets/Scenes/Minigame/" + board.MinigameSelector.GetSceneName(boardData.Minigames[0]) + ".unity", ActiveScene());
            Assert.True(boardData.IsInMinigameSequence());
        }

        [Fact]
        public void AnEntryDisabledInAMenuLeavesTheOthersTheirIndices()
        {
            // Builds a standalone menu with no scene and three entries stacked downward at y 0, -1
            // and -2.
            IntegerMenu entries = Make<IntegerMenu>("Entries");
            Set(entries, "menuCursorBase", MakeCursor(entries.transform));
            SelectableBase[] options = { MakeSelectable("A", null, Vector3.zero), MakeSelectable("B", null, Vector3.down), MakeSelectable("C", null, 2 * Vector3.down) };
            List<int> chosen = new List<int>();
            entries.Initialize((selection, playerIndex) => chosen.Add(selection), options, Vector2.down);
            // B is disabled before the cursor is added.
            entries.DisableSelectable(1);
            entries.AddCursor(game.MenuPlayer, 0);

            // The callback receives 2 for C, its original index, so disabling B does not renumber
            // the entries after it.
            Press(KeyCode.DownArrow);
            Press(KeyCode.DownArrow);
            Press(KeyCode.Z);
            Assert.Equal(new[] { 2 }, chosen);
            // Disabling an entry also turns off that selectable's component.
            entries.DisableSelectable(2);
            Assert.False(options[2].enabled);
        }
    }
}
