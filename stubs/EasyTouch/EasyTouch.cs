// Stand-in for HedgehogTeam's EasyTouch gesture library (a Unity asset store package, not available outside Unity).
using UnityEngine;

namespace HedgehogTeam.EasyTouch
{
    public class Gesture
    {
        public Vector2 position;
        public float deltaPinch;

        public Vector3 GetTouchToWorldPoint(float z)
        {
            Camera camera = Camera.main;
            return camera == null ? new Vector3(position.x, position.y, z) : camera.ScreenToWorldPoint(new Vector3(position.x, position.y, z));
        }
    }

    public class EasyTouch
    {
        public delegate void PinchInHandler(Gesture gesture);
        public delegate void PinchOutHandler(Gesture gesture);
        public delegate void SwipeHandler(Gesture gesture);
        public delegate void SwipeStartHandler(Gesture gesture);
        public delegate void SwipeEndHandler(Gesture gesture);

        public static event PinchInHandler On_PinchIn;
        public static event PinchOutHandler On_PinchOut;
        public static event SwipeHandler On_Swipe;
        public static event SwipeStartHandler On_SwipeStart;
        public static event SwipeEndHandler On_SwipeEnd;
    }
}
