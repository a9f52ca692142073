using System.Collections.Generic;

namespace zaltanix.corebase
{
    public class ItemStaticModel
    {
        public string id;
        public Dictionary<string, int> craft_cost;
        public Dictionary<string, int>[] improve_cost;
    }
}
