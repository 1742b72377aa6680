// Stand-in for UnityEngine.EventSystems.EventSystem (Unity UI).
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    /// <summary>The scene's event system: the current one, the selection, and UI raycasts. The
    /// stand-in's player is its input module and records which object each pointer is over.</summary>
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();

        /// <summary>Per pointer id (finger id, -1 the mouse): the UI object under it this frame.</summary>
        internal static readonly Dictionary<int, GameObject> pointerOver = new Dictionary<int, GameObject>();

        [SerializeField] private int m_DragThreshold = 10;
        [System.NonSerialized] private GameObject selected;

        public static EventSystem current
        {
            get
            {
                while (systems.Count > 0 && systems[0] == null)
                    systems.RemoveAt(0);
                return systems.Count > 0 ? systems[0] : null;
            }
        }

        public int pixelDragThreshold
        {
            get { return m_DragThreshold; }
            set { m_DragThreshold = value; }
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            this.selected = selected;
        }

        public bool IsPointerOverGameObject()
        {
            return IsPointerOverGameObject(-1);
        }

        public bool IsPointerOverGameObject(int pointerId)
        {
            GameObject go;
            return pointerOver.TryGetValue(pointerId, out go) && go != null;
        }

        /// <summary>All UI graphics under the pointer, topmost first.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            GraphicRaycaster.RaycastAll(eventData.position, raycastResults);
        }

        protected override void OnEnable()
        {
            if (!systems.Contains(this))
                systems.Add(this);
        }

        protected override void OnDisable()
        {
            systems.Remove(this);
        }
    }
}
