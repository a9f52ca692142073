/*
 * Holds enemy models in a data warehouse without linking them to any other model.
 */
using ZaltanixCore.Project.Zombies.Model.Characters;
using Zaltanix.Core.Game.Data.Progress;
using Zaltanix.Core.Game.Factions;
using Zaltanix.Core.Game.Warehouse;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Core.Game.Base.Model;
using Zaltanix.Core.Game.Base.Model.Progress;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Model.Combat;
using Zaltanix.Zombies.Model.Items;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Model.Grids;
using Zaltanix.Zombies.Model.Enemies;
using zaltanix.corebase;
using Zenject;
using UnityEngine;

namespace Zaltanix.Zombies.Warehouses
{
    public class EnemyWarehouse : DataWarehouse<Enemy>
    {
        /// <summary>
        /// Enemies have no references to link, so resolution always succeeds and every registered
        /// enemy counts as resolved.
        /// </summary>
        protected override bool ResolveReferences(Enemy model)
        {
            return true;
        }
	}
}
