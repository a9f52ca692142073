/*
 * Declares a data warehouse for ChestModel, with no members of its own.
 */
namespace zaltanix.corebase
{
    public class ChestWarehouse : DataWarehouse<ChestModel>
    {


    }

}
