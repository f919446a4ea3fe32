// Stand-in for Unity's UnityEngine.RectTransform: anchors, pivot and size kept as values; no layout engine.
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        Vector2 anchorMinValue = new Vector2(0.5f, 0.5f);
        Vector2 anchorMaxValue = new Vector2(0.5f, 0.5f);
        Vector2 pivotValue = new Vector2(0.5f, 0.5f);
        Vector2 sizeDeltaValue = new Vector2(100f, 100f);
        Vector2 anchoredPositionValue;
        float localZ;

        // The pivot's place in the parent's space is the anchor reference point plus anchoredPosition.
        Vector2 AnchorReference()
        {
            RectTransform p = parentRef as RectTransform;
            if (p == null)
            {
                return Vector2.zero;
            }
            Rect pr = p.rect;
            return new Vector2(
                pr.x + pr.width * Mathf.LerpUnclamped(anchorMinValue.x, anchorMaxValue.x, pivotValue.x),
                pr.y + pr.height * Mathf.LerpUnclamped(anchorMinValue.y, anchorMaxValue.y, pivotValue.y));
        }

        static Vector2 Mul(Vector2 a, Vector2 b)
        {
            return new Vector2(a.x * b.x, a.y * b.y);
        }

        Vector2 ParentSize()
        {
            RectTransform p = parentRef as RectTransform;
            return p == null ? Vector2.zero : p.rect.size;
        }

        internal override Vector3 LocalPos
        {
            get
            {
                Vector2 r = AnchorReference();
                return new Vector3(r.x + anchoredPositionValue.x, r.y + anchoredPositionValue.y, localZ);
            }
            set
            {
                Vector2 r = AnchorReference();
                anchoredPositionValue = new Vector2(value.x - r.x, value.y - r.y);
                localZ = value.z;
            }
        }

        public Vector2 anchoredPosition
        {
            get { return anchoredPositionValue; }
            set { anchoredPositionValue = value; hasChanged = true; }
        }

        public Vector2 anchorMin
        {
            get { return anchorMinValue; }
            set { anchorMinValue = value; hasChanged = true; }
        }

        public Vector2 anchorMax
        {
            get { return anchorMaxValue; }
            set { anchorMaxValue = value; hasChanged = true; }
        }

        public Vector2 pivot
        {
            get { return pivotValue; }
            set { pivotValue = value; hasChanged = true; }
        }

        public Vector2 sizeDelta
        {
            get { return sizeDeltaValue; }
            set { sizeDeltaValue = value; hasChanged = true; }
        }

        public Vector2 offsetMin
        {
            get { return anchoredPositionValue - Mul(sizeDeltaValue, pivotValue); }
            set
            {
                Vector2 offset = value - offsetMin;
                sizeDeltaValue -= offset;
                anchoredPositionValue += Mul(offset, Vector2.one - pivotValue);
                hasChanged = true;
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPositionValue + Mul(sizeDeltaValue, Vector2.one - pivotValue); }
            set
            {
                Vector2 offset = value - offsetMax;
                sizeDeltaValue += offset;
                anchoredPositionValue += Mul(offset, pivotValue);
                hasChanged = true;
            }
        }

        /// <summary>
        /// Without a RectTransform parent the parent size counts as zero, so the rect is sizeDelta
        /// alone, placed by the pivot; nothing sizes a root Canvas to the screen as Unity does.
        /// </summary>
        public Rect rect
        {
            get
            {
                Vector2 ps = ParentSize();
                float w = ps.x * (anchorMaxValue.x - anchorMinValue.x) + sizeDeltaValue.x;
                float h = ps.y * (anchorMaxValue.y - anchorMinValue.y) + sizeDeltaValue.y;
                return new Rect(-pivotValue.x * w, -pivotValue.y * h, w, h);
            }
        }
    }
}
