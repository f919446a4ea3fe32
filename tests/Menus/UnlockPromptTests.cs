/*
 * Checks MainMenuUnlockPrompt. ShouldDisplayPrompt turns true only once every listed minigame has
 * its completed flag, and the prompt built by MakePrompt fades in, closes on a press and records
 * that it was seen.
 */
using ui;
using ui.mainMenu;
using UnityEngine;
using Xunit;

namespace Tests.Menus
{
    public class UnlockPromptTests : MenuScene
    {
        private static readonly string[] minigames =
        {
            "FishBowl", "Blasteroids", "Lootenanny", "Lumbersmack", "QueasyBake", "BelowTheBelt", "BalloonBrouhaha_alt",
            "BobsledRun", "ZapBalloons", "Smartography", "Snowman", "CountOnIt", "MindGames", "Dreams"
        };

        private MainMenuUnlockPrompt MakePrompt()
        {
            MainMenuUnlockPrompt prompt = Make<MainMenuUnlockPrompt>("UnlockPrompt");
            RectTransform display = Make<RectTransform>("Display", prompt.transform);
            display.gameObject.SetActive(false);
            MakeCursor(display.transform, true);
            Set(prompt, "displaySequenceObject", display);
            Set(prompt, "arrowIconContainer", Make<RectTransform>("Arrows", prompt.transform));
            Set(prompt, "mainSelectable", Make<SelectablePlain>("Advance", prompt.transform));
            Set(prompt, "myCanvasGroup", prompt.gameObject.AddComponent<CanvasGroup>());
            return prompt;
        }

        [Fact]
        public void ThePromptShowsOnceEveryMinigameIsCompletedAndSetsTheFlagWhenDismissed()
        {
            // Stops before the last name, so the prompt stays hidden until Dreams is flagged.
            for (int i = 0; i < minigames.Length - 1; i++)
            {
                game.Save.SetFlag("CompletedMinigame_" + minigames[i], 1);
            }
            Assert.False(MainMenuUnlockPrompt.ShouldDisplayPrompt(game.Save));
            game.Save.SetFlag("CompletedMinigame_Dreams", 1);
            Assert.True(MainMenuUnlockPrompt.ShouldDisplayPrompt(game.Save));

            MainMenuUnlockPrompt prompt = MakePrompt();
            prompt.Initialize(game.MenuPlayer);
            // Seventy frames of 1/50 s give 1.4 s for the fade-in.
            Frames(70, 1f / 50f);
            Assert.Equal(1f, prompt.GetComponent<CanvasGroup>().alpha);
            Press(KeyCode.Z);
            Frames(30, 1f / 50f);

            // Unity's == treats a destroyed object as null, which Assert.Null would not, because
            // the C# reference itself remains.
            Assert.True(prompt == null);
            // The seen flag is now 1, after which ShouldDisplayPrompt is false again even though
            // every minigame is completed.
            Assert.Equal(1, game.Save.TryGetFlag(MainMenuUnlockPrompt.hasSeenUnlockFlag_c));
            Assert.False(MainMenuUnlockPrompt.ShouldDisplayPrompt(game.Save));
            Assert.Empty(Host.Exceptions);
        }
    }
}
