/*
 * Fills a resource prize card. It looks up the resource's static data, loads the icon by resource
 * id from a fixed sprites path, writes the amount with dot separators, and then hands over to the
 * base Show, which wires the card and hides it.
 */
using zaltanix.corebase;
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Zaltanix.Zombies.Model.Gachas.Prizes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.Zombies.UI.Widgets.Gacha
{
    public class ResourceGachaPrizeWidget : GachaPrizeWidget<ResourceGachaPrizeModel>
    {
        [Header("Revealed")]
        [SerializeField] private Image _resourceIcon;
        [SerializeField] private TextMeshProUGUI _amountLabel;
        
        [Inject] private IAssetProvider _assetProvider;
        [Inject] private IGameStaticModel _gameStaticModel;

        protected override void Show(ResourceGachaPrizeModel model)
        {
            zaltanix.resources.ResourceStaticModel resourceStaticModel = _gameStaticModel.GetResource(model.ResourceId) as zaltanix.resources.ResourceStaticModel;
            
            // When the id does not resolve to a ResourceStaticModel, Show returns before
            // base.Show, so the button is never wired and the card stays in its prefab state.
            if (resourceStaticModel == null)
            {
                return;
            }
			
            Sprite itemStaticModelIconSprite =
                _assetProvider.ProvideResourceByName<Sprite>("Zaltanix/Zombies/Sprites/Resources/" + model.ResourceId);
			
            _resourceIcon.sprite = itemStaticModelIconSprite;
            _amountLabel.text = model.AmountDelta.ToDotSeparated();

            base.Show(model);
        }
    }
}
