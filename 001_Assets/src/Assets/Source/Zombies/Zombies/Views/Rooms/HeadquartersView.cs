/*
 * Passes only Headquarters models on to RoomView's Show; others are ignored.
 */
using Zaltanix.Zombies.Model.Rooms;

namespace Zaltanix.Zombies.Views.Rooms
{
	public class HeadquartersView : RoomView
	{
		protected override void Show(RoomModel model)
		{
			if (!(model is Headquarters))
			{
				return;
			}

			base.Show(model);
		}
	}
}
