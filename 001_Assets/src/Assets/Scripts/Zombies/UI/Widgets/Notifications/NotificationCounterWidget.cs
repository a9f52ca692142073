/*
 * Shows a badge that totals every ICounter component on the same GameObject. Awake gathers those
 * counters and the IColorable children. Refresh adds up the counts, paints the colorables, then
 * either shows the badge (with the number or a fixed "NEW" text) or hides it when the total is 0.
 * Hiding deactivates this GameObject itself, so later refreshes have to be triggered from
 * elsewhere.
 */
using Zaltanix.Zombies.Utils.Behaviours;
using TMPro;
using UnityEngine;

namespace Zaltanix.Zombies.UI.Widgets.Notifications
{
    public class NotificationCounterWidget : MonoBehaviour
    {
        /// <summary>
        /// Selects what the label shows when the total is above 0: Amount prints the total, and
        /// Text prints "NEW" whatever the total is.
        /// </summary>
        public enum Mode
        {
            Amount,
            Text
        }

        [SerializeField] private Mode _mode = default;
        [SerializeField] private Color _noElementColor = default;
        [SerializeField] private Color _hasElementColor = default;
        [SerializeField] private TextMeshProUGUI _label = default;

        private ICounter[] _counters = default;
        private IColorable[] _colorables = default;



        /// <summary>
        /// Sums the counters the same way Refresh does but leaves the visuals untouched. Awake must
        /// have run first, because _counters starts out null.
        /// </summary>
        public int GetCount()
        {
            var count = 0;

            for (var i = 0; i < _counters.Length; ++i)
                count += _counters[i].CalculateCount();

            return count;
        }

        public int Refresh(bool animated = true)
        {
            // Animation is switched off here, so every refresh below takes the instant branches:
            // text, colour and active state are all set at once.
            if (animated)
                animated = false;

            var count = 0;
            for (var i = 0; i < _counters.Length; ++i)
                count += _counters[i].CalculateCount();

            RefreshColor(count, animated);
            // Example: counters returning 2 and 3 give a total of 5, so the badge is shown and in
            // Amount mode reads 5. Larger totals get the current culture's group separators
            // through the "N0" format.
            if (count > 0)
            {
                Show(animated);
                switch (_mode)
                {
                    case Mode.Amount: RefreshAmount(count, animated); break;
                    case Mode.Text: RefreshText(count, animated); break;
                }
            }
            else
            {
                Hide(animated);
            }

            return count;
        }

        private void RefreshAmount(int amount, bool animated = true)
        {
            if (animated)
            {
            }
            else
            {
                _label.text = amount.ToString("N0");
            }
        }

        private void RefreshText(int amount, bool animated = true)
        {
            if (animated)
            {
            }
            else
            {
                _label.text = "NEW";
            }
        }

        private void RefreshColor(int amount, bool animated = true)
        {
            var color = amount > 0 ? _hasElementColor : _noElementColor;
            for (var i = 0; i < _colorables.Length; ++i)
            {
                if (animated)
                {
                    continue;
                }

                _colorables[i].Paint(color);
            }
        }

        private void Show(bool animated = true)
        {
            if (animated)
            {
            }
            else
            {
                gameObject.SetActive(true);
            }
        }

        private void Hide(bool animated = true)
        {
            if (animated)
            {
            }
            else
            {
                gameObject.SetActive(false);
            }
        }



        private void Awake()
        {
            _counters = GetComponents<ICounter>();
            _colorables = GetComponentsInChildren<IColorable>();
        }
    }
}
