/*
 * Turns horde-event messages from the global message bus into analytics design events. Initialize
 * subscribes one handler per event type and Dispose removes the same handlers, so the two lists
 * must stay in step: a type added to one must be added to the other. Each handler casts the
 * incoming message, drops it if the cast fails, builds a tag array naming the category and sends a
 * DesignEvent whose id is either a level number or "Show". The two flags only record whether
 * initialization and subscription have run.
 */
using System;
using Zaltanix.Core.Analytics;
using Zaltanix.Kernel;
using Zaltanix.Messaging;
using Zaltanix.Zombies.Utils.Behaviours;
using Zenject;
using IInitializable = Zenject.IInitializable;

namespace Zaltanix.Zombies.Model.HordeEvent.Events
{
    public class HordeEventAnalyticsHandler : IInitializable, IDisposable, IEventSubscriber
    {
        #region Injection

        /// <summary>
        /// Used both to subscribe and to unsubscribe; the same method groups are passed each time,
        /// and delegates built from the same method and instance compare equal, so removal matches
        /// the earlier registration.
        /// </summary>
        [Inject] private IMessageBusGlobalSubscriber _messageBus;
        /// <summary>
        /// Receives every DesignEvent built by the handlers below.
        /// </summary>
        [Inject] private IAnalyticsProvider _analyticsProvider;

        #endregion

        /// <summary>
        /// Set by Initialize and cleared by Dispose; the class only reports it and never reads it
        /// to guard a call.
        /// </summary>
        private bool _isInitialized;
        /// <summary>
        /// SubscribeToEvents and UnSubscribeToEvents are public and can be called on their own, so
        /// this flag can differ from IsInitialized.
        /// </summary>
        private bool _isSubscribed;
        
        public bool IsInitialized => _isInitialized;
        public bool IsSubscribed => _isSubscribed;

        /// <summary>
        /// Zenject calls this after field injection, so _messageBus is already set when
        /// SubscribeToEvents uses it.
        /// </summary>
        public void Initialize()
        {
            _isInitialized = true;
            SubscribeToEvents();
        }
        
        /// <summary>
        /// Clears the initialized flag first, then removes every handler that SubscribeToEvents
        /// added.
        /// </summary>
        public void Dispose()
        {
            _isInitialized = false;
            UnSubscribeToEvents();
        }

        /// <summary>
        /// Registers ten handlers, one per event type. The flag is set only after all ten calls
        /// return, so an exception partway through leaves IsSubscribed false.
        /// </summary>
        public void SubscribeToEvents()
        {
            _messageBus.SubscribeToGlobalBus<HordeEventBossKilledEvent>(OnHordeEventBossKilled);
            _messageBus.SubscribeToGlobalBus<HordeEventLevelReachedEvent>(OnHordeEventLevelReached);
            _messageBus.SubscribeToGlobalBus<HordeEventLevelStartedEvent>(OnHordeEventLevelStarted);
            _messageBus.SubscribeToGlobalBus<HordeEventLevelFinishedEvent>(OnHordeEventLevelFinished);
            _messageBus.SubscribeToGlobalBus<HordeEventVictoryEvent>(OnHordeEventVictory);
            _messageBus.SubscribeToGlobalBus<HordeEventDefeatEvent>(OnHordeEventDefeat);
            _messageBus.SubscribeToGlobalBus<HordeEventMenuShownEvent>(OnHordeEventMenuShown);
            _messageBus.SubscribeToGlobalBus<HordeEventOfferMenuShownEvent>(OnHordeEventOfferMenuShown);
            _messageBus.SubscribeToGlobalBus<HordeEventPurchaseEvent>(OnHordeEventPurchase);
            _messageBus.SubscribeToGlobalBus<HordeEventRewardsMenuShownEvent>(OnHordeEventRewardsMenuShown);
            _isSubscribed = true;
        }

        /// <summary>
        /// HordeEventPurchaseEvent derives from HordeEventLevelEvent, so the cast succeeds. The
        /// level becomes the event id: level 3 sends "3" with the tags HordeEvent, UI, OfferMenu,
        /// Purchase.
        /// </summary>
        private void OnHordeEventPurchase(IMessageBusEvent obj)
        {
            // `as` yields null for any other message type, and the handler then sends nothing.
            var e = obj as HordeEventLevelEvent;
            if (e == null) return;

            string[] tags = {"HordeEvent", "UI", "OfferMenu", "Purchase"};

            // The second DesignEvent argument is null in every handler of this class.
            var _event = new DesignEvent(e.Level.ToString(), null, tags);
            _analyticsProvider.SendEvent(_event);
        }

        /// <summary>
        /// Needs no level, so it casts only to the base HordeEventEvent and sends the fixed id
        /// "Show"; the tags alone tell the menus apart.
        /// </summary>
        private void OnHordeEventOfferMenuShown(IMessageBusEvent obj)
        {
            var e = obj as HordeEventEvent;
            if (e == null) return;

            string[] tags = {"HordeEvent", "UI", "OfferMenu"};

            var _event = new DesignEvent("Show", null, tags);
            _analyticsProvider.SendEvent(_event);
        }

        private void OnHordeEventOfferButtonShown(IMessageBusEvent obj)
        {
            var e = obj as HordeEventEvent;
            if (e == null) return;
         
            string[] tags = {"HordeEvent", "UI", "OfferButton"};

            var _event = new DesignEvent("Show", null, tags);
            _analyticsProvider.SendEvent(_event);
        }

        /// <summary>
        /// Same shape as the offer-menu handler, but tagged Menu.
        /// </summary>
        private void OnHordeEventMenuShown(IMessageBusEvent obj)
        {
            var e = obj as HordeEventEvent;
            if (e == null) return;
            
            string[] tags = {"HordeEvent", "UI", "Menu"};

            var _event = new DesignEvent("Show", null, tags);
            _analyticsProvider.SendEvent(_event);
        }
        
