/*
 * Builds the list of states an AI player uses in this minigame: one state that walks to the real
 * target and presses A, several decoy states that walk to random points, and a final random delay.
 * Difficulty sets the number of decoys, the delay range, the chance of pressing A at a decoy and
 * the movement speed. Decoy points are drawn so they avoid a region registered through
 * SetAvoidBounds; until that is called, the avoid corner stays at (0, 0).
 */
using core;
using player;
using UnityEngine;
using input.ai;
using Random = core.Random;

namespace minigame.Smartography
{
    public static class SmartographyAI
    {
        public struct Data
        {
            public Data(int numFakeTargetsMin, int numFakeTargetsMax, float delayTimeMin, float delayTimeMax, float aButtonChance, float moveSpeedNormalized)
            {
                this.numFakeTargetsMin = numFakeTargetsMin;
                this.numFakeTargetsMax = numFakeTargetsMax;
                this.delayTimeMin = delayTimeMin;
                this.delayTimeMax = delayTimeMax;
                this.aButtonChance = aButtonChance;
                this.moveSpeedNormalized = moveSpeedNormalized;
            }
            public int numFakeTargetsMin, numFakeTargetsMax;
            public float delayTimeMin, delayTimeMax, aButtonChance, moveSpeedNormalized;
        }

        /// <summary>
        /// Shared by every AI: x is the right edge plus 1 and y is the bottom edge minus 1 of the
        /// last bounds given.
        /// </summary>
        static Vector2 avoidBoundsBRCorner_s;

        public static void SetAvoidBounds(Bounds bounds)
        {
            // Example: center (0, 2) and extents (3, 1) give a corner of (4, 0), so decoy points
            // with y above 0 and |x| below 4 are refused.
            avoidBoundsBRCorner_s = new Vector2(bounds.center.x + bounds.extents.x + 1, bounds.center.y - bounds.extents.y - 1);
        }

        private static Data GetAiData(PlayerProfile.PlayerType aiType)
        {
            // Any type other than AI_Hard or AI_Medium gets the last value in each chain.
            int numFakeTargetsMin = aiType == PlayerProfile.PlayerType.AI_Hard ? 0 : aiType == PlayerProfile.PlayerType.AI_Medium ? 1 : 2;
            int numFakeTargetsMax = aiType == PlayerProfile.PlayerType.AI_Hard ? 2 : aiType == PlayerProfile.PlayerType.AI_Medium ? 3 : 5;
            float delayTimeMin = 0.5f;
            float delayTimeMax = 3f;
            float aButtonChance = aiType == PlayerProfile.PlayerType.AI_Hard ? 0.1f : aiType == PlayerProfile.PlayerType.AI_Medium ? 0.125f : 0.15f;
            float moveSpeedNormalized = aiType == PlayerProfile.PlayerType.AI_Hard ? 1f : aiType == PlayerProfile.PlayerType.AI_Medium ? 0.8f : 0.8f;
            return new Data(numFakeTargetsMin, numFakeTargetsMax, delayTimeMin, delayTimeMax, aButtonChance, moveSpeedNormalized);
        }
        /// <summary>
        /// Gives fewer decoys and almost no A presses at decoys compared with GetAiData; its
        /// signature fits the difficultyData delegate that GetStates accepts.
        /// </summary>
        public static Data GetAltAiData(PlayerProfile.PlayerType aiType)
        {
            int numFakeTargetsMin = aiType == PlayerProfile.PlayerType.AI_Hard ? 0 : aiType == PlayerProfile.PlayerType.AI_Medium ? 1 : 2;
            int numFakeTargetsMax = aiType == PlayerProfile.PlayerType.AI_Hard ? 1 : aiType == PlayerProfile.PlayerType.AI_Medium ? 2 : 3;
            float delayTimeMin = 0.5f;
            float delayTimeMax = 3f;
            float aButtonChance = aiType == PlayerProfile.PlayerType.AI_Hard ? 0f : aiType == PlayerProfile.PlayerType.AI_Medium ? 0f : 0.05f;
            float moveSpeedNormalized = aiType == PlayerProfile.PlayerType.AI_Hard ? 1f : aiType == PlayerProfile.PlayerType.AI_Medium ? 0.8f : 0.8f;
            return new Data(numFakeTargetsMin, numFakeTargetsMax, delayTimeMin, delayTimeMax, aButtonChance, moveSpeedNormalized);
        }

