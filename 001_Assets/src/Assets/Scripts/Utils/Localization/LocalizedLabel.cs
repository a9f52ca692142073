/*
 * Puts translated text, found by key and category, into whichever Text, TextMeshProUGUI or
 * TextMeshPro components are on the same GameObject. Initialize caches those components once.
 * Localize and the Color setter both call it first, so they work before Awake.
 */
using Zaltanix.Zombies.Utils.Behaviours;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Zaltanix.Zombies.Utils.Localization
{
    public class LocalizedLabel : MonoBehaviour , IInitializable
    {
        [HeaderAttribute("Parameters")] 
        public string key;
        public LocalizationSystem.ECategory category;
        
        [HeaderAttribute("Settings")] 
        public bool autoLocalize = true;

        private Text _label;
        private TextMeshProUGUI _proLabel;
        private TextMeshPro _proSceneLabel;

        public bool IsInitialized { get; private set; }

        public void Initialize()
        {
            if (IsInitialized)
            {
                return;
            }
            
            _label = gameObject.GetComponent<Text>();
            _proLabel = gameObject.GetComponent<TextMeshProUGUI>();
            
            _proSceneLabel = gameObject.GetComponent<TextMeshPro>();
            
            IsInitialized = true;
        }

        /// <summary>
        /// Write-only. It sets the colour of every cached component that exists, and missing
        /// components are skipped.
        /// </summary>
        public Color Color
        {
            set
            {
                if (!IsInitialized)
                {
                    Initialize();
                }
                if (_label != null)
                {
                    _label.color = value;
                }
            
                if (_proLabel != null)
                {
                    _proLabel.color = value;
                }
                
                if (_proSceneLabel != null)
                {
                    _proSceneLabel.color = value;
                }
            }
        }

        /// <summary>
        /// Translation is looked up again on each call, so a changed key or category takes effect
        /// the next time this is called.
        /// </summary>
        public void Localize()
        {
            if (!IsInitialized)
            {
                Initialize();
            }
            
            var localizedMessage = LocalizationSystem.Localize(key, category);

            if (_label != null)
            {
                _label.text = localizedMessage;
            }
            
            if (_proLabel != null)
            {
                _proLabel.text = localizedMessage;
            }
            
            if (_proSceneLabel != null)
            {
                _proSceneLabel.text = localizedMessage;
            }
        }

        private void Awake()
        {
            Initialize();
            if (autoLocalize)
            {
                Localize();
            }
        }
    }
}
