/*
 * Data warehouse for Progress models, which it names by full global path. Its ResolveReferences
 * override returns true for every model and links nothing.
 */
using System;
using Zaltanix.Core.Game.Base.Model.Progress;
using zaltanix.corebase;
using UnityEngine;

namespace Zaltanix.Game.Warehouses
{
    public class ProgressWarehouse:DataWarehouse<global::Zaltanix.Core.Game.Base.Model.Progress.Progress>
    {
        protected override bool ResolveReferences(global::Zaltanix.Core.Game.Base.Model.Progress.Progress model)
        {
            return true;
        }
    }
}
