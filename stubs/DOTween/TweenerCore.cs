// Stand-in for DOTween's TweenerCore (the DOTween asset is not available outside Unity): reads the start value when it starts and sets each frame's value through its setter.
using System;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    public sealed class TweenerCore<T> : Tweener
    {
        private readonly DOGetter<T> _getter;
        private readonly DOSetter<T> _setter;
        private readonly Func<T, T, float, T> _interpolate;
        private T _startValue;
        private T _endValue;
        private bool _startValueRead;

        internal TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> interpolate)
        {
            _getter = getter;
            _setter = setter;
            _endValue = endValue;
            _interpolate = interpolate;
            this.duration = Math.Max(0f, duration);
        }

        public override Tweener ChangeEndValue(object newEndValue, float newDuration = -1f, bool snapStartValue = false)
        {
            if (!(newEndValue is T value))
            {
                UnityEngine.Debug.LogWarning("DOTween: ChangeEndValue received a " + newEndValue?.GetType().Name + " for a tween of " + typeof(T).Name);
                return this;
            }
            _endValue = value;
            if (newDuration > 0f)
            {
                duration = newDuration;
            }
            if (snapStartValue)
            {
                _startValue = _getter();
                _startValueRead = true;
                Restart();
            }
            return this;
        }

        internal override void ApplyAt(float position, int loop, bool callbacks)
        {
            if (!_startValueRead)
            {
                _startValue = _getter();
                _startValueRead = true;
            }
            float fraction = duration > 0f ? position / duration : 1f;
            _setter(_interpolate(_startValue, _endValue, Evaluate(fraction)));
        }
    }
}
