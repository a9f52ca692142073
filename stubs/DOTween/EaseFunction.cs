// Stand-in for DOTween's ease equations (the DOTween asset is not available outside Unity): the standard easing curves over a 0..1 time.
using System;
using UnityEngine;

namespace DG.Tweening
{
    internal static class EaseFunction
    {
        private const float HalfPi = (float) (Math.PI / 2);

        public static float Evaluate(Ease ease, float t, float overshoot, AnimationCurve curve)
        {
            if (curve != null)
            {
                return curve.Evaluate(t);
            }
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.InSine:
                    return 1f - (float) Math.Cos(t * HalfPi);
                case Ease.OutSine:
                    return (float) Math.Sin(t * HalfPi);
                case Ease.InOutSine:
                    return -((float) Math.Cos(Math.PI * t) - 1f) / 2f;
                case Ease.OutQuad:
                    return 1f - (1f - t) * (1f - t);
                case Ease.InOutQuad:
                    return t < 0.5f ? 2f * t * t : 1f - (float) Math.Pow(-2f * t + 2f, 2) / 2f;
                case Ease.InCubic:
                    return t * t * t;
                case Ease.OutCubic:
                    return 1f - (float) Math.Pow(1f - t, 3);
                case Ease.InOutCubic:
                    return t < 0.5f ? 4f * t * t * t : 1f - (float) Math.Pow(-2f * t + 2f, 3) / 2f;
                case Ease.OutElastic:
                    if (t <= 0f || t >= 1f)
                    {
                        return t <= 0f ? 0f : 1f;
                    }
                    return (float) (Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * (2 * Math.PI / 3)) + 1);
                case Ease.OutBack:
                {
                    float u = t - 1f;
                    return 1f + (overshoot + 1f) * u * u * u + overshoot * u * u;
                }
                case Ease.InOutBack:
                {
                    float s = overshoot * 1.525f;
                    return t < 0.5f
                        ? (float) (Math.Pow(2 * t, 2) * ((s + 1) * 2 * t - s)) / 2f
                        : (float) (Math.Pow(2 * t - 2, 2) * ((s + 1) * (t * 2 - 2) + s) + 2) / 2f;
                }
                case Ease.Flash:
                {
                    int flashes = Math.Max(1, (int) Math.Round(overshoot));
                    if (t >= 1f)
                    {
                        return flashes % 2 == 1 ? 1f : 0f;
                    }
                    float segment = t * flashes;
                    int index = (int) Math.Floor(segment);
                    float fraction = segment - index;
                    return index % 2 == 0 ? fraction : 1f - fraction;
                }
                default:
                    return t;
            }
        }
    }
}
