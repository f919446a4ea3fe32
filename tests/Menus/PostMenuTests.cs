/*
 * Plays the test minigame to chosen rankings in freeplay and in sequences, checks what the results
 * menu does next, and runs the main menu's solo shuffle against a music event. PlayToResults is
 * the shared path. It registers every listed minigame scene to build a TestMinigameController and
 * optionally changes scene. It then waits for the minigame, readies players if asked, declares the
 * rankings and finishes, and finally waits for the results menu and ends its intro. Sequence tests
 * call it once per turn and pass a null path after the first turn, because the next minigame is
 * loaded by Continue.
 */
using System.Collections.Generic;
using System.Linq;
using audio;
using minigame;
using minigame.common;
using player;
using shared;
using Tests.MinigameFrame;
using ui;
using ui.mainMenu;
using UnityEngine;
using Xunit;

namespace Tests.Menus
{
    /// <summary>
    /// The results menus after a minigame and the main menu's solo shuffle; a human's choice in the
    /// freeplay and sequence results menus is covered in tests/MinigameFrame/MinigameLifeTests.cs.
    /// </summary>
    public class PostMenuTests : MinigameScene
    {
        /// <summary>
        /// Every minigame scene of the list holds the test minigame; enters scenePath, plays it to
        /// the given rankings and lets the results menu's intro end.
        /// </summary>
        private PostMinigame_MenuController PlayToResults(string scenePath, bool readyUp, params int[] rankings)
        {
            RegisterInstructionVideos("FishBowl");
            foreach (board.MinigameDataSet.MinigameDataEntry entry in game.Save.saveData.MinigameList.Minigames)
            {
                // Every entry maps to the same builder, so whichever minigame a sequence picks,
                // its scene holds the test minigame.
                Host.RegisterScene("Scenes/Minigame/" + entry.SceneName, () => BuildController<TestMinigameController>("Minigame"));
            }
            if (scenePath != null)
            {
                game.SceneChanger.DoSceneChange(scenePath);
            }
            TestMinigameController controller = null;
            // The assignment inside the condition keeps the controller it found, so the later
            // steps can use it.
            RunUntil(() => (controller = Object.FindObjectOfType<TestMinigameController>()) != null, 5f, "the minigame");
            if (readyUp)
            {
                ReadyAllPlayers();
            }
            RunUntil(() => controller.HasStarted, 10f, "the ready-go");
            controller.rankingsToDeclare = rankings;
            controller.Finish();
            PostMinigame_MenuController menu = null;
            RunUntil(() => (menu = Object.FindObjectOfType<PostMinigame_MenuController>()) != null, 8f, "the results menu");
            AnimatorAlerter introEnd = Get<AnimatorAlerter>(menu, "resultsMenuIntroEndAlerter");
            // The intro alerter is fired only once something observes it, so the "Intro finished"
            // event has a listener. The 0.2 seconds that follow let the menu react.
            RunUntil(() => Get<List<core.IObserver>>(introEnd, "observers").Count > 0, 8f, "the results intro");
            AnimationEvent(introEnd, "Intro finished");
            RunFor(0.2f);
            return menu;
        }

        [Fact]
        public void WithOnlyComputerPlayersTheFreeplayResultsMenuContinuesByItself()
        {
            CreateMinigameGame(Mode.Freeplay);
            foreach (var data in game.Save.saveData.Board.Players)
            {
                // With every player set to easy AI there is no human to ready up, so readyUp is
                // false below.
                data.InputType = PlayerProfile.PlayerType.AI_Easy;
            }
            game.ReloadCurrentPlayers();

            PostMinigame_MenuController menu = PlayToResults("Scenes/Minigame/FishBowl", false, 4, 3, 2, 1);

            // Player 0 was ranked 4, and the output holds the key OrdinalRankColored4.
            Assert.Equal("OrdinalRankColored4", Get<TextPlus[]>(menu, "playerDraftOutputs")[0].text);
            RunUntil(() => ActiveScene() == "Assets/Scenes/Board/MinigameFreeplay.unity", 5f, "the freeplay menu");
            Assert.True(game.Save.saveData.Board.IsInMinigameOnly());
        }

