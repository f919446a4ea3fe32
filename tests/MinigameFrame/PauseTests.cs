/*
 * Checks the minigame frame's pause screen and its mid-game player reassignment in board mode,
 * with a TestMinigameController in "Scenes/Minigame/Test". The first test steps through the stages
 * of a minigame. The pause key does nothing before the instructions are dismissed and shows the
 * can't-pause image during ready-go. Once the game has started it opens the pause screen, and the
 * controller's Lifetime stays frozen until the screen closes. The second test sets a player's type
 * directly and calls ChangeInputSourcesMidGame to check how AI sources are created, kept and
 * disposed.
 */
using System.Linq;
using System.Reflection;
using player;
using ui;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.MinigameFrame
{
    public class PauseTests : MinigameScene
    {
        /// <summary>
        /// Sets up board mode with all players at their default types, registers the FishBowl
        /// instruction videos the screen loads, and enters the test scene.
        /// </summary>
        private TestMinigameController Enter()
        {
            CreateMinigameGame(Mode.Board);
            RegisterInstructionVideos("FishBowl");
            EnterScene("Scenes/Minigame/Test", () => BuildController<TestMinigameController>("Minigame"));
            return Object.FindObjectOfType<TestMinigameController>();
        }

        /// <summary>
        /// The can't-pause prompt is recognised by a RawImage whose texture is named
        /// "INPUTCONFIG_P1_PAUSEBUTTON".
        /// </summary>
        private static bool IsCantPauseShown()
        {
            foreach (RawImage image in Object.FindObjectsOfType<RawImage>())
            {
                if (image.texture != null && image.texture.name == "INPUTCONFIG_P1_PAUSEBUTTON")
                {
                    return true;
                }
            }
            return false;
        }

        [Fact]
        public void PauseOpensOnlyAfterTheInstructionsAndPlayersCanBeReassignedFromIt()
        {
            TestMinigameController controller = Enter();
            // While the instructions screen is up, the pause key opens nothing and shows no
            // prompt.
            RunFor(0.5f);
            Press(PauseKeys[0]);
            Assert.Null(Object.FindObjectOfType<PauseScreenController>());
            Assert.False(IsCantPauseShown());

            // After everyone is ready but before the ready-go ends, pausing is refused and the
            // can't-pause image appears instead.
            ReadyAllPlayers();
            Press(PauseKeys[0]);
            Assert.False(controller.HasStarted);
            Assert.Null(Object.FindObjectOfType<PauseScreenController>());
            Assert.True(IsCantPauseShown());

            // Once HasStarted, the pause key opens the screen and time is paused, so Lifetime does
            // not grow over the next 0.5 s.
            RunUntil(() => controller.HasStarted, 2f, "the ready-go");
            Press(PauseKeys[0]);
            PauseScreenController pauseScreen = Object.FindObjectOfType<PauseScreenController>();
            Assert.NotNull(pauseScreen);
            Assert.True(time.Time.IsPaused());
            float lifetime = controller.Lifetime;
            RunFor(0.5f);
            Assert.Equal(lifetime, controller.Lifetime);

            // What player 1's reassign row sends when AI_Easy is picked.
            typeof(PauseScreenController).GetMethod("ReceivePlayerReassignRequest", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(pauseScreen, new object[] { 1, PlayerProfile.PlayerType.AI_Easy });
            // Player 0's A press confirms on the open screen and closes it.
            Press(AKeys[0]);

            Assert.False(time.Time.IsPaused());
            // The == compares through Unity's destroyed-object equality, which Assert.Null would
            // not use.
            Assert.True(pauseScreen == null);
            PlayerProfile player1 = game.CurrentPlayers[1];
            // Player 1 now has an easy AI source, the save records the new type, and the AI was
            // started once because the minigame is running.
            TestAIInput ai = Assert.IsType<TestAIInput>(player1.inputSource);
            Assert.Equal(new[] { PlayerProfile.PlayerType.Human, PlayerProfile.PlayerType.AI_Easy, PlayerProfile.PlayerType.Human, PlayerProfile.PlayerType.Human },
                game.Save.saveData.Board.Players.Select(p => p.InputType));
            Assert.Equal(1, ai.starts);
            RunFor(0.5f);
            // After the resume, 0.5 s (15 frames) adds to Lifetime again, inside a 0.4 to 0.6 s
            // window.
            Assert.InRange(controller.Lifetime, lifetime + 0.4f, lifetime + 0.6f);

            // Finishing the minigame ends the AI once.
            controller.Finish();
            Assert.Equal(1, ai.ends);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void AComputerPlayerTurnedBackToHumanLosesItsSourceAndNobodyGivenChangesNothing()
        {
            TestMinigameController controller = Enter();
            PlayerProfile player2 = game.CurrentPlayers[2];
            // The type is changed on the profile directly, and the controller is told about it
            // right after entering, before any further frame has run.
            player2.SetInputSource(player2.inputSource, PlayerProfile.PlayerType.AI_Hard);
            controller.ChangeInputSourcesMidGame(player2);
            TestAIInput ai = Assert.IsType<TestAIInput>(player2.inputSource);
            // The new AI has not been started here, but it is already registered among the
            // controller's Wanters.
            Assert.Equal(0, ai.starts);
            Assert.Contains(ai, controller.Wanters);

            // With no players given, the call leaves player 2's source as it was.
            controller.ChangeInputSourcesMidGame();
            Assert.Same(ai, player2.inputSource);

            player2.SetInputSource(player2.inputSource, PlayerProfile.PlayerType.Human);
            controller.ChangeInputSourcesMidGame(player2);

            // Switching back to Human disposes the AI, removes it from Wanters and gives the
            // player a human input source.
            Assert.True(ai.isDisposed);
            Assert.DoesNotContain(ai, controller.Wanters);
            Assert.IsType<input.InputSourceHuman>(player2.inputSource);
            Assert.Empty(Host.Exceptions);
        }
    }
}
