using System;

namespace zaltanix.corebase
{
    public class GachaSpinStaticModel
    {
        public string id;
        public string gacha;
        public string resource;
        public int amount;
        public bool active;
        public DateTime start_date;
        public DateTime end_date;
    }
}
