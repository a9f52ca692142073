/*
 * Displays one reward line of an offer: the setters fill in the value text, resource name and
 * icon, and IsActivated toggles the whole object. The resource id it stands for is fixed in the
 * inspector and exposed read-only through Resource.
 */
using Zaltanix.Zombies.UI.Menus;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Zaltanix.Zombies.UI.Widgets
{
    public class OfferRewardWidget : Widget
    {
        [SerializeField] private TextMeshProUGUI _valueLabel;
        [SerializeField] private TextMeshProUGUI _resourceLabel;
        [SerializeField] private Image _iconImage;
         [SerializeField] private string _resource;
        [SerializeField] private CanvasGroup _canvasGroup;
        
        public string Resource => _resource;

        /// <summary>
        /// Write-only. True activates the object and makes the group fully opaque; false
        /// deactivates it and sets alpha to 0. A reactivated widget is therefore never left faded.
        /// </summary>
        public bool IsActivated
        {
            set
            {
                gameObject.SetActive(value);
                _canvasGroup.alpha = value ? 1f : 0f;
                
            }
        }


        public void SetValueLabel(string value)
        {
            _valueLabel.text = value;
        }
        
        public void SetResourceLabel(string resourceName)
        {
            _resourceLabel.text = resourceName;
        }
        
        public void SetIcon(Sprite iconSprite)
        {
            _iconImage.sprite = iconSprite;
        }

        protected override void CleanWidget() {}
        protected override void InitializeWidget() {}
        
    }
}
