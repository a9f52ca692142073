/*
 * Wraps a horde event level template: Id, duration and final boss level are read straight from it,
 * wave start times are looked up by index, and Waves starts empty with capacity for the template's
 * wave count.
 */
using System.Collections.Generic;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.Utils;
using Zenject;

namespace Zaltanix.Zombies.Model.HordeEvent
{
	public class HordeEventLevelStaticModel
	{
		public string id;
		public int duration;
		public string[] waves;
		public int[] waves_start_time;
		public int final_boss_level;
	}

	public class HordeEventLevelModel : IModel
	{
		public class Factory : Factory<HordeEventLevelStaticModel, HordeEventLevelModel>
		{
		}

		public HordeEventLevelStaticModel Template { get; private set; }
		
		public int Score;

		public string Id
		{
			get => Template.id;
			// Assignments are discarded, so Id always reflects the template.
			set { }
		}

		public int Duration => Template.duration;

		public int FinalBossLevel => Template.final_boss_level;

		public IList<HordeEventWaveModel> Waves { get; private set; }

		public HordeEventLevelModel(HordeEventLevelStaticModel template)
		{
			Template = template;
			Waves = new List<HordeEventWaveModel>(template.waves.Length);
		}

		/// <summary>
		/// Indices outside the array return -1: with start times {0, 30, 60}, index 1 gives 30 and
		/// index 3 gives -1.
		/// </summary>
		public int GetWaveStartTime(int index)
		{
			if (index < 0)
			{
				return -1;
			}

			if (index >= Template.waves_start_time.Length)
			{
				return -1;
			}

			return Template.waves_start_time[index];
		}
	}
}
