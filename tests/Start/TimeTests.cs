/*
 * Steps frames of 0.1 s to check that updaters registered for pause stop while no-pause updaters
 * keep running. It also checks how time scale applies, that a repeated pause keeps the scale, and
 * that a forced all-pause halts every updater.
 */
using core;
using Xunit;

namespace Tests.Start
{
    public class TimeTests : Scene
    {
        [Fact]
        public void PausingStopsPausedTimeAndUpdatersWhileNoPauseUpdatersGoOn()
        {
            Game game = CreateGame();
            Frames(1);
            float paused = 0f, noPause = 0f, gameDelta = -1f;
            game.Updater.RegisterForUpdate(t => paused += t);
            game.Updater.RegisterForUpdateNoPause(t => { noPause += t; gameDelta = time.Time.deltaTime; });

            // Ten frames of 0.1 s add 1 s to each counter.
            Frames(10, 0.1f);
            Assert.Equal(1f, paused, 3);
            Assert.Equal(1f, noPause, 3);

            time.Time.Pause();
            Assert.True(time.Time.IsPaused());
            // While paused only noPause grows, reaching 2, and the game delta seen inside it is 0.
            Frames(10, 0.1f);
            Assert.Equal(1f, paused, 3);
            Assert.Equal(2f, noPause, 3);
            Assert.Equal(0f, gameDelta);

            time.Time.Unpause();
            time.Time.timeScale = 0.5f;
            // At scale 0.5, paused gains 10 × 0.1 × 0.5 = 0.5 to reach 1.5, while noPause gains
            // the unscaled 1 to reach 3.
            Frames(10, 0.1f);
            Assert.Equal(1.5f, paused, 3);
            Assert.Equal(3f, noPause, 3);
            Assert.Equal(0.01f, UnityEngine.Time.fixedDeltaTime, 5);

            // A repeated pause must not lose the scale to come back to.
            time.Time.Pause();
            time.Time.Pause();
            time.Time.Unpause();
            Assert.Equal(0.5f, time.Time.timeScale);

            // A forced all-pause also stops no-pause updaters, so noPause stays at 3; toggling it
            // off restores the 0.5 scale.
            time.Time.ToggleForceAllPause();
            Frames(1, 0.1f);
            Assert.Equal(3f, noPause, 3);
            time.Time.ToggleForceAllPause();
            Assert.Equal(0.5f, time.Time.timeScale);
        }
    }
}
