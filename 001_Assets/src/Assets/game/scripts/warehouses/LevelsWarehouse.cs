/*
 * Builds the rival base camp for a PvE level from its flat rooms, characters and defenses string
 * arrays, laid row by row over the "default_base_camp" grid. ResolveReferences creates the camp
 * only when the level has none. CreateBaseCamp places rooms with their buildings, then calls
 * CreateCharacters, then adds defenses; characters and defenses find rooms by cell, so rooms must
 * exist first. Every building, room, character and improvement is registered in its own warehouse
 * before ResolvePending runs on each, and the injected rival faction is given to the camp and what
 * it contains.
 */
#region

using System.Collections.Generic;
using zaltanix.buildings;
using Zaltanix.Core.Game.Base.Warehouses;
using zaltanix.corebase;
using Zaltanix.Game;
using Zaltanix.Zombies.Model.BaseCamps;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Model.Combat;
using Zaltanix.Zombies.Model.PvE;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Model.Rooms.Improvements;
using Zaltanix.Zombies.Model.Rooms.Sectors;
using UnityEngine;
using Zenject;
using CharacterStaticModel = Zaltanix.Zombies.Model.Characters.CharacterStaticModel;

#endregion

namespace Zaltanix.Zombies.Warehouses
{
    public class LevelsWarehouse : DataWarehouse<Level>
    {
        [Inject] private GameStaticModel _gameTemplates;
        [Inject] private IWarehouse<RoomModel> _roomsWarehouse;
        [Inject] private IWarehouse<Building> _buildingsWarehouse;
        [Inject] private IWarehouse<zaltanix.core.model.character.Character> _characterWarehouse;
        [Inject] private IWarehouse<RoomImprovement> _roomImprovementsWarehouse;

        /// <summary>
        /// Faction set on the base camp, on each created character and on each improvement, so the
        /// whole level belongs to the rival side.
        /// </summary>
        [Inject(Id = "rival")] private Faction _rivalFaction;

        [Inject] private RoomImprovement.Factory _roomImprovementFactory;
        [Inject] private RoomModel.Factory _roomFactory;
        [Inject] private RoomModel.CopyFactory _roomCopyFactory;
        [Inject] private BaseCamp.Factory _baseCampFactory;

        /// <summary>
        /// Builds the camp on first resolution only; a level that already has a BaseCamp resolves
        /// at once. Returns false only when CreateBaseCamp yields null, leaving BaseCamp unset.
        /// </summary>
        protected override bool ResolveReferences(Level model)
        {
            if (model.BaseCamp != null) {return true;}
            BaseCamp b = CreateBaseCamp(model.Id, model.Template);
            if (b == null)
            {
                return false;
            }
            model.BaseCamp = b;
            return true;
        }


