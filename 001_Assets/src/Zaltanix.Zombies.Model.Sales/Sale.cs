/*
 * Game-specific sale that wraps a SaleDynamicModel and exposes its fields as read-only properties
 * for display and pricing. Data is only set inside AssociateWith, so every Data-backed property
 * needs that call first. Resource rewards are parallel arrays read by index, and an out-of-range
 * index gives an empty string or zero. The featured character is resolved by name through the
 * injected static model.
 */
using Zaltanix.Zombies.Model.Data.BaseModels.Characters;
using Zaltanix.Zombies.Model.Data.BaseModels.Sales;
using Zaltanix.Zombies.Model.Gachas;
using UnityEngine;
using Zenject;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Core.Game.Base.Model.Sales;
using zaltanix.corebase;
using GachaSpinStaticModel = Zaltanix.Zombies.Model.Gachas.GachaSpinStaticModel;

namespace Zaltanix.Zombies.Model.Sales
{
    public class Sale : Core.Game.Base.Model.Sales.Sale
    {

		/// <summary>
		/// Filled only when Zenject injects this instance; FeaturedCharacter reads it.
		/// </summary>
		[Inject] private IGameStaticModel _gameStaticModel;
		
        public SaleDynamicModel Data { get; private set; }
        public GachaSpinStaticModel Gacha { get; set; }

        public string TitleKey
        {
            get => Data.title;
        }
        
        public string DescriptionKey
        {
            get => Data.description;
        }

        public string FeaturedSpinImageName { get; set; }
        public Sprite FeaturedSpinImage { get; set; }
        public string FeaturedSpinNameKey { get; set; }

        public float PreviousPrice
        {
            get => Data.previous_price;
        }
        
        public int PreviousPriceBonus
        {
            get => Data.previous_price_bonus;
        }
        
        public float[] Increases
        {
            get => Data.increases;
        }
        
        public float Variance
        {
            get => Data.variance;        
        }
        
        public int MaxPurchases
        {
            get => Data.max_purchases;
        }
        
        public int ResourceRewardCount
        {
            // Counts only the resource array; resource_amount is bounds-checked on its own in
            // GetResourceAmount because the two lengths may differ.
            get => Data.resource.Length;
        }
        
        public CharacterStaticModel FeaturedCharacter
        {
            get
            {
                // A null or empty name returns null without asking the static model.
                if (string.IsNullOrEmpty(Data.featured_character))
                    return null;

                // The as cast yields null when the found object is not a CharacterStaticModel.
                return _gameStaticModel.GetCharacter(Data.featured_character) as CharacterStaticModel;
            }
        }

        public override void AssociateWith(Core.Game.Base.Model.Sales.SaleDynamicModel data)
        {
            base.AssociateWith(data);
            // Data of only the base sale type still reaches the base class, but Data keeps its
            // previous value.
            if (data is SaleDynamicModel saleData)
            {
                Data = saleData;
            }
        }

        public string GetResourceName(int index)
        {
            if(index < 0)
                return string.Empty;
            // With two names, index 2 returns an empty string instead of throwing.
            if(index >= Data.resource.Length)
                return string.Empty;
                
            return Data.resource[index];
        }
        
        public int GetResourceAmount(int index)
        {
            if(index < 0)
                return 0;
            if(index >= Data.resource_amount.Length)
                return 0;
                    
            return Data.resource_amount[index];
        }
    }
}
