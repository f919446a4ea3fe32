/*
 * Spins the object every frame about each configured axis in turn. Each axis has its own speed,
 * which oscillates between its minimum and maximum angle deltas per second. Start picks where in
 * that oscillation each axis begins; Update advances one shared lifetime and derives every axis's
 * speed from it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using core;
using time;

namespace shared
{
    public class RotateWithOscillation : MonoBehaviour
    {
        [Serializable]
        public class Axis
        {
            public Vector3 axisOfRotation;
            public float minAngleDeltaPerSecond;
            public float maxAngleDeltaPerSecond;
            public float oscillationSpeed;
            [Tooltip("Affected by oscillationSpeed.")]
            public float delayAtMin;

            [HideInInspector]
            public float startAngleDeltaPerSecondNormalized;
        }

        float lifetime;
        [SerializeField, Tooltip("Rotation about these axes in aggregate, not individually.")]
        List<Axis> axes;

        [SerializeField]
        bool shouldNotRandomizeStartAngle;
        [SerializeField]
        bool shouldNotStartMidway;

        public void Initialize(params Axis[] axes)
        {
            this.axes = new List<Axis>(axes);
        }

        public void Start()
        {
            for (int i = 0; i < axes.Count; ++i)
            {
                // The starting phase is random between 0 and 1. With shouldNotRandomizeStartAngle
                // it is 0.5 instead, or 0 when shouldNotStartMidway is also set.
                axes[i].startAngleDeltaPerSecondNormalized = shouldNotRandomizeStartAngle
                    ? shouldNotStartMidway ? 0 : 0.5f
                    : core.Random.Range(0, 1f);
            }
        }

        public void Update()
        {
            lifetime += time.Time.deltaTime;

            for (int i = 0; i < axes.Count; ++i)
            {
                // The phase cycles over 2 + delayAtMin, and anything past 2 is clamped to 2. Since
                // PingPong(start + 2, 1) equals PingPong(start, 1), the speed holds its starting
                // value for the delay. Example: speed 1, delay 1, start 0 gives 0.5 falling at
                // lifetime 1.5, and 2 (the minimum) at 2.5.
                float adjustedLifetime = lifetime * axes[i].oscillationSpeed % (2 + axes[i].delayAtMin);
                if (adjustedLifetime > 2)
                {
                    adjustedLifetime = 2;
                }

                float normalizedPercent = Mathf.PingPong(axes[i].startAngleDeltaPerSecondNormalized + adjustedLifetime, 1);

                float angleDelta = axes[i].minAngleDeltaPerSecond
                    + (axes[i].maxAngleDeltaPerSecond - axes[i].minAngleDeltaPerSecond)
                    * normalizedPercent;
                transform.Rotate
                    (
                    axes[i].axisOfRotation,
                    angleDelta * time.Time.deltaTime
                    );
            }
        }
    }
}
