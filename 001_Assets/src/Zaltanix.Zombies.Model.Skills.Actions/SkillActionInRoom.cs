/*
 * Base for skill steps that act on a room view, kept as RoomTarget from construction;
 * ScoutRoomAction builds on it.
 */
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Views.Rooms;

namespace Zaltanix.Zombies.Model.Skills.Actions
{
    public abstract class SkillActionInRoom : SkillAction
    {
        public RoomView RoomTarget { get; private set; }

        protected SkillActionInRoom(Character source, SkillActionsSequence sequence, RoomView roomTarget) : base(source, sequence)
        {
            RoomTarget = roomTarget;
        }
    }
}
