// Stand-in for Unity's UI Slider (the Unity engine is not available outside Unity).
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField] private float _minValue;
        [SerializeField] private float _maxValue = 1f;
        [SerializeField] private bool _wholeNumbers;
        [SerializeField] private float _value;
        [SerializeField] private SliderEvent _onValueChanged = new SliderEvent();

        public virtual float value
        {
            get { return _wholeNumbers ? Mathf.Round(_value) : _value; }
            set { Set(value); }
        }

        private void Set(float input)
        {
            float newValue = Mathf.Clamp(input, _minValue, _maxValue);
            if (_wholeNumbers)
            {
                newValue = Mathf.Round(newValue);
            }
            if (_value == newValue)
            {
                return;
            }
            _value = newValue;
            _onValueChanged.Invoke(newValue);
        }
    }
}
