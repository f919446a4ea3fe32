/*
 * Hides Updater's Update with one that signals no subscribers and only logs a warning.
 */
using core;

namespace time
{
    public class UpdaterNull : Updater
    {
        public new void Update()
        {
            Logger.Warning("Calling UpdaterNull's Update method. This shouldn't occur...");
        }
    }
}
