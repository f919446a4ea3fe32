/*
 * Tests how menu text is resolved through the language table. A Text carrying
 * SetTextForCurrentLanguage has its key replaced in place after one frame. TextPlus keeps the key
 * in text and builds what it shows in the private actualOutputText, with plain numbers passed
 * through. The second test checks that TextPlus shows one form of a two-form entry depending on
 * IsMasculine.
 */
using ui;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Menus
{
    public class LanguageTests : MenuScene
    {
        [Fact]
        public void MenuTextIsTakenFromTheLanguageFile()
        {
            Text label = Make<Text>("Quit");
            label.text = "PauseMenu_Quit";
            label.gameObject.AddComponent<SetTextForCurrentLanguage>();
            TextPlus rank = Make<TextPlus>("Rank");
            rank.text = "OrdinalRankColored2";
            TextPlus number = Make<TextPlus>("Number");
            number.text = "12";

            Frames(1);

            Assert.Equal("Quit", label.text);
            Assert.Equal("OrdinalRankColored2", rank.text);
            // The rank key is resolved into a colour-tagged ordinal, while text keeps the key.
            Assert.Equal("<color=#BDBDBDFF>2nd</color>", Get<string>(rank, "actualOutputText"));
            Assert.Equal("12", Get<string>(number, "actualOutputText"));
        }

        [Fact]
        public void TextPlusKeepsOneGenderedFormOnceAGenderIsChosen()
        {
            // The entry joins the masculine and feminine forms with genderSignifierTag_c.
            // SetVerticesDirty rebuilds the output after each change to IsMasculine.
            core.TextByLanguage.ForceAddKey("Test_Gendered", "\u00acHe won" + TextPlus.genderSignifierTag_c + "She won");
            TextPlus text = Make<TextPlus>("Gendered");
            text.text = "Test_Gendered";
            text.IsMasculine = false;
            text.SetVerticesDirty();
            Assert.Equal("She won", Get<string>(text, "actualOutputText"));

            text.IsMasculine = true;
            text.SetVerticesDirty();
            Assert.Equal("He won", Get<string>(text, "actualOutputText"));
        }
    }
}
