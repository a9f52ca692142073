// Stand-in for DOTween's UI module shortcuts (the DOTween asset is not available outside Unity).
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        public static TweenerCore<float> DOFade(this Graphic target, float endValue, float duration)
        {
            return Shortcut.Make(target, () => target.color.a, x =>
            {
                Color color = target.color;
                color.a = x;
                target.color = color;
            }, endValue, duration, Mathf.LerpUnclamped);
        }

        public static TweenerCore<Color> DOColor(this Graphic target, Color endValue, float duration)
        {
            return Shortcut.Make(target, () => target.color, x => target.color = x, endValue, duration, TweenManager.LerpColor);
        }

        public static TweenerCore<float> DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return Shortcut.Make(target, () => target.alpha, x => target.alpha = x, endValue, duration, Mathf.LerpUnclamped);
        }

        public static TweenerCore<float> DOValue(this Slider target, float endValue, float duration)
        {
            return Shortcut.Make(target, () => target.value, x => target.value = x, endValue, duration, Mathf.LerpUnclamped);
        }

        public static TweenerCore<Vector2> DOPreferredSize(this LayoutElement target, Vector2 endValue, float duration)
        {
            return Shortcut.Make(target, () => new Vector2(target.preferredWidth, target.preferredHeight), x =>
            {
                target.preferredWidth = x.x;
                target.preferredHeight = x.y;
            }, endValue, duration, Vector2.LerpUnclamped);
        }

        public static TweenerCore<Vector2> DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return Shortcut.Make(target, () => target.sizeDelta, x => target.sizeDelta = x, endValue, duration, (a, b, t) =>
            {
                Vector2 value = Vector2.LerpUnclamped(a, b, t);
                return snapping ? new Vector2(Mathf.Round(value.x), Mathf.Round(value.y)) : value;
            });
        }

        public static TweenerCore<float> DOAnchorPosX(this RectTransform target, float endValue, float duration)
        {
            return Shortcut.Make(target, () => target.anchoredPosition.x, x => target.anchoredPosition = new Vector2(x, target.anchoredPosition.y), endValue, duration, Mathf.LerpUnclamped);
        }

        public static TweenerCore<float> DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            return Shortcut.Make(target, () => target.anchoredPosition.y, x => target.anchoredPosition = new Vector2(target.anchoredPosition.x, x), endValue, duration, Mathf.LerpUnclamped);
        }
    }
}
