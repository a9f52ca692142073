namespace Zaltanix.Core.Game.Base.Model.Sales
{
    public class SaleDynamicModel
    {
        public string id;
        public string inapp;
        public int start_date;
        public int end_date;
        public string[] fill_warehouses;
    }
}
