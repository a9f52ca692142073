using System;
using zaltanix.corebase;

namespace Zaltanix.Core.Game.Base.Model.Sales
{
    public class Sale : ISale
    {
        private SaleDynamicModel _data;

        public string Id
        {
            get { return _data.id; }
        }

        public string InAppId
        {
            get { return _data.inapp; }
        }

        public InAppStaticModel InApp { get; set; }

        public int StartTime
        {
            get { return _data.start_date; }
        }

        public int EndTime
        {
            get { return _data.end_date; }
        }

        public virtual void AssociateWith(SaleDynamicModel data)
        {
            _data = data;
        }

        public bool IsWarehouseFilled(string resource)
        {
            return _data.fill_warehouses != null && Array.IndexOf(_data.fill_warehouses, resource) >= 0;
        }
    }
}
