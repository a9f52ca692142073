/*
 * Shows a resource amount with its icon, colouring the icon and amount from the colour library
 * entry for the resource id. Set ResourceId for the icon and colours, and Amount for the text.
 */
using Zaltanix.Core.Game.Utils;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Zaltanix.Zombies.Utils.Data;
using Zaltanix.Zombies.Utils.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.Zombies.UI.Widgets
{
    public class ResourceRelatedLabel : Widget
    {
        [SerializeField] private TextMeshProUGUI _amountLabel;
        [SerializeField] private Image _resourceIcon;
        [SerializeField] private bool _useAlternativeIcon;
        [Inject] private IconManager _iconManager;
        [Inject] private IColorLibrary _colorLibrary;

        [Header("Parameters")]
        [SerializeField] private string _format = "{0}";
        [SerializeField] private bool _colorizeIcon = true;
        [SerializeField] private bool _colorizeAmount = true;
        
        public string ResourceId {
            set
            {
                // The alternative icon is looked up under the id plus "Reward" ("gems" becomes
                // "gemsReward") and left untinted white, ignoring _colorizeIcon. The amount colour
                // still follows _colorizeAmount.
                if (_useAlternativeIcon)
                {
                    _resourceIcon.sprite = _iconManager.Get(value + "Reward");
                    _resourceIcon.color = Color.white;
                }
                else
                {
                    _resourceIcon.sprite = _iconManager.Get(value);
                    if (_colorizeIcon) _resourceIcon.color = _colorLibrary.GetAssociatedColor(value);
                }
                
                if (_colorizeAmount) _amountLabel.color = _colorLibrary.GetAssociatedColor(value);
            }
        }

        /// <summary>
        /// Overrides the colour set by ResourceId; whichever of the two runs last wins.
        /// </summary>
        public void SetAmountColor(Color color)
        {
            _amountLabel.color = color;
        }
        
        /// <summary>
        /// The dot-separated value fills {0} of _format.
        /// </summary>
        public int Amount { set => _amountLabel.text = string.Format(_format, value.ToDotSeparated()); }

        protected override void InitializeWidget() {}
        protected override void CleanWidget() {}
    }
}
