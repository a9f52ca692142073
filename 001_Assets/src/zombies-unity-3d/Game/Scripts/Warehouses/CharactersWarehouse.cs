/*
 * Resolves a character's links to its skill, inventories, equipped items, initial item templates,
 * linked item template and assigned room. It reads the ids from the character's data and static
 * template. ResolveReferences casts to the Zombies character and template types, then runs six
 * static resolvers in a fixed order. Each resolver runs regardless of the others' outcome, because
 * the results are stored before they are combined. A resolver returns false when the model or
 * template is null, true when it has nothing to link, and false on the first id it cannot find.
 */
using zaltanix.corebase;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Model.Combat;
using Zaltanix.Zombies.Model.Items;
using Zaltanix.Zombies.Model.Levelings;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Model.Skills;
using Zenject;
using Item = zaltanix.corebase.Item;

namespace Zaltanix.Zombies.Warehouses
{
    public class CharactersWarehouse : zaltanix.corebase.CharacterWarehouse
    {
        [Inject] private IGameStaticModel _gameStaticModel;
        [Inject] private IWarehouse<Skill> _skillsWarehouse;
        [Inject] private IWarehouse<LevelingProgress> _levelingWarehouse;
        [Inject] private IWarehouse<RoomModel> _roomsWarehouse;
        [Inject] private IWarehouse<Inventory> _inventoriesWarehouse;
        [Inject] private IWarehouse<Item> _itemsWarehouse;
        [Inject(Id = "player")] private Faction _playerFaction;

        /// <summary>
        /// A base character that is not the Zombies type fails at once. A template that is not the
        /// Zombies static type becomes null, which makes every resolver return false.
        /// </summary>
        protected override bool ResolveReferences(zaltanix.core.model.character.Character baseModel)
        {
            Zaltanix.Zombies.Model.Characters.Character model = baseModel as Zaltanix.Zombies.Model.Characters.Character;

            if (model == null)
            {
                return false;
            }

            Zaltanix.Zombies.Model.Characters.CharacterStaticModel template = model.Template as Zaltanix.Zombies.Model.Characters.CharacterStaticModel;

            bool resultSkill = ResolveSkill(model, template, this._skillsWarehouse, this._playerFaction);
            bool resultInventory = ResolveInventories(model, template, this._inventoriesWarehouse);
            bool resultItems = ResolveItems(model, template, this._itemsWarehouse);
            bool resultInitialItems = ResolveInitialItems(model, template, this._gameStaticModel);
            bool resultLinkedItem = ResolveLinkedItem(model, template, this._gameStaticModel);
            bool resultRoom = ResolveRoom(model, template, this._roomsWarehouse);

            return resultSkill && resultItems && resultInventory && resultInitialItems && resultRoom;
        }

