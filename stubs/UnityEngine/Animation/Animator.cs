// Stand-in for Unity's UnityEngine.Animator: keeps parameters, layer weights and the state each layer was asked to play; there are no clips, so every state lasts one second, nothing changes state by itself and no animation events fire.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private sealed class LayerState
        {
            public int shortNameHash;
            public int fullPathHash;
            public float normalizedTimeAtStart;
            public float clockAtStart;
        }

        [SerializeField] private AnimatorUpdateMode m_UpdateMode = AnimatorUpdateMode.Normal;

        private readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();
        private readonly Dictionary<int, int> m_Integers = new Dictionary<int, int>();
        private readonly Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();
        private readonly List<string> m_LayerNames = new List<string> { "Base Layer" };
        private readonly Dictionary<int, float> m_LayerWeights = new Dictionary<int, float>();
        private readonly Dictionary<int, LayerState> m_Layers = new Dictionary<int, LayerState>();

        [System.NonSerialized] private float m_Speed = 1f;

        /// <summary>Seconds of animation played (times speed) while the animator was enabled on an active object.</summary>
        [System.NonSerialized] private float m_Clock;
        [System.NonSerialized] private float m_LastNow;
        [System.NonSerialized] private bool m_WasRunning;
        [System.NonSerialized] private bool m_ClockStarted;

        public float speed
        {
            get { return m_Speed; }
            set
            {
                Settle();
                m_Speed = value;
            }
        }

        public AnimatorUpdateMode updateMode
        {
            get { return m_UpdateMode; }
            set
            {
                Settle();
                m_UpdateMode = value;
                m_LastNow = Now();
            }
        }

        /// <summary>The CRC-32 of the name's UTF-8 bytes, as a signed number ("" gives 0).</summary>
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? string.Empty))
            {
                crc ^= b;
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1u) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
                }
            }
            return unchecked((int)~crc);
        }

        public void SetFloat(string name, float value)
        {
            SetFloat(StringToHash(name), value);
        }

        /// <summary>
        /// Any id is stored, so a parameter the controller lacks is made on first set; Unity
        /// instead warns that the parameter does not exist.
        /// </summary>
        public void SetFloat(int id, float value)
        {
            m_Floats[id] = value;
        }

        public float GetFloat(string name)
        {
            return GetFloat(StringToHash(name));
        }

        public float GetFloat(int id)
        {
            float value;
            return m_Floats.TryGetValue(id, out value) ? value : 0f;
        }

        public void SetInteger(string name, int value)
        {
            SetInteger(StringToHash(name), value);
        }

        public void SetInteger(int id, int value)
        {
            m_Integers[id] = value;
        }

        public void SetBool(string name, bool value)
        {
            SetBool(StringToHash(name), value);
        }

        public void SetBool(int id, bool value)
        {
            m_Bools[id] = value;
        }

        /// <summary>Also tells whether a trigger is set.</summary>
        public bool GetBool(string name)
        {
            return GetBool(StringToHash(name));
        }

        public bool GetBool(int id)
        {
            bool value;
            return m_Bools.TryGetValue(id, out value) && value;
        }

        /// <summary>A trigger stays set until ResetTrigger: there are no transitions to use it up.</summary>
        public void SetTrigger(string name)
        {
            SetTrigger(StringToHash(name));
        }

        public void SetTrigger(int id)
        {
            m_Bools[id] = true;
        }

        public void ResetTrigger(string name)
        {
            ResetTrigger(StringToHash(name));
        }

        public void ResetTrigger(int id)
        {
            m_Bools[id] = false;
        }

        /// <summary>"Base Layer" is 0; any other name is given the next index the first time it is asked for.</summary>
        public int GetLayerIndex(string layerName)
        {
            // Unity returns -1 for a name no layer has; here that name is added as a new layer.
            int index = m_LayerNames.IndexOf(layerName);
            if (index < 0)
            {
                m_LayerNames.Add(layerName);
                index = m_LayerNames.Count - 1;
            }
            return index;
        }

        public void SetLayerWeight(int layerIndex, float weight)
        {
            // The weight is only stored: nothing reads it, so layers are not blended as in Unity.
            m_LayerWeights[layerIndex] = weight;
        }

        /// <summary>A name with a dot is taken as "Layer.State".</summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            // Layer -1 means layer 0 here, where Unity plays the first layer holding that state;
            // any name is entered, where Unity warns about a state it lacks.
            int layerIndex = layer < 0 ? 0 : layer;
            string path = stateName.Contains(".") ? stateName : LayerName(layerIndex) + "." + stateName;
            string shortName = stateName.Substring(stateName.LastIndexOf('.') + 1);
            Enter(layerIndex, StringToHash(shortName), StringToHash(path), normalizedTime);
        }

        /// <summary>A hash of 0 means the layer's current state.</summary>
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            int layerIndex = layer < 0 ? 0 : layer;
            if (stateNameHash == 0)
            {
                LayerState current = Layer(layerIndex);
                Enter(layerIndex, current.shortNameHash, current.fullPathHash, normalizedTime);
            }
            else
            {
                Enter(layerIndex, stateNameHash, stateNameHash, normalizedTime);
            }
        }

        /// <summary>
        /// The state set by Play shows here at once; Unity reports it only after the animator's
        /// next update.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Settle();
            LayerState state = Layer(layerIndex);
            return new AnimatorStateInfo(state.shortNameHash, state.fullPathHash, NormalizedTime(state));
        }

        private void Enter(int layerIndex, int shortNameHash, int fullPathHash, float normalizedTime)
        {
            Settle();
            LayerState state = Layer(layerIndex);
            bool sameState = state.shortNameHash == shortNameHash && state.fullPathHash == fullPathHash;
            float start = float.IsNegativeInfinity(normalizedTime) ? (sameState ? NormalizedTime(state) : 0f) : normalizedTime;
            state.shortNameHash = shortNameHash;
            state.fullPathHash = fullPathHash;
            state.normalizedTimeAtStart = start;
            state.clockAtStart = m_Clock;
        }

        private float NormalizedTime(LayerState state)
        {
            return state.normalizedTimeAtStart + (m_Clock - state.clockAtStart);
        }

        private LayerState Layer(int layerIndex)
        {
            LayerState state;
            if (!m_Layers.TryGetValue(layerIndex, out state))
            {
                state = new LayerState { clockAtStart = m_Clock };
                m_Layers[layerIndex] = state;
            }
            return state;
        }

        private string LayerName(int layerIndex)
        {
            return layerIndex < m_LayerNames.Count ? m_LayerNames[layerIndex] : "Layer " + layerIndex;
        }

        private float Now()
        {
            // AnimatePhysics reads Time.time as Normal does, while Unity steps it with the physics
            // update.
            return m_UpdateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledTime : Time.time;
        }

        /// <summary>Brings the clock up to now: time counts only while the animator was running when last looked at.</summary>
        private void Settle()
        {
            float now = Now();
            if (m_ClockStarted && m_WasRunning)
            {
                m_Clock += (now - m_LastNow) * m_Speed;
            }
            m_ClockStarted = true;
            m_LastNow = now;
            m_WasRunning = isActiveAndEnabled;
        }

        private void OnEnable()
        {
            Settle();
        }

        private void OnDisable()
        {
            Settle();
        }
    }
}
