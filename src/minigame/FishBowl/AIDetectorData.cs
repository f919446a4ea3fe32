/*
 * Holds per-difficulty tuning for the fish-bowl AI: its vision trigger, the minimum fish value
 * worth aiming at, a delay range and the aim error.
 */
using shared;

using UnityEngine;

namespace minigame.FishBowl
{
    public class AIDetectorData : MonoBehaviour
    {
        public CollisionProxy visionRegion;
        public double minScoreForAim;
        public float delayTimeMin, delayTimeMax;
        [Tooltip("Error to multiply onto target vector, to reduce accuracy with distance for the AI's difficulty level. Should be nonnegative.")]
        public float inaccuracy;
    }
}
