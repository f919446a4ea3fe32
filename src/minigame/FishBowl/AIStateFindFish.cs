/*
 * AI state that chooses a fish to bowl at. The constructor loads a detector prefab for the
 * difficulty and registers this state with its vision region, so HandleCollisionEnter and
 * HandleCollisionExit keep fishInRange current. Each update picks a random fish in range, shifts
 * it sideways by a random aim error, and accepts it only if the predicted lead stays within 16
 * degrees and the fish's value reaches the minimum. An accepted fish hands control to a
 * StayAimedAt state that tracks it. That state's first delegate goes on to wait for this player's
 * retrieval-ended message and then a random delay.
 */
using core;
using core.command;
using input;
using input.ai;
using player;
using shared;
using shared.objectWith;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = core.Random;
using Logger = core.Logger;

namespace minigame.FishBowl
{
    public class AIStateFindFish : State, IHaveCollisionProxy
    {
        private CollisionProxy visionRegion;
        private List<GameObject> fishInRange;

        private double minScoreToTarget;
        private FishBowlPlayer correspondingPlayer;
        private AIDetectorData aiData;

        public AIStateFindFish(FishBowlPlayer correspondingPlayer, PlayerProfile.PlayerType aiDifficulty)
        {
            // Any type other than AI_Hard or AI_Medium loads the Easy detector.
            string detectorResourceName = "Minigame/FishBowl/FishAIDetectors_" + (aiDifficulty == PlayerProfile.PlayerType.AI_Hard ? "Hard" : (aiDifficulty == PlayerProfile.PlayerType.AI_Medium ? "Medium" : "Easy"));
            GameObject detectorControlObject = ResourceLoader.Instantiate(detectorResourceName, false, correspondingPlayer.transform.parent);
            AIDetectorData aiData = detectorControlObject.GetComponentOrThrow<AIDetectorData>();

            Initialize(aiData.visionRegion, correspondingPlayer, aiData);
        }

        private void Initialize(CollisionProxy visionRegion, FishBowlPlayer correspondingPlayer, AIDetectorData aiData)
        {
            this.visionRegion = visionRegion;
            this.visionRegion.RegisterHandler(this);
            this.fishInRange = new List<GameObject>();

            this.minScoreToTarget = aiData.minScoreForAim;
            this.correspondingPlayer = correspondingPlayer;
            this.aiData = aiData;
        }

        public override bool OnUpdate(float dt, out State[] nextStates)
        {
            base.OnUpdate(dt, out nextStates);

            // With no fish in range, this state stays and nextStates is left as the base set it.
            if (fishInRange.Count == 0)
                return false;

            // we might find a better target later, but let's go ahead and fill this spot with...someone!
            GameObject randomFish = fishInRange[Random.Range(0, fishInRange.Count)];
            // The sideways miss is drawn once in [-inaccuracy, inaccuracy] and reused by the
            // tracking delegates below, so the AI keeps the same error for this target.
            Vector3 inaccuracy = Random.Range(-this.aiData.inaccuracy, this.aiData.inaccuracy) * Vector3.right;
            Quaternion getForwardForFishSpeed;
            if (GetAdjustmentForTargetFishSpeed(randomFish.GetComponent<Rigidbody>(), randomFish.transform.position + inaccuracy, out getForwardForFishSpeed))
            {
                double value = randomFish.GetComponentOrThrow<shared.objectWith.Double>().Value;
                // A fish below the threshold is skipped, and another random pick is tried next
                // update.
                if (value >= minScoreToTarget)
                {
                    string msgForNextBowlReady = string.Format("RetrievalAnim_ended {0}", correspondingPlayer.playerIndex);
                    StayAimedAt targetTrackerState = new StayAimedAt(
                        delegate
                    {
                        return new IdleUntilMessage(msgForNextBowlReady, () => new RandomDelay(aiData.delayTimeMin, aiData.delayTimeMax, null));
                    }, 
                        delegate
                    {
                        // The aim delegate throws once the chosen fish has left the vision region.
                        if (!fishInRange.Contains(randomFish))
                        {
                            throw new InvalidOperationException("Signaling StayAimedAt that fish target is out of range.");
                        }
                        return getForwardForFishSpeed * correspondingPlayer.transform.forward;
                    }, 
                        delegate
                    {
                        // Y is zeroed, so the target direction lies flat on the ground plane.
                        return (randomFish.transform.position - correspondingPlayer.transform.position + inaccuracy).MultiplyBy(1, 0, 1);
                    }, Vector3.up, 1f, 100f, true, false, StayAimedAt.PushAOnTarget, true, false);
                    targetTrackerState.ShouldNotCleanInputOnExit = true;
                    nextStates = new State[] { targetTrackerState };
                    return false;
                }
            }

            return false;
        }

        private bool GetAdjustmentForTargetFishSpeed(Rigidbody targetFish, Vector3 targetFishPosition, out Quaternion rotation)
        {
            rotation = Quaternion.identity;

            // Only the fish's sideways velocity is used.
            float fishDirection = targetFish.velocity.x;   //(negative with strafe movement speed)
            Vector3 fishDeltaPos = targetFishPosition - correspondingPlayer.transform.position;
            float fwdDistToFish = fishDeltaPos.z;

            // The travel time to the fish's depth. For example, 10 units forward at a bowl speed
            // of 5 gives 2 s.
            float travelTime = fwdDistToFish / correspondingPlayer.BowlSpeed;   // in seconds
            // Example: a sideways fish speed of 3 with BowlSpeed 5 gives Atan2(-3, 5), about -31
            // degrees.
            float angle = Mathf.Atan2(-fishDirection, correspondingPlayer.BowlSpeed) * Mathf.Rad2Deg;

            // Example: an offset of (2, 0, 10), fish X speed 3 and BowlSpeed 5 give travelTime 2
            // and a predicted offset of (8, 0, 10). That is about 38.7 degrees, so the fish is
            // rejected.
            float angleToFish = Vector3.Angle(Vector3.forward, (fishDeltaPos.AddTo(fishDirection * travelTime, 0, 0)));
            if (Mathf.Abs(angleToFish) > 16)
                return false;

            rotation = Quaternion.AngleAxis(angle, Vector3.up);
            return true;
        }

        public void HandleCollisionEnter(GameObject other, string args)
        {
            if (this.fishInRange.Contains(other))
                Logger.Warning(string.Format("Received collision enter for object {0} by region #{1}, but it was already detected.", other.name, args));

            // The object is added even when already present. List.Remove on exit drops one copy,
            // so a repeated enter leaves a copy behind.
            this.fishInRange.Add(other);
        }

        public void HandleCollisionExit(GameObject other, string args)
        {
            if (!this.fishInRange.Contains(other))
                Logger.Warning(string.Format("Received collision exit for object {0} by region #{1}, but it wasn't previously detected.", other.name, args));

            this.fishInRange.Remove(other);
        }
    }
}
