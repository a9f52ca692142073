/*
 * Holds a room being built; Id reads and writes the wrapped room's Id, so setting it renames the
 * room.
 */
using Zaltanix.Frameworks.MVC;
using UnityEngine;

namespace Zaltanix.Zombies.Model.Rooms
{
  public class RoomBuilder : IModel
  {
    public RoomModel room;

    public RoomBuilder(RoomModel roomToEdit)
    {
      room = roomToEdit;
    }

    public string Id { get => room.Id; set => room.Id = value; }
  }
}
