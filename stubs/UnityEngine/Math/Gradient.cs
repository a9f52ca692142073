// Stand-in for UnityEngine's Gradient, GradientColorKey and GradientAlphaKey (the Unity engine is not available outside Unity).
using System;

namespace UnityEngine
{
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }

    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    public class Gradient
    {
        private GradientColorKey[] _colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        private GradientAlphaKey[] _alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public GradientColorKey[] colorKeys
        {
            get => (GradientColorKey[])_colorKeys.Clone();
            set => _colorKeys = Sorted(value, key => key.time);
        }

        public GradientAlphaKey[] alphaKeys
        {
            get => (GradientAlphaKey[])_alphaKeys.Clone();
            set => _alphaKeys = Sorted(value, key => key.time);
        }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        public Color Evaluate(float time)
        {
            var result = Color.white;
            if (_colorKeys.Length > 0)
            {
                var index = Segment(_colorKeys.Length, i => _colorKeys[i].time, time, out var t);
                var color = Color.Lerp(_colorKeys[index].color, _colorKeys[Math.Min(index + 1, _colorKeys.Length - 1)].color, t);
                result = new Color(color.r, color.g, color.b, 1f);
            }
            if (_alphaKeys.Length > 0)
            {
                var index = Segment(_alphaKeys.Length, i => _alphaKeys[i].time, time, out var t);
                result.a = Mathf.Lerp(_alphaKeys[index].alpha, _alphaKeys[Math.Min(index + 1, _alphaKeys.Length - 1)].alpha, t);
            }
            return result;
        }

        private static int Segment(int count, Func<int, float> timeAt, float time, out float t)
        {
            t = 0f;
            if (time <= timeAt(0) || count == 1)
            {
                return 0;
            }
            if (time >= timeAt(count - 1))
            {
                return count - 1;
            }
            var index = 0;
            while (timeAt(index + 1) < time)
            {
                index++;
            }
            t = Mathf.InverseLerp(timeAt(index), timeAt(index + 1), time);
            return index;
        }

        private static T[] Sorted<T>(T[] keys, Func<T, float> timeOf)
        {
            var copy = keys == null ? new T[0] : (T[])keys.Clone();
            Array.Sort(copy, (a, b) => timeOf(a).CompareTo(timeOf(b)));
            return copy;
        }
    }
}
