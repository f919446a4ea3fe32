/*
 * On each anchor change, turns each entry's object on only when both anchor coordinates lie within
 * that entry's tolerance of its target, with the boundaries counted as inside. Example: target
 * (0.5, 0) with tolerance (0.1, 0) is on at anchor (0.55, 0) and off at (0.7, 0) or (0.5, 0.1).
 */
using System;
using UnityEngine;
using shared;

namespace ui
{
    public class DisableWithAnchorChange : MonoBehaviour, ShiftWithAnchorChange.IHaveCallbackOnAnchorChange
    {
        [Serializable]
        public struct Entry
        {
            public GameObject gameObject;
            public Vector2 targetAnchorToEnable;
            public Vector2 targetAnchorTolerance;
        }

        [SerializeField]
        private Entry[] entries;

        public void OnAnchorChange(float newAnchorX, float newAnchorY)
        {
            for(int i = 0; i < entries.Length; ++i)
            {
                Entry entry = entries[i];
                float anchorDiffX = Math.Abs(newAnchorX - entry.targetAnchorToEnable.x);
                float anchorDiffY = Math.Abs(newAnchorY - entry.targetAnchorToEnable.y);

                bool shouldBeEnabled = (anchorDiffX < entry.targetAnchorTolerance.x || Mathf.Approximately(anchorDiffX, entry.targetAnchorTolerance.x))
                    && (anchorDiffY < entry.targetAnchorTolerance.y || Mathf.Approximately(anchorDiffY, entry.targetAnchorTolerance.y));

                entry.gameObject.SetActive(shouldBeEnabled);
            }
        }
    }
}
