/*
 * Switches an Image between color and greyscale by fading a greyscale copy in and out over it.
 * InitializeWidget builds the copy once: a child Image with the desaturated material, the same
 * sprite and size, centered, not a raycast target, and first among the children, so it draws after
 * this Image but before any other children. Greyscale fades the copy's alpha to 1, and color fades
 * it to 0. IsDesaturated changes only in a callback at the end of each fade. The play methods stop
 * any running sequence before starting a new one, while the Sequence-returning methods build a
 * sequence without playing or storing it, so callers can add it to their own tweens.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Zaltanix.Zombies.UI.Widgets
{
    [RequireComponent(typeof(Image))]
    public class DesaturableImage : Widget
    {
        [Header("Parameters")]
        [SerializeField]
        private float _transitionDuration;
        [SerializeField]
        private Ease _ease;

        [Header("Resources")]
        [SerializeField]
        private Material _desaturatedMaterial;

        private Image _image;
        private RectTransform _rectTransform;

        /// <summary>
        /// The greyscale copy; set to null by CleanWidget so the next InitializeWidget builds it
        /// again.
        /// </summary>
        private Image _desaturatedImage;

        /// <summary>
        /// The sequence started by the play methods; kept so a new transition can stop the one
        /// still running.
        /// </summary>
        private Sequence _sequence;
        
        /// <summary>
        /// Changes only when a fade completes. A sequence killed midway leaves it unchanged, so the
        /// flag can disagree with what is on screen during a transition.
        /// </summary>
        public bool IsDesaturated { get; private set; }
        public bool IsColored { get { return !IsDesaturated; } }
        
        /// <summary>
        /// Sets both images so the greyscale copy always shows the same sprite as the colored one.
        /// </summary>
        public Sprite sprite
        {
            get
            {
                return _image.sprite;
            }
            set
            {
                _image.sprite = value;
                _desaturatedImage.sprite = value;
            }
        }

        protected override void InitializeWidget()
        {
            _image = GetComponent<Image>();
            _rectTransform = GetComponent<RectTransform>();

            // The null check means repeated initialization reuses an existing copy instead of
            // stacking duplicates.
            if (_desaturatedImage == null)
            {
                GameObject gameObject = new GameObject(
                    name + "[Desatured]",
                    new Type[] { typeof(Image) }
                );

                _desaturatedImage = gameObject.GetComponent<Image>();
                _desaturatedImage.sprite = _image.sprite;
                _desaturatedImage.material = _desaturatedMaterial;
                _desaturatedImage.preserveAspect = _image.preserveAspect;
                // Clicks pass through the copy to this Image and anything behind it.
                _desaturatedImage.raycastTarget = false;

                gameObject.transform.SetParent(transform);
                gameObject.transform.SetAsFirstSibling();
                // Set after parenting so the copy keeps unit scale inside this object's transform.
                gameObject.transform.localScale = Vector3.one;

                RectTransform rectTransform = gameObject.GetComponent<RectTransform>();
                rectTransform.anchorMin = Vector2.one * .5f;
                rectTransform.anchorMax = Vector2.one * .5f;
                rectTransform.pivot = Vector2.one * .5f;
                // Center anchors with a copied sizeDelta give the copy this object's size at this
                // moment; later changes to this object's size are not applied to it.
                rectTransform.sizeDelta = new Vector2(_rectTransform.sizeDelta.x, _rectTransform.sizeDelta.y);
                rectTransform.anchoredPosition = Vector2.zero;

                // Only the Image is kept; any other MonoBehaviour on the new object is destroyed.
                foreach (var monoBehaviour in gameObject.GetComponents<MonoBehaviour>())
                {
                    if (monoBehaviour is Image)
                    {
                        _desaturatedImage = monoBehaviour as Image;
                        continue;
                    }

                    Destroy(monoBehaviour);
                }
            }

            // Starts in color by hiding the copy with a zero-length fade.
            AsColored(0f);
        }

        protected override void CleanWidget()
        {
            Destroy(_desaturatedImage.gameObject);
            _desaturatedImage = null;
        }

        /// <summary>
        /// Same as AsColored(float) using the configured transition duration.
        /// </summary>
        public void AsColored()
        {
            if (_sequence != null && _sequence.IsPlaying())
            {
                _sequence.Kill();
            }

            _sequence = AsColoredSequence(_transitionDuration);

            _sequence.Play();
        }

        public void AsColored(float duration)
        {
            if (_sequence != null && _sequence.IsPlaying())
            {
                _sequence.Kill();
            }

            _sequence = AsColoredSequence(duration);

            _sequence.Play();
        }

        public Sequence AsColoredSequence()
        {
            return AsColoredSequence(_transitionDuration);
        }

        /// <summary>
        /// Fades the copy out and then clears IsDesaturated, so the flag turns false only when the
        /// fade finishes.
        /// </summary>
        public Sequence AsColoredSequence(float duration)
        {
            Sequence sequence = DOTween.Sequence();

            sequence
                .Append(
                    _desaturatedImage
                        .DOFade(0f, duration)
                        .SetEase(_ease)
                )
                .AppendCallback(() =>
                {
                    IsDesaturated = false;
                });

            return sequence;
        }

        /// <summary>
        /// Stops any transition still running first, so an earlier fade cannot keep changing the
        /// copy's alpha against this one.
        /// </summary>
        public void AsGreyscale()
        {
            if (_sequence != null && _sequence.IsPlaying())
            {
                _sequence.Kill();
            }

            _sequence = AsGreyscaleSequence(_transitionDuration);

            _sequence.Play();
        }

        public Sequence AsGreyscaleSequence()
        {
            return AsGreyscaleSequence(_transitionDuration);
        }

        /// <summary>
        /// Fades the copy in and then sets IsDesaturated, the mirror of AsColoredSequence.
        /// </summary>
        public Sequence AsGreyscaleSequence(float duration)
        {
            Sequence sequence = DOTween.Sequence();

            sequence
                .Append(
                    _desaturatedImage
                        .DOFade(1f, duration)
                        .SetEase(_ease)
                )
                .AppendCallback(() =>
                {
                    IsDesaturated = true;
                });

            return sequence;
        }


        public void Switch()
        {
            if (_sequence != null && _sequence.IsPlaying())
            {
                _sequence.Kill();
            }

            _sequence = SwitchSequence(_transitionDuration);

            _sequence.Play();
        }

        public Sequence SwitchSequence()
        {
            return SwitchSequence(_transitionDuration);
        }

        /// <summary>
        /// Chooses by the last completed state: if a fade to greyscale is stopped midway,
        /// IsDesaturated is still false, so Switch heads to greyscale again.
        /// </summary>
        public Sequence SwitchSequence(float duration)
        {
            return IsDesaturated ? AsColoredSequence(duration) : AsGreyscaleSequence(duration);
        }
    }
}
