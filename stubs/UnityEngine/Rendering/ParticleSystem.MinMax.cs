// Stand-in for Unity's ParticleSystem.MinMaxCurve and ParticleSystem.MinMaxGradient: a constant value, or a color or gradient.
using System;

namespace UnityEngine
{
    public partial class ParticleSystem
    {
        [Serializable]
        public struct MinMaxCurve
        {
            /// <summary>
            /// Only constant mode; Unity's MinMaxCurve also holds curves and a mode.
            /// </summary>
            [SerializeField] private float m_Constant;

            public MinMaxCurve(float constant)
            {
                m_Constant = constant;
            }

            public float constant
            {
                get { return m_Constant; }
                set { m_Constant = value; }
            }

            public static implicit operator MinMaxCurve(float constant)
            {
                return new MinMaxCurve(constant);
            }
        }

        [Serializable]
        public struct MinMaxGradient
        {
            /// <summary>
            /// No property reads these back, unlike Unity's color and gradient properties.
            /// </summary>
            [SerializeField] private Color m_Color;
            [SerializeField] private Gradient m_Gradient;

            public MinMaxGradient(Color color)
            {
                m_Color = color;
                m_Gradient = null;
            }

            public MinMaxGradient(Gradient gradient)
            {
                m_Color = Color.white;
                m_Gradient = gradient;
            }

            public static implicit operator MinMaxGradient(Color color)
            {
                return new MinMaxGradient(color);
            }
        }
    }
}
