/*
 * Shows a 3.5 s success notification telling whether the room the skill targets is a decoy. Setup
 * must run before Perform, because Perform reads the stored room's template id. Initialize does
 * nothing.
 */
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Utils.Localization;
using DoozyUI;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Gameplay.Skills
{
    /// <summary>
    /// Skill performer for RAP. Will send notification of target room's type when this skill is used.
    /// </summary>
    public class RapperSkillPerformer : MonoBehaviour, ISkillPerformer, IInitializable
    {
        private RoomModel _targetRoom;
        
        public void Initialize()
        {
        }

        public void Perform()
        {
            string description = LocalizationSystem.Localize("SK_SCOUT_ROOM", LocalizationSystem.ECategory.Skills);
            string discovery;

            // Only the exact template id fakeWarehouse selects the fake message. Every other room
            // gets the real one.
            if (_targetRoom.Template.id == "fakeWarehouse")
            {
                discovery = LocalizationSystem.Localize("SK_SCOUT_ROOM_DISCOVER_FAKE", LocalizationSystem.ECategory.Skills);
            }
            else
            {
                discovery = LocalizationSystem.Localize("SK_SCOUT_ROOM_DISCOVER_REAL", LocalizationSystem.ECategory.Skills);
            }

            UIManager.ShowNotification("Notification-Zombies-Success", 3.5f, false, description, discovery);
        }

        public void Setup(Model.Skills.Skill skill)
        {
            _targetRoom = skill.TargettedRoom;
        }
    }
}
