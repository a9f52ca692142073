/*
 * Shows a cooldown on an icon: the image turns greyscale through the DesaturableImage it requires,
 * and a slider overlay drains from full to empty. StartCooldown sets the duration and enters the
 * cooldown state. Update advances the slider each frame and calls EndCooldown when time runs out.
 * A non-instant EndCooldown flashes the overlay out, hides it and fades the image back to color,
 * while an instant one does this at once. InitializeWidget records the overlay's starting color
 * before anything fades it, so later cooldowns can restore it.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Zaltanix.Zombies.UI.Widgets
{
    [RequireComponent(typeof(DesaturableImage))]
    public class CooldownImage : Widget
    {
        [Header("Parameters")]
        [SerializeField]
        private float _flashDuration;

        [Header("References")]
        [SerializeField]
        private Slider _cooldownProgress;

        private DesaturableImage _desaturableImage;

        private float _duration;
        private float _elapsedTime;
        private bool _isEnabled;
        private Color _initialOverlayColor;
        
        public Sprite sprite
        {
            get
            {
                return _desaturableImage.sprite;
            }
            set
            {
                _desaturableImage.sprite = value;
            }
        }

        protected override void InitializeWidget()
        {
            // Captured before EndCooldown runs, because EndCooldown fades this color's alpha and
            // StartCooldown restores it from this copy.
            _initialOverlayColor = _cooldownProgress.image.color;

            _desaturableImage = GetComponent<DesaturableImage>();
            _desaturableImage.Initialize();

            // Not instant, so the flash-and-restore animation also plays when the widget is first
            // set up.
            EndCooldown();
        }

        protected override void CleanWidget()
        {
            EndCooldown();
        }

        /// <summary>
        /// Restores the overlay to full opacity because a previous end animation left its alpha
        /// faded out.
        /// </summary>
        public void StartCooldown(float duration)
        {
            _isEnabled = true;

            _duration = duration;
            _elapsedTime = 0f;

            _cooldownProgress.image.color = _initialOverlayColor;
            _cooldownProgress.gameObject.SetActive(true);
            _desaturableImage.enabled = true;
            _desaturableImage.AsGreyscale();
        }

        public void EndCooldown(bool instant = false)
        {
            _isEnabled = false;

            Color overlayColor = _initialOverlayColor;
            overlayColor.a = 0f;

            if (instant)
            {
                _cooldownProgress.image.color = overlayColor;
                _cooldownProgress.gameObject.SetActive(false);
                _desaturableImage.enabled = false;
                _desaturableImage.AsColored(0f);
            }
            else
            {
                Sequence sequence = DOTween.Sequence();

                // The slider is filled before the flash so the whole overlay flashes and not just
                // its remaining part.
                _cooldownProgress.value = 1f;

                sequence
                    .Append(
                        _cooldownProgress.image
                            .DOFade(0f, _flashDuration)
                            .SetEase(Ease.Flash, 1f)
                    )
                    .AppendCallback(() =>
                    {
                        _cooldownProgress.image.color = _initialOverlayColor;
                        _cooldownProgress.gameObject.SetActive(false);
                        _desaturableImage.enabled = false;
                    })
                    .Append(_desaturableImage.AsColoredSequence());

                sequence.Play();
            }
        }

        void Update()
        {
            if (!_isEnabled)
            {
                return;
            }

            _elapsedTime += Time.deltaTime;

            // A duration of zero or less ends the cooldown on the first update, before the
            // division below can run.
            if (_elapsedTime >= _duration)
            {
                EndCooldown();
            }
            else
            {
                // Gives the remaining fraction: with a duration of 4 s and 1 s elapsed, the slider
                // shows 0.75.
                float normalizedTime = 1f - (_elapsedTime / _duration);
                _cooldownProgress.value = normalizedTime;
            }
        }
    }
}
