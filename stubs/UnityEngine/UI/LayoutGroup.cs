// Stand-in for Unity's UnityEngine.UI.LayoutGroup: the base of the layout components; lays nothing out.
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
    }
}
