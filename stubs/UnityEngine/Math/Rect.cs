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

        public Rect(Vector2 position, Vector2 size)
        {
            _xMin = position.x;
            _yMin = position.y;
            _width = size.x;
            _height = size.y;
        }

        public Rect(Rect source)
        {
            _xMin = source._xMin;
            _yMin = source._yMin;
            _width = source._width;
            _height = source._height;
        }

        public static Rect zero => new Rect(0f, 0f, 0f, 0f);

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

        public Vector2 position
        {
            get => new Vector2(_xMin, _yMin);
            set
            {
                _xMin = value.x;
                _yMin = value.y;
            }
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

        public Vector2 min
        {
            get => new Vector2(xMin, yMin);
            set
            {
                xMin = value.x;
                yMin = value.y;
            }
        }

        public Vector2 max
        {
            get => new Vector2(xMax, yMax);
            set
            {
                xMax = value.x;
                yMax = value.y;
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

        public static Rect MinMaxRect(float xmin, float ymin, float xmax, float ymax)
        {
            return new Rect(xmin, ymin, xmax - xmin, ymax - ymin);
        }

        public bool Contains(Vector2 point)
        {
            return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
        }

        public bool Contains(Vector3 point)
        {
            return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
        }

        public bool Contains(Vector3 point, bool allowInverse)
        {
            if (!allowInverse)
            {
                return Contains(point);
            }
            var xAxis = _width < 0f && point.x <= xMin && point.x > xMax || _width >= 0f && point.x >= xMin && point.x < xMax;
            var yAxis = _height < 0f && point.y <= yMin && point.y > yMax || _height >= 0f && point.y >= yMin && point.y < yMax;
            return xAxis && yAxis;
        }

        public bool Overlaps(Rect other)
        {
            return other.xMax > xMin && other.xMin < xMax && other.yMax > yMin && other.yMin < yMax;
        }

        public bool Overlaps(Rect other, bool allowInverse)
        {
            if (!allowInverse)
            {
                return Overlaps(other);
            }
            return OrderMinMax(this).Overlaps(OrderMinMax(other));
        }

        public static bool operator ==(Rect lhs, Rect rhs)
        {
            return lhs.Equals(rhs);
        }

        public static bool operator !=(Rect lhs, Rect rhs)
        {
            return !lhs.Equals(rhs);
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

        private static Rect OrderMinMax(Rect rect)
        {
            if (rect.xMin > rect.xMax)
            {
                var temp = rect.xMin;
                rect.xMin = rect.xMax;
                rect.xMax = temp;
            }
            if (rect.yMin > rect.yMax)
            {
                var temp = rect.yMin;
                rect.yMin = rect.yMax;
                rect.yMax = temp;
            }
            return rect;
        }
    }
}
