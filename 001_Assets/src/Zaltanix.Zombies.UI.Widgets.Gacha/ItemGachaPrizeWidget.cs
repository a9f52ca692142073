/*
 * Shows a plain item prize card. It resolves the item template, loads the sprite named after the
 * template's id from the Items folder and writes the amount with an x prefix. Unlike the other
 * gacha prize widgets, base.Show runs last.
 */
using zaltanix.corebase;
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Zaltanix.Zombies.Model.Gachas.Prizes;
using Zaltanix.Zombies.Model.Items;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using ItemStaticModel = Zaltanix.Zombies.Model.Items.ItemStaticModel;

namespace Zaltanix.Zombies.UI.Widgets.Gacha
{
    public class ItemGachaPrizeWidget : GachaPrizeWidget<ItemGachaPrizeModel>
    {
        [SerializeField] private Image _image;
        [SerializeField] private TextMeshProUGUI _amountLabel;

        [Inject] private IAssetProvider _assetProvider;
        [Inject] private IGameStaticModel _gameStaticModel;

        protected override void Show(ItemGachaPrizeModel model)
        {
            ItemStaticModel itemStaticModel = _gameStaticModel.GetItem(model.TemplateId) as ItemStaticModel;

            // A missing template returns before base.Show, so the base class never receives this
            // model.
            if (itemStaticModel == null)
            {
                return;
            }

            Sprite itemStaticModelIconSprite =
                _assetProvider.ProvideResourceByName<Sprite>("Zaltanix/Zombies/Sprites/Items/" + itemStaticModel.id);

            _image.sprite = itemStaticModelIconSprite;
            _amountLabel.text = "x" + model.AmountDelta.ToDotSeparated();

            base.Show(model);
        }
    }
}
