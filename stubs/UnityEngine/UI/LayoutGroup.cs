// Stand-in for UnityEngine.UI.LayoutGroup (Unity UI).
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>Base of the layout groups: each frame an enabled group measures its active children
    /// and then places them (horizontal pass, then vertical), as the canvas layout does.</summary>
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        static readonly List<LayoutGroup> enabledGroups = new List<LayoutGroup>();

        [System.NonSerialized] private List<RectTransform> m_RectChildren = new List<RectTransform>();

        /// <summary>Collects the active RectTransform children.</summary>
        public virtual void CalculateLayoutInputHorizontal()
        {
            if (m_RectChildren == null)
                m_RectChildren = new List<RectTransform>();
            m_RectChildren.Clear();
            for (int i = 0; i < transform.childCount; i++)
            {
                RectTransform child = transform.GetChild(i) as RectTransform;
                if (child != null && child.gameObject.activeInHierarchy)
                    m_RectChildren.Add(child);
            }
        }

        public abstract void CalculateLayoutInputVertical();

        public abstract void SetLayoutHorizontal();

        public abstract void SetLayoutVertical();

        protected override void OnEnable()
        {
            if (!enabledGroups.Contains(this))
                enabledGroups.Add(this);
        }

        protected override void OnDisable()
        {
            enabledGroups.Remove(this);
        }

        /// <summary>Stand-in: lays out every enabled group, parents before children.</summary>
        internal static void LayoutAll()
        {
            enabledGroups.RemoveAll(g => g == null);
            foreach (LayoutGroup g in enabledGroups.ToArray())
            {
                if (!g.isActiveAndEnabled)
                    continue;
                try
                {
                    g.CalculateLayoutInputHorizontal();
                    g.SetLayoutHorizontal();
                    g.CalculateLayoutInputVertical();
                    g.SetLayoutVertical();
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e, g);
                }
            }
        }
    }
}
