/*
 * Displays one horde event reward. SetData stores a mode, a value and an amount, and
 * InitializeWidget then turns on just the child view that matches the mode and fills it from the
 * value. The value is a character id, a random-character value, a gacha sprite path, a resource id
 * or an item id, depending on the mode. The amount is shown as "x" followed by the number, e.g. 3
 * gives "x3".
 */
using System;
using zaltanix.corebase;
using Zaltanix.Zombies.Utils.Data;
using Zaltanix.Zombies.UI.Widgets;
using Zaltanix.Zombies.Utils.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Zombies.Model.Characters;

namespace Zaltanix.Zombies.UI.Menus.HordeEvent
{
    public class HordeEventRewardItemWidget : Widget
    {
        public enum EMode
        {
            Character,
            Random,
            Gacha,
            Resource,
            Item,
        }

        [SerializeField]
        private HordeEventCharacterWidget _characterWidget;

        [SerializeField]
        private Image _itemImage;

        [SerializeField]
        private GameObject _item;

        [SerializeField]
        private Image _gachaImage;

        [SerializeField]
        private Image _resourceImage;

        [SerializeField]
        private TextMeshProUGUI _amountText;

        [Zenject.Inject]
        private IconManager _iconManager;

        [Zenject.Inject]
        private IGameStaticModel _gameStaticModel;

        [Zenject.Inject]
        private IAssetProvider _assetProvider;

        /// <summary>
        /// Set by SetData and read by InitializeWidget, so SetData must be called first for the
        /// data to show.
        /// </summary>
        private EMode _mode;

        /// <summary>
        /// Meaning depends on _mode: a character id, a value passed to SetRandomCharacter, a sprite
        /// resource name, a resource id or an item id.
        /// </summary>
        private string _value;

        private int _amount;

        protected override void CleanWidget()
        {

        }

        protected override void InitializeWidget()
        {
            switch (_mode)
            {
                case EMode.Character:
                // Any mode not listed below is handled like Character.
                default:
                    _gachaImage.gameObject.SetActive(false);
                    _resourceImage.gameObject.SetActive(false);
                    _characterWidget.gameObject.SetActive(true);
                    _item.gameObject.SetActive(false);
                    var character = _gameStaticModel.GetCharacter(_value) as CharacterStaticModel;
                    _characterWidget.SetCharacter(character);
                    _characterWidget.Initialize();
                    break;
                case EMode.Random:
                    _gachaImage.gameObject.SetActive(false);
                    _resourceImage.gameObject.SetActive(false);
                    _characterWidget.gameObject.SetActive(true);
                    _item.gameObject.SetActive(false);
                    _characterWidget.SetRandomCharacter(_value);
                    _characterWidget.Initialize();
                    break;
                case EMode.Gacha:
                    _gachaImage.gameObject.SetActive(true);
                    _resourceImage.gameObject.SetActive(false);
                    _characterWidget.gameObject.SetActive(false);
                    _item.gameObject.SetActive(false);
                    // For gachas, the value is used directly as the sprite resource name.
                    _gachaImage.sprite = _assetProvider.ProvideResourceByName<Sprite>(_value);
                    break;
                case EMode.Resource:
                    _gachaImage.gameObject.SetActive(false);
                    _resourceImage.gameObject.SetActive(true);
                    _characterWidget.gameObject.SetActive(false);
                    _item.gameObject.SetActive(false);
                    string iconName = string.Empty;
                    // Only three resource ids have an icon name here; any other value leaves
                    // iconName as initialized above.
                    switch(_value)
                    {
                        case "gems":
                            iconName = "CODI10GEMS";
                            break;
                        case "characters_currency":
                            iconName = "CHICKENS2";
                            break;
                        case "supplies":
                            iconName = "icon_apple_reward";
                            break;
                    }
                    _resourceImage.sprite = _iconManager.Get(iconName);
                    break;
                case EMode.Item:
                    _gachaImage.gameObject.SetActive(false);
                    _resourceImage.gameObject.SetActive(false);
                    _characterWidget.gameObject.SetActive(false);
                    _item.gameObject.SetActive(true);

                    ItemStaticModel itemModel = _gameStaticModel.GetItem(_value);
                    // Returns before the amount label is written, so a missing item leaves the
                    // label's previous text.
                    if(itemModel == null)
                        return;

                    string itemIconName = "Zaltanix/Zombies/Sprites/Items/" + itemModel.id;
                    _itemImage.sprite = _assetProvider.ProvideResourceByName<Sprite>(itemIconName);
                    break;
            }

            _amountText.text = "x"+_amount;
        }

        /// <summary>
        /// Only stores the data; call Initialize afterwards so InitializeWidget applies it.
        /// </summary>
        public void SetData(EMode mode, string value, int amount)
        {
            _mode = mode;
            _value = value;
            _amount = amount;
        }
    }
}
