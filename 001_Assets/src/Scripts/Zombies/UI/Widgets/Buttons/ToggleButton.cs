/*
 * Keeps a button in one of two states, each with its own ColorBlock and an optional label key.
 * SetActive stores the opposite state and then calls Toggle, so every visual update goes through
 * Toggle. _active starts true, but no colours or text are applied until Toggle or SetActive is
 * first called.
 */
using Zaltanix.Zombies.Utils.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace Zaltanix.Zombies.UI.Widgets.Buttons
{
    public class ToggleButton : MonoBehaviour
    {
        [SerializeField] private Button _button;
        [SerializeField] private LocalizedLabel _label;
        [SerializeField] private string _activeKey;
        [SerializeField] private string _unactiveKey;

        [Header("Active")]
        [SerializeField] private ColorBlock _activeColorBlock;
        [Header("Unactive")]
        [SerializeField] private ColorBlock _unactiveColorBlock;

        private bool _active = true;
        
        public void Toggle()
        {
            _active = !_active;
            _button.colors = _active? _activeColorBlock: _unactiveColorBlock;
            if(_label != null)
            {
                _label.key = _active? _activeKey: _unactiveKey;
                _label.Localize();
            }
        }

        public void SetActive(bool active)
        {
            _active = !active;
            Toggle();
        }
    }
}