        [Fact]
        public void ASequenceRunsItsMinigamesAndTheLeaderWinsWhenTheCountRunsOut()
        {
            CreateMinigameGame(Mode.Sequence);
            board.BoardData boardData = game.Save.saveData.Board;
            boardData.TurnTotal = 2;
            string first = MinigameSequenceRunner.GetNextMinigameScenePath(isFromMainMenu: true);

            PostMinigame_MenuController menu = PlayToResults(first, true, 2, 1, 3, 4);
            // With TurnTotal 2, one turn remains after the first, shown as 01.
            Assert.Equal("01 LeftOrRemaining", Get<TextPlus>(menu, "turnsLeftOutput").text);
            Press(AKeys[0]); // Continue
            RunUntil(() => boardData.CurrentTurn == 2, 5f, "the second turn");
            string second = "Assets/Scenes/Minigame/" + board.MinigameSelector.GetSceneName(boardData.Minigames[1]) + ".unity";
            RunUntil(() => ActiveScene() == second, 5f, "the second minigame");

            menu = PlayToResults(null, true, 3, 2, 1, 4);

            // The totals fit 3, 2, 1 and 0 points for ranks 1 to 4. Player 0 ranked 2 then 3, for
            // 2 + 1 = 3. Player 1 ranked 1 then 2, for 3 + 2 = 5. Player 2 got 1 + 3 = 4, and
            // player 3 got 0.
            Assert.Equal(new[] { 3, 5, 4, 0 }, boardData.Players.Select(p => p.Score));
            Assert.True(Get<IntegerMenu>(menu, "winnerMenu").gameObject.activeSelf);
            string winner = Get<TextPlus>(menu, "winnerNameOutput").text;
            // Player 1 leads alone, so the winner line names only them, with the singular suffix.
            Assert.Contains(">" + game.CurrentPlayers[1].CharacterName + "</color>WinnerSuffixSingular", winner);
            Assert.DoesNotContain(game.CurrentPlayers[2].CharacterName, winner);
            Press(AKeys[0]);
            RunUntil(() => ActiveScene() == "Assets/Scenes/Board/MainMenu.unity", 5f, "the main menu");
            Assert.False(boardData.IsInMinigameSequence());
        }

        [Fact]
        public void ASequenceOfFiveTurnsWithTwoMinigamesEnabledPlaysFiveAndShowsTheWinner()
        {
            CreateMinigameGame(Mode.Sequence);
            board.BoardData boardData = game.Save.saveData.Board;
            boardData.TurnTotal = 5;
            // Setting every entry after the first two to weight 0 leaves two minigames enabled.
            foreach (board.MinigameDataSet.MinigameDataEntry entry in game.Save.saveData.MinigameList.Minigames.Skip(2))
            {
                entry.SelectionWeight = 0;
            }
            PostMinigame_MenuController menu = PlayToResults(MinigameSequenceRunner.GetNextMinigameScenePath(isFromMainMenu: true), true, 1, 2, 3, 4);
            for (int turn = 2; turn <= 5; turn++)
            {
                // The count left is 6 - turn, so before turn 2 it reads 04 and before turn 5 it
                // reads 01.
                Assert.Equal((6 - turn).ToString("00") + " LeftOrRemaining", Get<TextPlus>(menu, "turnsLeftOutput").text);
                Press(AKeys[0]); // Continue
                // menu == null uses Unity's overloaded equality, which becomes true once the
                // results menu object has been destroyed.
                RunUntil(() => menu == null, 5f, "turn " + turn);
                menu = PlayToResults(null, true, 1, 2, 3, 4);
            }
            Assert.True(Get<IntegerMenu>(menu, "winnerMenu").gameObject.activeSelf);
        }

        [Fact]
        public void TheMenuMusicPlaysEachOfElevenSolosOnceBeforeRepeating()
        {
            CreateMinigameGame(Mode.Sequence);
            GameObject music = new GameObject("Music");
            AudioPlayer player = Audio(music.transform, "Player", "event:/Test/MenuMusic");
            // The shuffle is added while the object is inactive, so targetAudioPlayer is set
            // before its Awake and OnEnable run on activation.
            music.SetActive(false);
            Set(music.AddComponent<MainMenuSoloShuffle>(), "targetAudioPlayer", player);
            music.SetActive(true);

            MainMenuSoloShuffle shuffle = music.GetComponent<MainMenuSoloShuffle>();
            List<float> solos = new List<float>();
            float firstSwitch = 0f;
            // Each 0.1-second frame compares currentSoloIndex before and after. A change records
            // the SoloIndex parameter, and the time of the first change is frame × 0.1.
            for (int frame = 1; solos.Count < 12 && frame < 2000; frame++)
            {
                int before = Get<int>(shuffle, "currentSoloIndex");
                Host.Frame(0.1f);
                if (Get<int>(shuffle, "currentSoloIndex") != before)
                {
                    float value, final;
                    Assert.Equal(FMOD.RESULT.OK, player.audioEventInstance.getParameterValue("SoloIndex", out value, out final));
                    solos.Add(value);
                    firstSwitch = solos.Count == 1 ? frame * 0.1f : firstSwitch;
                }
            }

            // 24 × 60 / 130 ≈ 11.08 seconds, which falls inside the range with room for the
            // 0.1-second frames.
            Assert.InRange(firstSwitch, 11f, 11.2f); // 24 beats at 130 BPM
            // Sorting the first eleven values must give 0 to 10, so no solo repeats before all
            // have played. The twelfth value must equal the first.
            Assert.Equal(Enumerable.Range(0, 11).Select(i => (float)i), solos.Take(11).OrderBy(v => v));
            Assert.Equal(solos[0], solos[11]);
        }
    }
}
