/*
 * Base for a scene's entry point, the object SceneChanger notifies on entering and leaving. On
 * entry it clears null updater registrations, becomes the game's current scene, and lets the
 * subclass assign player input sources. On exit it clears input sources of non-human players,
 * unregisters the pause handler, and lastly raises beforeSceneChange.
 */
using System.Collections.Generic;
using UnityEngine;

using core;
using time;
using player;
using input;
using System.Collections;

namespace shared
{
    public abstract class SceneEntryPoint : MonoBehaviour
    {
        protected time.PauseHandler pauseHandler = new time.PauseHandler();

        public event Callbacks.Void beforeSceneChange;

        public virtual void OnSceneEnter()
        {
            Game.Instance.Updater.UnregisterAllNulls();
            
            Game.Instance.SetAsCurrentScene(this);

            // Runs last, after this object has been set as the current scene.
            SetInputSourcesOnSceneEnter(Game.Instance.CurrentPlayers);
        }

        public virtual void OnSceneExit()
        {
            foreach (PlayerProfile p in Game.Instance.CurrentPlayers)
            {
                if (p.inputSourceType != PlayerProfile.PlayerType.Human)
                {
                    p.SetInputSource(null, p.inputSourceType, false);
                }
            }

            pauseHandler.UnregisterForPause();

            if (beforeSceneChange != null)
            {
                beforeSceneChange();
            }
        }

        public virtual void OnSceneStringDataReceived(string msg)
        {
            // Default for scenes that take no string data: it only logs a warning.
            core.Logger.Warning(string.Format("SceneEntryPoint did not expect string data. Received\"{0}\".", msg));
        }

        protected abstract void SetInputSourcesOnSceneEnter(IEnumerable<PlayerProfile> playerProfiles);
    }
}
