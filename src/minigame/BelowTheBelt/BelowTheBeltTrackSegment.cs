/*
 * Describes one piece of the track: where it ends, its checkpoints, the attribute flags it
 * reports, and how it scales its conveyors and box spawners to its place in the run. Initialize
 * takes the segment's position as a fraction of the run and collects the child spawners. It then
 * applies the chosen difficulty method, using multipliers read from difficultyValues.
 */
using UnityEngine;
using shared;
using System.Collections.Generic;
using System;
using minigame.BobsledRunGame;

namespace minigame.BelowTheBelt
{
    public class BelowTheBeltTrackSegment : MonoBehaviour
    {
        [Serializable]
        public class DifficultyValue
        {
            /// <summary>
            /// Entries are checked in list order and the first whose max is above the index wins,
            /// so keep them in rising order.
            /// </summary>
            public float normalizedSegmentIndexMax;
            public float multiplierMin, multiplierMax;
        }
        [Serializable]
        public class DifficultiesList
        {
            public List<DifficultyValue> values;
        }

        public Vector3 EndPosition
        {
            // The stored offset is added without rotation or scale.
            get { return endPos + transform.position; }
        }

        [SerializeField]
        private Vector3 endPos;
        [SerializeField]
        public shared.objectWith.Int[] Checkpoints;
        [SerializeField, Tooltip("If this segment should adjust its difficulty somehow, it will do so as defined by this method.")]
        private DifficultyAdjustMethods difficultyAdjustMethod;
        [SerializeField, Tooltip("Specify as many as are needed for the chosen difficultyAdjustMethod; within each, specify any number of ranges to lerp between to adjust the target values.")]
        private DifficultiesList[] difficultyValues;
        public enum DifficultyAdjustMethods
        {
            None = 0,
            SetConveyorSpeed = 1,
            SetSpawnRate = 2,
            SetSpeedThenSpawnRate = 3
        }

        public IEnumerable<BelowTheBeltAltBoxSpawner> mySpawners;

        [SerializeField, Tooltip("It's a Flags enum but I don't want to do the editor code, so just make a list.")]
        private BelowTheBeltAltSegmentAttributeWatcher.Attribute[] attributes;

        public BelowTheBeltAltSegmentAttributeWatcher.Attribute GetAttributes()
        {
            // ORs every listed flag together; an empty list gives None, and repeated flags change
            // nothing.
            BelowTheBeltAltSegmentAttributeWatcher.Attribute ret = BelowTheBeltAltSegmentAttributeWatcher.Attribute.None;
            for(int i = 0; i < attributes.Length; i++)
            {
                ret |= attributes[i];
            }
            return ret;
        }

        public void Initialize(float normalizedSegmentIndex)
        {
            // Spawners must be gathered first, because the spawn-rate adjustment iterates over
            // them.
            mySpawners = transform.GetComponentsInChildren<BelowTheBeltAltBoxSpawner>();
            InitializeDifficulty(normalizedSegmentIndex);
        }

        private void InitializeDifficulty(float normalizedSegmentIndex)
        {
            if (difficultyAdjustMethod == DifficultyAdjustMethods.None)
            {
                return;
            }
            else if (difficultyAdjustMethod == DifficultyAdjustMethods.SetConveyorSpeed)
            {
                DifficultyAdjust_SetConveyorSpeed(this, normalizedSegmentIndex, 0);
            }
            else if (difficultyAdjustMethod == DifficultyAdjustMethods.SetSpawnRate)
            {
                DifficultyAdjust_SetSpawnRate(this, normalizedSegmentIndex, 0);
            }
            else if(difficultyAdjustMethod == DifficultyAdjustMethods.SetSpeedThenSpawnRate)
            {
                DifficultyAdjust_SetConveyorSpeed(this, normalizedSegmentIndex, 0);
                DifficultyAdjust_SetSpawnRate(this, normalizedSegmentIndex, 1);
            }
        }

        /// <summary>
        /// Picks the first entry whose max exceeds the index and lerps between its min and max with
        /// t = index × 2, which Mathf.Lerp clamps to 0..1. Example: index 0.25 with an entry of
        /// {max 0.5, min 1, max 2} gives Lerp(1, 2, 0.5) = 1.5, and any index from 0.5 up reaches
        /// the entry's max value. If no entry matches, it returns 1 and the segment is left
        /// unchanged.
        /// </summary>
        private static float GetMultiplier(BelowTheBeltTrackSegment target, float normalizedSegmentIndex, int difficultyValuesIndex)
        {
            DifficultiesList diffs = target.difficultyValues[difficultyValuesIndex];

            float dummyMultiplier = 0f;
            for (int i = 0; i < diffs.values.Count; i++)
            {
                if (diffs.values[i].normalizedSegmentIndexMax > normalizedSegmentIndex)
                {
                    dummyMultiplier = Mathf.Lerp(diffs.values[i].multiplierMin, diffs.values[i].multiplierMax, normalizedSegmentIndex * 2f);
                    return dummyMultiplier;
                }
            }

            return 1f;
        }

        private static void DifficultyAdjust_SetConveyorSpeed(BelowTheBeltTrackSegment target, float normalizedSegmentIndex, int difficultyValuesIndex)
        {
            var conveyors = target.gameObject.GetComponentsInChildren<ConveyorController>();
            float mult = GetMultiplier(target, normalizedSegmentIndex, difficultyValuesIndex);

            foreach (var conveyor in conveyors)
            {
                conveyor.MultiplyMaxSpeed(mult);
            }
        }

        private static void DifficultyAdjust_SetSpawnRate(BelowTheBeltTrackSegment target, float normalizedSegmentIndex, int difficultyValuesIndex)
        {
            float mult = GetMultiplier(target, normalizedSegmentIndex, difficultyValuesIndex);
            foreach (var spawner in target.mySpawners)
            {
                // Higher multipliers shorten the wait: a period of 3 with a multiplier of 1.5
                // becomes 2. A zero or negative multiplier stops spawning by setting the period to
                // float.MaxValue.
                if (mult > 0f)
                {
                    spawner.spawnPeriod /= mult;
                }
                else
                {
                    spawner.spawnPeriod = float.MaxValue;
                }
            }
        }
    }
}