        /// <summary>
        /// Same shape as the offer-menu handler, but tagged RewardsMenu.
        /// </summary>
        private void OnHordeEventRewardsMenuShown(IMessageBusEvent obj)
        {
            var e = obj as HordeEventEvent;
            if (e == null) return;
            
            string[] tags = {"HordeEvent", "UI", "RewardsMenu"};

            var _event = new DesignEvent("Show", null, tags);
            _analyticsProvider.SendEvent(_event);
        }
        
        private void OnHordeEventButtonShown(IMessageBusEvent obj)
        {
            var e = obj as HordeEventEvent;
            if (e == null) return;
            
            string[] tags = {"HordeEvent", "UI", "Button"};

            var _event = new DesignEvent("Show", null, tags);
            _analyticsProvider.SendEvent(_event);
        }

        /// <summary>
        /// The combat handlers share one pattern and differ only in their last tag: the level
        /// becomes the id, so a defeat on level 4 sends "4" tagged HordeEvent, Combat, Defeat.
        /// </summary>
        private void OnHordeEventDefeat(IMessageBusEvent obj)
        {
            var e = obj as HordeEventLevelEvent;
            if (e == null) return;
            
            string[] tags = {"HordeEvent", "Combat", "Defeat"};

            var _event = new DesignEvent(e.Level.ToString(), null, tags);
            _analyticsProvider.SendEvent(_event);
        }

        /// <summary>
        /// Tagged Victory; otherwise the same as the defeat handler.
        /// </summary>
        private void OnHordeEventVictory(IMessageBusEvent obj)
        {
            var e = obj as HordeEventLevelEvent;
            if (e == null) return;
            
            string[] tags = {"HordeEvent", "Combat", "Victory"};

            var _event = new DesignEvent(e.Level.ToString(), null, tags);
            _analyticsProvider.SendEvent(_event);
        }

        /// <summary>
        /// Tagged Finish; otherwise the same as the defeat handler.
        /// </summary>
        private void OnHordeEventLevelFinished(IMessageBusEvent obj)
        {
            var e = obj as HordeEventLevelEvent;
            if (e == null) return;
            
            string[] tags = {"HordeEvent", "Combat", "Finish"};

            var _event = new DesignEvent(e.Level.ToString(), null, tags);
            _analyticsProvider.SendEvent(_event);
        }

        /// <summary>
        /// Tagged Start; otherwise the same as the defeat handler.
        /// </summary>
        private void OnHordeEventLevelStarted(IMessageBusEvent obj)
        {
            var e = obj as HordeEventLevelEvent;
            if (e == null) return;
            
            string[] tags = {"HordeEvent", "Combat", "Start"};

            var _event = new DesignEvent(e.Level.ToString(), null, tags);
            _analyticsProvider.SendEvent(_event);
        }

        /// <summary>
        /// Uses only two tags, with no subcategory below Progress.
        /// </summary>
        private void OnHordeEventLevelReached(IMessageBusEvent obj)
        {
            var e = obj as HordeEventLevelEvent;
            if (e == null) return;
            
            string[] tags = {"HordeEvent", "Progress"};

            var _event = new DesignEvent(e.Level.ToString(), null, tags);
            _analyticsProvider.SendEvent(_event);
        }

        /// <summary>
        /// The only handler whose id is not Level: BossLevel is the id, and Level is appended as a
        /// fourth tag. Level 5 with BossLevel 2 sends id "2" with the tags HordeEvent, Combat,
        /// Boss, 5.
        /// </summary>
        private void OnHordeEventBossKilled(IMessageBusEvent obj)
        {
            var e = obj as HordeEventBossKilledEvent;
            if (e == null) return;
            
            string[] tags = {"HordeEvent", "Combat", "Boss", e.Level.ToString()};

            var _event = new DesignEvent(e.BossLevel.ToString(), null, tags);
            _analyticsProvider.SendEvent(_event);
        }

        /// <summary>
        /// Mirrors SubscribeToEvents type for type and handler for handler; a pairing left out here
        /// would not be removed by this call.
        /// </summary>
        public void UnSubscribeToEvents()
        {
            _messageBus.UnSubscribeFromGlobalBus<HordeEventBossKilledEvent>(OnHordeEventBossKilled);
            _messageBus.UnSubscribeFromGlobalBus<HordeEventLevelReachedEvent>(OnHordeEventLevelReached);
            _messageBus.UnSubscribeFromGlobalBus<HordeEventLevelStartedEvent>(OnHordeEventLevelStarted);
            _messageBus.UnSubscribeFromGlobalBus<HordeEventLevelFinishedEvent>(OnHordeEventLevelFinished);
            _messageBus.UnSubscribeFromGlobalBus<HordeEventVictoryEvent>(OnHordeEventVictory);
            _messageBus.UnSubscribeFromGlobalBus<HordeEventDefeatEvent>(OnHordeEventDefeat);
            _messageBus.UnSubscribeFromGlobalBus<HordeEventMenuShownEvent>(OnHordeEventMenuShown);
            _messageBus.UnSubscribeFromGlobalBus<HordeEventOfferMenuShownEvent>(OnHordeEventOfferMenuShown);
            _messageBus.UnSubscribeFromGlobalBus<HordeEventPurchaseEvent>(OnHordeEventPurchase);
            _messageBus.UnSubscribeFromGlobalBus<HordeEventRewardsMenuShownEvent>(OnHordeEventRewardsMenuShown);
            _isSubscribed = false;
        }
    }
}
