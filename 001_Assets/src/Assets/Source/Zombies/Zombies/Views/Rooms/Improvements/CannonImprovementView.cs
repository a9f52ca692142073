/*
 * Accepts only CannonImprovement models and turns on attackAsCycle before handing the model to
 * RoomImprovementView's Show.
 */
using Zaltanix.Zombies.Model.Rooms.Improvements;

namespace Zaltanix.Zombies.Views.Rooms.Improvements
{
	public class CannonImprovementView : RoomImprovementView
	{
		protected override void Show(RoomImprovement model)
		{
			if (!(model is CannonImprovement))
			{
				return;
			}

			attackAsCycle = true;
			base.Show(model);
		}
	}
}
