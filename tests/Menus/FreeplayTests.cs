/*
 * Tests the minigame freeplay menu, starting from the main menu scene. The constructor registers
 * the fade prefab and a builder for the freeplay scene. It also registers the BalloonBrouhaha
 * scene with no builder and loads the main menu. Each test enters freeplay through EnterFreeplay,
 * reads the offered minigames as the label text of every brochure, and steers with key presses.
 */
using System.Collections.Generic;
using System.Linq;
using audio;
using ui;
using ui.mainMenu;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Menus
{
    public class FreeplayTests : MenuScene
    {
        private const string freeplayScene_c = "Scenes/Board/MinigameFreeplay";

        public FreeplayTests()
        {
            RegisterFade();
            Host.RegisterScene(freeplayScene_c, BuildFreeplayScene);
            // Registered without a builder, this scene gives the first test a target to change
            // into.
            Host.RegisterScene("Scenes/Minigame/BalloonBrouhaha", null);
            UnityEngine.SceneManagement.SceneManager.LoadScene("Scenes/Board/MainMenu");
        }

        /// <summary>
        /// The freeplay scene: its controller with the brochure prefab (a page with a label, a mesh and
        /// an animator), the rack, a camera, music and a cursor.
        /// </summary>
        private static void BuildFreeplayScene()
        {
            GameObject brochure = Host.NewPrefab("Test/Brochure");
            brochure.AddComponent<MinigameFreeplayBrochure>();
            brochure.AddComponent<Animator>();
            GameObject label = new GameObject("Label");
            label.transform.SetParent(brochure.transform, false);
            label.AddComponent<Text>();
            GameObject mesh = new GameObject("Mesh");
            mesh.transform.SetParent(brochure.transform, false);
            mesh.AddComponent<SkinnedMeshRenderer>().materials = new[] { new Material() };

            MinigameFreeplayController controller = Make<MinigameFreeplayController>("Freeplay");
            Set(controller, "brochurePrefab", brochure);
            Set(controller, "brochureContainer", Make<RectTransform>("Brochures").transform);
            Set(controller, "brochureRack", new GameObject("Rack"));
            Set(controller, "menuCursor", MakeCursor());
            Camera camera = Make<Camera>("Camera");
            camera.transform.position = new Vector3(0, 1, -10);
            Set(controller, "myCamera", camera);
            Set(controller, "musPlayer", Make<AudioPlayer>("Music"));
            Set(controller, "sfxUnfurl", Make<AudioPlayer>("Unfurl"));
        }

        private void EnterFreeplay()
        {
            // Minigame-only state is set before the scene change; the quit test expects it to be
            // cleared again.
            game.Save.saveData.Board.SetInitialMinigameOnlyState();
            game.SceneChanger.DoSceneChange(freeplayScene_c);
            Frames(1);
        }

        private static List<string> Offered()
        {
            // Order follows FindObjectsOfType, so the tests check only counts and membership.
            return Object.FindObjectsOfType<MinigameFreeplayBrochure>()
                .Select(b => b.GetComponentInChildren<Text>().text).ToList();
        }

        [Fact]
        public void UnlockedMinigamesAreOfferedAndChoosingOneChangesToItsScene()
        {
            EnterFreeplay();

            List<string> offered = Offered();
            // Fourteen base entries, Quit among them, and no variation while the unlock flag is
            // unset.
            Assert.Equal(14, offered.Count);
            Assert.Contains("FishBowl_freeplay", offered);
            Assert.Contains("PauseMenu_Quit", offered);
            Assert.DoesNotContain(offered, name => name.Contains("_alt"));

            // Z acts as A and picks the brochure the cursor starts on. The 240 frames cover the
            // fade and the scene change.
            Press(KeyCode.Z);
            Frames(240);

            Assert.Equal("Assets/Scenes/Minigame/BalloonBrouhaha.unity", ActiveScene());
        }

        [Fact]
        public void VariationsFollowTheUnlockFlagAndQuitReturnsToTheMenu()
        {
            game.Save.SetFlag("HasSeenMinigameUnlock", 1);
            EnterFreeplay();

            List<string> offered = Offered();
            // With the flag set, ten variations are added to the 14 base entries.
            Assert.Equal(14 + 10, offered.Count);
            Assert.Contains("Dreams_alt_freeplay", offered);

            // Quit is last in the sorted base block: the bottom row's far end.
            Press(KeyCode.DownArrow);
            Press(KeyCode.DownArrow);
            for (int i = 0; i < 3; i++)
            {
                Press(KeyCode.RightArrow);
            }
            Press(KeyCode.Z);
            Frames(240);

            Assert.Equal("Assets/Scenes/Board/MainMenu.unity", ActiveScene());
            // Quitting must also leave minigame-only mode.
            Assert.False(game.Save.saveData.Board.IsInMinigameOnly());
        }
    }
}
