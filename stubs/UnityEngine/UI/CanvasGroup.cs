// Stand-in for UnityEngine.CanvasGroup (Unity UI module).
namespace UnityEngine
{
    /// <summary>Alpha, interactability and raycast blocking for a UI subtree.</summary>
    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private bool m_BlocksRaycasts = true;
        [SerializeField] private bool m_IgnoreParentGroups;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = Mathf.Clamp01(value); }
        }

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        public bool blocksRaycasts
        {
            get { return m_BlocksRaycasts; }
            set { m_BlocksRaycasts = value; }
        }

        public bool ignoreParentGroups
        {
            get { return m_IgnoreParentGroups; }
            set { m_IgnoreParentGroups = value; }
        }

        /// <summary>Stand-in: whether the enabled groups from t upward let through what test asks.</summary>
        internal static bool Allows(Transform t, System.Func<CanvasGroup, bool> test)
        {
            for (; t != null; t = t.parent)
            {
                CanvasGroup g = t.GetComponent<CanvasGroup>();
                if (g == null || !g.enabled)
                    continue;
                if (!test(g))
                    return false;
                if (g.m_IgnoreParentGroups)
                    return true;
            }
            return true;
        }
    }
}
