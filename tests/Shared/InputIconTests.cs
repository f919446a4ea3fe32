/*
 * Checks how input icons are resolved. Key names map to icon names, and after the generator is
 * rebuilt with one joystick added, each player's icon key resolves to a texture for its own
 * device. Going by the expected names, the pad belongs to player 1 and keyboards to players 2 to
 * 4. A left direction on a stick is expected as a new texture with an arrow drawn over the stick
 * picture, leaving the registered stick texture as it was.
 */
using core;
using input;
using player;
using shared;
using UnityEngine;
using Xunit;

namespace Tests.Shared
{
    public class InputIconTests : SharedScene
    {
        private static Texture2D Icon(string key)
        {
            return ResourceLoader.Get<Texture2D>(key, true);
        }

        [Fact]
        public void KeysAreNamedFromTheRenameFileAndOthersKeepTheirName()
        {
            // A renamed key takes its new name; a key that is not renamed, like F, keeps its name.
            Assert.Equal("Arrow_Left", KeyboardKeyname.GetIconName("LeftArrow"));
            Assert.Equal("Num_0", KeyboardKeyname.GetIconName("Keypad0"));
            Assert.Equal("F", KeyboardKeyname.GetIconName("F"));
        }

        [Fact]
        public void EachPlayerGetsTheIconsOfItsDeviceAndAStickGetsAnArrow()
        {
            Texture2D stick = new Texture2D(4, 4);
            stick.name = "360_LeftStick";
            // The stick starts fully transparent, so any coloured pixel later seen in the
            // composite came from the arrow.
            stick.SetPixels32(new Color32[16]);
            Texture2D arrow = new Texture2D(1, 1);
            arrow.SetPixels32(new[] { new Color32(255, 0, 0, 255) });
            Host.RegisterResource("Shared/UI/Input/Xbox360/360_LeftStick", stick);
            Host.RegisterResource("Shared/UI/Input/Others/DIRECTIONLEFT", arrow);
            Rewired.HostInput.AddJoystick("Pad");

            // Called after the textures and the pad are registered so the rebuilt icons can use
            // them.
            CompositeInputIconGenerator.Reinitialize();

            Assert.Equal("360_A", Icon("INPUTCONFIG_P1_ABUTTON").name);
            Assert.Equal("Keyboard_Black_F", Icon("INPUTCONFIG_P2_ABUTTON").name);
            Assert.Equal("Keyboard_Black_Num_0", Icon("INPUTCONFIG_P4_ABUTTON").name);
            Assert.Equal("Keyboard_Black_A", Icon("INPUTCONFIG_P2_DIRECTIONLEFT").name);
            Texture2D left = Icon("INPUTCONFIG_P1_DIRECTIONLEFT");
            Assert.NotSame(stick, left);
            // Index 2 * 4 is the first pixel of row 2 in the 4-pixel-wide texture: red in the
            // composite, still clear in the stick.
            Assert.Equal(new Color32(255, 0, 0, 255), left.GetPixels32()[2 * 4]);
            Assert.Equal(new Color32(0, 0, 0, 0), stick.GetPixels32()[2 * 4]);
            // Three keyboards to one pad: the keyboard stands for all, and the pad is listed.
            Assert.Same(Icon("INPUTCONFIG_P2_ABUTTON"), Icon("INPUTCONFIG_PALL_ABUTTON"));
            Assert.Equal("[[INPUTCONFIG_PALL_ABUTTON]] = [[INPUTCONFIG_P1_ABUTTON]] = [[INPUTCONFIG_P3_ABUTTON]] = [[INPUTCONFIG_P4_ABUTTON]]",
                         TextByLanguage.Get("INPUTCONFIG_GUIDE_A").Trim());
        }
    }
}
