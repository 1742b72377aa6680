// Stand-in for UnityEngine.UI.ScrollRect (Unity UI).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>Drags its content inside the viewport along the allowed axes, kept within bounds
    /// (as the Clamped movement type does; no inertia).</summary>
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [SerializeField] private RectTransform m_Content;
        [SerializeField] private RectTransform m_Viewport;
        [SerializeField] private bool m_Horizontal = true;
        [SerializeField] private bool m_Vertical = true;
        [System.NonSerialized] private bool dragging;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }

        RectTransform ViewRect { get { return m_Viewport != null ? m_Viewport : (RectTransform)transform; } }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData)
        {
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            dragging = eventData.button == PointerEventData.InputButton.Left && IsActive() && m_Content != null;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!dragging || m_Content == null)
                return;
            Canvas c = GetComponentInParent<Canvas>();
            Camera cam = c != null ? c.EventCamera : null;
            Vector2 now, before;
            RectTransform parent = m_Content.parent as RectTransform;
            if (parent == null
                || !RectTransformUtility.ScreenPointToLocalPointInRectangle(parent, eventData.position, cam, out now)
                || !RectTransformUtility.ScreenPointToLocalPointInRectangle(parent, eventData.position - eventData.delta, cam, out before))
                return;
            Vector2 move = now - before;
            if (!m_Horizontal)
                move.x = 0f;
            if (!m_Vertical)
                move.y = 0f;
            m_Content.anchoredPosition += move + ClampOffset(move);
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            dragging = false;
        }

        /// <summary>How far the content, moved by move, must shift back to stay covering the view
        /// (content smaller than the view counts as the view's size around its pivot).</summary>
        Vector2 ClampOffset(Vector2 move)
        {
            RectTransform view = ViewRect;
            Rect vr = view.rect;
            Vector3[] corners = new Vector3[4];
            m_Content.GetWorldCorners(corners);
            Vector2 min = new Vector2(float.MaxValue, float.MaxValue), max = new Vector2(float.MinValue, float.MinValue);
            foreach (Vector3 w in corners)
            {
                Vector3 p = view.InverseTransformPoint(w);
                min = Vector2.Min(min, p);
                max = Vector2.Max(max, p);
            }
            Vector2 offset = Vector2.zero;
            for (int i = 0; i < 2; i++)
            {
                float excess = (i == 0 ? vr.width : vr.height) - (max[i] - min[i]);
                if (excess > 0f)
                {
                    float shift = excess * (m_Content.pivot[i] - 0.5f);
                    min[i] -= excess / 2f + shift;
                    max[i] += excess / 2f - shift;
                }
                float vMin = i == 0 ? vr.xMin : vr.yMin, vMax = i == 0 ? vr.xMax : vr.yMax;
                if (min[i] + move[i] > vMin)
                    offset[i] = vMin - (min[i] + move[i]);
                else if (max[i] + move[i] < vMax)
                    offset[i] = vMax - (max[i] + move[i]);
            }
            return offset;
        }
    }
}
