// Stand-in for UnityEngine's Plane (the Unity engine is not available outside Unity).
using System.Globalization;

namespace UnityEngine
{
    public struct Plane
    {
        private Vector3 _normal;
        private float _distance;

        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            _normal = inNormal.normalized;
            _distance = -Vector3.Dot(_normal, inPoint);
        }

        public Plane(Vector3 inNormal, float d)
        {
            _normal = inNormal.normalized;
            _distance = d;
        }

        public Plane(Vector3 a, Vector3 b, Vector3 c)
        {
            _normal = Vector3.Cross(b - a, c - a).normalized;
            _distance = -Vector3.Dot(_normal, a);
        }

        public Vector3 normal
        {
            get => _normal;
            set => _normal = value;
        }

        public float distance
        {
            get => _distance;
            set => _distance = value;
        }

        public bool Raycast(Ray ray, out float enter)
        {
            var vdot = Vector3.Dot(ray.direction, _normal);
            var ndot = -Vector3.Dot(ray.origin, _normal) - _distance;
            if (Mathf.Approximately(vdot, 0f))
            {
                enter = 0f;
                return false;
            }
            enter = ndot / vdot;
            return enter > 0f;
        }

        public float GetDistanceToPoint(Vector3 point)
        {
            return Vector3.Dot(_normal, point) + _distance;
        }

        public bool GetSide(Vector3 point)
        {
            return Vector3.Dot(_normal, point) + _distance > 0f;
        }

        public Vector3 ClosestPointOnPlane(Vector3 point)
        {
            return point - _normal * (Vector3.Dot(_normal, point) + _distance);
        }

        public override string ToString()
        {
            return "(normal:" + _normal + ", distance:" + _distance.ToString("F1", CultureInfo.InvariantCulture) + ")";
        }
    }
}
