/*
 * Accepts only GrenadeLauncherImprovement models and turns on attackAsCycle before running
 * RoomImprovementView's Show.
 */
using Zaltanix.Zombies.Model.Rooms.Improvements;

namespace Zaltanix.Zombies.Views.Rooms.Improvements
{
	public class GrenadeLauncherImprovementView : RoomImprovementView
	{
		protected override void Show(RoomImprovement model)
		{
			if (!(model is GrenadeLauncherImprovement))
			{
				return;
			}

			attackAsCycle = true;
			base.Show(model);
		}
	}
}
