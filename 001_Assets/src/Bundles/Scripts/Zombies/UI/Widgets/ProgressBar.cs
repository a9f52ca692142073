/*
 * Slider-based bar that shows Value out of Maximum, with a formatted label and a colour that
 * switches once the bar is full. Initialize caches the slider and the child IColorables, and it
 * must run before any setter. Every change, instant or tweened, ends in SetCurrentInstant or
 * SetMaximumInstant, which recompute the label, fill ratio and colour from both properties.
 */
using Zaltanix.Zombies.Utils.Behaviours;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Zaltanix.Zombies.UI.Widgets
{
    [RequireComponent(typeof(Slider))]
    public class ProgressBar : MonoBehaviour, IInitializable
    {
        public bool IsInitialized { get; private set; }
        
        public float Value { get; private set; }
        public float Maximum { get; private set; }
        
        [SerializeField] private Color _normalColor = default;
        [SerializeField] private Color _fullColor = default;
        [SerializeField] private float _animationDuration = default;
        [SerializeField] private AnimationCurve _animationSpeed = default;
        [SerializeField] private TextMeshProUGUI _label = default;

        [Header("Parameters")]
        [SerializeField] private string _format = "{0:0.}/{1:0.}";

        private Slider _slider = default;
        private IColorable[] _colorables = default;



        public void Initialize()
        {
            // Repeated calls return early, so the lookups and child initialization happen only
            // once.
            if (IsInitialized) return;
            IsInitialized = true;
            
            _slider = GetComponent<Slider>();
            _colorables = GetComponentsInChildren<IColorable>();

            for (var i = 0; i < _colorables.Length; ++i)
                _colorables[i].Initialize();
        }

        public void Set(float value, float maximum, bool animated = true)
        {
            if (animated)
            {
                SetAnimated(value, maximum);
            }
            else
            {
                SetInstant(value, maximum);
            }
        }

        private void SetInstant(float value, float maximum)
        {
            SetMaximumInstant(maximum);
            SetCurrentInstant(value);
        }

        private void SetAnimated(float value, float maximum)
        {
            // Animates Value first, waits one animation duration, then animates Maximum. The two
            // tweens run back to back, so the whole change takes about twice _animationDuration.
            DOTween.Sequence()
                .AppendCallback(() => SetCurrentAnimated(value))
                .AppendInterval(_animationDuration)
                .AppendCallback(() => SetMaximumAnimated(maximum))
                .Play();
        }
        
        public void SetCurrent(float value, bool animated = true)
        {
            if (animated)
            {
                SetCurrentAnimated(value);
            }
            else
            {
                SetCurrentInstant(value);
            }
        }
        
        private void SetCurrentInstant(float value)
        {
            Value = value;
            _label.text = string.Format(_format, Value, Maximum);
            // The fill ratio is Value / Maximum; for example, 3 of 12 gives 0.25. Maximum must be
            // nonzero for the ratio to be finite.
            _slider.value = Value / Maximum;

            // The full colour applies once Value reaches or passes Maximum.
            var color = Value < Maximum ? _normalColor : _fullColor;
            for (var i = 0; i < _colorables.Length; ++i)
                _colorables[i].Paint(color);
        }
        private void SetCurrentAnimated(float value)
        {
            var current = Value;
            // Tweens from the current Value to the target, calling SetCurrentInstant at each step
            // so the label, slider and colour update along the way. Maximum is read at each step,
            // not captured.
            DOTween.To(() => current, SetCurrentInstant, value, _animationDuration)
                .SetEase(_animationSpeed);
        }
        
        public void SetMaximum(float max, bool animated = true)
        {
            if (animated)
            {
                SetMaximumAnimated(max);
            }
            else
            {
                SetMaximumInstant(max);
            }
        }
        private void SetMaximumInstant(float max)
        {
            Maximum = max;
            _label.text = string.Format(_format, Value, Maximum);
            _slider.value = Value / Maximum;
            
            var color = Value < Maximum ? _normalColor : _fullColor;
            for (var i = 0; i < _colorables.Length; ++i)
                _colorables[i].Paint(color);
        }
        private void SetMaximumAnimated(float max)
        {
            var current = Maximum;
            // Same tween pattern applied to Maximum, with Value left as it is.
            DOTween.To(() => current, SetMaximumInstant, max, _animationDuration)
                .SetEase(_animationSpeed);
        }
    }
}
