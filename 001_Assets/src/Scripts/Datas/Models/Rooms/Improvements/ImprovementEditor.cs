/*
 * Editing state for moving or rotating one improvement inside a room. At creation it snapshots the
 * improvement's position and orientation, then keeps separate current values that editing code can
 * change while the original values stay fixed.
 */
using Zaltanix.Frameworks.MVC;
using UnityEngine;
using static Zaltanix.Zombies.Model.Rooms.Improvements.RoomImprovement;

namespace Zaltanix.Zombies.Model.Rooms.Improvements
{
  public class ImprovementEditor : IModel
  {
		public ImprovementEditor(RoomModel room, RoomImprovement improvement)
    {
      // Id is copied once here, so changing the editor's Id later leaves improvement.Id untouched.
      Id = improvement.Id;
      Room = room;
			Improvement = improvement;
			// Vector2 is a struct, so CurrentPosition can change without altering
			// OriginalPosition, and the starting point stays available for comparing or restoring.
			OriginalPosition = new Vector2(improvement.X, improvement.Y);
			CurrentPosition = OriginalPosition;
			OriginalRotation = improvement.Orientation;
			CurrentRotation = OriginalRotation;
      IsPlaced = true;
    }

    public string Id { get; set; }

    public RoomModel Room { get; private set; }

    public RoomImprovement Improvement { get; private set; }

		public Vector2 OriginalPosition { get; private set; }

		public Vector2 CurrentPosition { get; set; }

    public bool IsPlaced { get; set; }

		public RoomImprovement.EOrientation OriginalRotation { get; private set; }

		public RoomImprovement.EOrientation CurrentRotation { get; set; }
  }
}
