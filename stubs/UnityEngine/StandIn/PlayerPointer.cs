// Stand-in-only: the player's UI input module (in place of Unity's touch input module).
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.StandIn
{
    public static partial class Player
    {
        static readonly Dictionary<int, PointerEventData> pointers = new Dictionary<int, PointerEventData>();

        /// <summary>Sends this frame's touches to the UI as Unity's touch input module does, when an
        /// EventSystem is active: pointer down to the nearest handler upward of the topmost graphic
        /// hit (else the click handler), potential drag, begin drag past the drag threshold, drag,
        /// pointer up, and click when released over the pressed object. Records what each finger
        /// (and the mirrored mouse, -1) is over.</summary>
        static void ProcessPointers(Touch[] touches)
        {
            // Unlike Unity's touch input module, this sends no pointer enter or exit events, and a
            // press does not change the EventSystem's selection.
            EventSystem.pointerOver.Clear();
            EventSystem system = EventSystem.current;
            if (system == null)
            {
                pointers.Clear();
                return;
            }
            foreach (Touch touch in touches)
            {
                PointerEventData data;
                bool pressed = touch.phase == TouchPhase.Began;
                bool released = touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled;
                if (pressed || !pointers.TryGetValue(touch.fingerId, out data))
                {
                    data = new PointerEventData(system);
                    data.pointerId = touch.fingerId;
                    pointers[touch.fingerId] = data;
                }
                data.delta = pressed ? Vector2.zero : touch.position - data.position;
                data.position = touch.position;
                data.button = PointerEventData.InputButton.Left;
                List<RaycastResult> hits = new List<RaycastResult>();
                system.RaycastAll(data, hits);
                // Unity's module takes the first hit that has a game object; this takes hits[0] as
                // it is.
                data.pointerCurrentRaycast = hits.Count > 0 ? hits[0] : new RaycastResult();
                GameObject over = data.pointerCurrentRaycast.gameObject;
                EventSystem.pointerOver[touch.fingerId] = over;
                if (touch.fingerId == touches[0].fingerId)
                    EventSystem.pointerOver[-1] = over;
                if (pressed)
                    Press(data, over);
                if (released)
                {
                    Release(data, over);
                    pointers.Remove(touch.fingerId);
                }
                else
                    Drag(data, system);
            }
        }

        static void Press(PointerEventData data, GameObject over)
        {
            data.eligibleForClick = true;
            data.dragging = false;
            data.useDragThreshold = true;
            data.pressPosition = data.position;
            data.pointerPressRaycast = data.pointerCurrentRaycast;
            GameObject pressed = ExecuteEvents.ExecuteHierarchy(over, data, ExecuteEvents.pointerDownHandler);
            if (pressed == null)
                pressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
            float now = Time.unscaledTime;
            if (pressed != null && pressed == data.lastPress && now - data.clickTime < 0.3f)
                data.clickCount++;
            else
                data.clickCount = 1;
            data.clickTime = now;
            data.pointerPress = pressed;
            data.rawPointerPress = over;
            data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(over);
            if (data.pointerDrag != null)
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.initializePotentialDrag);
        }

        static void Release(PointerEventData data, GameObject over)
        {
            ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
            GameObject clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
            if (data.pointerPress != null && data.pointerPress == clickHandler && data.eligibleForClick)
                ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerClickHandler);
            else if (data.pointerDrag != null && data.dragging)
                ExecuteEvents.ExecuteHierarchy(over, data, ExecuteEvents.dropHandler);
            data.eligibleForClick = false;
            data.pointerPress = null;
            data.rawPointerPress = null;
            if (data.pointerDrag != null && data.dragging)
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.endDragHandler);
            data.dragging = false;
            data.pointerDrag = null;
        }

        static void Drag(PointerEventData data, EventSystem system)
        {
            if (data.pointerDrag == null || !data.IsPointerMoving())
                return;
            if (!data.dragging)
            {
                float threshold = system.pixelDragThreshold;
                if (data.useDragThreshold && (data.pressPosition - data.position).sqrMagnitude < threshold * threshold)
                    return;
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.beginDragHandler);
                data.dragging = true;
            }
            if (data.pointerPress != data.pointerDrag)
            {
                ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
                data.eligibleForClick = false;
                data.pointerPress = null;
                data.rawPointerPress = null;
            }
            ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.dragHandler);
        }
    }
}
