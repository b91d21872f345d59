// Stand-in for UnityEngine.RectTransform (Unity engine): a UI transform whose anchors, pivot and size are plain values.
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public enum Edge
        {
            Left = 0,
            Right = 1,
            Top = 2,
            Bottom = 3
        }

        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1
        }

        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        /// <summary>
        /// Here anchoredPosition is simply the x and y of localPosition; in Unity it is measured
        /// from the anchor reference point, so the two differ once the anchors or the parent's
        /// pivot place that point away from the parent's centre.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        /// <summary>The rectangle in local space: the parent's size between the anchors plus sizeDelta, placed around the pivot.</summary>
        public Rect rect
        {
            get
            {
                Vector2 size = Size();
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }

        private Vector2 Size()
        {
            Vector2 parentSize = parent is RectTransform p ? p.Size() : Vector2.zero;
            return new Vector2(parentSize.x * (anchorMax.x - anchorMin.x) + sizeDelta.x,
                parentSize.y * (anchorMax.y - anchorMin.y) + sizeDelta.y);
        }

        private float ParentSize(int axis)
        {
            Vector2 s = parent is RectTransform p ? p.Size() : Vector2.zero;
            return axis == 0 ? s.x : s.y;
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            Vector2 d = sizeDelta;
            float value = size - ParentSize(i) * (i == 0 ? anchorMax.x - anchorMin.x : anchorMax.y - anchorMin.y);
            sizeDelta = i == 0 ? new Vector2(value, d.y) : new Vector2(d.x, value);
        }

        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            bool vertical = edge == Edge.Top || edge == Edge.Bottom;
            bool end = edge == Edge.Top || edge == Edge.Right;
            float anchor = end ? 1f : 0f;
            Vector2 min = anchorMin, max = anchorMax, d = sizeDelta, pos = anchoredPosition;
            float p = vertical ? pivot.y : pivot.x;
            float offset = end ? -inset - size * (1f - p) : inset + size * p;
            if (vertical)
            {
                anchorMin = new Vector2(min.x, anchor);
                anchorMax = new Vector2(max.x, anchor);
                sizeDelta = new Vector2(d.x, size);
                anchoredPosition = new Vector2(pos.x, offset);
            }
            else
            {
                anchorMin = new Vector2(anchor, min.y);
                anchorMax = new Vector2(anchor, max.y);
                sizeDelta = new Vector2(size, d.y);
                anchoredPosition = new Vector2(offset, pos.y);
            }
        }

        internal override void CopyFrom(Transform other)
        {
            base.CopyFrom(other);
            if (other is RectTransform r)
            {
                anchorMin = r.anchorMin;
                anchorMax = r.anchorMax;
                pivot = r.pivot;
                sizeDelta = r.sizeDelta;
            }
        }
    }
}
