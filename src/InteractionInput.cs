using UnityEngine;
using UnityEngine.EventSystems;

namespace Common
{
    /// <summary>
    /// Reads the touches each frame (the mouse when there are none) and plays one press at a time
    /// to the IInteraction* handlers on this GameObject: Begin on the press, Update every later
    /// frame it is held, End on release. A press that begins on the UI never reaches them; a
    /// second finger, which may be pressing the UI, cancels the press.
    /// </summary>
    public class InteractionInput : MonoBehaviour
    {
        private IInteractionBegin[] begins;
        private IInteractionUpdate[] updates;
        private IInteractionEnd[] ends;
        private IInteractionCancel[] cancels;

        private Performance performance;

        public void Awake()
        {
            begins = GetComponents<IInteractionBegin>();
            updates = GetComponents<IInteractionUpdate>();
            ends = GetComponents<IInteractionEnd>();
            cancels = GetComponents<IInteractionCancel>();
        }

        public void OnDisable()
        {
            if (performance != null)
            {
                Cancel();
            }
        }

        public void Update()
        {
            if (Input.touchCount > 0)
            {
                ReadTouches();
            }
            else if (performance != null && performance.FingerId >= 0)
            {
                // The touch is gone without a release phase; it counts as released where it was.
                Release(performance.CurrentPosition);
            }
            else
            {
                ReadMouse();
            }
        }

        private void ReadTouches()
        {
            if (Input.touchCount > 1)
            {
                if (performance != null)
                {
                    Cancel();
                }
                return;
            }

            Touch touch = Input.GetTouch(0);
            if (performance != null && touch.fingerId != performance.FingerId)
            {
                Cancel();
                return;
            }

            switch (touch.phase)
            {
                case TouchPhase.Began:
                    if (performance == null && !IsOverUI(touch.fingerId))
                    {
                        Begin(touch.fingerId, touch.position);
                    }
                    break;
                case TouchPhase.Moved:
                case TouchPhase.Stationary:
                    if (performance != null)
                    {
                        Hold(touch.position);
                    }
                    break;
                case TouchPhase.Ended:
                    if (performance != null)
                    {
                        Release(touch.position);
                    }
                    break;
                case TouchPhase.Canceled:
                    if (performance != null)
                    {
                        Cancel();
                    }
                    break;
            }
        }

        private void ReadMouse()
        {
            if (!Input.mousePresent)
            {
                return;
            }
            Vector2 position = Input.mousePosition;
            if (Input.GetMouseButtonDown(0))
            {
                if (performance == null && !IsOverUI(-1))
                {
                    Begin(-1, position);
                }
            }
            else if (performance != null)
            {
                if (Input.GetMouseButton(0))
                {
                    Hold(position);
                }
                else
                {
                    Release(position);
                }
            }
        }

        private static bool IsOverUI(int fingerId)
        {
            EventSystem eventSystem = EventSystem.current;
            if (eventSystem == null)
            {
                return false;
            }
            return fingerId < 0 ? eventSystem.IsPointerOverGameObject() : eventSystem.IsPointerOverGameObject(fingerId);
        }

        private void Begin(int fingerId, Vector2 position)
        {
            performance = new Performance(fingerId, position);
            for (int i = 0; i < begins.Length; i++)
            {
                begins[i].BeginInteraction(performance);
            }
        }

        private void Hold(Vector2 position)
        {
            performance.MoveTo(position);
            for (int i = 0; i < updates.Length; i++)
            {
                updates[i].UpdateInteraction(performance);
            }
        }

        /// <summary>
        /// The last movement is played as an update before the release, so handlers see where the
        /// press ended.
        /// </summary>
        private void Release(Vector2 position)
        {
            Hold(position);
            Performance ended = performance;
            performance = null;
            for (int i = 0; i < ends.Length; i++)
            {
                ends[i].EndInteraction(ended);
            }
        }

        private void Cancel()
        {
            Performance cancelled = performance;
            performance = null;
            for (int i = 0; i < cancels.Length; i++)
            {
                cancels[i].CancelInteraction(cancelled);
            }
        }
    }
}
