// Stand-in for Unity's UnityEngine.UI.Text: the string, font, size and alignment of a label; lays out no glyphs.
using UnityEngine;

namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] private Font m_Font;
        [SerializeField] private int m_FontSize = 14;
        [SerializeField] private TextAnchor m_Alignment = TextAnchor.UpperLeft;

        /// <summary>Setting a different string marks the vertices dirty, as Unity does.</summary>
        public virtual string text
        {
            get { return m_Text; }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    if (string.IsNullOrEmpty(m_Text))
                    {
                        return;
                    }
                    m_Text = string.Empty;
                    SetVerticesDirty();
                }
                else if (m_Text != value)
                {
                    m_Text = value;
                    SetVerticesDirty();
                }
            }
        }

        public Font font
        {
            get { return m_Font; }
            set { m_Font = value; }
        }

        public int fontSize
        {
            get { return m_FontSize; }
            set { m_FontSize = value; }
        }

        public TextAnchor alignment
        {
            get { return m_Alignment; }
            set { m_Alignment = value; }
        }
    }
}
