// Stand-in for Unity's UnityEngine.UI.ColorBlock: the tint colors of a Selectable.
using System;
using UnityEngine;

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock
    {
        /// <summary>
        /// Unity's ColorBlock also has pressed, disabled and other tints.
        /// </summary>
        [SerializeField] private Color m_NormalColor;
        [SerializeField] private Color m_HighlightedColor;

        public Color normalColor
        {
            get { return m_NormalColor; }
            set { m_NormalColor = value; }
        }

        public Color highlightedColor
        {
            get { return m_HighlightedColor; }
            set { m_HighlightedColor = value; }
        }
    }
}