        /// <summary>
        /// Turns the level's string codes into a populated BaseCamp. id is the prefix of the
        /// generated building, room and improvement ids, which become warehouse keys.
        /// </summary>
        private BaseCamp CreateBaseCamp(string id, LevelStaticModel level)
        {
            var baseCampTemplate = _gameTemplates.GetBaseCamp("default_base_camp");

            // Each of the three arrays is expected to hold width * height cells; a mismatch is
            // only logged and construction carries on.
            if (level.rooms.Length != baseCampTemplate.width * baseCampTemplate.height)
            {
                Debug.LogError("Level's rooms and default_base_camp template data lenght doesn't match!");
            }
            if (level.characters.Length != baseCampTemplate.width * baseCampTemplate.height)
            {
                Debug.LogError("Level's characters and default_base_camp template data lenght doesn't match!");
            }
            if (level.defenses.Length != baseCampTemplate.width * baseCampTemplate.height)
            {
                Debug.LogError("Level's defenses and default_base_camp template data lenght doesn't match!");
            }

            var roomsTypesMatrix = new string[baseCampTemplate.width, baseCampTemplate.height];
            var defensesMatrix = new string[baseCampTemplate.width, baseCampTemplate.height];

            // The loop runs over rooms.Length but also reads defenses[i], so both arrays need the
            // same length.
            for (var i = 0; i < level.rooms.Length; i++)
            {
                // Row-major unpacking: index i lands at x = i % width, y = i / width. With width
                // 4, i = 6 gives cell (2, 1).
                var x = i % baseCampTemplate.width;
                var y = i / baseCampTemplate.width;

                roomsTypesMatrix[x, y] = level.rooms[i];
                defensesMatrix[x, y] = level.defenses[i];
            }

            var baseCampModel = new BaseCampDynamicModel { id = id, templateId = baseCampTemplate.id };
            var baseCamp = _baseCampFactory.Create(baseCampTemplate, baseCampModel);

            // mask marks cells already handled, either covered by an earlier building's footprint
            // or holding an unknown code. sizeY holds the first dimension (width) and sizeX the
            // second (height).
            var mask = new bool[roomsTypesMatrix.GetLength(0),roomsTypesMatrix.GetLength(1)];
            var sizeY = roomsTypesMatrix.GetLength(0);
            var sizeX = roomsTypesMatrix.GetLength(1);

            // Scanning x outer and y inner reaches a footprint's lowest-x, lowest-y cell first, so
            // a room's code belongs in that corner cell; codes in the rest of its footprint are
            // skipped through the mask.
            for (var x = 0; x < sizeY; x++)
            {
                for (var y = 0; y < sizeX; y++)
                {
                    if (mask[x,y]){continue;}
                    string roomName;
                    // Only the first character picks the room type, so each cell string needs at
                    // least one character; what follows it matters only for warehouses.
                    switch (roomsTypesMatrix[x, y][0])
                    {
                        case 'a':
                            roomName = "supermarket_a";
                            break;
                        case 'b':
                            roomName = "supermarket_b";
                            break;
                        case 'c':
                            roomName = "supermarket_c";
                            break;
                        case 'h':
                            roomName = "headquarters";
                            break;
                        case 'j':
                            roomName = "junkyard";
                            break;
                        case 's':
                            roomName = "stairs";
                            break;
                        case 'w':
                            roomName = "warehouse";
                            break;
                        case 'f':
                            roomName = "fakeWarehouse";
                            break;
                        case 'o':
                            roomName = "orchard";
                            break;
                        case 'y':
                            roomName = "cannon_room";
                            break;
                        case 'm':
                            roomName = "machinegun_room";
                            break;
                        case 'g':
                            roomName = "splash_room";
                            break;
                        default:
                            roomName = string.Empty;
                            break;
                    }

                    // Unknown codes create nothing and only mark the cell as handled.
                    if (string.IsNullOrEmpty(roomName))
                    {
                        mask[x,y] = true;
                        continue;
                    }

                    // The room template names its building, whose width and height give the
                    // footprint marked below.
                    var roomStaticModel = _gameTemplates.GetRoom(roomName);
                    var buildingStaticModel = _gameTemplates.GetBuilding(roomStaticModel.building_static_id);

                    // The footprint is clipped to the grid: a 2-wide building at x = 3 on a 4-wide
                    // grid marks only column 3.
                    for (var posX = x; posX < x + buildingStaticModel.width && posX < mask.GetLength(0); posX++)
                    {
                        for (var posY = y; posY < y + buildingStaticModel.height && posY < mask.GetLength(1); posY++)
                        {
                            mask[posX,posY] = true;
                        }
                    }

                    var buildingDynamicModel = new BuildingDynamicModel();

                    // The cell position makes the id unique within the camp: id "L1" with a
                    // warehouse at (2, 0) gives "L1_warehouse2_0". Rooms reuse this form.
                    buildingDynamicModel.id = id + "_" + roomName + x + "_" + y;
                    buildingDynamicModel.level = 0;
                    buildingDynamicModel.templateId = roomStaticModel.building_static_id;

                    // Digits after a 'w' code set the stored resources, so "w150" stores 150;
                    // int.Parse throws if the rest is not a number.
                    if (roomName == "warehouse" &&
                        roomsTypesMatrix[x, y].Length > 1)
                    {
                        string amountString = roomsTypesMatrix[x, y].Substring(1,
                            roomsTypesMatrix[x, y].Length - 1);
                        buildingDynamicModel.storedResources = int.Parse(amountString);
                    }

                    var building = new Building(buildingStaticModel, buildingDynamicModel);
                    // The building is registered before the room is built, so the room's
                    // building_id names an id already in the buildings warehouse.
                    _buildingsWarehouse.RegisterAndResolve(building.Id, building);

                    var roomModel = new RoomDynamicModel();
                    roomModel.x = x;
                    roomModel.y = y;

                    if (roomName == "headquarters")
                    {
                        // Headquarters ids use only the camp id with no position, unlike other
                        // rooms.
                        roomModel.id = "headquarters-"+id;
                    }
                    else
                    {
                        roomModel.id = id + "_" + roomName + x + "_" + y;
                    }
                    roomModel.level = 0;
                    roomModel.templateId = roomStaticModel.id;
                    // RoomsWarehouse.ResolveReferences looks this id up in the buildings warehouse
                    // to set the room's Building.
                    roomModel.building_id = building.Id;
                    roomModel.b_is_placed = 1; // true

                    var room = _roomFactory.Create(roomStaticModel, roomModel);
                    _roomsWarehouse.RegisterAndResolve(room.Id, room);

                    baseCamp.AddRoom(room, x, y,false);

                    // Of a room template's initial improvements only "walls" is created, at (0, 0)
                    // with no orientation; other entries are ignored.
                    var initialImprovements = roomStaticModel.initial_improvements;
                    if (initialImprovements != null)
                    {
                        for (var j = 0; j < initialImprovements.Length; j++)
                        {
                            var defense = initialImprovements[j];
                            if (defense.Equals("walls"))
                            {
                                RegisterImprovement(id, "walls", 0, 0,
                                    RoomImprovement.EOrientation.None, room);
                            }
                        }
                    }
                }
            }

            // Runs after every room has been added, since characters are placed through
            // baseCamp.GetRoom.
            CreateCharacters(level, baseCamp);

            for (var i = 0; i < sizeY; i++)
            {
                for (var j = 0; j < sizeX; j++)
                {
                    var defense = defensesMatrix[i, j];

                    // A defense cell is exactly four characters: left code, left orientation,
                    // right code, right orientation. Any other length, empty included, means no
                    // defenses. "cltr" gives a left-facing cannon on the left and a right-facing
                    // trap on the right.
                    if (defense.Length != 4) { continue; }

                    var room = baseCamp.GetRoom(i, j);

                    if (room == null)
                    {
                        Debug.LogError("Character is associated to a null room! " + i + ", " + j);
                    }
                    else
                    {
                        var leftImprovement = string.Empty;
                        var leftOrientation = RoomImprovement.EOrientation.None;

                        // An underscore or an unknown code maps to an empty name through
                        // GetDefenseName, so that side gets no improvement; RegisterImprovement
                        // also ignores empty names.
                        if (!defense[0].Equals("_"))
                        {
                            leftImprovement = GetDefenseName(defense[0]);
                            leftOrientation = GetDefenseOrientation(defense[1]);
                        }

                        var rightImprovement = string.Empty;
                        var rightOrientation = RoomImprovement.EOrientation.None;

                        if (!defense[2].Equals("_"))
                        {
                            rightImprovement = GetDefenseName(defense[2]);
                            rightOrientation = GetDefenseOrientation(defense[3]);
                        }

                        // Cells with neither side set skip the sector lookup altogether.
                        if (string.IsNullOrEmpty(leftImprovement) && string.IsNullOrEmpty(rightImprovement))
                        {
                            continue;
                        }

                        // Each sector holds two improvement columns: left at sector x * 2, right
                        // at x * 2 + 1. A sector at (1, 0) puts them at (2, 0) and (3, 0).
                        var sector = baseCamp.GetSector(i, j);
                        var sectorPosition = room.GetSectorPositionInGrid(sector);

                        RegisterImprovement(id, leftImprovement, (int)sectorPosition.x * 2, (int)sectorPosition.y,
                            leftOrientation, room);
                        RegisterImprovement(id, rightImprovement, (int)sectorPosition.x * 2 + 1, (int)sectorPosition.y,
                            rightOrientation, room);
                    }
                }
            }

            // Pending resolution runs once every building, room, character and improvement of the
            // camp is registered; characters and improvements were added with Register rather than
            // RegisterAndResolve.
            _buildingsWarehouse.ResolvePending();
            _roomsWarehouse.ResolvePending();
            _characterWarehouse.ResolvePending();
            _roomImprovementsWarehouse.ResolvePending();

            baseCamp.Faction = _rivalFaction;

            return baseCamp;
        }