        public static State[] GetStates(PlayerProfile.PlayerType aiType, Transform thisPlayer, Transform actualTarget, Vector2 gameSpaceBoundLower, Vector2 gameSpaceBoundUpper, Callbacks.URetT<Data, PlayerProfile.PlayerType> difficultyData = null)
        {
            // A supplied difficultyData replaces the default table.
            Data data = difficultyData != null ? difficultyData(aiType) : GetAiData(aiType);
            int numFakeTargets = Random.Range(data.numFakeTargetsMin, data.numFakeTargetsMax + 1);

            // Layout: index 0 is the real target, 1..numFakeTargets hold decoys, and the last slot
            // holds a trailing delay.
            State[] ret = new State[numFakeTargets + 2];
            // Follows actualTarget's transform and presses A there; the decoys below use a fixed
            // position instead.
            ret[0] = new GoToPosAndDoThing(() => new DoNothing(), thisPlayer, actualTarget, null, 0.25f, (GoToPosAndDoThing currentState) => currentState.PressA(), data.moveSpeedNormalized, Vector2.right, Vector2.up, null) { ShouldNotCleanInputOnExit = true };
            // The first decoy's side check compares against the real target's position.
            Vector3 prevPos = actualTarget.position;
            int i;
            for (i = 1; i <= numFakeTargets; i++)
            {
                // Declared inside the loop, so each decoy's lambda returns its own delay.
                RandomDelay delayState = new RandomDelay(data.delayTimeMin, data.delayTimeMax);
                Vector3 randPos;
                bool shouldRedo = false;
                do
                {
                    shouldRedo = false;
                    randPos = Random.RangeVector(gameSpaceBoundLower, gameSpaceBoundUpper);
                    // Refuses points above the corner's y and within |x| of its x, which treats
                    // the region as centred on x = 0; continue jumps to the while test, which
                    // loops again because shouldRedo is true.
                    if (randPos.y > avoidBoundsBRCorner_s.y && Mathf.Abs(randPos.x) < avoidBoundsBRCorner_s.x)
                    {
                        shouldRedo = true;
                        continue;
                    }
                    else
                    {
                        // When this point or the previous one lies above that line, both must
                        // share the sign of x, so consecutive points stay on one side.
                        if ((randPos.y > avoidBoundsBRCorner_s.y || prevPos.y > avoidBoundsBRCorner_s.y) && Mathf.Sign(prevPos.x) != Mathf.Sign(randPos.x))
                        {
                            shouldRedo = true;
                            continue;
                        }
                        // The first decoy always lies at or below the line.
                        if (i == 1 && randPos.y > avoidBoundsBRCorner_s.y)
                        {
                            shouldRedo = true;
                            continue;
                        }
                    }
                } while (Vector3.Distance(randPos, actualTarget.position) < 1f || shouldRedo);
                prevPos = randPos;
                ret[i] = new GoToPosAndDoThing(() => delayState, thisPlayer, null, randPos, 0.25f, (GoToPosAndDoThing currentState) =>
                {
                    // Rolled once per arrival: with aButtonChance 0.15, about 15% of decoy stops
                    // press A.
                    if (Random.Range(0f, 1f) < data.aButtonChance) currentState.PressA();
                }, data.moveSpeedNormalized, Vector2.right, Vector2.up, null) { ShouldNotCleanInputOnExit = true };
            }
            // After the loop, i equals numFakeTargets + 1, which is the last slot.
            ret[i] = new RandomDelay(data.delayTimeMin, data.delayTimeMax);

            return ret;
        }
    }
}
