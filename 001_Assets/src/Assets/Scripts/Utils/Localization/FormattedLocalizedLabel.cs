/*
 * Fills in any Text or TextMeshProUGUI on the same GameObject with a localized string that has
 * runtime values put into it. Initialization is lazy, so Localize works even when it is called
 * before Awake.
 */
using Zaltanix.Zombies.Utils.Behaviours;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Zaltanix.Zombies.Utils.Localization
{
    public class FormattedLocalizedLabel : MonoBehaviour , IInitializable
    {
        [HeaderAttribute("Parameters")] 
        public string key;
        public LocalizationSystem.ECategory category;


        private Text _label;
        private TextMeshProUGUI _proLabel;

        public bool IsInitialized { get; private set; }
        public void Initialize()
        {
            if (IsInitialized)
            {
                return;
            }
            
            _label = gameObject.GetComponent<Text>();
            _proLabel = gameObject.GetComponent<TextMeshProUGUI>();
            IsInitialized = true;
        }

        /// <summary>
        /// The values go into string.Format, so the translated text must use placeholders such as
        /// {0}, and a placeholder index that has no matching value throws a FormatException.
        /// </summary>
        public void Localize(params object[] values)
        {
            if (!IsInitialized)
            {
                Initialize();
            }
           
            var localizedMessage = LocalizationSystem.Localize(key, category);

            // If both components are present, both get the same text.
            if (_label != null)
            {
                _label.text = string.Format(localizedMessage, values);
            }
            
            if (_proLabel != null)
            {
                _proLabel.text = string.Format(localizedMessage, values);
            }
        }

        private void Awake()
        {
            Initialize();
        }
    }
}