        /// <summary>
        /// Maps a one-letter defense code to its improvement template name; unknown codes, '_'
        /// included, return an empty string.
        /// </summary>
        private string GetDefenseName(char defenseCode)
        {
            string defenseName;
            switch (defenseCode)
            {
                case 'c':
                    defenseName = "cannon";
                    break;
                case 'm':
                    defenseName = "machinegun";
                    break;
                case 'g':
                    defenseName = "grenade_launcher";
                    break;
                case 't':
                    defenseName = "trap";
                    break;
                default:
                    defenseName = string.Empty;
                    break;
            }
            return defenseName;
        }

        /// <summary>
        /// Places the level's characters as fighters in the rooms at their cells, unpacked row by
        /// row as the rooms are; it loops over rooms.Length, so characters needs the same length.
        /// Unlike room codes, the whole string is matched, so "zt" and "z" differ; empty, null or
        /// unknown codes are skipped.
        /// </summary>
        public void CreateCharacters(LevelStaticModel level, BaseCamp baseCamp)
        {
            var baseCampTemplate = _gameTemplates.GetBaseCamp("default_base_camp");
            var charactersTypesMatrix = new string[baseCampTemplate.width, baseCampTemplate.height];
            for (var i = 0; i < level.rooms.Length; i++)
            {
                var x = i % baseCampTemplate.width;
                var y = i / baseCampTemplate.width;

                charactersTypesMatrix[x, y] = level.characters[i];
            }
            var sizeY = charactersTypesMatrix.GetLength(0);
            var sizeX = charactersTypesMatrix.GetLength(1);

            for (var x = 0; x < sizeY; x++)
            {
                for (var y = 0; y < sizeX; y++)
                {
                    string characterName;
                    switch (charactersTypesMatrix[x, y])
                    {
                        case "z":
                            characterName = "Zombie";
                            break;
                        case "zt":
                            characterName = "ZombieTutorial";
                            break;
                        case "s":
                            characterName = "Sheriff";
                            break;
                        case "b":
                            characterName = "Biker";
                            break;
                        case "h":
                            characterName = "Hunter";
                            break;
                        case "r":
                            characterName = "Rocker";
                            break;
                        case "hc":
                            characterName = "Hockey";
                            break;
                        case "rp":
                            characterName = "Rapper";
                            break;
                        case "l":
                            characterName = "Lara";
                            break;
                        case "sn":
                            characterName = "Sniper";
                            break;
                        case "rt":
                            characterName = "RiotPolice";
                            break;
                        default:
                            characterName = string.Empty;
                            break;
                    }

                    if (string.IsNullOrEmpty(characterName))
                    {
                        continue;
                    }

                    // A character on a cell with no room is logged and not created.
                    var room = baseCamp.GetRoom(x, y);

                    if (room == null)
                    {
                        Debug.LogError("Character for PvE level " + level.id + " is associated to a room at " + x + ", " +
                                       y + " but there is no room there. Check the level design.");
                    }
                    else
                    {
                        string characterId = baseCamp.Id + "_" + characterName + x + "_" + y;
                        var character = CreateCharacter(characterId, characterName, baseCamp);
                        ((CharacterDynamicModel)character.Data).assigned_room_id = room.Id;
                        var template = _gameTemplates.GetCharacter(characterName);
                        // The next slot is the current fighter count; the id is written into the
                        // room's saved fighters only if AssignFighter accepts it, keeping the data
                        // RoomsWarehouse reads back in line with the room.
                        var slot = room.FightersCount;
                        if (room.AssignFighter(character, slot))
                            room.Data.fighters[slot] = character.Id;
                    }
                }
            }
        }

