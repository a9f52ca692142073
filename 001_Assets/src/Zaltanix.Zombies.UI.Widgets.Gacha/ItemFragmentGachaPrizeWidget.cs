/*
 * Fills a gacha prize card for an item-fragment reward, following the same order as the character
 * card. Show resolves the item template and, only when it resolves, sets the portrait from the
 * template's FragmentItem, the name key from its id, the rarity tint, the badges and the amount.
 * The upgradable badge is driven by ItemSystem: the badge lights when any owned item that this
 * fragment belongs to can level up. PreReveal hands the current Model back to UpdateView before
 * the reveal.
 */
using zaltanix.corebase;
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Core.Game.Utils;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Zaltanix.Zombies.Model.Gachas.Prizes;
using Zaltanix.Zombies.Model.Items;
using Zaltanix.Zombies.Systems;
using Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Zombies.Utils.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Item = Zaltanix.Zombies.Model.Items.Item;
using ItemStaticModel = Zaltanix.Zombies.Model.Items.ItemStaticModel;
using ItemSystem = Zaltanix.Zombies.Systems.ItemSystem;

namespace Zaltanix.Zombies.UI.Widgets.Gacha
{
    public class ItemFragmentGachaPrizeWidget : GachaPrizeWidget<ItemFragmentGachaPrizeModel>
    {
        [SerializeField] private LocalizedLabel _nameLabel;
        [SerializeField] private Image _portraitImage;
        [SerializeField] private TextMeshProUGUI _amountLabel;

        [SerializeField] private GameObject _newArea;
        [SerializeField] private GameObject _upgradableArea;

        [Inject] private IAssetProvider _assetProvider;
        [Inject] private IGameStaticModel _gameStaticModel;
        [Inject] private IWarehouse<zaltanix.corebase.Item> _itemsWarehouse;
        [Inject] private ItemSystem _itemSystem;
        [Inject] private IColorLibrary _colorLibrary;

        /// <summary>
        /// Filled lazily on the first RefreshRarityColor call; null means the children have not yet
        /// been gathered.
        /// </summary>
        private IColorable[] _colorables;

        protected override void Show(ItemFragmentGachaPrizeModel model)
        {
            base.Show(model);

            // A missing template, or one that is not an ItemStaticModel, stops Show after
            // base.Show and leaves the visuals unchanged.
            ItemStaticModel template = _gameStaticModel.GetItem(model.TemplateId) as ItemStaticModel;

            if (template == null)
            {
                return;
            }

            RefreshPortrait(template);
            RefreshName(template);
            RefreshRarityColor(template);
            RefreshBadges(model);
            RefreshAmount(model);
        }

        private void RefreshPortrait(ItemStaticModel template)
        {
            // The sprite is named after the template's FragmentItem value rather than its own id,
            // so a fragment is shown with the image found under that name.
            Sprite icon =
                _assetProvider.ProvideResourceByName<Sprite>(
                    "Zaltanix/Zombies/Sprites/Items/" + template.FragmentItem);
            _portraitImage.sprite = icon;
        }

        private void RefreshName(ItemStaticModel template)
        {
            // The template id doubles as the localization key; Localize is called later, in
            // RefreshAmount.
            _nameLabel.key = template.id;
        }

        private void RefreshRarityColor(ItemStaticModel template)
        {
            if (_colorables == null)
            {
                // Including inactive children means hidden parts are tinted too. Initialize runs
                // once for each child, on the first show only.
                _colorables = GetComponentsInChildren<IColorable>(true);
                foreach (IColorable colorable in _colorables)
                {
                    colorable.Initialize();
                }
            }

            Color nextColor = SelectColor(template);

            foreach (IColorable colorable in _colorables)
            {
                colorable.Paint(nextColor);
            }
        }

        private void RefreshBadges(ItemFragmentGachaPrizeModel prize)
        {
            ItemStaticModel template = _gameStaticModel.GetItem(prize.TemplateId) as ItemStaticModel;

            if (template == null)
            {
                return;
            }

            // Unlike the character card, reaching this point always sets the badges, defaulting to
            // neither badge when no owned item matches.
            bool isUpgradable = false;

            // The owned items are enumerated through ItemSystem. A single owned item that is both
            // a target of this fragment and able to level up is enough to set the flag.
            foreach (zaltanix.corebase.Item i in _itemSystem)
            {
                Item ownedByPlayer = i as Item;

                if (ownedByPlayer == null)
                {
                    continue;
                }

                if (_itemSystem.IsFragmentOf(template, ownedByPlayer) && _itemSystem.CanLevelUp(ownedByPlayer))
                {
                    isUpgradable = true;
                }
            }

            // New overrides upgradable. The animator's IsUpgradable flag follows the upgradable
            // area's active state in each branch.
            if (prize.IsNew)
            {
                _newArea.SetActive(true);
                _upgradableArea.SetActive(false);
                Animator.SetBool("IsUpgradable", false);
            }
            else if (isUpgradable)
            {
                _newArea.SetActive(false);
                _upgradableArea.SetActive(true);
                Animator.SetBool("IsUpgradable", true);
            }
            else
            {
                _newArea.SetActive(false);
                _upgradableArea.SetActive(false);
                Animator.SetBool("IsUpgradable", false);
            }
        }

        private void RefreshAmount(ItemFragmentGachaPrizeModel prize)
        {
            _amountLabel.text = "x" + prize.AmountDelta.ToDotSeparated();
            _nameLabel.Localize();
        }

        private Color SelectColor(ItemStaticModel template)
        {
            // Rarity is already an ERarity here; its member name is the color library key.
            ERarity rarity = template.Rarity;
            Color color = _colorLibrary.GetAssociatedColor(rarity.ToString());
            return color;
        }

        protected override void PreReveal()
        {
            UpdateView(Model);
        }
    }
}
