// Stand-in for UnityEngine's Rect (the Unity engine is not available outside Unity).
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Rect : IEquatable<Rect>
    {
        private float _xMin;
        private float _yMin;
        private float _width;
        private float _height;

        public Rect(float x, float y, float width, float height)
        {
            _xMin = x;
            _yMin = y;
            _width = width;
            _height = height;
        }

        public float x
        {
            get => _xMin;
            set => _xMin = value;
        }

        public float y
        {
            get => _yMin;
            set => _yMin = value;
        }

        public float width
        {
            get => _width;
            set => _width = value;
        }

        public float height
        {
            get => _height;
            set => _height = value;
        }

        public Vector2 size
        {
            get => new Vector2(_width, _height);
            set
            {
                _width = value.x;
                _height = value.y;
            }
        }

        public Vector2 center
        {
            get => new Vector2(_xMin + _width / 2f, _yMin + _height / 2f);
            set
            {
                _xMin = value.x - _width / 2f;
                _yMin = value.y - _height / 2f;
            }
        }

        public float xMin
        {
            get => _xMin;
            set
            {
                var oldXMax = xMax;
                _xMin = value;
                _width = oldXMax - _xMin;
            }
        }

        public float yMin
        {
            get => _yMin;
            set
            {
                var oldYMax = yMax;
                _yMin = value;
                _height = oldYMax - _yMin;
            }
        }

        public float xMax
        {
            get => _width + _xMin;
            set => _width = value - _xMin;
        }

        public float yMax
        {
            get => _height + _yMin;
            set => _height = value - _yMin;
        }

        public bool Contains(Vector2 point)
        {
            return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
        }

        public bool Equals(Rect other)
        {
            return _xMin == other._xMin && _yMin == other._yMin && _width == other._width && _height == other._height;
        }

        public override bool Equals(object other)
        {
            return other is Rect rect && Equals(rect);
        }

        public override int GetHashCode()
        {
            return _xMin.GetHashCode() ^ (_width.GetHashCode() << 2) ^ (_yMin.GetHashCode() >> 2) ^ (_height.GetHashCode() >> 1);
        }

        public override string ToString()
        {
            return "(x:" + _xMin.ToString("F2", CultureInfo.InvariantCulture) + ", y:" + _yMin.ToString("F2", CultureInfo.InvariantCulture) + ", width:" + _width.ToString("F2", CultureInfo.InvariantCulture) + ", height:" + _height.ToString("F2", CultureInfo.InvariantCulture) + ")";
        }
    }
}
