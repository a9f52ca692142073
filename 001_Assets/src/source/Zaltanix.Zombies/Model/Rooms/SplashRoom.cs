using Zaltanix.Zombies.Model.Animations;
using Zenject;

namespace Zaltanix.Zombies.Model.Rooms
{
	/// <summary>
	/// Use this model when a room is to be represented in random in the background (e.g., main menu).
	/// </summary>
    public class SplashRoom : RoomModel
    {
        public SplashRoom(RoomStaticModel template, RoomDynamicModel data) : base (template, data)
        {
        }

        /// <summary>
        /// Goes through the base copy, so slot arrays and improvements stay shared with room.
        /// </summary>
        public SplashRoom(SplashRoom room) : base(room){
        }
    }
}
