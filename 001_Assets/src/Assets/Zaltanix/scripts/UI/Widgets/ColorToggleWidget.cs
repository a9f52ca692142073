/*
 * A colour swatch toggle set up through Initialize. It colours the image, sets the toggle's state
 * and group, and replaces any earlier listener with the given callback. Unassigned references are
 * skipped.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Zaltanix.Zombies.UI.Widgets
{
    public class ColorToggleWidget : MonoBehaviour
    {
        [SerializeField] private Image _colorImage;
        [SerializeField] private Toggle _toggle;

        public void Initialize(ToggleGroup group, Color color, bool isActive, Action<bool> callback)
        {
            if (_colorImage != null)
            {
                _colorImage.color = color;
            }

            if (_toggle != null)
            {
                // isOn is set before the listeners are replaced, so the new callback isn't called
                // for the initial state.
                _toggle.isOn = isActive;
                _toggle.group = group;
                // Clears listeners from any earlier Initialize so repeated setup doesn't stack
                // callbacks.
                _toggle.onValueChanged.RemoveAllListeners();

                if (callback != null)
                {
                    _toggle.onValueChanged.AddListener((value) =>
                    {
                        callback(value);
                    });
                }
            }
        }
    }
}
