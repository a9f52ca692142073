// Stand-in for DOTween's Transform and Component shortcuts (the DOTween asset is not available outside Unity).
using System;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static TweenerCore<Vector3> DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return Shortcut.Make(target, () => target.position, x => target.position = x, endValue, duration, Vector3.LerpUnclamped);
        }

        public static TweenerCore<float> DOMoveZ(this Transform target, float endValue, float duration)
        {
            return Shortcut.Make(target, () => target.position.z, x =>
            {
                Vector3 position = target.position;
                position.z = x;
                target.position = position;
            }, endValue, duration, Mathf.LerpUnclamped);
        }

        public static TweenerCore<Vector3> DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return Shortcut.Make(target, () => target.localPosition, x => target.localPosition = x, endValue, duration, Vector3.LerpUnclamped);
        }

        public static TweenerCore<float> DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return Shortcut.Make(target, () => target.localPosition.x, x =>
            {
                Vector3 position = target.localPosition;
                position.x = x;
                target.localPosition = position;
            }, endValue, duration, Mathf.LerpUnclamped);
        }

        public static TweenerCore<Vector3> DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Shortcut.Make(target, () => target.localScale, x => target.localScale = x, endValue, duration, Vector3.LerpUnclamped);
        }

        public static TweenerCore<Vector3> DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static TweenerCore<float> DOScaleX(this Transform target, float endValue, float duration)
        {
            return Shortcut.Make(target, () => target.localScale.x, x =>
            {
                Vector3 scale = target.localScale;
                scale.x = x;
                target.localScale = scale;
            }, endValue, duration, Mathf.LerpUnclamped);
        }

        public static TweenerCore<Quaternion> DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Shortcut.Make(target, () => target.rotation, x => target.rotation = x, Quaternion.Euler(endValue), duration, Shortcut.RotationLerp(endValue, mode));
        }

        public static TweenerCore<Quaternion> DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Shortcut.Make(target, () => target.localRotation, x => target.localRotation = x, Quaternion.Euler(endValue), duration, Shortcut.RotationLerp(endValue, mode));
        }

        public static TweenerCore<Quaternion> DOLookAt(this Transform target, Vector3 towards, float duration)
        {
            Quaternion? end = null;
            return Shortcut.Make(target, () => target.rotation, x => target.rotation = x, Quaternion.identity, duration, (start, unused, t) =>
            {
                if (end == null)
                {
                    Vector3 direction = towards - target.position;
                    end = direction == Vector3.zero ? start : Quaternion.LookRotation(direction);
                }
                return Quaternion.Slerp(start, end.Value, t);
            });
        }

        public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration)
        {
            return Shortcut.Jump(target, () => target.position, x => target.position = x, endValue, jumpPower, numJumps, duration);
        }

        public static TweenerCore<Vector3> DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            int swings = Math.Max(1, (int) Math.Round(vibrato * duration));
            return Shortcut.Make(target, () => target.localScale, x => target.localScale = x, Vector3.zero, duration, (start, unused, t) =>
            {
                if (t <= 0f || t >= 1f)
                {
                    return start;
                }
                float wave = Mathf.Sin(Mathf.PI * swings * t) * (1f - t);
                return start + punch * (wave < 0f ? wave * elasticity : wave);
            });
        }

        public static TweenerCore<Vector3> DOShakeScale(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f)
        {
            Func<float, Vector3> offset = Shortcut.ShakeOffsets(duration, strength, vibrato, randomness, true);
            return Shortcut.Make(target, () => target.localScale, x => target.localScale = x, Vector3.zero, duration, (start, unused, t) => start + offset(t));
        }

        public static TweenerCore<Vector3> DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            Func<float, Vector3> offset = Shortcut.ShakeOffsets(duration, strength, vibrato, randomness, fadeOut);
            return Shortcut.Make(target, () => target.localPosition, x => target.localPosition = x, Vector3.zero, duration, (start, unused, t) =>
            {
                Vector3 value = start + offset(t);
                return snapping ? new Vector3(Mathf.Round(value.x), Mathf.Round(value.y), Mathf.Round(value.z)) : value;
            });
        }

        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }

        public static int DOComplete(this Component target, bool withCallbacks = false)
        {
            return DOTween.Complete(target, withCallbacks);
        }
    }

    internal static class Shortcut
    {
        public static TweenerCore<T> Make<T>(object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> interpolate)
        {
            TweenerCore<T> tween = TweenManager.Add(new TweenerCore<T>(getter, setter, endValue, duration, interpolate));
            tween.target = target;
            tween.hasTarget = true;
            return tween;
        }

        public static Func<Quaternion, Quaternion, float, Quaternion> RotationLerp(Vector3 endValue, RotateMode mode)
        {
            switch (mode)
            {
                case RotateMode.WorldAxisAdd:
                    return (start, unused, t) => Quaternion.Euler(endValue * t) * start;
                case RotateMode.LocalAxisAdd:
                    return (start, unused, t) => start * Quaternion.Euler(endValue * t);
                default:
                    return (start, unused, t) =>
                    {
                        Vector3 from = start.eulerAngles;
                        return Quaternion.Euler(
                            from.x + Mathf.DeltaAngle(from.x, endValue.x) * t,
                            from.y + Mathf.DeltaAngle(from.y, endValue.y) * t,
                            from.z + Mathf.DeltaAngle(from.z, endValue.z) * t);
                    };
            }
        }

        public static Sequence Jump(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float jumpPower, int numJumps, float duration)
        {
            int jumps = Math.Max(1, numJumps);
            Sequence sequence = DOTween.Sequence();
            sequence.target = target;
            TweenerCore<Vector3> move = new TweenerCore<Vector3>(getter, setter, endValue, duration, (start, end, t) =>
            {
                Vector3 position = Vector3.LerpUnclamped(start, end, t);
                if (t > 0f && t < 1f)
                {
                    float hop = t * jumps - Mathf.Floor(t * jumps);
                    position.y += 4f * jumpPower * hop * (1f - hop);
                }
                return position;
            });
            move.ease = Ease.Linear;
            move.target = target;
            move.hasTarget = true;
            sequence.Append(move);
            return sequence;
        }

        public static Func<float, Vector3> ShakeOffsets(float duration, Vector3 strength, int vibrato, float randomness, bool fadeOut)
        {
            int points = Math.Max(2, (int) Math.Round(vibrato * duration));
            float random = Mathf.Clamp01(randomness / 180f);
            Vector3[] waypoints = new Vector3[points + 1];
            for (int i = 1; i < points; i++)
            {
                float sign = i % 2 == 1 ? 1f : -1f;
                Vector3 direction = new Vector3(
                    sign * (1f - random) + UnityEngine.Random.Range(-1f, 1f) * random,
                    sign * (1f - random) + UnityEngine.Random.Range(-1f, 1f) * random,
                    sign * (1f - random) + UnityEngine.Random.Range(-1f, 1f) * random);
                waypoints[i] = Vector3.Scale(strength, direction);
            }
            return t =>
            {
                if (t <= 0f || t >= 1f)
                {
                    return Vector3.zero;
                }
                float segment = t * points;
                int index = Math.Min(points - 1, (int) Math.Floor(segment));
                Vector3 value = Vector3.Lerp(waypoints[index], waypoints[index + 1], segment - index);
                return fadeOut ? value * (1f - t) : value;
            };
        }
    }
}
