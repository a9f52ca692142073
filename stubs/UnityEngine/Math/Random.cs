// Stand-in for UnityEngine's Random (the Unity engine is not available outside Unity).
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static readonly object _lock = new object();
        private static uint _x;
        private static uint _y;
        private static uint _z;
        private static uint _w;

        static Random()
        {
            InitState(Environment.TickCount);
        }

        public static float value => ToFloat(Next());

        public static void InitState(int seed)
        {
            lock (_lock)
            {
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
