/*
 * Passes only FlameRoom models on to RoomView's Show; others are ignored.
 */
using Zaltanix.Zombies.Model.Rooms;

namespace Zaltanix.Zombies.Views.Rooms
{
	public class FlameRoomView : RoomView
	{
		protected override void Show(RoomModel model)
		{
			if (!(model is FlameRoom))
			{
				return;
			}

			base.Show(model);
		}
	}
}