        /// <summary>
        /// Creates a level 0 rival character from its template with no inventories, registers it in
        /// the characters warehouse and adds it to the camp's Characters; the caller sets its
        /// assigned room.
        /// </summary>
        public Character CreateCharacter(string characterId, string characterType, BaseCamp baseCamp)
        {
            var characterTemplate = _gameTemplates.GetCharacter(characterType) as CharacterStaticModel;

            var characterPersisted = new CharacterDynamicModel();
            characterPersisted.id = characterId;
            characterPersisted.level = 0;
            characterPersisted.templateId = characterTemplate.id;
            // The level is clamped into the HP table's range, so level 0 reads HP[0].
            characterPersisted.current_health.Value =
                characterTemplate.HP[Mathf.Clamp(characterPersisted.level, 0, characterTemplate.HP.Length - 1)];

            var inventories = new Dictionary<string, Inventory>();

            characterPersisted.inventories = new string[0];

            var character = new Character(characterTemplate, characterPersisted, _gameTemplates.GetLeveling(), inventories);
            character.Faction = _rivalFaction;

            _characterWarehouse.Register(characterPersisted.id, character);

            baseCamp.Characters.Add(character);
            return character;
        }

        /// <summary>
        /// 'l' and 'r' give Left and Right; anything else, such as '_', gives None.
        /// </summary>
        private RoomImprovement.EOrientation GetDefenseOrientation(char defenseCode)
        {
            switch (defenseCode)
            {
                case 'l':
                    return RoomImprovement.EOrientation.Left;
                case 'r':
                    return RoomImprovement.EOrientation.Right;
                default:
                    return RoomImprovement.EOrientation.None;
            }
        }

