using System;

namespace zaltanix.ui
{
    [Serializable]
    public class MenuModel
    {
        public string menuName;
    }
}
