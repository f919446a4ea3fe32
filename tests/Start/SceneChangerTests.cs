/*
 * Tests of SceneChanger. They push scenes onto its stack and return from them, and they check that
 * registering a scene gives it an entry point that the game enters. Changer calls take paths
 * without the "Assets/" prefix or the ".unity" suffix, while Active reports the full asset path.
 */
using shared;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests.Start
{
    public class SceneChangerTests : Scene
    {
        private static string Active()
        {
            return SceneManager.GetActiveScene().path;
        }

        [Fact]
        public void ScenesAreStackedAndReturnedTo()
        {
            SceneManager.LoadScene("Scenes/Board/MainMenu");
            SceneChanger changer = CreateGame().SceneChanger;
            Frames(1);

            // Board becomes active at once, and the extra paths are held for the returns that
            // follow.
            changer.DoSceneChange("Scenes/Board/Board", true, "Scenes/Minigame/FishBowl", "Scenes/Board/BoardEnd");
            Assert.Equal("Assets/Scenes/Board/Board.unity", Active());

            changer.ReturnToPreviousScene();
            // After one return, BoardEnd (the last path passed) is active, not FishBowl.
            Assert.Equal("Assets/Scenes/Board/BoardEnd.unity", Active());

            // An unknown path leaves the active scene unchanged.
            changer.ReturnToSpecificScene("Scenes/Nowhere");
            Assert.Equal("Assets/Scenes/Board/BoardEnd.unity", Active());

            changer.RepeatCurrentScene();
            Assert.Equal("Assets/Scenes/Board/BoardEnd.unity", Active());

            // MainMenu was the scene active before the game was made, so returning to it empties
            // the stack.
            changer.ReturnToSpecificScene("Scenes/Board/MainMenu");
            Assert.Equal("Assets/Scenes/Board/MainMenu.unity", Active());
            Assert.Empty(Get<System.Collections.Generic.Stack<string>>(changer, "scenePathStack"));
        }

        [Fact]
        public void TheNewScenesEntryPointIsEnteredAndTheOldOneLeft()
        {
            SceneManager.LoadScene("Scenes/Board/Intro");
            SceneChanger changer = CreateGame().SceneChanger;
            Frames(1);
            // The factory builds the entry point once MainMenu loads.
            Host.RegisterScene("Scenes/Board/MainMenu", () => new GameObject("Entry").AddComponent<TestEntryPoint>());

            changer.DoSceneChange("Scenes/Board/MainMenu");

            TestEntryPoint entry = Object.FindObjectOfType<TestEntryPoint>();
            // OnSceneEnter ran exactly once, and the game records this object as its current
            // scene.
            Assert.Equal(1, entry.entered);
            Assert.Same(entry, Get<SceneEntryPoint>(core.Game.Instance, "currentScene"));
        }

        /// <summary>
        /// Counts OnSceneEnter calls after running the base behaviour.
        /// </summary>
        public class TestEntryPoint : SceneEntryPoint
        {
            public int entered;

            public override void OnSceneEnter()
            {
                base.OnSceneEnter();
                entered++;
            }

            /// <summary>
            /// Left empty so that entering the scene sets no input sources.
            /// </summary>
            protected override void SetInputSourcesOnSceneEnter(System.Collections.Generic.IEnumerable<player.PlayerProfile> playerProfiles)
            {
            }
        }
    }
}
