using System.Collections.Generic;
using minigame;
using player;
using shared;
using Tests.MinigameFrame;
using ui;
using UnityEngine;
using Xunit;

namespace Tests.Menus
{
    /// <summary>
    /// The results menus after a minigame; a human's choice in them is covered in
    /// tests/MinigameFrame/MinigameLifeTests.cs, with the board's results menu.
    /// </summary>
    public class PostMenuTests : MinigameScene
    {
        [Fact]
        public void WithOnlyComputerPlayersTheFreeplayResultsMenuContinuesByItself()
        {
            CreateMinigameGame(Mode.Freeplay);
            foreach (var data in game.Save.saveData.Board.Players)
            {
                data.InputType = PlayerProfile.PlayerType.AI_Easy;
            }
            game.ReloadCurrentPlayers();
            RegisterInstructionVideos("FishBowl");
            Host.RegisterScene("Scenes/Minigame/Test", () => BuildController<TestMinigameController>("Minigame"));
            game.SceneChanger.DoSceneChange("Scenes/Minigame/Test");
            TestMinigameController controller = Object.FindObjectOfType<TestMinigameController>();
            RunUntil(() => controller.HasStarted, 10f, "the ready-go");
            controller.rankingsToDeclare = new[] { 4, 3, 2, 1 };
            controller.Finish();
            RunUntil(() => Object.FindObjectOfType<PostMinigameFreeplayMenuController>() != null, 8f, "the results menu");
            PostMinigameFreeplayMenuController menu = Object.FindObjectOfType<PostMinigameFreeplayMenuController>();
            Assert.Equal("OrdinalRankColored4", Get<TextPlus[]>(menu, "playerDraftOutputs")[0].text);
            AnimatorAlerter introEnd = Get<AnimatorAlerter>(menu, "resultsMenuIntroEndAlerter");
            RunUntil(() => Get<List<core.IObserver>>(introEnd, "observers").Count > 0, 8f, "the results intro");

            AnimationEvent(introEnd, "Intro finished");

            Assert.True(Get<IntegerMenu>(menu, "resultsMenu").GetComponentInChildren<MenuCursor>() == null);
            RunUntil(() => ActiveScene() == "Assets/Scenes/Board/MinigameFreeplay.unity", 5f, "the freeplay menu");
            Assert.True(game.Save.saveData.Board.IsInMinigameOnly());
        }
    }
}
