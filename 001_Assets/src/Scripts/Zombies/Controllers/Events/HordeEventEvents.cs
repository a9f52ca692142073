/*
 * Message bus events that HordeEventController publishes as levels and waves start and finish;
 * each one carries the event model plus indexes that count from zero.
 */
using Zaltanix.Messaging;
using Zaltanix.Zombies.Model.HordeEvent;
using Zaltanix.Zombies.Model.HordeEvent.Events;
using Zaltanix.Zombies.Views.Characters;

namespace Zaltanix.Zombies.Controllers.Events
{
	public class HordeEventBaseEvent : IMessageBusEvent
	{
		/// <summary>
		/// Protected, so only the concrete events below can be created.
		/// </summary>
		protected HordeEventBaseEvent(HordeEventModel eventModel)
		{
			EventModel = eventModel;
		}

		public HordeEventModel EventModel { get; private set; }
	}
	
	public class HordeEventLevelStartedEvent : HordeEventBaseEvent
	{
		public HordeEventLevelStartedEvent(HordeEventModel eventModel, int level) : base(eventModel)
		{
			Level = level;
		}
        
		public int Level { get; private set; }
	}

	public class HordeEventLevelFinishedEvent : HordeEventBaseEvent
	{
		/// <summary>
		/// Score is the final score from HordeEventSystem.CalculateFinalScore, including any score
		/// still animating when the level ended.
		/// </summary>
		public HordeEventLevelFinishedEvent(HordeEventModel eventModel, int level, int score, bool isVictory) : base(eventModel)
		{
			Level = level;
			Score = score;
			IsVictory = isVictory;
		}
        
		public int Level { get; private set; }
		public int Score { get; private set; }
		public bool IsVictory { get; private set; }
	}

	public class HordeEventWaveStartedEvent : HordeEventBaseEvent
	{
		/// <summary>
		/// EnemiesViews holds only the views spawned for this wave, copied into a new array.
		/// </summary>
		public HordeEventWaveStartedEvent(HordeEventModel eventModel, int level, int wave, CharacterView[] enemiesViews) : base(eventModel)
		{
			Level = level;
			Wave = wave;
			EnemiesViews = enemiesViews;
		}
        
		public int Level { get; private set; }
		public int Wave { get; private set; }
        
		public CharacterView[] EnemiesViews { get; private set; }
	}

	public class HordeEventWaveFinishedEvent : HordeEventBaseEvent
	{
		public HordeEventWaveFinishedEvent(HordeEventModel eventModel, int level, int wave) : base(eventModel)
		{
			Level = level;
			Wave = wave;
		}
        
		public int Level { get; private set; }
		public int Wave { get; private set; }
	}
}
