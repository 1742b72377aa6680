// Stand-in for UnityEngine.UI.LayoutGroup (Unity UI).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>Base of the layout groups; only a base type here (UICameraBounds, never created): the layout
    /// methods its subclass overrides.</summary>
    public abstract class LayoutGroup : UIBehaviour
    {
        public abstract void CalculateLayoutInputVertical();

        public abstract void SetLayoutHorizontal();

        public abstract void SetLayoutVertical();
    }
}
