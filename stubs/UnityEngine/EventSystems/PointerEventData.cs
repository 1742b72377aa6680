// Stand-in for UnityEngine.EventSystems BaseEventData, PointerEventData and RaycastResult (Unity UI).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>Data of an event; Use() marks it as used.</summary>
    public class BaseEventData
    {
        readonly EventSystem system;

        public BaseEventData(EventSystem eventSystem)
        {
            system = eventSystem;
        }

        public bool used { get; private set; }

        public void Use() { used = true; }

        public void Reset() { used = false; }

        public GameObject selectedObject
        {
            get { return system != null ? system.currentSelectedGameObject : null; }
            set { if (system != null) system.SetSelectedGameObject(value); }
        }
    }

    /// <summary>A hit of a UI raycast: the graphic's object, its order and where it was hit.</summary>
    public struct RaycastResult
    {
        public GameObject gameObject;
        public float distance;
        public int depth;
        public int sortingOrder;
        public Vector3 worldPosition;
        public Vector2 screenPosition;

        public bool isValid { get { return gameObject != null; } }
    }

    /// <summary>The state of one pointer (a finger or the mouse) through press, drag and release.</summary>
    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
            eligibleForClick = false;
            pointerId = -1;
            useDragThreshold = true;
        }

        public GameObject pointerEnter { get; set; }
        public GameObject lastPress { get; private set; }
        public GameObject rawPointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public RaycastResult pointerPressRaycast { get; set; }
        public List<GameObject> hovered = new List<GameObject>();
        public bool eligibleForClick { get; set; }
        public int pointerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public float clickTime { get; set; }
        public int clickCount { get; set; }
        public Vector2 scrollDelta { get; set; }
        public bool useDragThreshold { get; set; }
        public bool dragging { get; set; }
        public InputButton button { get; set; }

        public GameObject pointerPress
        {
            get { return pressed; }
            set
            {
                if (pressed == value)
                    return;
                lastPress = pressed;
                pressed = value;
            }
        }
        GameObject pressed;

        public bool IsPointerMoving() { return delta.sqrMagnitude > 0f; }
    }
}
