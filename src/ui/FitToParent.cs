/*
 * Every LateUpdate zeroes both offsets, pinning the rect's edges onto its anchors and overriding
 * any layout change made earlier that frame.
 */
using UnityEngine;

namespace ui
{
    public class FitToParent : MonoBehaviour
    {
        private RectTransform myRT;
        
        public void Awake()
        {
            myRT = GetComponent<RectTransform>();
        }

        public void LateUpdate()
        {
            myRT.offsetMin = Vector3.zero;
            myRT.offsetMax = Vector3.zero;
        }
    }
}
