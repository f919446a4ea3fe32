using System;
using System.Collections.Generic;
using player;
using shared;
using Tests.MinigameFrame;
using UnityEngine;
using Xunit;

namespace Tests.Minigames
{
    /// <summary>
    /// What the BalloonBrouhaha, BelowTheBelt, Blasteroids, SnowmanIsAnIsland and ZapBalloons
    /// scenes add to a minigame scene: character models with a face, and frames run until the
    /// rankings are saved.
    /// </summary>
    public abstract class MinigameWithModelsScene : MinigameScene
    {
        /// <summary>A character model for every character: an animator with a face.</summary>
        protected void RegisterCharacterModels(string modelName)
        {
            foreach (PlayerProfile p in game.CurrentPlayers)
            {
                GameObject model = Host.NewPrefab(p.ResourcesPath + "/" + modelName);
                model.AddComponent<Animator>();
                model.AddComponent<PlayerFaceAnimator>();
            }
        }

        /// <summary>Runs until the minigame has saved its rankings; returns them.</summary>
        protected List<int> RunUntilRanked(float maxSeconds, Action eachFrame = null)
        {
            RunUntil(HasDeclaredWinners, maxSeconds, "the winners", eachFrame);
            Assert.Empty(Host.Exceptions);
            return new List<int>(Rankings());
        }
    }
}
