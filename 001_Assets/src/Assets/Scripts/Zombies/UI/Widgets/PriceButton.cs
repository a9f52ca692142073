/*
 * Holds inspector references for a purchase button: name label, icon, price label and the button
 * itself.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Zaltanix.Zombies.UI.Widgets
{
    public class PriceButton : MonoBehaviour
    {
        public TextMeshProUGUI nameLabel;
        public Image icon;
        public TextMeshProUGUI priceLabel;
        public Button button;
    }
}
