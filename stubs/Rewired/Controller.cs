// Stand-in for Rewired's Controller: a device whose button and axis values are sampled once per frame.
using System;
using System.Collections.Generic;

namespace Rewired
{
    /// <summary>
    /// Element values are sampled on the first read of each engine frame (UnityEngine.Time.frameCount),
    /// together with their values in the frame before, so "down" means active in this frame but not
    /// in the previous one. An axis counts as active (pressed) from a magnitude of 0.5. Hold times
    /// count from the first sample that saw the change.
    /// </summary>
    public abstract class Controller
    {
        internal const float ActiveThreshold = 0.5f;

        private readonly ControllerElementIdentifier[] elements;
        private readonly Dictionary<int, int> indexById = new Dictionary<int, int>();
        private readonly float[] values;
        private readonly float[] previousValues;
        private readonly float[] changeTimes;

        internal Controller(int id, string name, ControllerType type, Guid hardwareTypeGuid, Guid deviceInstanceGuid, ControllerElementIdentifier[] elements)
        {
            this.id = id;
            this.name = name;
            this.type = type;
            this.hardwareTypeGuid = hardwareTypeGuid;
            this.deviceInstanceGuid = deviceInstanceGuid;
            this.elements = elements;
            values = new float[elements.Length];
            previousValues = new float[elements.Length];
            changeTimes = new float[elements.Length];
            for (int i = 0; i < elements.Length; ++i)
            {
                indexById[elements[i].id] = i;
            }
        }

        public int id { get; private set; }

        public string name { get; private set; }

        public ControllerType type { get; private set; }

        /// <summary>Identifies the kind of device (the same for every gamepad of one model).</summary>
        public Guid hardwareTypeGuid { get; private set; }

        /// <summary>Identifies this one device.</summary>
        public Guid deviceInstanceGuid { get; private set; }

        public bool GetButtonById(int elementIdentifierId)
        {
            ReInput.EnsureCurrent();
            int index;
            return indexById.TryGetValue(elementIdentifierId, out index) && IsActive(values[index]);
        }

        /// <summary>Seconds the element has been held, 0 while it is up.</summary>
        public float GetButtonTimePressedById(int elementIdentifierId)
        {
            return GetTimeInState(elementIdentifierId, true);
        }

        /// <summary>Every element that became active at this frame's sample.</summary>
        public IEnumerable<ControllerPollingInfo> PollForAllElementsDown()
        {
            ReInput.EnsureCurrent();
            List<ControllerPollingInfo> downs = new List<ControllerPollingInfo>();
            for (int i = 0; i < elements.Length; ++i)
            {
                if (IsActive(values[i]) && !IsActive(previousValues[i]))
                {
                    downs.Add(new ControllerPollingInfo(this, elements[i], values[i]));
                }
            }
            return downs;
        }

        internal ControllerElementIdentifier GetElement(int elementIdentifierId)
        {
            int index;
            return indexById.TryGetValue(elementIdentifierId, out index) ? elements[index] : null;
        }

        /// <summary>The value at the latest sample, or at the one before it; 0 for an unknown element.</summary>
        internal float GetValue(int elementIdentifierId, bool previous)
        {
            int index;
            if (!indexById.TryGetValue(elementIdentifierId, out index))
            {
                return 0f;
            }
            return previous ? previousValues[index] : values[index];
        }

        internal float GetTimeInState(int elementIdentifierId, bool active)
        {
            ReInput.EnsureCurrent();
            int index;
            if (!indexById.TryGetValue(elementIdentifierId, out index) || IsActive(values[index]) != active)
            {
                return 0f;
            }
            return UnityEngine.Time.unscaledTime - changeTimes[index];
        }

        /// <summary>The device's value for the element in this frame, or in the frame before.</summary>
        internal abstract float ReadElement(ControllerElementIdentifier element, bool previousFrame);

        internal void Sample(float now)
        {
            for (int i = 0; i < elements.Length; ++i)
            {
                float lastSampled = values[i];
                values[i] = ReadElement(elements[i], false);
                previousValues[i] = ReadElement(elements[i], true);
                if (IsActive(values[i]) != IsActive(lastSampled))
                {
                    changeTimes[i] = now;
                }
            }
        }

        internal static bool IsActive(float value)
        {
            return Math.Abs(value) >= ActiveThreshold;
        }
    }
}
