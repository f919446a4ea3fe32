/*
 * AI state for a Blasteroids player that looks for something to fly at and then hands off to an
 * aim state. Each update it holds A, checks the short-range rays, and steers away from walls. It
 * then falls back to the long-range rays and then the 100-unit rays, and with nothing found it
 * queues a short wait state. Difficulty sets how far the long rays reach, how choosy short range
 * is, and how long the aim state delays and waits. An aim that times out makes the next
 * short-range pick skip the first hit.
 */
using core;
using input.ai;
using minigame.common;
using player;
using shared;
using shared.objectWith;
using UnityEngine;
using Random = core.Random;

namespace minigame.Blasteroids
{
    public class AIStateFindTarget : State
    {
        public AIStateFindTarget(Transform playerObject, PlayerProfile.PlayerType aiDifficulty)
        {
            // Easy gets no long range (0), medium gets 10 and hard gets 30. Only hard demands a
            // score of 5 at short range.
            float shortRangeDistance = 6f;
            float longRangeDistance = aiDifficulty == PlayerProfile.PlayerType.AI_Easy ? 0f : (
                aiDifficulty == PlayerProfile.PlayerType.AI_Medium ? 10f : 30f);
            int shortRankMinScore = aiDifficulty == PlayerProfile.PlayerType.AI_Hard ? 5 : 0;
            int longRangeMinScore = 0;

            // The aim delay range is 0–0.25 for hard, 0.5–1.5 for medium and 1.5–2.5 for easy. The
            // propel delay cap is 0, 1.5 and 2.25 in the same order.
            delayTimeMin = aiDifficulty == PlayerProfile.PlayerType.AI_Hard ? 0f : (
                aiDifficulty == PlayerProfile.PlayerType.AI_Medium ? 0.5f : 1.5f);
            delayTimeMax = aiDifficulty == PlayerProfile.PlayerType.AI_Hard ? 0.25f : (
                aiDifficulty == PlayerProfile.PlayerType.AI_Medium ? 1.5f : 2.5f);

            propelToTargetDelayMax = aiDifficulty == PlayerProfile.PlayerType.AI_Hard ? 0f : (
                aiDifficulty == PlayerProfile.PlayerType.AI_Medium ? 1.5f : 2.25f);

            Initialize(playerObject, shortRangeDistance, longRangeDistance, shortRankMinScore, longRangeMinScore);
        }

        private void Initialize(Transform playerObject, float shortRangeDistance, float longRangeDistance, int shortMinScore, int longMinScore)
        {
            this.playerObject = playerObject;
            // Each raycaster gets either a good-object filter or the wall filter. anyRange needs a
            // score of 1, though unhit DestroyAfterMultipleCollisions objects pass every good
            // filter.
            shortRange = new Raycaster(playerObject, (GameObject go) => { return IsGood(go, shortMinScore); }, null);
            longRange = new Raycaster(playerObject, (GameObject go) => { return IsGood(go, longMinScore); }, null);
            wallRange = new Raycaster(playerObject, null, IsBad);
            anyRange = new Raycaster(playerObject, (GameObject go) => { return IsGood(go, 1); }, null);
            // All four ray sets start at the player and share up and -forward; the last argument
            // is the reach set above, with anyRange at 100.
            shortRange.AddRays(
                Vector3.zero, Vector3.up, -Vector3.forward,
                6, 20f, shortRangeDistance
            );

            longRange.AddRays(
                Vector3.zero, Vector3.up, -Vector3.forward,
                10, 15f, longRangeDistance
            );

            wallRange.AddRays(
                Vector3.zero, Vector3.up, -Vector3.forward,
                3, 30f, shortRangeDistance
            );

            anyRange.AddRays(
                Vector3.zero, Vector3.up, -Vector3.forward,
                12, 15f, 100f
            );

            this.shortMinScore = shortMinScore;
        }

        private static bool IsGood(GameObject detected, int minScore)
        {
            // An object with DestroyAfterMultipleCollisions counts while it has taken no
            // collisions, whatever its score. Otherwise the object needs an Int component at or
            // above minScore.
            shared.DestroyAfterMultipleCollisions collisional = detected.GetComponent<shared.DestroyAfterMultipleCollisions>();
            if (collisional != null && collisional.numCollisionsSoFar == 0)
            {
                return true;
            }

            Int scoreHaver = detected.GetComponent<Int>();

            return scoreHaver != null && scoreHaver.Value >= minScore;
        }

        private static bool IsBad(GameObject detected)
        {
            WallTag isABadThingToHitBeeYatch = detected.GetComponent<WallTag>() as WallTag;

            return isABadThingToHitBeeYatch != null;
        }

        private Transform playerObject;
        private Raycaster shortRange;
        private Raycaster longRange;
        private Raycaster wallRange;
        private Raycaster anyRange;

