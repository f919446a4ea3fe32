// Stand-in for Unity's UnityEngine.UI.Slider: a value kept between minValue and maxValue (rounded when wholeNumbers).
using UnityEngine;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Slider : Selectable
    {
        [SerializeField] private float m_MinValue = 0f;
        [SerializeField] private float m_MaxValue = 1f;
        /// <summary>
        /// No wholeNumbers property sets this, unlike Unity.
        /// </summary>
        [SerializeField] private bool m_WholeNumbers = false;
        [SerializeField] protected float m_Value;

        public float minValue
        {
            get { return m_MinValue; }
            set { m_MinValue = value; this.value = m_Value; }
        }

        public float maxValue
        {
            get { return m_MaxValue; }
            set { m_MaxValue = value; this.value = m_Value; }
        }

        public virtual float value
        {
            get { return m_Value; }
            // Sends no onValueChanged event, unlike Unity's Slider.
            set
            {
                float clamped = Mathf.Clamp(value, m_MinValue, m_MaxValue);
                m_Value = m_WholeNumbers ? Mathf.Round(clamped) : clamped;
            }
        }
    }
}