        /// <summary>
        /// Stops at the first missing equipped item, so items earlier in the list stay added and
        /// later ones are not tried. Items already in the list are skipped, so resolving again does
        /// not duplicate them.
        /// </summary>
        private static bool ResolveItems(Zaltanix.Zombies.Model.Characters.Character model, Zaltanix.Zombies.Model.Characters.CharacterStaticModel template, IWarehouse<Item> itemsWarehouse)
        {
            if (model == null) { return false; }
            if (template == null) { return false; }

            if (model.Data.equipped_items == null)
            {
                return true;
            }

            foreach (var itemId in model.Data.equipped_items)
            {
                var item = itemsWarehouse.Find(itemId);

                if (item == null)
                {
                    return false;
                }

                if (!model.equipedItems.Contains(item))
                {
                    model.equipedItems.Add(item);
                }
            }

            return true;
        }
        /// <summary>
        /// Ids already present in the inventory map are skipped, so a second resolution only fills
        /// gaps. The first id not found in the inventory warehouse ends the loop with false, and
        /// any inventories added before it are kept.
        /// </summary>
        private static bool ResolveInventories(Zaltanix.Zombies.Model.Characters.Character model, Zaltanix.Zombies.Model.Characters.CharacterStaticModel template, IWarehouse<Inventory> inventoriesWarehouse)
        {
            if (model == null) { return false; }
            if (template == null) { return false; }
           
            foreach(var inventoryId in model.Data.inventories)
            {
                var alreadyExists = model.inventories.ContainsKey(inventoryId);

                if (alreadyExists)
                {
                    continue;
                }

                Inventory inventory = inventoriesWarehouse.Find(inventoryId);

                if (inventory == null)
                {
                    return false;
                }

                if (model.inventories.ContainsKey(inventoryId))
                {
                    model.inventories[inventoryId] = inventory;
                }
                else
                {
                    model.inventories.Add(inventoryId, inventory);
                }
            }            

            return true;
        }
        /// <summary>
        /// A skill is linked only for characters in the injected player faction whose template
        /// names a skill that is neither empty nor the word none; every other character succeeds
        /// without a skill being set. A named skill that is missing from the skill warehouse fails
        /// and leaves Skill unchanged.
        /// </summary>
        private static bool ResolveSkill(Zaltanix.Zombies.Model.Characters.Character model, Zaltanix.Zombies.Model.Characters.CharacterStaticModel template, IWarehouse<Skill> skillsWarehouse, Faction playerFaction)
        {
            if (model == null) { return false; }
            if (template == null) { return false; }

            bool hasSkill = !string.IsNullOrEmpty(template.skill) && template.skill != "none";
            bool isPlayerFaction = model.Faction == playerFaction;

            if (!hasSkill || !isPlayerFaction)
            {
                return true;
            }

            var skillModel = skillsWarehouse.Find(template.skill);
            if (skillModel == null)
            {
                return false;
            }
            
            model.Skill = skillModel;

            return true;
        }
        /// <summary>
        /// Builds a fresh array with one slot per template id and assigns it only when every id
        /// resolves; a null template list succeeds. Each item must both exist in the static model
        /// and be the Zombies item type. For example, with three ids and the second one missing, it
        /// returns false and InitialItems keeps its previous value.
        /// </summary>
        private static bool ResolveInitialItems(Zaltanix.Zombies.Model.Characters.Character model, Zaltanix.Zombies.Model.Characters.CharacterStaticModel template, IGameStaticModel gameStaticModel)
        {
            if (model == null) { return false; }
            if (template == null) { return false; }
            
            if(template.InitialItems == null)
            {
                return true;
            }

            Zaltanix.Zombies.Model.Items.ItemStaticModel[] items = new Zaltanix.Zombies.Model.Items.ItemStaticModel[template.InitialItems.Length];
            int i = 0;
            foreach(var itemId in template.InitialItems)
            {
                Zaltanix.Zombies.Model.Items.ItemStaticModel item = gameStaticModel.GetItem(itemId) as Zaltanix.Zombies.Model.Items.ItemStaticModel;

                if(item == null)
                {
                    return false;
                }

                items[i] = item;
                i++;
            }

            model.InitialItems = items;

            return true;
        }
        /// <summary>
        /// An empty or null linked item id succeeds without any change. Otherwise the item must
        /// exist and be the Zombies item type before it is assigned.
        /// </summary>
        private static bool ResolveLinkedItem(Zaltanix.Zombies.Model.Characters.Character model, Zaltanix.Zombies.Model.Characters.CharacterStaticModel template, IGameStaticModel gameStaticModel)
        {
            if (model == null) { return false; }
            if (template == null) { return false; }

            if(string.IsNullOrEmpty(template.LinkedItem))
            {
                return true;
            }

            Zaltanix.Zombies.Model.Items.ItemStaticModel item = gameStaticModel.GetItem(template.LinkedItem) as Zaltanix.Zombies.Model.Items.ItemStaticModel;

            if(item == null)
            {
                return false;
            }

            model.LinkedItem = item;

            return true;
        }
        /// <summary>
        /// The room id comes from the character's data, read as CharacterDynamicModel. An empty id
        /// means no room and succeeds, while a room found in the warehouse is attached through
        /// SetAssignedRoom.
        /// </summary>
        private static bool ResolveRoom(Zaltanix.Zombies.Model.Characters.Character model, Zaltanix.Zombies.Model.Characters.CharacterStaticModel template, IWarehouse<RoomModel> roomsWarehouse)
        {
            if (model == null) { return false; }
            if (template == null) { return false; }

            CharacterDynamicModel dynModel = model.Data as CharacterDynamicModel;

            string assignedRoomId = dynModel.assigned_room_id;

            if (string.IsNullOrEmpty(assignedRoomId))
            {
                return true;
            }

            var assignedRoom = roomsWarehouse.Find(assignedRoomId);

            if (assignedRoom == null)
            {
                return false;
            }

            model.SetAssignedRoom(assignedRoom);

            return true;
        }
    }
}
