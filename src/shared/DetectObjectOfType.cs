using System;
using UnityEngine;

namespace shared
{
    /// <summary>
    /// Reports every object that starts touching this one (collision or trigger) and carries a
    /// component of the given type, looking on its parents too when asked.
    /// </summary>
    public class DetectObjectOfType : CollisionBehaviour
    {
        public delegate void OnDetection(Component detected);

        private Type typeToDetect;
        private bool shouldSearchParents;
        private OnDetection onDetection;

        public static DetectObjectOfType AddTo(GameObject target, Type typeToDetect, bool shouldSearchParents, OnDetection onDetection)
        {
            DetectObjectOfType detector = target.AddComponent<DetectObjectOfType>();
            detector.typeToDetect = typeToDetect;
            detector.shouldSearchParents = shouldSearchParents;
            detector.onDetection = onDetection;
            return detector;
        }

        protected override void HandleCollisionEnter(GameObject other)
        {
            Component detected = shouldSearchParents ? other.GetComponentInParent(typeToDetect) : other.GetComponent(typeToDetect);
            if (detected != null && onDetection != null)
            {
                onDetection(detected);
            }
        }

        protected override void HandleCollisionExit(GameObject other)
        {
        }
    }
}
