/*
 * Warehouse room type with no behaviour of its own; its template-and-data constructor and its copy
 * constructor only forward to RoomModel.
 */
using Zaltanix.Core.Game.Base.Model.Rooms;
using Zaltanix.Zombies.Model.Data;
using Zaltanix.Zombies.Model.Data.BaseModels.Rooms;
using Zaltanix.Zombies.Model.Rooms.Connections;
using Zaltanix.Zombies.Model.Rooms.Sectors;
using DG.Tweening;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Model.Rooms
{
    public class Warehouse : RoomModel
    {
		public Warehouse(RoomStaticModel template, RoomDynamicModel data) : base(template, data) {}
		public Warehouse(Warehouse r):base(r){}
    }
}
