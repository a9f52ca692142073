// Stand-in for UnityEngine's Quaternion (the Unity engine is not available outside Unity).
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Quaternion : IEquatable<Quaternion>
    {
        private const float Tolerance = 0.000001f;
        private const float VectorTolerance = 1e-5f;

        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        public Vector3 eulerAngles
        {
            get => ToEuler(this);
            set => this = Euler(value);
        }

        public static Quaternion Normalize(Quaternion q)
        {
            var mag = (float)Math.Sqrt(Dot(q, q));
            if (mag < Mathf.Epsilon)
            {
                return identity;
            }
            return new Quaternion(q.x / mag, q.y / mag, q.z / mag, q.w / mag);
        }

        public static float Dot(Quaternion a, Quaternion b)
        {
            return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
        }

        public static Quaternion Inverse(Quaternion rotation)
        {
            var sqrMag = Dot(rotation, rotation);
            if (sqrMag == 0f)
            {
                return rotation;
            }
            return new Quaternion(-rotation.x / sqrMag, -rotation.y / sqrMag, -rotation.z / sqrMag, rotation.w / sqrMag);
        }

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            var mag = axis.magnitude;
            if (mag < VectorTolerance)
            {
                return identity;
            }
            var half = angle * Mathf.Deg2Rad * 0.5;
            var s = (float)Math.Sin(half) / mag;
            return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(half));
        }

        public static Quaternion Euler(float x, float y, float z)
        {
            return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
        }

        public static Quaternion Euler(Vector3 euler)
        {
            return Euler(euler.x, euler.y, euler.z);
        }

        public static Quaternion LookRotation(Vector3 forward)
        {
            return LookRotation(forward, Vector3.up);
        }

        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            var forwardMag = forward.magnitude;
            if (forwardMag < VectorTolerance)
            {
                return identity;
            }
            var f = forward / forwardMag;
            var r = Vector3.Cross(upwards, f);
            var rightMag = r.magnitude;
            if (rightMag < VectorTolerance)
            {
                return FromToRotation(Vector3.forward, f);
            }
            r /= rightMag;
            var u = Vector3.Cross(f, r);
            return FromBasis(r, u, f);
        }

        public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
        {
            var from = fromDirection.normalized;
            var to = toDirection.normalized;
            if (from.sqrMagnitude == 0f || to.sqrMagnitude == 0f)
            {
                return identity;
            }
            var dot = Vector3.Dot(from, to);
            if (dot > 1f - Tolerance)
            {
                return identity;
            }
            if (dot < -1f + Tolerance)
            {
                Vector3 axis;
                if (Math.Abs(from.x) < Math.Abs(from.y))
                {
                    axis = Math.Abs(from.x) < Math.Abs(from.z) ? Vector3.right : Vector3.forward;
                }
                else
                {
                    axis = Math.Abs(from.y) < Math.Abs(from.z) ? Vector3.up : Vector3.forward;
                }
                var ortho = Vector3.Cross(axis, from).normalized;
                return new Quaternion(ortho.x, ortho.y, ortho.z, 0f);
            }
            var cross = Vector3.Cross(from, to);
            return Normalize(new Quaternion(cross.x, cross.y, cross.z, 1f + dot));
        }

        public static Quaternion Slerp(Quaternion from, Quaternion to, float t)
        {
            return SlerpUnclamped(from, to, Mathf.Clamp01(t));
        }

        public static Quaternion operator *(Quaternion lhs, Quaternion rhs)
        {
            return new Quaternion(
                lhs.w * rhs.x + lhs.x * rhs.w + lhs.y * rhs.z - lhs.z * rhs.y,
                lhs.w * rhs.y + lhs.y * rhs.w + lhs.z * rhs.x - lhs.x * rhs.z,
                lhs.w * rhs.z + lhs.z * rhs.w + lhs.x * rhs.y - lhs.y * rhs.x,
                lhs.w * rhs.w - lhs.x * rhs.x - lhs.y * rhs.y - lhs.z * rhs.z);
        }

        public static Vector3 operator *(Quaternion rotation, Vector3 point)
        {
            var x = rotation.x * 2f;
            var y = rotation.y * 2f;
            var z = rotation.z * 2f;
            var xx = rotation.x * x;
            var yy = rotation.y * y;
            var zz = rotation.z * z;
            var xy = rotation.x * y;
            var xz = rotation.x * z;
            var yz = rotation.y * z;
            var wx = rotation.w * x;
            var wy = rotation.w * y;
            var wz = rotation.w * z;
            return new Vector3(
                (1f - (yy + zz)) * point.x + (xy - wz) * point.y + (xz + wy) * point.z,
                (xy + wz) * point.x + (1f - (xx + zz)) * point.y + (yz - wx) * point.z,
                (xz - wy) * point.x + (yz + wx) * point.y + (1f - (xx + yy)) * point.z);
        }

        public static bool operator ==(Quaternion lhs, Quaternion rhs)
        {
            return Dot(lhs, rhs) > 1f - Tolerance;
        }

        public static bool operator !=(Quaternion lhs, Quaternion rhs)
        {
            return !(lhs == rhs);
        }

        public bool Equals(Quaternion other)
        {
            return x == other.x && y == other.y && z == other.z && w == other.w;
        }

        public override bool Equals(object other)
        {
            return other is Quaternion quaternion && Equals(quaternion);
        }

        public override int GetHashCode()
        {
            return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);
        }

        public override string ToString()
        {
            return ToString("F1");
        }

        public string ToString(string format)
        {
            return "(" + x.ToString(format, CultureInfo.InvariantCulture) + ", " + y.ToString(format, CultureInfo.InvariantCulture) + ", " + z.ToString(format, CultureInfo.InvariantCulture) + ", " + w.ToString(format, CultureInfo.InvariantCulture) + ")";
        }

        private static Quaternion SlerpUnclamped(Quaternion a, Quaternion b, float t)
        {
            var dot = Dot(a, b);
            if (dot < 0f)
            {
                dot = -dot;
                b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
            }
            if (dot > 0.95f)
            {
                return LerpUnclamped(a, b, t);
            }
            var angle = Math.Acos(dot);
            var inverseSin = 1.0 / Math.Sin(angle);
            var wa = (float)(Math.Sin(angle * (1.0 - t)) * inverseSin);
            var wb = (float)(Math.Sin(angle * t) * inverseSin);
            return new Quaternion(a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb);
        }

        private static Quaternion LerpUnclamped(Quaternion a, Quaternion b, float t)
        {
            var sign = Dot(a, b) < 0f ? -1f : 1f;
            var wa = 1f - t;
            var wb = t * sign;
            return Normalize(new Quaternion(a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb));
        }

        private static Quaternion FromBasis(Vector3 r, Vector3 u, Vector3 f)
        {
            double m00 = r.x, m10 = r.y, m20 = r.z;
            double m01 = u.x, m11 = u.y, m21 = u.z;
            double m02 = f.x, m12 = f.y, m22 = f.z;
            var trace = m00 + m11 + m22;
            double qx, qy, qz, qw;
            if (trace > 0.0)
            {
                var s = Math.Sqrt(trace + 1.0) * 2.0;
                qw = 0.25 * s;
                qx = (m21 - m12) / s;
                qy = (m02 - m20) / s;
                qz = (m10 - m01) / s;
            }
            else if (m00 > m11 && m00 > m22)
            {
                var s = Math.Sqrt(1.0 + m00 - m11 - m22) * 2.0;
                qw = (m21 - m12) / s;
                qx = 0.25 * s;
                qy = (m01 + m10) / s;
                qz = (m02 + m20) / s;
            }
            else if (m11 > m22)
            {
                var s = Math.Sqrt(1.0 + m11 - m00 - m22) * 2.0;
                qw = (m02 - m20) / s;
                qx = (m01 + m10) / s;
                qy = 0.25 * s;
                qz = (m12 + m21) / s;
            }
            else
            {
                var s = Math.Sqrt(1.0 + m22 - m00 - m11) * 2.0;
                qw = (m10 - m01) / s;
                qx = (m02 + m20) / s;
                qy = (m12 + m21) / s;
                qz = 0.25 * s;
            }
            return Normalize(new Quaternion((float)qx, (float)qy, (float)qz, (float)qw));
        }

        private static Vector3 ToEuler(Quaternion q)
        {
            double mag = Math.Sqrt(Dot(q, q));
            if (mag < Mathf.Epsilon)
            {
                return Vector3.zero;
            }
            double x = q.x / mag, y = q.y / mag, z = q.z / mag, w = q.w / mag;
            var m12 = 2.0 * (y * z - w * x);
            double ex, ey, ez;
            if (Math.Abs(m12) < 0.999999)
            {
                ex = Math.Asin(-m12);
                ey = Math.Atan2(2.0 * (x * z + w * y), 1.0 - 2.0 * (x * x + y * y));
                ez = Math.Atan2(2.0 * (x * y + w * z), 1.0 - 2.0 * (x * x + z * z));
            }
            else
            {
                ex = m12 < 0.0 ? Math.PI * 0.5 : -Math.PI * 0.5;
                ey = Math.Atan2(-2.0 * (x * z - w * y), 1.0 - 2.0 * (y * y + z * z));
                ez = 0.0;
            }
            return new Vector3(MakePositive(ex), MakePositive(ey), MakePositive(ez));
        }

        private static float MakePositive(double radians)
        {
            var degrees = (float)(radians * (180.0 / Math.PI));
            var negativeFlip = -0.0001f * Mathf.Rad2Deg;
            if (degrees < negativeFlip)
            {
                degrees += 360f;
            }
            else if (degrees > 360f + negativeFlip)
            {
                degrees -= 360f;
            }
            return degrees;
        }
    }
}
