/*
 * Drives a built options menu with simulated key presses and checks what it changes: a volume and
 * a key remap that both survive into the save file, the language checks that swap the displayed
 * text and the stored preference, and SetupSlider's position-to-value mapping. The constructor
 * builds the menu from OptionsMenuParts, hands Initialize a callback that counts exits from the
 * menu, lets one frame pass and then activates it. Each test therefore starts inside an active
 * options menu.
 */
using System.IO;
using Rewired;
using ui;
using ui.mainMenu;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Menus
{
    public class OptionsMenuTests : MenuScene
    {
        private readonly OptionsMenuController options;
        private int cancels;

        public OptionsMenuTests()
        {
            options = OptionsMenuParts.Build(null);
            options.Initialize(() => cancels++);
            Frames(1);
            options.Activate();
        }

        private static KeyCode PlayerOneAKey()
        {
            // Reads player 0's first keyboard map in category 0 and returns the key bound to the
            // action described as "A Button". The remap test calls it both before and after
            // leaving the menu.
            ControllerMap map = ReInput.players.GetPlayer(0).controllers.maps.GetFirstMapInCategory(ReInput.controllers.Keyboard, 0);
            return map.GetFirstElementMapMatch(aem => aem.actionDescriptiveName == "A Button").keyCode;
        }

        [Fact]
        public void AChangedVolumeIsAppliedAndSavedAndARemappedKeyStaysAssigned()
        {
            Press(KeyCode.LeftArrow);   // the sound tab
            Press(KeyCode.Z);           // onto the master volume
            Frames(4);
            Host.SetKey(KeyCode.LeftArrow, true);
            Frames(60);                 // a second of a four-second full slide
            Host.SetKey(KeyCode.LeftArrow, false);
            Press(KeyCode.X);
            Assert.InRange(game.Save.saveData.AudioConfig.MasterVolume_All, 0.7, 0.8);

            Press(KeyCode.RightArrow);  // the input tab
            Press(KeyCode.Z);           // onto player 1's A button
            Press(KeyCode.Z);           // remap it: hold Q
            Host.SetKey(KeyCode.Q, true);
            Frames(60);
            Host.SetKey(KeyCode.Q, false);
            Frames(10);
            Assert.Equal(KeyCode.Q, PlayerOneAKey());
            Press(KeyCode.X);
            Press(KeyCode.X);           // leave the options menu, which saves
            Frames(2);

            // Only the final X leaves the options menu, so the cancel callback ran exactly once.
            Assert.Equal(1, cancels);
            Assert.Equal(KeyCode.Q, PlayerOneAKey());
            string saved = File.ReadAllText(SaveFilePath);
            // Contains matches any saved value that starts with 0.7, which agrees with the 0.7 to
            // 0.8 range asserted earlier.
            Assert.Contains("MasterVolume_All: 0.7", saved);
            Assert.Contains(ReInput.controllers.Keyboard.deviceInstanceGuid.ToString(), saved);
        }

        [Fact]
        public void TheSecondLanguageCheckSwitchesTextToJapaneseAndBackAndIsStored()
        {
            SelectableCallback[] checks = Get<SelectableCallback[]>(options.GetComponentInChildren<OptionsMenuDisplayController>(), "languageChecks");
            MenuCursor cursor = MakeCursor();
            TextPlus rank = Make<TextPlus>("Rank");
            rank.text = "OrdinalRankColored2";

            checks[1].OnSelect(cursor);
            Text quit = Make<Text>("Quit");
            quit.text = "PauseMenu_Quit";
            // The Quit text is created and given SetTextForCurrentLanguage only after the switch.
            // This checks that a new text picks up the language already in force.
            quit.gameObject.AddComponent<SetTextForCurrentLanguage>();
            // SetVerticesDirty makes the TextPlus rebuild, so actualOutputText reflects the
            // language now selected.
            rank.SetVerticesDirty();
            Frames(1);
            Assert.Equal("やめる", quit.text);
            Assert.Equal("<color=#BDBDBDFF>2位</color>", Get<string>(rank, "actualOutputText"));
            Assert.Equal(2, PlayerPrefs.GetInt("CurrentLanguage"));

            checks[0].OnSelect(cursor);
            rank.SetVerticesDirty();
            Assert.Equal("<color=#BDBDBDFF>2nd</color>", Get<string>(rank, "actualOutputText"));
            Assert.Equal(1, PlayerPrefs.GetInt("CurrentLanguage"));
        }

        [Fact]
        public void SliderPositionsMapToValuesPiecewiseBothWays()
        {
            var targets = new System.Collections.Generic.List<SetupSlider.SliderSpeed> { new SetupSlider.SliderSpeed(1, 0.5f), new SetupSlider.SliderSpeed(4, 1f) };
            // With speeds (1, 0.5) and (4, 1), positions 0 to 0.5 cover values 0 to 1, and
            // positions 0.5 to 1 cover values 1 to 4. So 0.25 gives 0.5, and 0.75 gives 1 + 0.5 ×
            // 3 = 2.5.
            Assert.Equal(0.5f, SetupSlider.SliderNormalizedToValue(0.25f, targets), 3);
            Assert.Equal(2.5f, SetupSlider.SliderNormalizedToValue(0.75f, targets), 3);
            Assert.Equal(4f, SetupSlider.SliderNormalizedToValue(1f, targets), 3);
            Assert.Equal(0.75f, SetupSlider.ValueToSliderNormalized(2.5f, targets), 3);
            Assert.Equal(0.25f, SetupSlider.ValueToSliderNormalized(0.5f, targets), 3);
            // The reverse mapping uses the same segments, and a value past the last target, 9,
            // clamps to position 1.
            Assert.Equal(1f, SetupSlider.ValueToSliderNormalized(9f, targets), 3);

            var none = new System.Collections.Generic.List<SetupSlider.SliderSpeed>();
            Assert.Equal(0.4f, SetupSlider.SliderNormalizedToValue(0.4f, none), 3);
            Assert.Equal(0.4f, SetupSlider.ValueToSliderNormalized(0.4f, none), 3);
        }
    }
}
