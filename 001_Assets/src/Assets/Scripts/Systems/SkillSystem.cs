/*
 * Decides whether a skill may be used on a room and whether its owner is close enough to use it.
 * IsValidTarget chains three checks: the kind of target, a filter on the room's template, and
 * whether the room holds anything the skill can focus on. The room's contents come from
 * FindCharactersInRoom and FindDefensesInRoom, which map character and defense views onto grid
 * coordinates through the base camp view. Factions are compared with FactionsSystem, and
 * IsInRangeToPerform compares the room the owner's view stands in with the skill's targetted room.
 */
using System.Collections.Generic;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Controllers.Characters;
using Zaltanix.Zombies.Controllers.Rooms.Improvements;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Model.Rooms.Improvements;
using Zaltanix.Zombies.Model.Skills;
using Zaltanix.Zombies.Model.Skills.Actions;
using Zaltanix.Zombies.Views.Characters;
using Zaltanix.Zombies.Views.Rooms.Improvements;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Systems
{
    public class SkillSystem
    {
        [Inject]
        private BaseCampController _baseCampController;

        [Inject]
        private IWarehouse<zaltanix.core.model.character.Character> _charactersWarehouse;

        [Inject]
        private CharactersController _charactersController;

        [Inject]
        private RoomImprovementsController _roomImprovementController;
        
        [Inject]
        private FactionsSystem _factionsSystem;
        
        /// <summary>
        /// A skill with no target type skips all three checks, even when targetRoom is null.
        /// </summary>
        public bool IsValidTarget(Skill skill, RoomModel targetRoom)
        {
            if (skill.TargetType == Skill.ETargetType.None)
                return true;

            // Evaluated left to right and stopping at the first false. IsValidTargetType rejects a
            // null room for Room targets and returns false for any other type, so HasValidTargets
            // only runs with a non-null room.
            return IsValidTargetType(skill, targetRoom) && IsValidTargetForFilter(skill, targetRoom) &&
                   HasValidTargets(skill, targetRoom);
        }

        public bool IsValidTargetType(Skill skill, RoomModel targetRoom)
        {
            if (skill == null)
                return false;

            switch (skill.TargetType)
            {
                case Skill.ETargetType.None:
                    return true;

                // The sector check uses the grid cell under the mouse, not targetRoom's
                // coordinates, so it tracks where the player is pointing.
                case Skill.ETargetType.Room:
                    if (targetRoom == null)
                        return false;

                    var gridCoords = _baseCampController.View.mouseToGrid.HoveredCell;
                    if (!_baseCampController.IsValidSector(gridCoords))
                        return false;

                    break;

                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Only the All and Warehouse filters can pass; any other filter value falls through to
        /// false.
        /// </summary>
        public bool IsValidTargetForFilter(Skill skill, RoomModel targetRoom)
        {
            if (skill == null)
                return false;

            switch (skill.TargetFilter)
            {
                case Skill.ETargetFilter.All:
                    return true;

                case Skill.ETargetFilter.Warehouse:
                    if (targetRoom == null)
                        return false;

                    // Both template ids count as a warehouse target.
                    return targetRoom.Template.id == "warehouse" || targetRoom.Template.id == "fakeWarehouse";
            }

            return false;
        }

        /// <summary>
        /// Both finders dereference targetRoom, so callers must pass a non-null room. Both lists
        /// are built before the switch, even for the None focus, which ignores them.
        /// </summary>
        public bool HasValidTargets(Skill skill, RoomModel targetRoom)
        {
            if (skill == null)
                return false;

            var characters = FindCharactersInRoom(targetRoom);
            var defenses = FindDefensesInRoom(targetRoom);

            switch (skill.TargetFocus)
            {
                case Skill.ETargetFocus.None:
                    return true;

                case Skill.ETargetFocus.Self:
                    // Passes only if the skill owner's own view stands inside the room.
                    return characters.Contains(skill.OwnerView);

                case Skill.ETargetFocus.FriendlyCharacters:
                    foreach (var characterView in characters)
                    {
                        // True as soon as one living character in the room is friendly to the
                        // owner's faction.
                        if (_factionsSystem.IsFriend(characterView.Faction, skill.Owner.Faction))
                            return true;
                    }

                    return false;

                case Skill.ETargetFocus.Enemy:
                    // Enemy characters are checked first; if none are found, non-null defenses are
                    // tried, so either kind is enough.
                    foreach (var characterView in characters)
                    {
                        if (_factionsSystem.IsEnemy(characterView.Faction, skill.Owner.Faction))
                            return true;
                    }

                    foreach (var defenseView in defenses)
                    {
                        // FindDefensesInRoom can yield null entries, as its summary notes.
                        if (defenseView == null)
                            continue;

                        if (_factionsSystem.IsEnemy(defenseView.Faction, skill.Owner.Faction))
                            return true;
                    }

                    return false;

                case Skill.ETargetFocus.EnemyCharacters:
                    foreach (var characterView in characters)
                    {
                        if (_factionsSystem.IsEnemy(characterView.Faction, skill.Owner.Faction))
                            return true;
                    }

                    return false;

                case Skill.ETargetFocus.EnemyDefenses:
                    foreach (var defenseView in defenses)
                    {
                        if (_factionsSystem.IsEnemy(defenseView.Faction, skill.Owner.Faction))
                            return true;
                    }

                    return false;
            }

            return false;
        }

        public bool IsInRangeToPerform(Skill skill)
        {
            if (skill == null)
                return false;

            // Returns false for every range, Self and Infinity included, when the owner has no
            // view; the implicit bool on a Unity object is also false once it has been destroyed.
            var characterView = _charactersController.FindView(skill.Owner);
            if (!characterView)
                return false;

            var baseCampModel = _baseCampController.View.Model;
            // The rounded grid position picks the single room the character stands in; it may be
            // null when that cell holds no room.
            var characterGridCoords = _baseCampController.View.mouseToGrid.ConvertToGridPositionRounded(characterView.Position);
            var roomOfOurCharacter = _baseCampController.GetRoom(baseCampModel, characterGridCoords);

            switch (skill.Range)
            {
                case Skill.ERange.Self:
                    return true;

                case Skill.ERange.Same:
                    if (roomOfOurCharacter == null)
                        return false;

                    // Compares room references, so the owner must stand in the very room that was
                    // targetted.
                    return roomOfOurCharacter == skill.TargettedRoom;

                //NOTE: 1 cell in each direction. Can only about itself when on the same height.
                case Skill.ERange.HorizontalAdjacent:
                    if (roomOfOurCharacter == null)
                        return false;

                    // Same row and at most one column apart, own room included: X 3 against 4
                    // passes, 3 against 5 gives an offset of 2 and fails.
                    var horizontalOffset = Mathf.Abs(roomOfOurCharacter.X - skill.TargettedRoom.X);
                    return skill.TargettedRoom.Y == roomOfOurCharacter.Y && horizontalOffset < 2;

                case Skill.ERange.SameHorizontal:
                    //NOTE: this doesnt check if the character is underground, because this skill will 
                    //only be valid if used on a highly mobile character that can be instantly transported
                    //to the top layer, thus nullifying the use of it underground
                    if (roomOfOurCharacter == null)
                        return false;

                    // The unrounded position is used so the height check can reject characters
                    // that are part-way between rows.
                    var unroundedCharacterGridCoords = _baseCampController.View.mouseToGrid.ConvertToGridPosition(characterView.Position);

                    const float heightTolerance = 0.1f;
                    var heightOffset = Mathf.Abs(unroundedCharacterGridCoords.y - skill.TargettedRoom.Y);

                    const float undergroundWorldZTreshold = -2.45f;

                    // Needs the character's grid y within 0.1 of the room's Y, and its world z at
                    // or below -2.45. For example, y 4.05 against Y 4 gives 0.05 and passes the
                    // height part.
                    return heightOffset <= heightTolerance && characterView.Position.z <= undergroundWorldZTreshold;

                // NOTE: 1 cell in each direction.
                case Skill.ERange.VerticalAdjacent:
                    if (roomOfOurCharacter == null)
                        return false;

                    var verticalOffset = Mathf.Abs(roomOfOurCharacter.Y - skill.TargettedRoom.Y);
                    // Same column and at most one row apart, own room included.
                    return skill.TargettedRoom.X == roomOfOurCharacter.X && verticalOffset < 2;

                // NOTE: Unlimited range! (all world)
                case Skill.ERange.Infinity:
                    return true;
            }

            return false;
        }

        public List<ITargeteable> FindCharactersInRoom(RoomModel room)
        {
            var targeteableList = new List<ITargeteable>();
            // Scans every character in the warehouse and keeps those whose view lies inside the
            // room; a fresh list is returned each call.
            foreach (var characterModel in _charactersWarehouse)
            {
                var trueCharacter = characterModel as Character;

                // Dead characters are never targets.
                if (trueCharacter.IsDead)
                    continue;

                //NOTE: CharacterModels have faction assigned by the BasecampController. The faction will be 
                //      null when a character is not in the basecamp, but as workarount, ignore player char
                //      for buffs, for now faction is valid, in the summonings, all will be invalid characters
                if (trueCharacter.TemplateId == "MAIN_PLAYER")
                    continue;

                var characterView = _charactersController.FindViewByInstance(trueCharacter.Id);
                if (characterView == null)
                    continue;

                // The transform position is converted without rounding, and the room decides
                // whether that coordinate lies inside it.
                var gridCoords = _baseCampController.View.mouseToGrid.ConvertToGridPosition(characterView.transform.position);

                var characterIsInRoom = room.IsCoordinateInsideRoom(gridCoords.x, gridCoords.y);
                if (characterIsInRoom)
                    targeteableList.Add(characterView);
            }

            return targeteableList;
        }

        /// <summary>
        /// NOTE: there might be a null defense in here in case something funny happened and its reference wasn't updated,
        /// so remember to check if its null or not.
        /// </summary>
        public List<ITargeteable> FindDefensesInRoom(RoomModel room)
        {
            var targeteableList = new List<ITargeteable>();

            // Skips null and broken improvements, anything that is not a Defense, and defenses
            // with no view.
            foreach (var improvementModel in room.Improvements)
            {
                if (improvementModel == null)
                    continue;

                if (improvementModel.IsBroken)
                    continue;

                if (improvementModel.Type == RoomImprovement.EType.Defense)
                {
                    var improvementView = _roomImprovementController.FindView(improvementModel);
                    if (improvementView == null)
                        continue;

                    targeteableList.Add(improvementView);
                }
            }

            return targeteableList;
        }
    }
}
