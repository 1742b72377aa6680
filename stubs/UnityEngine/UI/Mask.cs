// Stand-in for UnityEngine.UI.Mask and RectMask2D (Unity UI).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>Clips its children to its rect; touches outside it do not reach them.</summary>
    [RequireComponent(typeof(RectTransform))]
    public class Mask : UIBehaviour
    {
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    /// <summary>Clips its children to its rect; touches outside it do not reach them.</summary>
    [RequireComponent(typeof(RectTransform))]
    public class RectMask2D : UIBehaviour
    {
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }
}
