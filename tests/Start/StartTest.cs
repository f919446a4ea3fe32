/*
 * Checks that an IntroSceneController placed in the Intro scene moves to MainMenu within three
 * frames. Intro stays on the scene stack, the same game remains the singleton, and the controller
 * is gone with its scene.
 */
using System.Collections.Generic;
using shared;
using ui.mainMenu;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests.Start
{
    public class StartTest : Scene
    {
        [Fact]
        public void TheIntroHandsOverToTheMainMenu()
        {
            SceneManager.LoadScene("Scenes/Board/Intro");
            core.Game game = CreateGame();
            new GameObject("Intro").AddComponent<IntroSceneController>();

            Frames(3);

            Assert.Equal("Assets/Scenes/Board/MainMenu.unity", SceneManager.GetActiveScene().path);
            Assert.Equal(new[] { "Scenes/Board/Intro" }, Get<Stack<string>>(game.SceneChanger, "scenePathStack").ToArray());
            Assert.True(game == core.Game.Instance as core.Game);
            Assert.Null(Object.FindObjectOfType<IntroSceneController>());
        }
    }
}
