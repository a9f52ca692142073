using System;
using UniRx;

namespace Zaltanix.Core.Game.Base.Model.Quests
{
    public class QuestDynamicModel
    {
        private readonly ReactiveProperty<bool> _completed = new ReactiveProperty<bool>();
        private readonly ReactiveProperty<bool> _claimed = new ReactiveProperty<bool>();

        public string id;
        public string template_id;
        public int start_time;
        public int[] goal_start_amount;
        public float[] progress;
        public string[] visual_progress;

        public bool completed
        {
            get { return _completed.Value; }
            set { _completed.Value = value; }
        }

        public bool claimed
        {
            get { return _claimed.Value; }
            set { _claimed.Value = value; }
        }

        public IDisposable SubscribeToCompletion(Action<bool> onChange)
        {
            return _completed.Subscribe(onChange);
        }

        public IDisposable SubscribeToClaimed(Action<bool> onChange)
        {
            return _claimed.Subscribe(onChange);
        }
    }
}
