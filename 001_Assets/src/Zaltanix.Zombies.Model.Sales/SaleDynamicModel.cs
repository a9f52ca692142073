/*
 * Plain public fields holding one sale's data; Sale reads them through its properties. resource
 * and resource_amount are matched by index, name to amount.
 */
using Zaltanix.Zombies.Model.Data.BaseModels.Sales;
using Zaltanix.Zombies.Model.Gachas;

namespace Zaltanix.Zombies.Model.Sales
{
    public class SaleDynamicModel : Core.Game.Base.Model.Sales.SaleDynamicModel
    {
        public string title;
        public string description;

        public string featured_spin;
        
        public string featured_character;

        public string[] resource;
        public int[] resource_amount;
        
        public float previous_price;
        public int previous_price_bonus;

        public float[] increases;
        public float variance;
        
        public int max_purchases;
    }
}
