namespace UnityEngine
{
    public static class TransformExtensions
    {
        /// <summary>
        /// The child at a name or "a/b/c" path below this transform, or null; the older name for
        /// Transform.Find.
        /// </summary>
        public static Transform FindChild(this Transform transform, string path)
        {
            return transform.Find(path);
        }

        /// <summary>
        /// Changes the pivot without moving the rectangle on screen: the position shifts by the
        /// pivot change times the size, turned by the current rotation and scale.
        /// </summary>
        public static void SetPivot(this RectTransform rectTransform, Vector2 pivot)
        {
            Vector2 size = rectTransform.rect.size;
            Vector2 pivotDelta = pivot - rectTransform.pivot;
            Vector3 localShift = new Vector3(pivotDelta.x * size.x * rectTransform.localScale.x,
                                             pivotDelta.y * size.y * rectTransform.localScale.y,
                                             0f);
            rectTransform.pivot = pivot;
            rectTransform.localPosition += rectTransform.localRotation * localShift;
        }
    }
}
