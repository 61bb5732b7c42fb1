// Stand-in for UnityEngine.Input, Touch, TouchPhase and KeyCode (Unity engine): no touches, no keys
// and no mouse buttons are ever down; the mouse stays at (0, 0).
namespace UnityEngine
{
    public static class Input
    {
        public static int touchCount
        {
            get { return 0; }
        }

        public static bool multiTouchEnabled { get; set; } = true;

        public static bool mousePresent
        {
            get { return true; }
        }

        public static Vector3 mousePosition
        {
            get { return Vector3.zero; }
        }

        public static Touch GetTouch(int index)
        {
            throw new UnityException("Index out of bounds: there are no touches.");
        }

        public static bool GetMouseButton(int button) { return false; }
        public static bool GetMouseButtonDown(int button) { return false; }
        public static bool GetMouseButtonUp(int button) { return false; }
        public static bool GetKeyDown(KeyCode key) { return false; }
    }

    public struct Touch
    {
        public Vector2 position { get; set; }

        public TouchPhase phase { get; set; }
    }

    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }
}
