/*
 * Fills one name/value row of room info by showing the row, putting the localized attribute name
 * in upper case in the name label, and writing the value either as a given string or, for a
 * number, through a localized format string.
 */
using System;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Zaltanix.Zombies.Utils.Localization;
using UnityEngine;
using TMPro;

namespace Zaltanix.Zombies.UI.Widgets
{
    public class RoomExtraInfoField : MonoBehaviour
    {
        public TextMeshProUGUI nameLabel;
        public TextMeshProUGUI valueLabel;

        public void Enable(string nameKey, string valueFormatKey, float value)
        {
            gameObject.SetActive(true);
            string valueFormatLocalized = LocalizationSystem.Localize(valueFormatKey, LocalizationSystem.ECategory.Attributes);
            nameLabel.text = LocalizationSystem.Localize(nameKey, LocalizationSystem.ECategory.Attributes).ToUpper();
            // If the localized format reads "{0} m", a value of 3.456 shows as "3.46 m", because
            // "0.##" keeps at most two decimals.
            valueLabel.text = string.Format(valueFormatLocalized, value.ToDotSeparated("0.##"));
        }

        public void Enable(string nameKey, string value)
        {
            gameObject.SetActive(true);
            nameLabel.text = LocalizationSystem.Localize(nameKey, LocalizationSystem.ECategory.Attributes).ToUpper();
            valueLabel.text = value;
        }
    }
}