        /// <summary>
        /// Creates an improvement at grid position (x, y) inside room r. An empty name does
        /// nothing. The id adds the name, position and room id to the camp id, so the same defense
        /// at the same spot in different rooms stays distinct.
        /// </summary>
        private void RegisterImprovement(string id, string defenseName, int x, int y, RoomImprovement.EOrientation orientation, RoomModel r)
        {
            if (string.IsNullOrEmpty(defenseName)) { return; }

            var improvementTemplate = _gameTemplates.GetRoomImprovement(defenseName);

            var improvementModel = new RoomImprovementDynamicModel();
            improvementModel.id = id + "_" + defenseName + x + "_" + y + "_" + r.Id;
            improvementModel.templateId = improvementTemplate.id;
            improvementModel.level = 0;
            improvementModel.roomId = r.Id;
            improvementModel.orientation = orientation.ToString();
            improvementModel.x = x;
            improvementModel.y = y;

            var improvement = _roomImprovementFactory.Create(improvementTemplate, improvementModel);

            improvement.Faction = _rivalFaction;

            // RegisterAvailableImprovement returns the slot index, or -1 when the room has no free
            // capacity; in that case nothing is placed and Index is set to -1, but the improvement
            // is still registered.
            var result = r.RegisterAvailableImprovement(improvement);
            if (result == -1)
            {
                Debug.LogError("Not enought capacity in room " + r.Id + " for improvement " + id);
            }
            else
            {
                r.PlaceImprovement(improvement, x, y);
                // Storing the id in the room's improvements slot lets the room's saved data refer
                // to the improvement.
                r.Data.improvements[result] = improvementModel.id;
            }
            improvement.Index = result;

            _roomImprovementsWarehouse.Register(improvementModel.id, improvement);
        }
    }
}
