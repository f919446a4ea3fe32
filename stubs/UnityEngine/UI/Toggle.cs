// Stand-in for Unity's UnityEngine.UI.Toggle: an on/off value.
using UnityEngine;

namespace UnityEngine.UI
{
    public class Toggle : Selectable
    {
        [SerializeField] private bool m_IsOn;

        public bool isOn
        {
            get { return m_IsOn; }
            set { m_IsOn = value; }
        }
    }
}
