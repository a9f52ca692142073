/*
 * Defines the horde-event message types sent over the message bus. A base type carries the
 * HordeEventModel, and a subclass adds a level number. Most concrete types add no data and serve
 * only as distinct types that subscribers register for by type.
 */
using Zaltanix.Messaging;

namespace Zaltanix.Zombies.Model.HordeEvent.Events
{
    /// <summary>
    /// Root of every horde-event message; Model may be null when the parameterless constructor was
    /// used.
    /// </summary>
    public class HordeEventEvent : IMessageBusEvent
    {
        protected HordeEventModel _model;

        /// <summary>
        /// Leaves _model null, so readers of Model must allow for null.
        /// </summary>
        public HordeEventEvent()
        {
            _model = null;
        }

        public HordeEventEvent(HordeEventModel model)
        {
            _model = model;
        }

        public HordeEventModel Model => _model;
    }

    /// <summary>
    /// Adds a level number; any subscriber that casts to this type also accepts every subclass,
    /// including the purchase and boss-killed events.
    /// </summary>
    public class HordeEventLevelEvent : HordeEventEvent
    {
        protected int _level;

        public HordeEventLevelEvent(HordeEventModel model, int level) : base(model)
        {
            _level = level;
        }

        public int Level => _level;
    }

    #region Progress

    public class HordeEventLevelReachedEvent : HordeEventLevelEvent
    {
        public HordeEventLevelReachedEvent(HordeEventModel model, int level) : base(model, level)
        {
        }
    }

    public class HordeEventLevelStartedEvent : HordeEventLevelEvent
    {
        public HordeEventLevelStartedEvent(HordeEventModel model, int level) : base(model, level)
        {
        }
    }

    public class HordeEventLevelFinishedEvent : HordeEventLevelEvent
    {
        public HordeEventLevelFinishedEvent(HordeEventModel model, int level) : base(model, level)
        {
        }
    }

    #endregion

    #region Clear

    /// <summary>
    /// Carries two numbers: the inherited Level and a separate BossLevel.
    /// </summary>
    public class HordeEventBossKilledEvent : HordeEventLevelEvent
    {
        private int _bossLevel;

        public HordeEventBossKilledEvent(HordeEventModel model, int level, int bossLevel) : base(model, level)
        {
            _bossLevel = bossLevel;
        }

        public int BossLevel => _bossLevel;
    }

    #endregion

    #region UI

    public class HordeEventButtonShownEvent : HordeEventEvent
    {
        public HordeEventButtonShownEvent(HordeEventModel model) : base(model)
        {
        }
    }

    public class HordeEventMenuShownEvent : HordeEventEvent
    {
        public HordeEventMenuShownEvent(HordeEventModel model) : base(model)
        {
        }
    }

    public class HordeEventOfferButtonShownEvent : HordeEventEvent
    {
        public HordeEventOfferButtonShownEvent(HordeEventModel model) : base(model)
        {
        }
    }

    public class HordeEventOfferMenuShownEvent : HordeEventEvent
    {
        public HordeEventOfferMenuShownEvent(HordeEventModel model) : base(model)
        {
        }
    }

    /// <summary>
    /// Sits in the UI group but derives from HordeEventLevelEvent, so it carries a level as the
    /// combat events do.
    /// </summary>
    public class HordeEventPurchaseEvent : HordeEventLevelEvent
    {
        public HordeEventPurchaseEvent(HordeEventModel model, int level) : base(model, level)
        {
        }
    }

    public class HordeEventRewardsMenuShownEvent : HordeEventEvent
    {
        public HordeEventRewardsMenuShownEvent(HordeEventModel model) : base(model)
        {
        }
    }

    #endregion UI

    #region Combat

    /// <summary>
    /// Combat outcome message carrying the level it happened on.
    /// </summary>
    public class HordeEventVictoryEvent : HordeEventLevelEvent
    {
        public HordeEventVictoryEvent(HordeEventModel model, int level) : base(model, level)
        {
        }
    }

    public class HordeEventDefeatEvent : HordeEventLevelEvent
    {
        public HordeEventDefeatEvent(HordeEventModel model, int level) : base(model, level)
        {
        }
    }

    #endregion Combat
}
