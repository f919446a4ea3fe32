// Stand-in for Unity's UnityEngine.UI.Selectable: the tint colors of an interactive UI element; takes no pointer input.
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField] private ColorBlock m_Colors = new ColorBlock { normalColor = Color.white, highlightedColor = new Color(0.9607843f, 0.9607843f, 0.9607843f, 1f) };

        public ColorBlock colors
        {
            get { return m_Colors; }
            set { m_Colors = value; }
        }
    }
}
