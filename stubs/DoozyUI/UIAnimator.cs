// Stand-in for DoozyUI's UIAnimator loop animations (the DoozyUI asset is not available outside Unity): a looping pulse of the element's scale, undone on stop.
using DG.Tweening;
using UnityEngine;

namespace DoozyUI
{
    public static class UIAnimator
    {
        private const float PulseScale = 1.1f;
        private const float PulseDuration = 0.5f;

        public static void StartLoopAnimations(RectTransform target)
        {
            if (target == null)
            {
                return;
            }
            DOTween.Kill(target, false);
            target.DOScale(target.localScale * PulseScale, PulseDuration).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
        }

        public static void StopLoopAnimations(RectTransform target, InitialData initialData)
        {
            if (target == null)
            {
                return;
            }
            DOTween.Kill(target, false);
            if (initialData != null)
            {
                target.anchoredPosition3D = initialData.startAnchoredPosition;
                target.localEulerAngles = initialData.startRotation;
                target.localScale = initialData.startScale;
            }
        }
    }
}
