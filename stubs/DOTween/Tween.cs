// Stand-in for DOTween's Tween and Tweener (the DOTween asset is not available outside Unity): a tween moves over the engine's frames and calls back when it ends.
using UnityEngine;

namespace DG.Tweening
{
    public abstract class Tween
    {
        internal float duration;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease = Ease.OutQuad;
        internal float overshoot = 1.70158f;
        internal AnimationCurve easeCurve;
        internal bool isIndependentUpdate;
        internal object target;
        internal bool hasTarget;
        internal TweenCallback onComplete;
        internal TweenCallback onUpdate;
        internal Sequence parent;
        internal int createdFrame;
        internal bool active = true;
        internal bool playing = true;
        internal bool isComplete;
        internal bool hasStarted;
        private float _fullPosition;

        internal Tween()
        {
            createdFrame = Time.frameCount;
        }

        internal float FullDuration
        {
            get { return loops < 0 ? float.PositiveInfinity : duration * loops; }
        }

        internal float NestedDuration
        {
            get { return loops < 0 ? duration : FullDuration; }
        }

        // Whether the tween, or one nested in it, moves an object that was destroyed (DOTween's safe mode drops such a tween).
        internal virtual bool HasDestroyedTarget
        {
            get { return hasTarget && (target == null || target is UnityEngine.Object unityObject && unityObject == null); }
        }

        public bool IsActive()
        {
            return active;
        }

        public bool IsPlaying()
        {
            return active && playing && !isComplete;
        }

        internal void KillTween(bool complete)
        {
            if (!active || parent != null)
            {
                return;
            }
            if (complete)
            {
                CompleteInternal(false);
            }
            active = false;
            TweenManager.Remove(this);
        }

        public void Complete()
        {
            CompleteInternal(false);
        }

        internal void CompleteInternal(bool withCallbacks)
        {
            if (!active || parent != null || loops < 0 || isComplete)
            {
                return;
            }
            SetPosition(FullDuration, withCallbacks, true);
        }

        internal void Update(float deltaTime)
        {
            if (active && playing && !isComplete)
            {
                SetPosition(_fullPosition + deltaTime, true, true);
            }
        }

        internal void SetPosition(float fullPosition, bool internalCallbacks, bool ownCallbacks)
        {
            float fullDuration = FullDuration;
            bool completes = fullPosition >= fullDuration;
            if (completes)
            {
                fullPosition = fullDuration;
            }
            else if (loops < 0 && duration > 0f && fullPosition >= 2f * duration)
            {
                fullPosition %= 2f * duration;
            }
            _fullPosition = fullPosition;
            if (!completes)
            {
                isComplete = false;
            }
            int loop;
            float position;
            if (duration <= 0f)
            {
                loop = completes ? System.Math.Max(loops - 1, 0) : 0;
                position = 0f;
            }
            else if (completes)
            {
                loop = loops - 1;
                position = duration;
            }
            else
            {
                loop = (int) (fullPosition / duration);
                position = fullPosition - loop * duration;
            }
            if (loopType == LoopType.Yoyo && loop % 2 == 1)
            {
                position = duration - position;
            }
            hasStarted = true;
            ApplyAt(position, loop, internalCallbacks);
            if (ownCallbacks)
            {
                onUpdate?.Invoke();
            }
            if (completes && !isComplete && _fullPosition >= FullDuration)
            {
                isComplete = true;
                if (ownCallbacks)
                {
                    onComplete?.Invoke();
                }
                if (parent == null)
                {
                    active = false;
                    TweenManager.Remove(this);
                }
            }
        }

        internal void Restart()
        {
            _fullPosition = 0f;
            isComplete = false;
        }

        internal float Evaluate(float fraction)
        {
            return EaseFunction.Evaluate(ease, fraction, overshoot, easeCurve);
        }

        internal abstract void ApplyAt(float position, int loop, bool callbacks);
    }

    public abstract class Tweener : Tween
    {
        public abstract Tweener ChangeEndValue(object newEndValue, float newDuration = -1f, bool snapStartValue = false);
    }
}
