using System.Collections.Generic;
using core;
using core.command;
using input;
using player;
using player.integrationTest;
using UnityEngine;

namespace Tests.Shared
{
    /// <summary>
    /// The scene the shared parts run in: the game object with its save loaded, and players whose
    /// input events are recorded.
    /// </summary>
    public abstract class SharedScene : Scene
    {
        protected Game game;

        protected SharedScene()
        {
            game = CreateGame();
            Frames(1);
        }

        /// <summary>
        /// A profile with default data reading the given source, as the minigames' fake players make it.
        /// </summary>
        protected static PlayerProfile NewProfile(IInputSource source, int playerIndex = 0)
        {
            PlayerData data = PlayerDataDefault.GetDefault();
            data.PlayerIndex = playerIndex;
            PlayerProfile profile = PlayerProfile.Create(data);
            profile.SetInputSource(source, PlayerProfile.PlayerType.AI_Easy, false);
            return profile;
        }

        /// <summary>
        /// Counts what reaches a profile's input events.
        /// </summary>
        protected class Recorder
        {
            public int AHits, AReleases, BHits, PauseHits;
            public float Horizontal, Vertical;

            public Recorder(PlayerProfile profile)
            {
                profile.OnAButtonHit.Add(new ExecuteCommand(() => AHits++));
                profile.OnAButtonReleased.Add(new ExecuteCommand(() => AReleases++));
                profile.OnBButtonHit.Add(new ExecuteCommand(() => BHits++));
                profile.OnPauseButtonHit.Add(new ExecuteCommand(() => PauseHits++));
                profile.SendVertAndHorizInput.Add(new ExecuteWithArgsCommand<float>(2, args =>
                {
                    Vertical = args[0];
                    Horizontal = args[1];
                }));
            }
        }

        protected static T AddComponent<T>(GameObject gameObject, params object[] fieldsAndValues) where T : Component
        {
            T component = gameObject.AddComponent<T>();
            for (int i = 0; i < fieldsAndValues.Length; i += 2)
            {
                Set(component, (string)fieldsAndValues[i], fieldsAndValues[i + 1]);
            }
            return component;
        }
    }
}
