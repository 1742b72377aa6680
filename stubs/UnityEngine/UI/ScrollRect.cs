// Stand-in for UnityEngine.UI.ScrollRect (Unity UI).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>A scroll view; the game only holds one in a field (UITab.ScrollRect) and reads its content.</summary>
    public class ScrollRect : UIBehaviour
    {
        [SerializeField] private RectTransform m_Content;

        public RectTransform content { get { return m_Content; } }
    }
}
