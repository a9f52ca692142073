/*
 * Builds the action sequence for scouting a warehouse room at the grid cell stored in
 * GridTargetingX and GridTargetingY. It maps TargetFilter to an expected room id and finds the
 * room model through the owner's base camp controller. It then accepts either a real or a fake
 * warehouse and finds the matching room view. Any failed check logs and returns the sequence with
 * no actions chained. Otherwise it chains the scout action, a notification saying whether the
 * warehouse was real or fake, and the completion callback.
 */
using Zaltanix.Core.Game.Interfaces;

namespace Zaltanix.Zombies.Model.Skills
{
    using UnityEngine;
    using System.Collections.Generic;
    using Zaltanix.Core.Game.Providers;
    using Zaltanix.Core.Game.Systems;
    using Zaltanix.Core.Game.Utils.ExtensionMethods;
    using Zaltanix.Frameworks.MVC;
    using Zaltanix.Frameworks.MVC.Utils;
    using Zaltanix.Zombies.Model.Combat;
    using Zaltanix.Zombies.Model.Skills.Actions;
    using Zaltanix.Zombies.Model.Skills.Values;
    using Zaltanix.Zombies.Model.Quests;
    using Zaltanix.Zombies.Utils;
    using Zaltanix.Zombies.Utils.Behaviours;
    using Zaltanix.Zombies.Utils.Localization;
    using Zaltanix.Zombies.Views.Characters;
    using Zaltanix.Zombies.Views.Improvements;
    using Zaltanix.Zombies.Views.Obstacles.Static;
    using Zaltanix.Zombies.Views.Rooms;
    using Zaltanix.Zombies.Views.Rooms.Improvements;


    public class ScoutWarehouseSkill : Skill
    {
        public ScoutWarehouseSkill (SkillStaticModel template) : base (template)
        {
            // The base constructor already set IsSkillWaitingForTarget to false, so this only
            // starts the target list empty.
            targets = new List<ITargeteable> ();
            IsSkillWaitingForTarget = false;
        }

        public override void OnSightLogic () { }

        /// <summary>
        /// onExecutionSuccess is only attached at the end of the chain, so on every early return
        /// below it is never wired into the sequence.
        /// </summary>
        protected override SkillActionsSequence CreateActions(System.Action<bool> onExecutionSuccess)
        {
            var sequence = new SkillActionsSequence(Owner);

            // rType holds the template id a real target must have; only the Warehouse filter
            // yields one.
            string rType;
            switch (TargetFilter)
            {
                case ETargetFilter.Warehouse:
                    rType = "warehouse";
                    break;
                default:
                    rType = string.Empty;
                    break;
            }

            // An empty rType means TargetFilter was anything other than Warehouse, so nothing is
            // chained.
            if (string.IsNullOrEmpty(rType))
            {
                Debug.LogError("Skill room targeting with an invalid room type! " + NameKey);
                return sequence;
            }

            // GridTargetingX and GridTargetingY must be set on the skill before Perform, because
            // the room is looked up from them here.
            var roomModel = OwnerView.BaseCampController.GetRoom(OwnerView.BaseCampController.View.Model, GridTargetingX,
                GridTargetingY);
            if (roomModel == null)
            {
                Debug.LogError("Target room in X,Y coords doesn't exist! " + GridTargetingX + ", " + GridTargetingY);
                return sequence;
            }
            // rType is always "warehouse" at this point, so the middle test always holds; the room
            // is rejected only when its id is neither "warehouse" nor "fakeWarehouse".
            if (!string.Equals(roomModel.Template.id, rType) && rType.Equals("warehouse")
                && !roomModel.Template.id.Equals("fakeWarehouse"))
            {
                Debug.LogWarning("Target room in X,Y coords isn't the right type! " +
                    GridTargetingX + ", " + GridTargetingY + ", type: " +
                    roomModel.Template.id + ", expected " + TargetFilter.ToString());
                return sequence;
            }

            var scoutedRoomView = OwnerView.BaseCampController.GetRoomInBaseById(roomModel.Id);
            if (scoutedRoomView == null)
            {
                Debug.LogError("Room view doesn't exist for room id " + roomModel.Id);
                return sequence;
            }

            // A room reaching here has id "warehouse" or "fakeWarehouse", and this flag selects
            // the real or fake discovery text.
            var isTrueWarehouse = string.Equals(roomModel.Template.id, rType);

            var localizedMessage = LocalizationSystem.Localize("SK_SCOUT_ROOM", LocalizationSystem.ECategory.Skills);
            var localizedSecondMessage = LocalizationSystem.Localize(
                isTrueWarehouse ? "SK_SCOUT_ROOM_DISCOVER_REAL" : "SK_SCOUT_ROOM_DISCOVER_FAKE",
                LocalizationSystem.ECategory.Skills);

            Debug.Log(OwnerView.name + ": Executing skill " + this + " on " + roomModel.Id);

            // Scouting is chained first, then the notification, and SetAsExecuted last, so the
            // callback is attached after both actions.
            sequence.
                ScoutRoom(scoutedRoomView).
                UiMessage("Notification-Zombies-Success", 3.5f, localizedMessage, localizedSecondMessage).
                SetAsExecuted(onExecutionSuccess);
            return sequence;
        }
    }

}
