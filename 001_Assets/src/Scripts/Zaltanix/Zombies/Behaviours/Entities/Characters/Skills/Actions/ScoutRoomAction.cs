/*
 * Behavior tree action that reveals a targeted warehouse room by turning off its fog of war, and
 * prepares a UI title and description saying whether the room was a real or a fake warehouse.
 * OnStart resolves the room model at the skill's grid coordinates and checks its template id
 * against the skill's target filter. It then looks up the matching room view and fills the shared
 * UiTitle and UiDescription strings. OnUpdate fails if OnStart left no room view; otherwise it
 * disables the fog and succeeds.
 */
using System;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Model.Skills;
using Zaltanix.Zombies.Utils.Localization;
using Zaltanix.Zombies.Views.Characters;
using Zaltanix.Zombies.Views.Rooms;
using Action = BehaviorDesigner.Runtime.Tasks.Action;

namespace Zaltanix.Zombies.Behaviours.Entities.Characters.Skills.Actions
{
    public class ScoutRoomAction : Action
    {
        public SharedAIEntityController OwnerEntity;

        public BehaviorDesigner.Runtime.SharedString UiTitle;
        public BehaviorDesigner.Runtime.SharedString UiDescription;

        private Skill _ownerSkill;
        private CharacterView _ownerView;

        RoomView _roomView;

        public override void OnStart()
        {
            _roomView = null;
            _ownerSkill = OwnerEntity.Value.Skill;
            _ownerView = OwnerEntity.Value.CharView;

            // Only the Warehouse filter maps to a template id; any other filter leaves this empty,
            // so OnStart logs an error and stops with _roomView still null.
            var roomTargetingType = string.Empty;
            switch (_ownerSkill.TargetFilter)
            {
                case Skill.ETargetFilter.Warehouse:
                    roomTargetingType = "warehouse";
                    break;
            }

            if (string.IsNullOrEmpty(roomTargetingType))
            {
                UnityEngine.Debug.LogError($"Skill room targeting with an invalid room type! {_ownerSkill.NameKey}");
                return;
            }

            RoomModel targetRoom = _ownerView.BaseCampController.GetRoom(_ownerView.BaseCampController.View.Model, _ownerSkill.GridTargetingX, _ownerSkill.GridTargetingY);
            if (targetRoom == null)
            {
                UnityEngine.Debug.LogError($"Target room in X,Y coords doesn't exist! {_ownerSkill.GridTargetingX}, {_ownerSkill.GridTargetingY}");
                return;
            }

            // check if the target room is what was expected
            if (!string.Equals(targetRoom.Template.id, roomTargetingType)
                && roomTargetingType.Equals("warehouse") && !targetRoom.Template.id.Equals("fakeWarehouse"))
            {
                UnityEngine.Debug.LogWarning($"Target room in X,Y coords isn't the right type! {_ownerSkill.GridTargetingX}, {_ownerSkill.GridTargetingY}, type: {targetRoom.Template.id}, expected {_ownerSkill.TargetFilter}");
                return;
            }

            _roomView = _ownerView.BaseCampController.GetRoomInBaseById(targetRoom.Id);

            if (_roomView == null)
            {
                UnityEngine.Debug.LogError($"Room view doesn't exist for room id {targetRoom.Id}");
                return;
            }

            // True only for an exact warehouse template; a fakeWarehouse reaches this point as
            // false and gets the FAKE description key.
            bool isRealRoom = string.Equals(targetRoom.Template.id, roomTargetingType);

            UiTitle.Value = LocalizationSystem.Localize("SK_SCOUT_ROOM", LocalizationSystem.ECategory.Skills);

            string localizationKey = isRealRoom ? "SK_SCOUT_ROOM_DISCOVER_REAL" : "SK_SCOUT_ROOM_DISCOVER_FAKE";
            UiDescription.Value = LocalizationSystem.Localize(localizationKey, LocalizationSystem.ECategory.Skills);

            base.OnStart();
        }

        public override BehaviorDesigner.Runtime.Tasks.TaskStatus OnUpdate()
        {
            // Each early return in OnStart leaves _roomView null, which becomes Failure here.
            if (_roomView == null)
            {
                return BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;
            }

            // Checked first, so a room that is already revealed is left as it is and the task
            // still succeeds.
            if (_roomView.IsFogOfWarEnabled)
            {
                _roomView.DisableFogOfWar();
            }

            return BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
        }
    }

}
