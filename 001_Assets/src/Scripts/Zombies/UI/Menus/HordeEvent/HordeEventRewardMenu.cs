/*
 * Menu that lists the reward tiers of one horde event. The event arrives through BindModel or
 * SetEvent. InitializeMenu then asks HordeEventSystem for that event's rewards and fills
 * _rewardLayout with pooled HordeEventTierRewardWidget instances. CleanMenu hands them all back to
 * the pool, and ShowMenu announces the display on the message bus.
 */
using Zaltanix.Core.Game.Utils.Pools;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Messaging;
using Zaltanix.Zombies.Model.HordeEvent;
using Zaltanix.Zombies.Model.HordeEvent.Events;
using Zaltanix.Zombies.Systems.HordeEvent;
using Zaltanix.Zombies.UI.Menus.HordeEvent;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.UI.Menus
{
    public class HordeEventRewardMenu : Menu
    {
        [SerializeField] private Transform _rewardLayout;

        [Inject] private HordeEventSystem _hordeEventSystem;
        [Inject(Id = "tireRewardPool")] private ObjectPool _tireRewardPool;
        [Inject] private IMessageBus _messageBus;

        private HordeEventModel _hordeEvent;

        #region Override Methods

        protected override void InitializeMenu()
        {
            // With no event bound, nothing is built and the layout stays empty.
            if (_hordeEvent == null)
                return;
            
            // Returning earlier widgets to the pool first keeps a second initialization from
            // stacking duplicate tiers.
            _tireRewardPool.FreeAll();
            
            var rewards = _hordeEventSystem.GetEventRewards(_hordeEvent.Id);
            var start = 1;
            for (var i = 0; i < rewards.Count; i++)
            {
                var rewardTier = _tireRewardPool.Provide();
                var comp = rewardTier.GetComponent<HordeEventTierRewardWidget>();
                // A reward with a points range is a score tier and keeps the widget's default
                // start. A reward with both bounds at zero is a position tier, shown from start up
                // to its position. Example: positions 10 then 50 give tiers starting at 1 and at
                // 11.
                if (rewards[i].min_points != 0 || rewards[i].max_points != 0)
                {
                    comp.SetData(rewards[i], i+1);
                }
                else
                {
                    comp.SetData(rewards[i], i+1, start);
                    start = rewards[i].position + 1;
                }
                comp.Initialize();
                // Setting transform.parent keeps the world transform, so the local scale is reset
                // afterwards to fit the layout.
                comp.transform.parent = _rewardLayout;
                comp.transform.localScale = Vector3.one;
            }
        }

        protected override void ShowMenu()
        {
            if (_hordeEvent == null)
            {
                Hide();
            }

            _messageBus.Notify<HordeEventRewardsMenuShownEvent>(new HordeEventRewardsMenuShownEvent(_hordeEvent));
        }

        protected override void CleanMenu()
        {
            _tireRewardPool.FreeAll();
        }

        protected override void HideMenu()
        {
            
        }
        
        #endregion
        
        public override void BindModel(IModel hordeEvent)
        {
            // The as cast yields null for any other model type, and InitializeMenu then skips
            // building.
            SetEvent(hordeEvent as HordeEventModel);
        }
        
        public void SetEvent(HordeEventModel hordeEvent)
        {
            _hordeEvent = hordeEvent;
        }
    }
}
