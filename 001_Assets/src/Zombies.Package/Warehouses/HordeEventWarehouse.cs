/*
 * Links a horde event model to its static bonus items, consumable bonus items and levels, using
 * the ids listed in its template. For each bonus id, the static item template comes from the game
 * static model and the matching item instances come from the item warehouse, so each id fills two
 * lists. Level ids are looked up in the level warehouse. A failed lookup only clears the returned
 * flag and the loops carry on, so a partly resolved model keeps every link that was found, and
 * resolving again adds no duplicates.
 */
using System;
using System.Linq;
using zaltanix.corebase;
using Zenject;
using Zaltanix.Core.Game.Base.Warehouses;

namespace Zaltanix.Zombies.Warehouses
{
    public class HordeEventWarehouse : DataWarehouse<Zaltanix.Zombies.Model.HordeEvent.HordeEventModel>
    {
        [Inject] private IWarehouse<zaltanix.corebase.Item> _itemsWarehouse;
        [Inject] private IWarehouse<Zaltanix.Zombies.Model.HordeEvent.HordeEventLevelModel> _levelsWarehouse;
        [Inject] private IGameStaticModel _gameStaticModel;

        protected override bool ResolveReferences(Zaltanix.Zombies.Model.HordeEvent.HordeEventModel model)
        {
            bool result = true;

            // When the static template is missing, the item warehouse is not searched for that id;
            // the id only counts as a failure.
            foreach (var itemId in model.Template.static_bonus_items)
            {
                var itemTemplate = this._gameStaticModel.GetItem(itemId);

                if(itemTemplate == null)
                {
                    result = false;
                }
                else
                {
                    if (!model.StaticBonusTemplateItems.Contains(itemTemplate))
                    {
                        model.StaticBonusTemplateItems.Add(itemTemplate);
                    }

                    // Collects every item instance whose template id matches, so one bonus id can
                    // add several items. Only a null result counts as a failure; an empty match
                    // adds nothing and leaves the result as it was.
                    var items = _itemsWarehouse.Find(i => i.Template.id == itemId);

                    if (items == null)
                    {
                        result = false;
                    }
                    else
                    {
                        foreach (var item in items)
                        {
                            var temPtr = item;

                            if (!model.StaticBonusItems.Contains(temPtr))
                            {
                                model.StaticBonusItems.Add(temPtr);
                            }
                        }
                    }
                }
            }

            // Uses the same two-step resolution as the static bonus loop, but writes to the
            // consumable template and item lists.
            foreach (var itemId in model.Template.consumable_bonus_items)
            {
                var itemTemplate = this._gameStaticModel.GetItem(itemId);

                if(itemTemplate == null)
                {
                    result = false;
                }
                else
                {
                    if (!model.ConsumableBonusTemplateItems.Contains(itemTemplate))
                    {
                        model.ConsumableBonusTemplateItems.Add(itemTemplate);
                    }

                    var items = _itemsWarehouse.Find(i => i.Template.id == itemId);

                    if (items == null)
                    {
                        result = false;
                    }
                    else
                    {
                        foreach (var item in items)
                        {
                            if (!model.ConsumableBonusItems.Contains(item))
                            {
                                model.ConsumableBonusItems.Add(item);
                            }
                        }
                    }
                }
            }

            // A missing level makes the result false but does not stop the remaining ids from
            // being resolved.
            foreach (var levelId in model.Template.levels)
            {
                var levelPtr = _levelsWarehouse.Find(levelId);
                if(levelPtr == null)
                {
                    result = false;
                }
                else if(!model.Levels.Contains(levelPtr))
                {
                    model.Levels.Add(levelPtr);
                }
            }

            return result;
        }
    }
}
