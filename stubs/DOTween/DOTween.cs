// Stand-in for DOTween's static entry points (the DOTween asset is not available outside Unity): tweens run on UnityEngine.EngineLoop's end of frame.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static Sequence Sequence()
        {
            return TweenManager.Add(new Sequence());
        }

        public static TweenerCore<float> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return TweenManager.Add(new TweenerCore<float>(getter, setter, endValue, duration, Mathf.LerpUnclamped));
        }

        public static TweenerCore<int> To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return TweenManager.Add(new TweenerCore<int>(getter, setter, endValue, duration, (a, b, t) => (int) Math.Round(a + (b - a) * (double) t)));
        }

        public static TweenerCore<Color> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return TweenManager.Add(new TweenerCore<Color>(getter, setter, endValue, duration, TweenManager.LerpColor));
        }

        public static int Complete(object targetOrId, bool withCallbacks = false)
        {
            List<Tween> found = TweenManager.FindByTarget(targetOrId);
            foreach (Tween tween in found)
            {
                tween.CompleteInternal(withCallbacks);
            }
            return found.Count;
        }

        internal static int Kill(object target, bool complete)
        {
            List<Tween> found = TweenManager.FindByTarget(target);
            foreach (Tween tween in found)
            {
                tween.Kill(complete);
            }
            return found.Count;
        }
    }

    internal static class TweenManager
    {
        private static readonly List<Tween> _tweens = new List<Tween>();
        private static int _lastFrame;
        private static bool _hooked;

        public static T Add<T>(T tween) where T : Tween
        {
            CheckEngineReset();
            if (!_hooked)
            {
                _hooked = true;
                EngineLoop.endOfFrame += Tick;
            }
            _tweens.Add(tween);
            return tween;
        }

        public static void Remove(Tween tween)
        {
            _tweens.Remove(tween);
        }

        public static List<Tween> FindByTarget(object target)
        {
            List<Tween> found = new List<Tween>();
            foreach (Tween tween in _tweens)
            {
                if (tween.active && target != null && Equals(tween.target, target))
                {
                    found.Add(tween);
                }
            }
            return found;
        }

        public static Color LerpColor(Color a, Color b, float t)
        {
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        private static void CheckEngineReset()
        {
            if (Time.frameCount < _lastFrame)
            {
                foreach (Tween tween in _tweens)
                {
                    tween.active = false;
                }
                _tweens.Clear();
            }
            _lastFrame = Time.frameCount;
        }

        private static void Tick()
        {
            CheckEngineReset();
            foreach (Tween tween in _tweens.ToArray())
            {
                if (!tween.active || tween.createdFrame == Time.frameCount)
                {
                    continue;
                }
                if (tween.HasDestroyedTarget)
                {
                    tween.active = false;
                    Remove(tween);
                    continue;
                }
                try
                {
                    tween.Update(tween.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogException(e);
                    tween.active = false;
                    Remove(tween);
                }
            }
        }
    }
}
