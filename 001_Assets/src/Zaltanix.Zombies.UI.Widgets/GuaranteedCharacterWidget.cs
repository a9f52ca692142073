/*
 * Shows how many characters of one rarity are guaranteed, tints both labels with that rarity's
 * color, and can be switched on or off as a whole.
 */
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Zombies.Utils.Localization;
using TMPro;
using UnityEngine;

namespace Zaltanix.Zombies.UI.Widgets
{
    public class GuaranteedCharacterWidget : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _rarityLabel;
        [SerializeField] private TextMeshProUGUI _quantityLabel;
		
        public void SetCharacters(ERarity rarity, int quantity)
        {
            Color color = Character.GetRarityColor(rarity);
			
            _rarityLabel.color = color;
            _quantityLabel.color = color;

            // The key is "CH_RARITY_" followed by the enum member's name, so renaming an ERarity
            // member needs a matching localization entry.
            _rarityLabel.text = LocalizationSystem.Localize("CH_RARITY_" + rarity, LocalizationSystem.ECategory.Characters);
            // The count is prefixed with "x" and dot-separated.
            _quantityLabel.text = "x" + quantity.ToDotSeparated();
        }
        
        public void Enable()
        {
            gameObject.SetActive(true);
        }
		
        public void Disable()
        {
            gameObject.SetActive(false);
        }
    }
}
