// Stand-in for UnityEngine.Canvas and UnityEngine.RenderMode (Unity UI module).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2
    }

    /// <summary>The root of a UI tree. A screen-space root canvas sizes and places its RectTransform
    /// to cover the screen (in pixels for overlay, in front of worldCamera at planeDistance for
    /// camera mode), scaled by scaleFactor.</summary>
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        static readonly List<Canvas> all = new List<Canvas>();

        [SerializeField] private RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;
        [SerializeField] private Camera m_Camera;
        [SerializeField] private float m_PlaneDistance = 100f;
        [SerializeField] private int m_SortingOrder;
        [SerializeField] private float m_ScaleFactor = 1f;

        public RenderMode renderMode
        {
            get { return m_RenderMode; }
            set { m_RenderMode = value; UpdateRootRect(); }
        }

        public Camera worldCamera
        {
            get { return m_Camera; }
            set { m_Camera = value; UpdateRootRect(); }
        }

        public float planeDistance
        {
            get { return m_PlaneDistance; }
            set { m_PlaneDistance = value; UpdateRootRect(); }
        }

        public int sortingOrder
        {
            get { return m_SortingOrder; }
            set { m_SortingOrder = value; }
        }

        public float scaleFactor
        {
            get { return m_ScaleFactor; }
            set { m_ScaleFactor = value > 0f ? value : 1f; UpdateRootRect(); }
        }

        public bool isRootCanvas
        {
            get { return transform.parent == null || transform.parent.GetComponentInParent<Canvas>(true) == null; }
        }

        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (Transform t = transform.parent; t != null; t = t.parent)
                {
                    Canvas c = t.GetComponent<Canvas>();
                    if (c != null)
                        root = c;
                }
                return root;
            }
        }

        /// <summary>The camera that sees this canvas' UI for events: none for overlay.</summary>
        internal Camera EventCamera
        {
            // Unity's Canvas has no such member; this follows the rule of
            // GraphicRaycaster.eventCamera. It gives null for overlay, or for camera mode with no
            // worldCamera; otherwise it gives worldCamera, or Camera.main when that is unset.
            get
            {
                Canvas root = rootCanvas;
                if (root.m_RenderMode == RenderMode.ScreenSpaceOverlay || (root.m_RenderMode == RenderMode.ScreenSpaceCamera && root.m_Camera == null))
                    return null;
                return root.m_Camera != null ? root.m_Camera : Camera.main;
            }
        }

        void Awake()
        {
            all.Add(this);
            UpdateRootRect();
        }

        void OnEnable()
        {
            UpdateRootRect();
        }

        /// <summary>Stand-in: brings every live screen-space root canvas to the screen (each frame).</summary>
        internal static void UpdateAll()
        {
            // Unity keeps root canvases fitted to the screen by itself. In this stub they are
            // fitted only in Awake, OnEnable, the setters and here, so a change of screen size
            // shows only after this runs.
            all.RemoveAll(c => c == null);
            foreach (Canvas c in all.ToArray())
                c.UpdateRootRect();
        }

        void UpdateRootRect()
        {
            if (gameObject == null || m_RenderMode == RenderMode.WorldSpace || !isRootCanvas)
                return;
            RectTransform rt = transform as RectTransform;
            if (rt == null)
                return;
            float s = m_ScaleFactor;
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.zero;
            rt.pivot = new Vector2(0.5f, 0.5f);
            rt.sizeDelta = new Vector2(Screen.width / s, Screen.height / s);
            Camera cam = m_RenderMode == RenderMode.ScreenSpaceCamera ? m_Camera : null;
            if (cam == null)
            {
                rt.rotation = Quaternion.identity;
                rt.position = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
                rt.localScale = new Vector3(s, s, s);
                return;
            }
            Transform ct = cam.transform;
            float worldHeight = cam.orthographic ? 2f * cam.orthographicSize
                : 2f * m_PlaneDistance * Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad);
            float unit = worldHeight / Screen.height;
            rt.rotation = ct.rotation;
            rt.position = ct.position + ct.forward * m_PlaneDistance;
            rt.localScale = new Vector3(unit * s, unit * s, unit * s);
        }
    }
}
