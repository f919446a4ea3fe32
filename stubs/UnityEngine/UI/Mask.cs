// Stand-in for Unity's UnityEngine.UI.Mask: marks a UI subtree as clipped; clips nothing.
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Mask : UIBehaviour
    {
    }
}
