/*
 * Ignores any model that is not a FakeWarehouse and otherwise leaves all showing to RoomView.
 */
using Zaltanix.Zombies.Model.Rooms;
using UnityEngine;

namespace Zaltanix.Zombies.Views.Rooms
{
	public class FakeWarehouseView : RoomView
	{
		protected override void Show(RoomModel model)
		{
			var view = model as FakeWarehouse;
			if (view == null)
			{
				return;
			}

			base.Show(model);
		}
	}
}
