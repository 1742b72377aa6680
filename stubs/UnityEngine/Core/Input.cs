// Stand-in for UnityEngine.Input, Touch, TouchPhase and KeyCode (Unity engine): fed by the player each frame.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>The phase of a touch in the current frame.</summary>
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    /// <summary>Keys and mouse buttons.</summary>
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Mouse0 = 323,
        Mouse1 = 324,
        Mouse2 = 325
    }

    /// <summary>One finger on the screen in the current frame.</summary>
    public struct Touch
    {
        int m_FingerId;
        Vector2 m_Position;
        Vector2 m_PositionDelta;
        TouchPhase m_Phase;

        /// <summary>Stand-in only: the player makes touches with this.</summary>
        public Touch(int fingerId, Vector2 position, Vector2 deltaPosition, TouchPhase phase)
        {
            m_FingerId = fingerId;
            m_Position = position;
            m_PositionDelta = deltaPosition;
            m_Phase = phase;
        }

        public int fingerId { get { return m_FingerId; } set { m_FingerId = value; } }
        public Vector2 position { get { return m_Position; } set { m_Position = value; } }
        public TouchPhase phase { get { return m_Phase; } set { m_Phase = value; } }
    }

    /// <summary>The read side of input: touches, mouse and keys of the current frame.</summary>
    public static class Input
    {
        static Touch[] touchList = new Touch[0];
        static bool mousePresentValue;
        static Vector3 mousePositionValue;
        static bool mouseHeld, mouseHeldBefore;
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        /// <summary>Stand-in only: the player sets the input of the next frame.</summary>
        public static void StandInSetFrame(Touch[] touches, bool mousePresent, Vector3 mousePosition, bool mouseHeld, KeyCode[] keysDown)
        {
            touchList = touches ?? new Touch[0];
            mousePresentValue = mousePresent;
            mousePositionValue = mousePosition;
            Input.mouseHeld = mouseHeld;
            Input.keysDown.Clear();
            if (keysDown != null)
                foreach (KeyCode k in keysDown)
                    Input.keysDown.Add(k);
        }

        /// <summary>Called at the end of each frame: buttons and keys pressed this frame count as held from now.</summary>
        internal static void EndFrame()
        {
            mouseHeldBefore = mouseHeld;
            keysDown.Clear();
        }

        internal static void Reset()
        {
            touchList = new Touch[0];
            mousePresentValue = false;
            mousePositionValue = Vector3.zero;
            mouseHeld = mouseHeldBefore = false;
            keysDown.Clear();
        }
        public static bool mousePresent { get { return mousePresentValue; } }
        public static int touchCount { get { return touchList.Length; } }
        public static Vector3 mousePosition { get { return mousePositionValue; } }

        public static Touch GetTouch(int index)
        {
            return touchList[index];
        }

        public static bool GetMouseButton(int button)
        {
            return button == 0 && mouseHeld;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && mouseHeld && !mouseHeldBefore;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return keysDown.Contains(key);
        }
    }
}
