using UnityEngine;

namespace Common
{
    /// <summary>
    /// One press (touch or mouse) from going down to release, in screen pixels; InteractionInput
    /// updates it every frame.
    /// </summary>
    public class Performance
    {
        /// <summary>Finger of the touch, or -1 for the mouse.</summary>
        public int FingerId;

        public Vector2 ClickPosition;
        public Vector2 OldPosition;
        public Vector2 CurrentPosition;

        /// <summary>CurrentPosition - OldPosition of this frame.</summary>
        public Vector2 Delta;

        /// <summary>Length of the path moved since the press, in pixels.</summary>
        public float TotalDrag;

        /// <summary>Unscaled time of the press.</summary>
        public float BeginTime;

        /// <summary>Seconds held, in unscaled time.</summary>
        public float TimeDown { get { return Time.unscaledTime - BeginTime; } }

        public Performance(int fingerId, Vector2 position)
        {
            FingerId = fingerId;
            ClickPosition = position;
            OldPosition = position;
            CurrentPosition = position;
            BeginTime = Time.unscaledTime;
        }

        /// <summary>
        /// Moves the press to this frame's position.
        /// </summary>
        public void MoveTo(Vector2 position)
        {
            OldPosition = CurrentPosition;
            CurrentPosition = position;
            Delta = CurrentPosition - OldPosition;
            TotalDrag += Delta.magnitude;
        }
    }
}
