/*
 * An AI state that picks a random conveyor from the live list AIController keeps for this player.
 * If that belt is not already running the wanted way, it hands over to a GoToPosAndDoThing state
 * that moves to the belt and presses A until the belt is. Difficulty fixes a reaction-delay range
 * and a move speed at construction.
 */
using UnityEngine;
using System.Collections.Generic;

using input.ai;
using player;
using shared;

using static minigame.BelowTheBelt.AIController;

using core;

using Random = core.Random;

namespace minigame.BelowTheBelt
{
    public class AISelectConveyor : State
    {
        private Transform playerObject;
        private List<Conveyor> targetConveyorStates;
        private float delayTimeMin, delayTimeMax, normalizedMoveSpeed;

        public AISelectConveyor(Transform playerObject, int playerIndex, AIController aiController, PlayerProfile.PlayerType aiDifficulty)
        {
            this.playerObject = playerObject;

            targetConveyorStates = aiController.GetConveyorListForPlayerIndex(playerIndex);

            // Hard reacts with no delay at full speed, Medium waits 0.25 to 0.6 s and moves at
            // 0.8, and every other type waits 0.5 to 1.1 s and moves at 0.6.
            delayTimeMin = aiDifficulty == PlayerProfile.PlayerType.AI_Hard ? 0f : (aiDifficulty == PlayerProfile.PlayerType.AI_Medium ? 0.25f : 0.5f);
            delayTimeMax = aiDifficulty == PlayerProfile.PlayerType.AI_Hard ? 0f : (aiDifficulty == PlayerProfile.PlayerType.AI_Medium ? 0.6f : 1.1f);
            normalizedMoveSpeed = aiDifficulty == PlayerProfile.PlayerType.AI_Hard ? 1f : (aiDifficulty == PlayerProfile.PlayerType.AI_Medium ? 0.8f : 0.6f);
        }

        /// <summary>
        /// Returns false on every path. A new state is offered through nextStates only when the
        /// list is non-empty and the chosen belt needs changing; otherwise nextStates stays as the
        /// base call set it.
        /// </summary>
        public override bool OnUpdate(float dt, out State[] nextStates)
        {
            base.OnUpdate(dt, out nextStates);

            if (targetConveyorStates.Count > 0)
            {
                // Go a conveyor that would take the ball to a target bin
                var target = targetConveyorStates[Random.Range(0, targetConveyorStates.Count)];
                if (!IsMovingInDesiredDirection(target.conveyor, target.isLeft))
                {
                    nextStates = new State[1] { new GoToPosAndDoThing(
                        () => new RandomDelay(delayTimeMin, delayTimeMax, null),
                        playerObject.GetComponentInChildren<CollisionProxy>().transform,
                        target.conveyor.transform,
                        null,
                        1f,
                        (GoToPosAndDoThing.ThingToDo)GoToPosAndDoThing.PressA,
                        normalizedMoveSpeed,
                        Vector3.right,
                        Vector3.up,
                        () => { return IsMovingInDesiredDirection(target.conveyor, target.isLeft); },
                        float.MaxValue)
                    {   // This is important, as each new AI state is constructed on every frame and would otherwise cancel out the input.
                        ShouldNotCleanInputOnExit = true,
                    } };
                }
            }

            return false;
        }

        /// <summary>
        /// A belt counts as wrong only at an end: a value of 1 or more is wrong for left, and 0 or
        /// less is wrong for right. Anything strictly between counts as correct for both
        /// directions.
        /// </summary>
        private static bool IsMovingInDesiredDirection(ConveyorController conveyor, bool shouldGoLeft)
        {
            return !((conveyor.NormalizedValue >= 1 && shouldGoLeft)
                || (conveyor.NormalizedValue <= 0 && !shouldGoLeft));
        }
    }
}
