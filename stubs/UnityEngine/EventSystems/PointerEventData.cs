// Stand-in for UnityEngine.EventSystems BaseEventData, PointerEventData and RaycastResult (Unity UI).
namespace UnityEngine.EventSystems
{
    /// <summary>Data of an event sent by an EventSystem.</summary>
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    /// <summary>A hit of a UI raycast: the graphic's object, its order and where it was hit.</summary>
    public struct RaycastResult
    {
        public GameObject gameObject;
        public int depth;
        public int sortingOrder;
        public Vector3 worldPosition;
        public Vector2 screenPosition;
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

        public GameObject lastPress { get; private set; }
        public GameObject rawPointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public RaycastResult pointerPressRaycast { get; set; }
        public bool eligibleForClick { get; set; }
        public int pointerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public float clickTime { get; set; }
        public int clickCount { get; set; }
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
