// Stands in for the Unity engine: Input (one touch, mirrored on the mouse) and KeyCode.
using UnityStandIn;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended
    }

    public enum KeyCode
    {
        None = 0,
        A = 97
    }

    public struct Touch
    {
        public TouchPhase phase { get; internal set; }
        public Vector2 position { get; internal set; }
    }

    public static class Input
    {
        internal static bool touching;
        internal static TouchPhase phase;
        internal static Vector3 pointer;
        internal static KeyCode keyDown;

        public static int touchCount
        {
            get { return touching ? 1 : 0; }
        }

        public static Touch GetTouch(int index)
        {
            // The index is ignored here, unlike Unity, which throws for an index past touchCount.
            return new Touch { phase = phase, position = pointer };
        }

        public static Vector3 mousePosition
        {
            get { return pointer; }
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && touching && phase == TouchPhase.Began;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && touching && phase == TouchPhase.Ended;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return key != KeyCode.None && key == keyDown;
        }
    }
}
