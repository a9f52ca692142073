/*
 * Warehouse for skills, whose ResolveReferences reports every model as resolved without lookups.
 */
#region

using Zaltanix.Zombies.Model.Skills;

#endregion

namespace Zaltanix.Zombies.Warehouses
{
    public class SkillsWarehouse : zaltanix.corebase.DataWarehouse<Skill>
    {
        protected override bool ResolveReferences(Skill model)
        {
            return true;
        }
    }
}
