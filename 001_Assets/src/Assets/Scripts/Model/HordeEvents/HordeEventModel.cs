/*
 * Wraps one horde event's static template and per-player dynamic data in a single model, with most
 * getters passing straight through to `Template` or `Data`. The constructor copies the resource
 * cost arrays into lists. It creates the bonus item, bonus template and level lists empty, with
 * capacities taken from the matching template array lengths. Consumable bonus lookups first find a
 * type string in `Template.consumable_type` and take `ConsumableBonusTemplateItems` at the same
 * index. They then match that template's id against `Data.lastConsumedItems` or against
 * `ConsumableBonusItems`. So `ConsumableBonusTemplateItems` has to hold entries in the same order
 * as `consumable_type` before any bonus lookup can succeed.
 */
using System.Collections.Generic;
using Zaltanix.Zombies.Model.Characters;
using Zenject;
using zaltanix.corebase;

namespace Zaltanix.Zombies.Model.HordeEvent
{
    public class HordeEventModel : Zaltanix.Frameworks.MVC.IModel
    {
        public HordeEventModel(HordeEventStaticModel template, HordeEventDynamicModel data)
        {
            Data = data;
            Template = template;
            // Only the capacity is set here, so each of these lists starts with zero elements.
            this.StaticBonusItems = new System.Collections.Generic.List<Item>(template.static_bonus_items.Length);
            this.ConsumableBonusItems = new System.Collections.Generic.List<Item>(template.consumable_bonus_items.Length);
            this.StaticBonusTemplateItems = new System.Collections.Generic.List<ItemStaticModel>(template.static_bonus_items.Length);
            this.ConsumableBonusTemplateItems = new System.Collections.Generic.List<ItemStaticModel>(template.consumable_bonus_items.Length);
            this.Levels = new System.Collections.Generic.List<HordeEventLevelModel>(template.levels.Length);
            // Both cost arrays are copied into new lists, so `ResourceCostNames[i]` pairs with
            // `ResourceCostAmounts[i]`. The `List` constructor throws `ArgumentNullException` if
            // either array is null.
            this.ResourceCostNames = new System.Collections.Generic.List<string>(template.resource_cost_name);
            this.ResourceCostAmounts = new System.Collections.Generic.List<int>(template.resource_cost_amount);
        }

        public HordeEventDynamicModel Data { get; set; }
        public HordeEventStaticModel Template { get; private set; }
        public string Spin { get { return Template.spin; } }
        public string Id { get { return Data.id; } set { Data.id = value; } }
        public int LevelRequired { get { return Template.level_required; } }
        public int LevelRequiredToSee { get { return Template.level_required_to_see; } }
        public int Score { get { return Data.score; } }
        public string TitleKey { get { return Template.title; } }
        public int DaysCountdown { get { return Template.days_countdown; } }
        public int StartTime { get { return Template.start_date; } }
        public int EndTime { get { return Template.end_date; } }
        public int CurrentLevel { get { return Data.currentLevel; } }
        public string[] LastConsumedItems { get { return Data.lastConsumedItems; } }
        public string RegularEnemiesTemplateId { get { return Template.regular_enemies_template; } }
        public string RegularEnemiesView { get { return Template.regular_enemies_view; } }
        public string BossTemplateId { get { return Template.boss_template; } }
        public string BossView { get { return Template.boss_view; } }

        public IList<Item> StaticBonusItems { get; private set; }
        public IList<Item> ConsumableBonusItems { get; private set; }

        public IList<ItemStaticModel> StaticBonusTemplateItems { get; private set; }
        public IList<ItemStaticModel> ConsumableBonusTemplateItems { get; private set; }

        public IList<HordeEventLevelModel> Levels { get; private set; }

        public IList<string> ResourceCostNames { get; private set; }
        public IList<int> ResourceCostAmounts { get; private set; }

        public Character FeaturedCharacter { get; private set; }

        /// <summary>
        /// Uses the index of the first matching name to read the amount. For example, names
        /// ["gold","gems"] with amounts [100,5] give 5 for "gems" and 0 for an id not in the list.
        /// </summary>
        public int GetResourceCostAmount(string resourceId)
        {
            int resourceIndex = this.ResourceCostNames.IndexOf(resourceId);
            if (resourceIndex < 0)
            {
                return 0;
            }

            return this.ResourceCostAmounts[resourceIndex];
        }

        public bool IsConsumableBonusScoreActivated()
        {
            ItemStaticModel consumable = GetBonusScoreConsumableItemTemplate();
            return IsConsumableBonusActivated(consumable);
        }

        public bool IsConsumableBonusDamageActivated()
        {
            ItemStaticModel consumable = GetBonusDamageConsumableItemTemplate();
            return IsConsumableBonusActivated(consumable);
        }

        /// <summary>
        /// Returns true only when the template's id appears in `LastConsumedItems`, compared with
        /// string value equality. A null template or a null array gives false.
        /// </summary>
        private bool IsConsumableBonusActivated(ItemStaticModel bonusItemTemplate)
        {
            if (bonusItemTemplate != null && this.LastConsumedItems != null)
            {
                for(int i = 0; i < this.LastConsumedItems.Length; i++)
                {
                    if (this.LastConsumedItems[i] == bonusItemTemplate.id)
                    {
                        return true;
                    }
                }             
            }

            return false;
        }

        public Item GetBonusScoreConsumableItem()
        {
            ItemStaticModel itemTemplate = GetBonusScoreConsumableItemTemplate();
            return GetBonusConsumableItem(itemTemplate);
        }

        public Item GetBonusDamageConsumableItem()
        {
            ItemStaticModel itemTemplate = GetBonusDamageConsumableItemTemplate();
            return GetBonusConsumableItem(itemTemplate);
        }

        /// <summary>
        /// Scans `ConsumableBonusItems` for the first item whose `TemplateId` equals the template
        /// id. It returns null when the template is null or when nothing matches.
        /// </summary>
        private Item GetBonusConsumableItem(ItemStaticModel itemTemplate)
        {
            if (itemTemplate == null)
            {
                return null;
            }

            foreach (Item item in this.ConsumableBonusItems)
            {
                if (item.TemplateId == itemTemplate.id)
                {
                    return item;
                }
            }

            return null;
        }       

        public ItemStaticModel GetBonusScoreConsumableItemTemplate()
        {
            return GetBonusConsumableItemTemplate("score");
        }

        public ItemStaticModel GetBonusDamageConsumableItemTemplate()
        {
            return GetBonusConsumableItemTemplate("damage");
        }

        /// <summary>
        /// Takes the first position of `type` in `consumable_type` and returns the template item at
        /// that same index. For example, consumable_type ["damage","score"] makes "score" return
        /// element 1. It returns null when the type is absent.
        /// </summary>
        private ItemStaticModel GetBonusConsumableItemTemplate(string type)
        {
            for (int i = 0; i < this.Template.consumable_type.Length; i++)
            {
                if (this.Template.consumable_type[i] == type)
                {
                    return this.ConsumableBonusTemplateItems[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Zenject factory that builds the model from a static template and dynamic data.
        /// </summary>
        public class Factory : Factory<HordeEventStaticModel, HordeEventDynamicModel, HordeEventModel>
        {
        }
    }
}
