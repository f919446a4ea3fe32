using System;
using System.Collections.Generic;
using player;
using shared;
using UnityEngine;
using Xunit;
using Tests.MinigameFrame;

namespace Tests.Minigames
{
    /// <summary>
    /// What the Lootenanny and Lumbersmack scenes add to a minigame scene: the game on the board with
    /// one physics step a frame, character models, animation end events, and frames run until the
    /// rankings are saved.
    /// </summary>
    public abstract class BoardMinigameScene : MinigameScene
    {
        protected void CreateBoardGame(params PlayerProfile.PlayerType[] types)
        {
            CreateMinigameGame(Mode.Board, types);
            // One physics step a frame keeps the long minigames quick to run.
            Time.fixedDeltaTime = Step;
        }

        /// <summary>A character model: an animator with a face, animator alerter and hold point.</summary>
        public static Animator Character(Transform parent)
        {
            GameObject model = Child(parent, "Character");
            Animator animator = model.AddComponent<Animator>();
            model.AddComponent<PlayerFaceAnimator>();
            model.AddComponent<AnimatorAlerter>();
            return animator;
        }

        /// <summary>
        /// Plays an animation's end event: every animator with the trigger set has it used up and
        /// its alerter tells "Animation ended".
        /// </summary>
        public static void EndAnimations(string trigger)
        {
            foreach (Animator animator in UnityEngine.Object.FindObjectsOfType<Animator>())
            {
                if (animator.GetBool(trigger))
                {
                    animator.ResetTrigger(trigger);
                    animator.GetComponent<AnimatorAlerter>().AlertObservers("Animation ended");
                }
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
