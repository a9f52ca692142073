/*
 * Label widget that shows an amount with a resource icon, optionally tinted by rarity. ResourceId
 * and Amount fill the icon and text. Rarity localizes a rarity name and applies its library colour
 * to whichever parts the inspector flags select.
 */
using Zaltanix.Core.Game.Utils;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Zombies.Utils.Data;
using Zaltanix.Zombies.Utils.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.Zombies.UI.Widgets
{
    public class RarityRelatedLabel : Widget
    {
        [SerializeField] private TextMeshProUGUI _rarityLabel;
        [SerializeField] private TextMeshProUGUI _amountLabel;
        [SerializeField] private Image _resourceIcon;
        [Inject] private IconManager _iconManager;
        [Inject] private IColorLibrary _colorLibrary;

        [Header("Parameters")]
        [SerializeField] private string _format = "{0}";
        [SerializeField] private bool _colorizeRarity = true;
        [SerializeField] private bool _colorizeIcon = true;
        [SerializeField] private bool _colorizeAmount = true;
        
        public string ResourceId { set => _resourceIcon.sprite = _iconManager.Get(value); }
        /// <summary>
        /// The dot-separated amount fills {0} of _format, so the default "{0}" shows it bare.
        /// </summary>
        public int Amount { set => _amountLabel.text = string.Format(_format, value.ToDotSeparated()); }

        public void SetAmountColor(Color color)
        {
            _amountLabel.color = color;
        }

        /// <summary>
        /// The rarity label is optional and skipped when unassigned, while the icon and amount
        /// label are used without checks.
        /// </summary>
        public ERarity Rarity
        {
            set
            {
                if (_rarityLabel != null)
                {
                    // The key is "CH_RARITY_" plus the enum member name, and the same name looks
                    // up the colour, so both tables must use the enum names.
                    _rarityLabel.text = LocalizationSystem.Localize($"CH_RARITY_{value}", LocalizationSystem.ECategory.Characters); ;
                }
                
                var rarityColor = _colorLibrary.GetAssociatedColor(value.ToString());
                if (_colorizeIcon) _resourceIcon.color = rarityColor;
                if (_colorizeAmount) _amountLabel.color = rarityColor;
                if (_colorizeRarity && _rarityLabel != null) _rarityLabel.color = rarityColor;
            }
        }



        protected override void InitializeWidget() {}
        protected override void CleanWidget() {}
    }
}
