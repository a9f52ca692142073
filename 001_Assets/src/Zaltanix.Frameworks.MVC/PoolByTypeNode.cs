using System;

namespace Zaltanix.Frameworks.MVC
{
    [Serializable]
    public class PoolByTypeNode
    {
        public string Type;
        public GenericPooledController Pool;
    }
}
