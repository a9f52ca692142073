// Stand-in for UnityEngine's Bounds (the Unity engine is not available outside Unity).
using System;

namespace UnityEngine
{
    public struct Bounds : IEquatable<Bounds>
    {
        private Vector3 _center;
        private Vector3 _extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            _center = center;
            _extents = size * 0.5f;
        }

        public Vector3 min
        {
            get => _center - _extents;
            set => SetMinMax(value, max);
        }

        public Vector3 max
        {
            get => _center + _extents;
            set => SetMinMax(min, value);
        }

        public void SetMinMax(Vector3 min, Vector3 max)
        {
            _extents = (max - min) * 0.5f;
            _center = min + _extents;
        }

        public void Encapsulate(Vector3 point)
        {
            SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point));
        }

        public bool Intersects(Bounds bounds)
        {
            return min.x <= bounds.max.x && max.x >= bounds.min.x && min.y <= bounds.max.y && max.y >= bounds.min.y && min.z <= bounds.max.z && max.z >= bounds.min.z;
        }

        public bool IntersectRay(Ray ray, out float distance)
        {
            distance = 0f;
            var lower = min;
            var upper = max;
            var enter = float.NegativeInfinity;
            var exit = float.PositiveInfinity;
            for (var axis = 0; axis < 3; axis++)
            {
                var origin = ray.origin[axis];
                var direction = ray.direction[axis];
                if (Math.Abs(direction) < 1e-9f)
                {
                    if (origin < lower[axis] || origin > upper[axis])
                    {
                        return false;
                    }
                    continue;
                }
                var t1 = (lower[axis] - origin) / direction;
                var t2 = (upper[axis] - origin) / direction;
                enter = Math.Max(enter, Math.Min(t1, t2));
                exit = Math.Min(exit, Math.Max(t1, t2));
                if (enter > exit)
                {
                    return false;
                }
            }
            if (exit < 0f)
            {
                return false;
            }
            distance = enter;
            return true;
        }

        public Vector3 ClosestPoint(Vector3 point)
        {
            var lower = min;
            var upper = max;
            return new Vector3(Mathf.Clamp(point.x, lower.x, upper.x), Mathf.Clamp(point.y, lower.y, upper.y), Mathf.Clamp(point.z, lower.z, upper.z));
        }

        public bool Equals(Bounds other)
        {
            return _center.Equals(other._center) && _extents.Equals(other._extents);
        }

        public override bool Equals(object other)
        {
            return other is Bounds bounds && Equals(bounds);
        }

        public override int GetHashCode()
        {
            return _center.GetHashCode() ^ (_extents.GetHashCode() << 2);
        }

        public override string ToString()
        {
            return "Center: " + _center + ", Extents: " + _extents;
        }
    }
}
