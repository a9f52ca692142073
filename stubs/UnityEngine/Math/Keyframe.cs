// Stand-in for UnityEngine's Keyframe (the Unity engine is not available outside Unity).
namespace UnityEngine
{
    public struct Keyframe
    {
        private float _time;
        private float _value;
        private float _inTangent;
        private float _outTangent;

        public Keyframe(float time, float value)
        {
            _time = time;
            _value = value;
            _inTangent = 0f;
            _outTangent = 0f;
        }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            _time = time;
            _value = value;
            _inTangent = inTangent;
            _outTangent = outTangent;
        }

        public float time
        {
            get => _time;
            set => _time = value;
        }

        public float value
        {
            get => _value;
            set => _value = value;
        }

        public float inTangent
        {
            get => _inTangent;
            set => _inTangent = value;
        }

        public float outTangent
        {
            get => _outTangent;
            set => _outTangent = value;
        }
    }
}