        private int shortMinScore;

        /// <summary>
        /// Steering bias from the wall check, which GetHorizontalInput adds to the inherited
        /// horizontal input.
        /// </summary>
        private float inputAwayFromWall;

        private float delayTimeMin;
        private float delayTimeMax;
        private float propelToTargetDelayMax;

        private const float maxTimeAimedAtOrb_c = 2.5f;
        private bool didPreviouslyTimeout;

        public override void OnEnter()
        {
            base.OnEnter();

            // Starts drifting sideways at 0.1–0.4 in a random direction.
            horizontalInput = Random.Range(0.1f, 0.4f) * Random.Sign();
        }

        public override bool OnUpdate(float dt, out State[] nextStates)
        {
            base.OnUpdate(dt, out nextStates);

            // Holds A on every update, whatever target is found.
            isAButtonHit = true;

            GameObject[] detected;
            bool? didDetect;

            didDetect = shortRange.Evaluate(out detected);
            if (didDetect != null && (bool)didDetect && detected.Length > 0)
            {
                // After a timeout with several hits, picks a random index starting from 1, which
                // skips detected[0].
                if (didPreviouslyTimeout)
                {
                    didPreviouslyTimeout = false;
                    if (detected.Length > 1)
                    {
                        int aimTo = Random.Range(1, detected.Length);
                        nextStates = new State[] { GetAimState(detected[aimTo], shortMinScore) };
                        return false;
                    }
                }
                nextStates = new State[] { GetAimState(detected[0], shortMinScore) };
                return false;
            }

            var away = wallRange.Evaluate(Vector3.up, 0f, 1f);
            // A wall result that is not up and has x near 0 pushes with 1; otherwise the push is
            // the result's x. Mathf.Sign treats 0 as positive, and the drift is flipped to match
            // the push.
            bool isToTheSide = away != Vector3.up && Mathf.Approximately(away.x, 0f);
            inputAwayFromWall = isToTheSide ? 1f : away.x;
            if (Mathf.Sign(horizontalInput) != Mathf.Sign(inputAwayFromWall))
            {
                horizontalInput = -horizontalInput;
            }

            didDetect = longRange.Evaluate(out detected);
            if (didDetect != null && (bool)didDetect && detected.Length > 0)
            {
                nextStates = new State[] { GetAimState(detected[0], 0) };
                return false;
            }

            didDetect = anyRange.Evaluate(out detected);
            if (didDetect != null && (bool)didDetect && detected.Length > 0)
            {
                nextStates = new State[] { GetAimState(detected[0], 0) };
                return false;
            }

            // When nothing is seen anywhere, queues a wait state with both inputs off.
            nextStates = new State[] { new InputThenWaitForCondition(() => { return Random.RangeTimed(0.25f); }, 1f, new InputThenWaitForCondition.InputState[] { new InputThenWaitForCondition.InputState(false, false) }) };
            return false;
        }

        private State GetAimState(GameObject thingToTarget, int minScore)
        {
            // On each tick the aim state delays A by up to propelToTargetDelayMax. It drops the
            // target as soon as IsGood fails, for example when a DestroyAfterMultipleCollisions
            // object has taken a hit and has no qualifying score.
            StayAimedAt returnMe = new StayAimedAt(
                () => { return new RandomDelay(delayTimeMin, delayTimeMax); },
                () => { return playerObject.up; },
                () => { return thingToTarget.transform.position - playerObject.position; },
                -Vector3.forward,
                3.1f, 180f, false,
                true,
                (current) => {
                    StayAimedAt.DelayAOnTarget(current, propelToTargetDelayMax);
                    if (!IsGood(thingToTarget, minScore))
                    {
                        StayAimedAt.AdvanceState(current);
                    }
                }
            );

            // Targets without DestroyAfterMultipleCollisions get 2.5 s plus the propel delay, and
            // others get 7.5 s plus it; for easy that is 4.75 s and 9.75 s.
            bool isWall = thingToTarget.GetComponent<DestroyAfterMultipleCollisions>() == null;
            if (isWall)
            {
                returnMe.SetTimeout(maxTimeAimedAtOrb_c + propelToTargetDelayMax, () => { didPreviouslyTimeout = true; });
            }
            else
            {
                returnMe.SetTimeout(7.5f + propelToTargetDelayMax, () => { didPreviouslyTimeout = true; });
            }

            return returnMe;
        }

        public override float GetHorizontalInput()
        {
            // Example: an inherited 0.3 plus a wall push of -1 gives -0.7, and the sum is clamped
            // to -1..1.
            return Mathf.Clamp(base.GetHorizontalInput() + inputAwayFromWall, -1f, 1f);
        }
    }
}
