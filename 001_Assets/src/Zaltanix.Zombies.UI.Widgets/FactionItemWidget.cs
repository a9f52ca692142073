/*
 * Fills one row of a faction list. It builds the shield from icon sprites whose keys come from the
 * given indices, sets the name, member count, points and country flag, and then shows either the
 * enter button or the full label depending on capacity.
 */
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Zaltanix.Zombies.Utils.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.Zombies.UI.Widgets
{
    public class FactionItemWidget : MonoBehaviour
    {
        [Inject] private IconManager _iconManager;

        [SerializeField] private ShieldWidget _shieldWidget;

        [SerializeField] private TextMeshProUGUI _title;

        [SerializeField] private TextMeshProUGUI _members;

        [SerializeField] private TextMeshProUGUI _points;

        [SerializeField] private Image _countryImage;
        
        [SerializeField] private GameObject _enterButton;
        [SerializeField] private GameObject _fullLabel;

        public void Initialize(int shieldIndex, Color shieldColor, int insigniaIndex, string factionName,
            int numberOfMembers, int maxCapacity, int points, string countryCode)
        {
            // Sprite keys are built by appending the index, so shieldIndex 2 reads "baseShield2"
            // and "insideBaseShield2", and insigniaIndex 5 reads "insignia5".
            Sprite baseShield = _iconManager.Get("baseShield" + shieldIndex);
            Sprite insideBaseShield = _iconManager.Get("insideBaseShield" + shieldIndex);
            Sprite insigniaSprite = _iconManager.Get("insignia" + insigniaIndex);

            _shieldWidget.Initialize(baseShield, insideBaseShield, insigniaSprite, shieldColor);

            _title.text = factionName;
            // For example, 12 members and a capacity of 20 give "12/20 Miembros"; the suffix is a
            // fixed string and is not localized.
            _members.text = numberOfMembers + "/" + maxCapacity + " Miembros";

            // The country code itself is used as the icon key.
            Sprite countrySprite = _iconManager.Get(countryCode);
            _countryImage.sprite = countrySprite;
            _points.text = points.ToDotSeparated();


            // The >= makes a faction at exactly capacity count as full: 20 of 20 hides the enter
            // button and shows the full label, and so does 21 of 20.
            if (numberOfMembers >= maxCapacity)
            {
                _enterButton.SetActive(false);
                _fullLabel.SetActive(true);
            }
            else
            {
                _enterButton.SetActive(true);
                _fullLabel.SetActive(false);
            }
        }
    }
}
