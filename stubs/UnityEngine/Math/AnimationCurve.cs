// Stand-in for UnityEngine's AnimationCurve (the Unity engine is not available outside Unity).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationCurve
    {
        private readonly List<Keyframe> _keys = new List<Keyframe>();

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public AnimationCurve()
        {
        }

        public Keyframe[] keys
        {
            get => _keys.ToArray();
            set
            {
                _keys.Clear();
                if (value != null)
                {
                    _keys.AddRange(value);
                    _keys.Sort((a, b) => a.time.CompareTo(b.time));
                }
            }
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd)
            {
                return new AnimationCurve(new Keyframe(timeStart, valueStart));
            }
            var tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }

        public float Evaluate(float time)
        {
            if (_keys.Count == 0)
            {
                return 0f;
            }
            if (time <= _keys[0].time)
            {
                return _keys[0].value;
            }
            var last = _keys[_keys.Count - 1];
            if (time >= last.time)
            {
                return last.value;
            }
            var next = 1;
            while (_keys[next].time < time)
            {
                next++;
            }
            var from = _keys[next - 1];
            var to = _keys[next];
            var span = to.time - from.time;
            var outSlope = from.outTangent * span;
            var inSlope = to.inTangent * span;
            if (float.IsInfinity(outSlope) || float.IsInfinity(inSlope))
            {
                return from.value;
            }
            var t = (time - from.time) / span;
            var t2 = t * t;
            var t3 = t2 * t;
            return (2f * t3 - 3f * t2 + 1f) * from.value + (t3 - 2f * t2 + t) * outSlope + (-2f * t3 + 3f * t2) * to.value + (t3 - t2) * inSlope;
        }
    }
}
