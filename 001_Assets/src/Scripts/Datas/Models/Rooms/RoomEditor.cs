/*
 * Wraps a room being edited together with a focused flag, which is true unless the two-argument
 * constructor sets it otherwise; Id forwards to the room's Id.
 */
using Zaltanix.Frameworks.MVC;
using UnityEngine;

namespace Zaltanix.Zombies.Model.Rooms
{
  public class RoomEditor : IModel
  {
    public RoomModel room;
		public bool focused;

    public RoomEditor(RoomModel roomToEdit)
    {
      room = roomToEdit;
      focused = true;
    }

    public RoomEditor(RoomModel roomToEdit, bool focused)
    {
      room = roomToEdit;
      this.focused = focused;
    }

    public string Id { get => room.Id; set => room.Id = value; }
  }
}
