/*
 * Menu that presents a single resource won from a gacha. SetGachaPrize stores the prize. ShowMenu
 * then activates the object, looks up the resource in the static model, fills in the localized
 * name, quantity and icon, and plays a pickup sound chosen by resource id. The hide, initialize
 * and clean steps do nothing here.
 */
using zaltanix.coreserver.calls.gachas;
using Zaltanix.Core.Game.Audio;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Zaltanix.Game;
using Zaltanix.Zombies.UI.Menus;
using Zaltanix.Zombies.Utils.Data;
using Zaltanix.Zombies.Utils.Localization;
using zaltanix.resources;
using DG.Tweening;
using Zenject;

namespace Zaltanix.Zombies.UI.Widgets
{
    public class ResourcePrizeWidget : Menu
    {
        public TextMeshProUGUI _nameLabel;
        public TextMeshProUGUI _quantityLabel;
        public Image _icon;
        public Slider _levelProgressBar;
        public TextMeshProUGUI _levelProgressLabel;

        [Inject] private GameStaticModel _gameStaticModel;
        [Inject] private IconManager _iconManager;
        [Inject] private AudioSystem _audioSystem;
        private GachaPrizesModel _prize;

        /// <summary>
        /// Must be called before the menu is shown, because ShowMenu reads _prize without a null
        /// check.
        /// </summary>
        public void SetGachaPrize(GachaPrizesModel prize)
        {
            _prize = prize;
        }

        protected override void ShowMenu()
        {
            gameObject.SetActive(true);
            
            var resource = _gameStaticModel.GetResource(_prize.json);
            _nameLabel.text = LocalizationSystem.Localize(resource.id, LocalizationSystem.ECategory.Resources);
            _quantityLabel.text = "x" + _prize.value.ToDotSeparated();
            _icon.sprite = _iconManager.Get(resource.id);

            var gachaSound = "";
            
            // Only three resource ids have a sound. Any other id leaves gachaSound empty, and that
            // empty string is still passed to Play.
            switch (resource.id)
            {
                case "materials":
                    gachaSound = "UI-GetMaterials";
                    break;
                case "gems":
                    gachaSound = "UI-GetPremium";
                    break;
                case "characters_currency":
                    gachaSound = "UI-GetChicken";
                    break;
            }

            _audioSystem.Play(gachaSound, AudioSystem.ECategory.Sfx);
        }

        protected override void HideMenu()
        {
        }

        protected override void InitializeMenu()
        {
        }

        protected override void CleanMenu()
        {
        }
    }
}
