// Stand-in for UnityEngine.Input (the Unity engine is not available outside Unity): the host sets the touches, mouse and keys of a frame.
using System.Collections.Generic;
using System.Linq;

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

        public Vector2 deltaPosition { get; set; }

        public float deltaTime { get; set; }

        public int tapCount { get; set; }

        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        Alpha5 = 53,
        Alpha6 = 54,
        Alpha7 = 55,
        Alpha8 = 56,
        Alpha9 = 57,
        A = 97,
        B = 98,
        C = 99,
        D = 100,
        E = 101,
        F = 102,
        G = 103,
        H = 104,
        I = 105,
        J = 106,
        K = 107,
        L = 108,
        M = 109,
        N = 110,
        O = 111,
        P = 112,
        Q = 113,
        R = 114,
        S = 115,
        T = 116,
        U = 117,
        V = 118,
        W = 119,
        X = 120,
        Y = 121,
        Z = 122,
        Delete = 127,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        LeftShift = 304,
        LeftControl = 306,
        Mouse0 = 323,
        Mouse1 = 324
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

        public static bool multiTouchEnabled { get; set; } = true;

        public static bool touchSupported
        {
            get { return true; }
        }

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

        public static bool GetKey(KeyCode key)
        {
            return _keysHeld.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return _keysDown.Contains(key);
        }

        public static bool GetKeyDown(string name)
        {
            return _keysDown.Any(k => k.ToString().ToLowerInvariant() == name.ToLowerInvariant());
        }

        public static bool GetButtonDown(string buttonName)
        {
            return false;
        }

        public static float GetAxis(string axisName)
        {
            return 0f;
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

        public static void PressKey(KeyCode key)
        {
            _keysHeld.Add(key);
            _keysDown.Add(key);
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
