using System;
using System.Collections.Generic;
using Tests.MinigameFrame;
using UnityEngine;
using Xunit;

namespace Tests.Minigames
{
    /// <summary>
    /// What the BobsledRun, CountOnIt and Dreams scenes add to a minigame scene: frames (of a given
    /// length) run until the rankings are saved.
    /// </summary>
    public abstract class RankedMinigameScene : MinigameScene
    {
        /// <summary>Runs until the minigame has saved its rankings; returns them.</summary>
        protected List<int> RunUntilRanked(float maxSeconds, Action eachFrame = null, float step = Step)
        {
            RunUntil(HasDeclaredWinners, maxSeconds, "the winners", eachFrame, step);
            Assert.Empty(Host.Exceptions);
            return new List<int>(Rankings());
        }
    }
}
