// Stand-in for UnityEngine.UI.GraphicRaycaster (Unity UI).
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;

namespace UnityEngine.UI
{
    /// <summary>Lets touches hit the graphics of its canvas. The stand-in's raycast: the graphics
    /// under a screen point, topmost first.</summary>
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : UIBehaviour
    {
        struct Hit
        {
            public Graphic Graphic;
            public int Order;
            public int SortingOrder;
            public bool Overlay;
            public float CameraDepth;
        }

        /// <summary>Every raycast-target graphic whose rect holds screenPoint, on active, enabled
        /// canvases that have an enabled GraphicRaycaster, not blocked by a CanvasGroup and not
        /// clipped by a mask: overlay canvases first, then by camera depth, canvas sorting order and
        /// hierarchy order (later drawn, nearer the top).</summary>
        internal static void RaycastAll(Vector2 screenPoint, List<RaycastResult> results)
        {
            List<Hit> hits = new List<Hit>();
            int order = 0;
            foreach (GameObject go in Engine.AllGameObjects())
                if (go.transform.parent == null)
                    Walk(go.transform, screenPoint, hits, ref order);
            // Unlike Unity's EventSystem ordering, sorting layers are ignored here, and the last
            // key is this walk's order across the whole scene rather than each canvas' draw depth.
            hits.Sort((a, b) =>
            {
                if (a.Overlay != b.Overlay)
                    return a.Overlay ? -1 : 1;
                if (a.CameraDepth != b.CameraDepth)
                    return b.CameraDepth.CompareTo(a.CameraDepth);
                if (a.SortingOrder != b.SortingOrder)
                    return b.SortingOrder.CompareTo(a.SortingOrder);
                return b.Order.CompareTo(a.Order);
            });
            foreach (Hit h in hits)
            {
                // Unity's results also carry the raycaster as module, a distance and the sorting
                // layer, and take worldPosition from the ray's hit on the graphic's plane; this
                // one leaves those unset and uses the graphic's own position.
                RaycastResult r = new RaycastResult();
                r.gameObject = h.Graphic.gameObject;
                r.depth = h.Order;
                r.sortingOrder = h.SortingOrder;
                r.screenPosition = screenPoint;
                r.worldPosition = h.Graphic.transform.position;
                results.Add(r);
            }
        }

        static void Walk(Transform t, Vector2 point, List<Hit> hits, ref int order)
        {
            if (!t.gameObject.activeSelf)
                return;
            foreach (Graphic g in t.GetComponents<Graphic>())
            {
                order++;
                Hit hit;
                if (g.enabled && g.raycastTarget && Hits(g, point, out hit))
                {
                    hit.Order = order;
                    hits.Add(hit);
                }
            }
            for (int i = 0; i < t.childCount; i++)
                Walk(t.GetChild(i), point, hits, ref order);
        }

        static bool Hits(Graphic g, Vector2 point, out Hit hit)
        {
            hit = new Hit();
            hit.Graphic = g;
            Canvas canvas = g.canvas;
            if (canvas == null)
                return false;
            GraphicRaycaster raycaster = canvas.GetComponent<GraphicRaycaster>();
            if (raycaster == null || !raycaster.enabled)
                return false;
            Canvas root = canvas;
            for (Transform t = canvas.transform; t != null; t = t.parent)
            {
                Canvas c = t.GetComponent<Canvas>();
                if (c == null)
                    continue;
                if (!c.enabled)
                    return false;
                root = c;
            }
            Camera cam = canvas.EventCamera;
            if (!RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, point, cam))
                return false;
            if (!CanvasGroup.Allows(g.transform, grp => grp.blocksRaycasts))
                return false;
            for (Transform t = g.transform; t != null; t = t.parent)
            {
                RectTransform clip = null;
                Mask mask = t.GetComponent<Mask>();
                RectMask2D rectMask = t.GetComponent<RectMask2D>();
                if (mask != null && mask.enabled)
                    clip = mask.rectTransform;
                else if (rectMask != null && rectMask.enabled)
                    clip = rectMask.rectTransform;
                if (clip != null && !RectTransformUtility.RectangleContainsScreenPoint(clip, point, cam))
                    return false;
            }
            hit.Overlay = cam == null;
            hit.CameraDepth = cam != null ? cam.depth : 0f;
            hit.SortingOrder = root.sortingOrder;
            return true;
        }
    }
}
