/*
 * Shows a floating number or message on a TextMeshPro label. On Play the label hops to a random
 * nearby point, swells and shrinks, and fades in and then out, and afterwards the object
 * deactivates itself. The Color setter and Initialize, which Awake calls, both store a fully
 * transparent copy of the label color, and Play resets the label to that copy so the fade starts
 * invisible. Play ignores calls while a playback is running. Stop is reached by the fade
 * sequence's last callback; it clears the flag, hides the object and invokes OnStopAction.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Gameplay
{
    public class DamageNumberDisplayer : MonoBehaviour, IInitializable
    {
        [Header("Parameters")]
        [SerializeField] public float duration;
        /// <summary>
        /// The x value is the largest sideways offset in either direction and y the largest upward
        /// offset. For example, (1, 2) puts the end point between 1 left and 1 right of the start
        /// and between 0 and 2 above it.
        /// </summary>
        [SerializeField] public Vector2 positionRange;
        
        [Header("References")]
        [SerializeField] private TextMeshPro _numberLabel;

        private int _number;
        private string _prefix;
        private Color _hidenColor;
        private string _message;

        public bool IsPlaying { get; private set; }
        public System.Action OnStopAction { get; set; }

        public Color Color
        {
            get => _numberLabel.color;
            set
            {
                _numberLabel.color = value;
                _hidenColor = new Color(value.r, value.g, value.b, 0f);
            }
        }

        public string Prefix
        {
            get => _prefix;
            set
            {
                _prefix = value;
                // This rebuilds the text from the new prefix and the current number. N0 formats
                // with no decimals and with group separators from the current culture, such as
                // 12345 as "12,345".
                _numberLabel.text = value + _number.ToString("N0");
            }
        }

        public int Number
        {
            get => _number;
            set
            {
                _number = value;
                _numberLabel.text = Prefix + value.ToString("N0");
            }
        }

        public string Message
        {
            get => _message;
            set
            {
                _message = value;
                // This replaces the whole text without the prefix or number, and a later Number or
                // Prefix assignment overwrites it.
                _numberLabel.text = value;
            }
        }

        public void Play(Vector3 position)
        {
            if (IsPlaying) return;

            IsPlaying = true;

            gameObject.SetActive(true);
            // The caller's z is replaced by -4.1, so every number is drawn at the same depth.
            position.z = -4.1f;
            var start = position;
            var endPos = start + Vector3.right * positionRange.x * UnityEngine.Random.Range(-1f, 1f)
                         + Vector3.up * positionRange.y * UnityEngine.Random.Range(0, 1f);

            transform.position = start;
            transform.localScale = Vector3.one * 0.5f;
            _numberLabel.color = _hidenColor;
            // The jump has height 0.5 and one bounce and lasts the full duration. It runs
            // separately from the scale and fade sequences.
            transform.DOJump(endPos, 0.5f, 1, duration).SetEase(Ease.OutCubic);

            var seq = DOTween.Sequence();
            // Scale goes from 0.5 to 1.5 in the first 20% of the duration and back to 1 in the
            // remaining 80%, so the two steps add up to the full duration.
            seq.Append(transform.DOScale(Vector3.one * 1.5f, duration * 0.2f)).SetEase(Ease.OutCubic);
            seq.Append(transform.DOScale(Vector3.one, duration * 0.8f));
            seq.Play();

            var seq2 = DOTween.Sequence();
            seq2.Append(_numberLabel.DOFade(1f, duration * 0.2f).SetEase(Ease.OutCubic));
            seq2.Append(_numberLabel.DOFade(0f, duration * 0.8f));
            // Stop is appended after both fades, so it runs once the whole duration has passed.
            // For example, with duration 1 the label fades in over 0.2 s, fades out over 0.8 s,
            // and Stop runs at 1.0 s.
            seq2.AppendCallback(Stop);
            seq2.Play();
        }

        public void Stop()
        {
            // This guard stops OnStopAction from firing twice when Stop is called by hand and
            // later again by the sequence callback.
            if (!IsPlaying) return;

            IsPlaying = false;
            gameObject.SetActive(false);
            OnStopAction?.Invoke();
        }

        public void Initialize()
        {
            _hidenColor = new Color(_numberLabel.color.r, _numberLabel.color.g, _numberLabel.color.b, 0f);
        }

        private void Awake()
        {
            Initialize();
        }
    }
}
