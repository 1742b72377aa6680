// Stand-in for UnityEngine.UI.Graphic and MaskableGraphic (Unity UI).
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>A drawable UI element on a RectTransform: colour, material, raycast target and its
    /// mesh, rebuilt through OnPopulateMesh when marked dirty (once a frame, as the canvas does).</summary>
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        static readonly HashSet<Graphic> dirty = new HashSet<Graphic>();
        static readonly VertexHelper vertexHelper = new VertexHelper();
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;

        public virtual Color color
        {
            get { return m_Color; }
            set
            {
                if (m_Color == value)
                    return;
                m_Color = value;
                SetVerticesDirty();
            }
        }

        public virtual bool raycastTarget
        {
            get { return m_RaycastTarget; }
            set { m_RaycastTarget = value; }
        }

        public virtual Texture mainTexture { get { return null; } }

        public RectTransform rectTransform { get { return transform as RectTransform; } }

        /// <summary>The nearest Canvas upward.</summary>
        public Canvas canvas { get { return GetComponentInParent<Canvas>(true); } }

        public virtual void SetAllDirty()
        {
            SetVerticesDirty();
        }

        public virtual void SetVerticesDirty()
        {
            dirty.Add(this);
        }

        protected override void OnEnable()
        {
            SetAllDirty();
        }

        /// <summary>Fills vh with the default quad over the rect in the graphic's colour.</summary>
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            Rect r = rectTransform.rect;
            Color32 c = color;
            vh.Clear();
            vh.AddVert(new Vector3(r.xMin, r.yMin), c, new Vector2(0f, 0f));
            vh.AddVert(new Vector3(r.xMin, r.yMax), c, new Vector2(0f, 1f));
            vh.AddVert(new Vector3(r.xMax, r.yMax), c, new Vector2(1f, 1f));
            vh.AddVert(new Vector3(r.xMax, r.yMin), c, new Vector2(1f, 0f));
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }

        /// <summary>Stand-in: rebuilds the meshes of the active graphics marked dirty.</summary>
        internal static void RebuildDirty()
        {
            if (dirty.Count == 0)
                return;
            Graphic[] list = new Graphic[dirty.Count];
            dirty.CopyTo(list);
            dirty.Clear();
            foreach (Graphic g in list)
            {
                if (g == null || !g.isActiveAndEnabled || g.rectTransform == null)
                    continue;
                try
                {
                    vertexHelper.Clear();
                    g.OnPopulateMesh(vertexHelper);
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e, g);
                }
            }
        }
    }

    /// <summary>A Graphic that masks can clip.</summary>
    public abstract class MaskableGraphic : Graphic
    {
    }
}
