/*
 * Reconnects a room with the objects its saved data names by id: its building, the characters in
 * its worker and fighter slots, its main improvement and its other improvements, each looked up in
 * the injected warehouses. A missing or rejected reference makes the result false, but linking
 * carries on for the rest, so one unresolved id does not stop the others from being attached.
 */
#region

using zaltanix.buildings;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Game;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Model.Rooms.Improvements;
using Zenject;

#endregion

namespace Zaltanix.Zombies.Warehouses
{
    public class RoomsWarehouse : zaltanix.corebase.DataWarehouse<RoomModel>
    {
        [Inject] private IWarehouse<Building> _buildingWarehouse;
        [Inject] private IWarehouse<zaltanix.core.model.character.Character> _charactersWarehouse;
        [Inject] private IWarehouse<RoomImprovement> _improvementsWarehouse;
        [Inject(Id = "localplayer")] private GameDynamicModel _gameDynamicModel;

        protected override bool ResolveReferences(RoomModel model)
        {
            var isResolved = true;
            if (model == null)
            {
                return false;
            }

            // Resize runs only when the building is found, after Building has been set.
            model.Building = _buildingWarehouse.Find(model.Data.building_id) as Building;
            if (model.Building != null)
            {
                model.Resize();
            }
            else
            {
                isResolved = false;
            }

            // The last entry of worker_slots is taken as the capacity, so {1, 2, 4} gives 4; the
            // array must not be empty, and slots are resized before any id is read.
            var workersCapacity = model.Template.worker_slots[model.Template.worker_slots.Length - 1];
            model.ResizeWorkersSlots(workersCapacity);
            // Empty slots are skipped; a found character is linked both ways, room to character
            // through AssignWorker and character to room through SetAssignedRoom.
            for (var i = 0; i < model.Data.workers.Length; i++)
            {
                var characterId = model.GetWorkerId(i);
                if (string.IsNullOrEmpty(characterId))
                {
                    continue;
                }
                var character = _charactersWarehouse.Find(characterId) as Character;

                if (character != null)
                {
                    model.AssignWorker(character, i);
                    character.SetAssignedRoom(model);

                }
                else
                {
                    isResolved = false;
                }
            }

            // Fighters go through the same steps with fighter_slots; LevelsWarehouse fills
            // Data.fighters for level camps.
            var fightersCapacity = model.Template.fighter_slots[model.Template.fighter_slots.Length - 1];
            model.ResizeFightersSlots(fightersCapacity);
            for (var i = 0; i < model.Data.fighters.Length; i++)
            {
                var characterId = model.GetFighterId(i);
                if (string.IsNullOrEmpty(characterId))
                {
                    continue;
                }
                var character = _charactersWarehouse.Find(characterId) as Character;

                if (character != null)
                {
                    model.AssignFighter(character,i);
                    character.SetAssignedRoom(model);

                }
                else
                {
                    isResolved = false;
                }
            }

            // A main improvement is placed only after SetMainImprovement accepts it; a missing or
            // rejected one marks the room unresolved.
            if (!string.IsNullOrEmpty(model.Data.main_improvement))
            {
                var improvement = _improvementsWarehouse.Find(model.Data.main_improvement);
                if (improvement != null)
                {
                    if (!model.SetMainImprovement(improvement))
                    {
                        isResolved = false;
                    }
                    else
                    {
                        model.PlaceImprovement(improvement);
                    }
                }
                else
                {
                    isResolved = false;
                }
            }

            // Walks the room's Improvements slots by index and reads each slot's id; unknown ids
            // mark the room unresolved.
            for (var i = 0; i < model.Improvements.Length; i++)
            {
                var improvementId = model.GetImprovementId(i);
                if (string.IsNullOrEmpty(improvementId))
                {
                    continue;
                }
                var improvement = _improvementsWarehouse.Find(improvementId);
                if (improvement != null)
                {
                    model.PlaceImprovement(improvement);
                }
                else
                {
                    isResolved = false;
                }
            }
            return isResolved;
        }
    }
}
