/*
 * Skill step that turns off fog of war on its target room if it is on, leaves a clear room as it
 * is, and completes the next frame.
 */
using System.Collections;
using Zaltanix.Zombies.Controllers.Agents;
using Zaltanix.Zombies.Controllers.Rooms;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Views.Rooms;
using Zenject;
using Zaltanix.Zombies.Model.Skills;

namespace Zaltanix.Zombies.Model.Skills.Actions
{
    public class ScoutRoomAction : SkillActionInRoom
    {
        public ScoutRoomAction(Character source, SkillActionsSequence sequence, RoomView view) : base(source, sequence, view) { }

        protected override IEnumerator PerformRoutine()
        {
            if (RoomTarget.IsFogOfWarEnabled)
            {
                RoomTarget.DisableFogOfWar();
            }
            yield return null;
        }
    }
}
