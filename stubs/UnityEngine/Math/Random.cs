// Stand-in for UnityEngine's Random (the Unity engine is not available outside Unity).
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static readonly object _lock = new object();
        private static int _seed;
        private static uint _x;
        private static uint _y;
        private static uint _z;
        private static uint _w;

        static Random()
        {
            InitState(Environment.TickCount);
        }

        [Obsolete("Deprecated. Use InitState() function or Random.state property instead.")]
        public static int seed
        {
            get => _seed;
            set => InitState(value);
        }

        public static float value => ToFloat(Next());

        public static Vector2 insideUnitCircle
        {
            get
            {
                var angle = value * 2.0 * Math.PI;
                var radius = Math.Sqrt(value);
                return new Vector2((float)(radius * Math.Cos(angle)), (float)(radius * Math.Sin(angle)));
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                var z = value * 2.0 - 1.0;
                var angle = value * 2.0 * Math.PI;
                var radius = Math.Sqrt(1.0 - z * z);
                return new Vector3((float)(radius * Math.Cos(angle)), (float)(radius * Math.Sin(angle)), (float)z);
            }
        }

        public static Vector3 insideUnitSphere => onUnitSphere * (float)Math.Pow(value, 1.0 / 3.0);

        public static Quaternion rotation
        {
            get
            {
                double u1 = value, u2 = value * 2.0 * Math.PI, u3 = value * 2.0 * Math.PI;
                var a = Math.Sqrt(1.0 - u1);
                var b = Math.Sqrt(u1);
                return Quaternion.Normalize(new Quaternion((float)(a * Math.Sin(u2)), (float)(a * Math.Cos(u2)), (float)(b * Math.Sin(u3)), (float)(b * Math.Cos(u3))));
            }
        }

        public static void InitState(int seed)
        {
            lock (_lock)
            {
                _seed = seed;
                _x = (uint)seed;
                _y = _x * 1812433253u + 1u;
                _z = _y * 1812433253u + 1u;
                _w = _z * 1812433253u + 1u;
            }
        }

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive)
            {
                return (int)(minInclusive + (long)(Next() % (ulong)((long)maxExclusive - minInclusive)));
            }
            if (minInclusive > maxExclusive)
            {
                return (int)(minInclusive - (long)(Next() % (ulong)((long)minInclusive - maxExclusive)));
            }
            return minInclusive;
        }

        public static float Range(float minInclusive, float maxInclusive)
        {
            var t = value;
            return minInclusive * t + (1f - t) * maxInclusive;
        }

        private static uint Next()
        {
            lock (_lock)
            {
                var t = _x ^ (_x << 11);
                _x = _y;
                _y = _z;
                _z = _w;
                _w = _w ^ (_w >> 19) ^ t ^ (t >> 8);
                return _w;
            }
        }

        private static float ToFloat(uint bits)
        {
            return (bits & 0x007FFFFF) * (1f / 8388607f);
        }
    }
}
