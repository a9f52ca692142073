/*
 * Data warehouse for Item models; reference resolution reports success for every item.
 */
namespace zaltanix.corebase
{
    public class ItemWarehouse : DataWarehouse<Item>
    {

        protected override bool ResolveReferences(Item model)
        {
            return true;
        }

    }

}
