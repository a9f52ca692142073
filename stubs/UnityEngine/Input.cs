// Stand-in for UnityEngine.Input (the Unity engine is not available outside Unity): the host sets the touches, mouse and keys of a frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public int fingerId { get; set; }

        public Vector2 position { get; set; }

        public int tapCount { get; set; }

        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        Escape = 27,
        P = 112,
        X = 120
    }

    public static class Input
    {
        private static readonly HashSet<int> _buttonsHeld = new HashSet<int>();
        private static readonly HashSet<int> _buttonsDown = new HashSet<int>();
        private static readonly HashSet<int> _buttonsUp = new HashSet<int>();
        private static readonly HashSet<KeyCode> _keysHeld = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _keysDown = new HashSet<KeyCode>();

        public static List<Touch> currentTouches { get; } = new List<Touch>();

        public static Vector3 mousePosition { get; set; }

        public static int touchCount
        {
            get { return currentTouches.Count; }
        }

        public static Touch[] touches
        {
            get { return currentTouches.ToArray(); }
        }

        public static Touch GetTouch(int index)
        {
            return currentTouches[index];
        }

        public static bool GetMouseButton(int button)
        {
            return _buttonsHeld.Contains(button);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return _buttonsDown.Contains(button);
        }

        public static bool GetMouseButtonUp(int button)
        {
            return _buttonsUp.Contains(button);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return _keysDown.Contains(key);
        }

        public static bool GetButtonDown(string buttonName)
        {
            return false;
        }

        public static void PressMouse(int button, Vector3 position)
        {
            mousePosition = position;
            _buttonsHeld.Add(button);
            _buttonsDown.Add(button);
        }

        public static void ReleaseMouse(int button, Vector3 position)
        {
            mousePosition = position;
            _buttonsHeld.Remove(button);
            _buttonsUp.Add(button);
        }

        public static void EndFrame()
        {
            _buttonsDown.Clear();
            _buttonsUp.Clear();
            _keysDown.Clear();
            _keysHeld.Clear();
            currentTouches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
        }
    }
}
