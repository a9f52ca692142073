/*
 * Declares a data warehouse for Arena models, with no members of its own.
 */
using Zaltanix.Core.Game.Arenas;
using zaltanix.corebase;
using UnityEngine;

namespace Zaltanix.Assets.Game.Scripts.Warehouses
{
    public class ArenasWarehouse:DataWarehouse<Arena>
    {
        
    }

}
