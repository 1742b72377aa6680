// Stand-in for UnityEngine.RectTransform (Unity engine).

namespace UnityEngine
{
    /// <summary>A Transform laid out as a rectangle anchored in its parent's rectangle.</summary>
    public sealed class RectTransform : Transform
    {
        Vector2 anchorMinField = new Vector2(0.5f, 0.5f);
        Vector2 anchorMaxField = new Vector2(0.5f, 0.5f);
        Vector2 anchoredPositionField;
        Vector2 sizeDeltaField = new Vector2(100f, 100f);
        Vector2 pivotField = new Vector2(0.5f, 0.5f);

        internal RectTransform()
        {
        }

        internal override void CopyFrom(Transform other)
        {
            RectTransform rt = other as RectTransform;
            if (rt != null)
            {
                anchorMinField = rt.anchorMinField;
                anchorMaxField = rt.anchorMaxField;
                anchoredPositionField = rt.anchoredPositionField;
                sizeDeltaField = rt.sizeDeltaField;
                pivotField = rt.pivotField;
            }
            base.CopyFrom(other);
        }

        Rect ParentRect()
        {
            RectTransform p = parentField as RectTransform;
            return p == null ? new Rect(0f, 0f, 0f, 0f) : p.rect;
        }

        /// <summary>The point in the parent's space that anchoredPosition is measured from.</summary>
        Vector2 AnchorReference()
        {
            Rect pr = ParentRect();
            float ax = anchorMinField.x + (anchorMaxField.x - anchorMinField.x) * pivotField.x;
            float ay = anchorMinField.y + (anchorMaxField.y - anchorMinField.y) * pivotField.y;
            return new Vector2(pr.x + pr.width * ax, pr.y + pr.height * ay);
        }

        internal override Vector3 LocalPos
        {
            get
            {
                Vector2 r = AnchorReference();
                return new Vector3(r.x + anchoredPositionField.x, r.y + anchoredPositionField.y, localPositionField.z);
            }
            set
            {
                Vector2 r = AnchorReference();
                anchoredPositionField = new Vector2(value.x - r.x, value.y - r.y);
                localPositionField = new Vector3(0f, 0f, value.z);
            }
        }

        public Vector2 anchorMin
        {
            get { return anchorMinField; }
            set { anchorMinField = value; }
        }

        public Vector2 anchorMax
        {
            get { return anchorMaxField; }
            set { anchorMaxField = value; }
        }

        public Vector2 anchoredPosition
        {
            get { return anchoredPositionField; }
            set { anchoredPositionField = value; }
        }

        public Vector2 sizeDelta
        {
            get { return sizeDeltaField; }
            set { sizeDeltaField = value; }
        }

        public Vector2 pivot
        {
            get { return pivotField; }
            set { pivotField = value; }
        }

        public Vector2 offsetMin
        {
            get
            {
                return new Vector2(anchoredPositionField.x - sizeDeltaField.x * pivotField.x,
                    anchoredPositionField.y - sizeDeltaField.y * pivotField.y);
            }
            set
            {
                Vector2 old = offsetMin;
                Vector2 d = new Vector2(value.x - old.x, value.y - old.y);
                sizeDeltaField = new Vector2(sizeDeltaField.x - d.x, sizeDeltaField.y - d.y);
                anchoredPositionField = new Vector2(anchoredPositionField.x + d.x * (1f - pivotField.x),
                    anchoredPositionField.y + d.y * (1f - pivotField.y));
            }
        }

        public Vector2 offsetMax
        {
            get
            {
                Vector2 min = offsetMin;
                return new Vector2(min.x + sizeDeltaField.x, min.y + sizeDeltaField.y);
            }
            set
            {
                Vector2 old = offsetMax;
                Vector2 d = new Vector2(value.x - old.x, value.y - old.y);
                sizeDeltaField = new Vector2(sizeDeltaField.x + d.x, sizeDeltaField.y + d.y);
                anchoredPositionField = new Vector2(anchoredPositionField.x + d.x * pivotField.x,
                    anchoredPositionField.y + d.y * pivotField.y);
            }
        }

        /// <summary>The rectangle in local space: the anchors' share of the parent's rect plus sizeDelta, around the pivot.</summary>
        public Rect rect
        {
            get
            {
                Rect pr = ParentRect();
                float w = pr.width * (anchorMaxField.x - anchorMinField.x) + sizeDeltaField.x;
                float h = pr.height * (anchorMaxField.y - anchorMinField.y) + sizeDeltaField.y;
                return new Rect(-pivotField.x * w, -pivotField.y * h, w, h);
            }
        }

        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            // A null array or one shorter than four throws here, where Unity logs an error and
            // leaves the array unchanged.
            Rect r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            GetLocalCorners(fourCornersArray);
            for (int i = 0; i < 4; i++)
                fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
        }
    }
}
