using System.Collections.Generic;
using zaltanix.corebase;

namespace zaltanix.core.model.character
{
    public class Character
    {
        protected readonly Dictionary<string, LevelingStaticModel> leveling;

        public Dictionary<string, Inventory> inventories;
        public List<Item> equipedItems = new List<Item>();

        public Character(CharacterStaticModel template, CharacterDynamicModel data)
            : this(template, data, new Dictionary<string, LevelingStaticModel>(), new Dictionary<string, Inventory>())
        {
        }

        public Character(CharacterStaticModel template, CharacterDynamicModel data, Dictionary<string, LevelingStaticModel> leveling, Dictionary<string, Inventory> inventories)
        {
            Template = template;
            Data = data;
            this.leveling = leveling ?? new Dictionary<string, LevelingStaticModel>();
            this.inventories = inventories ?? new Dictionary<string, Inventory>();
        }

        public CharacterStaticModel Template { get; private set; }

        public CharacterDynamicModel Data { get; private set; }

        public Character EvolutionTarget { get; set; }

        public string TemplateId
        {
            get { return Data.templateId; }
        }

        public string Name
        {
            get { return Template.name; }
        }

        public string[] InventoriesIDs
        {
            get { return Data.inventories; }
        }

        public int Level
        {
            get { return Data.level; }
            set { Data.level = value; }
        }

        public int MaxLevel
        {
            get { return Template.HP == null ? 0 : Template.HP.Length - 1; }
        }

        public float HealthPoints
        {
            get { return Data.current_health.Value; }
            set { Data.current_health.Value = value; }
        }
    }
}
