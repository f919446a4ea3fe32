using shared;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Text = UnityEngine.UI.Text;

namespace ui
{
    // Whenever an anchor change to a RectTransform results in the component's on-screen appearance changing, this component will shift its own position so that there is no
    // on-screen appearance change. 
    // Useful for UI elements involved in resolution options whose anchor changes align to the left or right side of the screen.
    [RequireComponent(typeof(RectTransform))]
    public class ShiftWithAnchorChange : MonoBehaviour
    {
        #region Members
        [SerializeField]
        RectTransform target;
        [SerializeField]
        int expectedAnchorX;
        [SerializeField]
        int expectedAnchorY;

        [SerializeField]
        bool shouldUseX;
        [SerializeField]
        bool shouldUseY;

        bool shouldUpdate;
        #endregion
        #region Unity
        public void Start()
        {
            AdjustTransformForAnchor();
        }

        /// <summary>
        /// Notification is deferred to LateUpdate so several flags in one frame produce a single
        /// callback pass.
        /// </summary>
        public void FlagForUpdate()
        {
            shouldUpdate = true;
        }

        public void LateUpdate()
        {
            if (shouldUpdate)
            {
                AlertCallbacks();
                // Cleared only after the callbacks run; a flag set during them is lost.
                shouldUpdate = false;
            }
        }
        #endregion
        #region Methods
        void AdjustTransformForAnchor()
        {
            // The target's anchor counts only when enabled and its min and max agree on that axis;
            // otherwise the expected value is used, so no shift happens.
            float x = shouldUseX && target.anchorMin.x == target.anchorMax.x ? target.anchorMax.x : expectedAnchorX;
            float y = shouldUseY && target.anchorMin.y == target.anchorMax.y ? target.anchorMax.y : expectedAnchorY;

            RectTransform myRect = GetComponent<RectTransform>();
            float anchX = x;
            float anchY = y;
            // Mirrors the horizontal anchors and negates the offset; for example anchors 0 to 0
            // with x = 40 become 1 to 1 with x = -40, keeping the same distance from the opposite
            // edge.
            if (x != expectedAnchorX)
            {
                anchX = -myRect.anchoredPosition.x;
                myRect.anchorMin = new Vector2(1f - myRect.anchorMin.x, myRect.anchorMin.y);
                myRect.anchorMax = new Vector2(1f - myRect.anchorMax.x, myRect.anchorMax.y);
                myRect.anchoredPosition = new Vector2(anchX, myRect.anchoredPosition.y);
            }
            // Vertically the anchors are set straight to the target's value instead of mirrored,
            // and the y offset is negated.
            if (y != expectedAnchorY)
            {
                anchY = -myRect.anchoredPosition.y;
                myRect.anchorMin = new Vector2(myRect.anchorMin.x, y);
                myRect.anchorMax = new Vector2(myRect.anchorMax.x, y);
                myRect.anchoredPosition = new Vector2(myRect.anchoredPosition.x, anchY);
            }
            AlertCallbacks();
        }

        void AlertCallbacks()
        {
            // Recomputed with the same rule as AdjustTransformForAnchor so listeners receive the
            // same anchor values.
            float x = shouldUseX && target.anchorMin.x == target.anchorMax.x ? target.anchorMax.x : expectedAnchorX;
            float y = shouldUseY && target.anchorMin.y == target.anchorMax.y ? target.anchorMax.y : expectedAnchorY;

            // The true argument includes inactive children, so hidden elements also stay in sync.
            IHaveCallbackOnAnchorChange[] everywhere = target.GetComponentsInChildren<IHaveCallbackOnAnchorChange>(true);
            for (int j = 0; j < everywhere.Length; ++j)
            {
                everywhere[j].OnAnchorChange(x, y);
            }
        }
        #endregion

        // This interface allows a UI item that must appear in the same place on the screen to update its appearance based on anchor change callbacks here along with ShiftWithAnchorChange.
        // Implement this and include it on a UI component that has a child object containing a ShiftWithAnchorChange component.
        public interface IHaveCallbackOnAnchorChange
        {
            // Ensure that this function's argument matches the ShiftWithAnchorChange components so there are no unexpected behaviors.
            void OnAnchorChange(float newAnchorX, float newAnchorY);
        }
    }
}
