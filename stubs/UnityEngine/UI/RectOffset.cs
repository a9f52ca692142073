// Stand-in for Unity's RectOffset (the Unity engine is not available outside Unity).
using System;

namespace UnityEngine
{
    [Serializable]
    public class RectOffset
    {
        [SerializeField] private int _left;
        [SerializeField] private int _right;
        [SerializeField] private int _top;
        [SerializeField] private int _bottom;

        public RectOffset()
        {
        }

        public int left
        {
            get { return _left; }
            set { _left = value; }
        }

        public int right
        {
            get { return _right; }
            set { _right = value; }
        }

        public int top
        {
            get { return _top; }
            set { _top = value; }
        }

        public int bottom
        {
            get { return _bottom; }
            set { _bottom = value; }
        }
    }
}
