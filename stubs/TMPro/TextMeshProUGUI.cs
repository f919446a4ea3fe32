// Stand-in for TextMesh Pro's TMPro.TextMeshProUGUI: the string of a UI label; lays out no glyphs.
using UnityEngine.UI;

namespace TMPro
{
    public class TextMeshProUGUI : MaskableGraphic
    {
        [UnityEngine.SerializeField] private string m_text = string.Empty;

        public string text
        {
            get { return m_text; }
            set { m_text = value ?? string.Empty; }
        }
    }
}
