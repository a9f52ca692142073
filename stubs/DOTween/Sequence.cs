// Stand-in for DOTween's Sequence (the DOTween asset is not available outside Unity): tweens and callbacks placed on a timeline, played in order.
using System.Collections.Generic;

namespace DG.Tweening
{
    public sealed class Sequence : Tween
    {
        private class Item
        {
            public float start;
            public Tween tween;
            public TweenCallback callback;

            public float End
            {
                get { return tween == null ? start : start + tween.NestedDuration; }
            }
        }

        private readonly List<Item> _items = new List<Item>();
        private float _lastInsertTime;
        private float _lastPosition = -1f;
        private int _lastLoop;
        private bool _locked;

        internal Sequence()
        {
            ease = Ease.Linear;
        }

        internal void AddTween(Tween tween, float at)
        {
            if (tween == null || !CanAdd())
            {
                return;
            }
            if (!tween.active || tween.parent != null || tween.hasStarted)
            {
                UnityEngine.Debug.LogWarning("DOTween: a tween that is killed, nested or already started can't be added to a Sequence");
                return;
            }
            TweenManager.Remove(tween);
            tween.parent = this;
            Insert(new Item {start = at, tween = tween});
            _lastInsertTime = at;
        }

        internal void AddCallback(TweenCallback callback, float at)
        {
            if (CanAdd())
            {
                Insert(new Item {start = at, callback = callback});
            }
        }

        internal void AddInterval(float interval)
        {
            if (CanAdd())
            {
                duration += System.Math.Max(0f, interval);
            }
        }

        internal float LastInsertTime
        {
            get { return _lastInsertTime; }
        }

        private bool CanAdd()
        {
            if (_locked || !active || parent != null && parent._locked)
            {
                UnityEngine.Debug.LogWarning("DOTween: a Sequence can't be changed once it has started or been killed");
                return false;
            }
            return true;
        }

        private void Insert(Item item)
        {
            int index = _items.Count;
            while (index > 0 && _items[index - 1].start > item.start)
            {
                index--;
            }
            _items.Insert(index, item);
            if (item.End > duration)
            {
                duration = item.End;
            }
        }

        internal override bool HasDestroyedTarget
        {
            get { return base.HasDestroyedTarget || _items.Exists(item => item.tween != null && item.tween.HasDestroyedTarget); }
        }

        internal override void ApplyAt(float position, int loop, bool callbacks)
        {
            _locked = true;
            float timeline = duration > 0f ? Evaluate(position / duration) * duration : position;
            if (loop != _lastLoop)
            {
                float loopEnd = loopType == LoopType.Yoyo && _lastLoop % 2 == 1 ? 0f : duration;
                ApplyRange(_lastPosition, loopEnd, callbacks);
                if (loopType == LoopType.Restart)
                {
                    Rewind();
                    _lastPosition = -1f;
                }
                else
                {
                    _lastPosition = loopEnd;
                }
                _lastLoop = loop;
            }
            ApplyRange(_lastPosition, timeline, callbacks);
            _lastPosition = timeline;
        }

        private void ApplyRange(float from, float to, bool callbacks)
        {
            if (to >= from)
            {
                foreach (Item item in _items.ToArray())
                {
                    if (item.callback != null)
                    {
                        if (callbacks && item.start > from && item.start <= to)
                        {
                            item.callback();
                        }
                    }
                    else if (item.start <= to && item.End > from)
                    {
                        item.tween.SetPosition(System.Math.Min(to, item.End) - item.start, callbacks, callbacks);
                    }
                }
                return;
            }
            for (int i = _items.Count - 1; i >= 0; i--)
            {
                Item item = _items[i];
                if (item.callback != null)
                {
                    if (callbacks && item.start < from && item.start >= to)
                    {
                        item.callback();
                    }
                }
                else if (item.End >= to && item.start < from)
                {
                    item.tween.SetPosition(System.Math.Max(to, item.start) - item.start, callbacks, callbacks);
                }
            }
        }

        private void Rewind()
        {
            for (int i = _items.Count - 1; i >= 0; i--)
            {
                Tween tween = _items[i].tween;
                if (tween != null && tween.hasStarted)
                {
                    tween.SetPosition(0f, false, false);
                }
            }
        }
    }
}
