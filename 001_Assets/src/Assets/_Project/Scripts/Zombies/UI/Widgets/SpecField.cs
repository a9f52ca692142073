/*
 * Shows one labelled stat as an icon, a localized upper-case name, a value label and a delta
 * label, either written at once or counted with DOTween over tweenDuration. The Enable overloads
 * switch the object on, set the name and icon, then pass to the matching SetValue overload. Every
 * SetValue path stores the value it shows in _currentValue, and animated tweens start counting
 * from there. So a later animated call counts from whatever the previous call left on screen. Only
 * animated calls use the injected FX and audio systems: they play a bonus effect chosen by the
 * direction of the change, then a counting sound.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

using Zaltanix.Zombies.Utils.Localization;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using DG.Tweening;
using System;
using Zaltanix.Core.Game.Audio;
using Zaltanix.Zombies.Systems;
using Zenject;

namespace Zaltanix.Zombies.UI.Widgets
{
    public class SpecField : MonoBehaviour
    {
        [Header("References")]

        public Image icon;
        public TMPro.TextMeshProUGUI nameLabel;
        public TMPro.TextMeshProUGUI valueLabel;
        public TMPro.TextMeshProUGUI valueDeltaLabel;

        [Header("Parameters")]

        public bool hideDecimals;
        public float tweenDuration = 1f;

        /// <summary>
        /// Last value written by a SetValue call or a tween step. It is 0 before the first call, so
        /// a first animated call counts up from 0.
        /// </summary>
        private float _currentValue;
        /// <summary>
        /// Last delta reached by a levels-overload tween. The single-value overload never writes it
        /// but does read it when choosing the effect.
        /// </summary>
        private float _currentDelta;

        /// <summary>
        /// Used only on animated paths, so instant calls work even when nothing was injected.
        /// </summary>
        [Inject]
        private OneShotFXSystem _oneShotFxSystem;

        [Inject]
        private AudioSystem _audioSystem;

        /// <summary>
        /// Levels variant: while level is below maxLevel, the delta label shows the gain to
        /// nextValue.
        /// </summary>
        public void Enable(string nameKey, Sprite iconSprite, Color colorTint, string valueFormatKey, float value, float nextValue, int level, int maxLevel, bool animated = false)
        {
            gameObject.SetActive(true);

            // The name key is looked up in the Attributes category and upper-cased after
            // localization.
            nameLabel.text = LocalizationSystem.Localize(nameKey, LocalizationSystem.ECategory.Attributes).ToUpper();
            icon.sprite = iconSprite;
            icon.color = colorTint;

            SetValue(valueFormatKey, value, nextValue, level, maxLevel, animated);
        }

        public void Enable(string nameKey, Sprite iconSprite, Color colorTint, string valueFormatKey, float value, bool animated = false)
        {
            gameObject.SetActive(true);

            nameLabel.text = LocalizationSystem.Localize(nameKey, LocalizationSystem.ECategory.Attributes).ToUpper();
            icon.sprite = iconSprite;
            icon.color = colorTint;

            SetValue(valueFormatKey, value, animated);
        }

        /// <summary>
        /// The format string comes from the Attributes category and is always given one argument,
        /// the formatted number.
        /// </summary>
        public void SetValue(string valueFormatKey, float value, float nextValue, int level, int maxLevel, bool animated = false)
        {
            var valueFormat = LocalizationSystem.Localize(valueFormatKey, LocalizationSystem.ECategory.Attributes);

            // Below max level, the delta label shows nextValue - value. At max level the instant
            // path clears it.
            if (level < maxLevel)
            {
                if (animated)
                {
                    // The setter writes each step back into _currentValue, so an interrupted count
                    // leaves the field at the last shown value.
                    DOTween.To(() => _currentValue, (x) =>
                    {
                        _currentValue = x;

                        // With hideDecimals, 12.9 is floored to 12 and formatted N0. Otherwise
                        // "0.##" shows 12.5 as "12.5" and 12.0 as "12".
                        if (hideDecimals)
                            valueLabel.text = Mathf.FloorToInt(_currentValue).ToDotSeparated("N0");
                        else
                            valueLabel.text = _currentValue.ToDotSeparated("0.##");

                    }, value, tweenDuration);

                    // Counts the delta from its previous shown value toward nextValue - value, for
                    // example from 0 to 2.5.
                    DOTween.To(() => _currentDelta, (x) =>
                    {
                        _currentDelta = x;

                        if (hideDecimals)
                            valueDeltaLabel.text = string.Format(valueFormat, Mathf.FloorToInt(_currentDelta).ToDotSeparated("N0"));
                        else
                            valueDeltaLabel.text = string.Format(valueFormat, _currentDelta.ToDotSeparated("0.##"));

                        // A delta within 0.001 of zero shows nothing, rather than a formatted 0.
                        if (Math.Abs(_currentDelta) < 0.001f)
                            valueDeltaLabel.text = string.Empty;

                    }, nextValue - value, tweenDuration);
                }
                else
                {
                    _currentValue = value;

                    if (hideDecimals)
                        valueLabel.text = Mathf.FloorToInt(value).ToDotSeparated("N0");
                    else
                        valueLabel.text = string.Format(valueFormat, value.ToDotSeparated("0.##"));
                }

                // Runs for both the animated and instant paths. Value 10 with nextValue 12.5 gives
                // "+2.5" through the section format "+0.##;-0.##;0". In the animated case, the
                // delta tween's updates replace this text.
                if (Math.Abs(nextValue - value) < 0.001f)
                    valueDeltaLabel.text = string.Empty;
                else
                    valueDeltaLabel.text = string.Format(valueFormat, (nextValue - value).ToDotSeparated("+0.##;-0.##;0"));
            }
            else
            {
                // At max level the animated path still tweens a delta toward nextValue - value,
                // using the same steps as above.
                if (animated)
                {
                    DOTween.To(() => _currentValue, (x) =>
                    {
                        _currentValue = x;

                        if (hideDecimals)
                            valueLabel.text = Mathf.FloorToInt(_currentValue).ToDotSeparated("N0");
                        else
                            valueLabel.text = _currentValue.ToDotSeparated("0.##");

                    }, value, tweenDuration);

                    DOTween.To(() => _currentDelta, (x) =>
                    {
                        _currentDelta = x;

                        if (hideDecimals)
                            valueDeltaLabel.text = string.Format(valueFormat, Mathf.FloorToInt(_currentDelta).ToDotSeparated("N0"));
                        else
                            valueDeltaLabel.text = string.Format(valueFormat, _currentDelta.ToDotSeparated("0.##"));

                        if (Math.Abs(_currentDelta) < 0.001f)
                            valueDeltaLabel.text = string.Empty;

                    }, nextValue - value, tweenDuration);
                }
                else
                {
                    _currentValue = value;

                    if (hideDecimals)
                        valueLabel.text = Mathf.FloorToInt(value).ToDotSeparated("N0");
                    else
                        valueLabel.text = string.Format(valueFormat, value.ToDotSeparated("0.##"));
                    
                    // At max level there is no next step to preview, so the instant path leaves
                    // the delta empty.
                    valueDeltaLabel.text = string.Empty;
                }
            }

            // The positive effect wins when either of its tests holds. When no test holds, no
            // effect plays, but the count sound still does.
            if (animated)
            {
                if (nextValue > value || _currentDelta > 0f)
                    _oneShotFxSystem.Play("FX_BonusPositive", transform.position);
                else if (nextValue < value || _currentDelta < 0f)
                    _oneShotFxSystem.Play("FX_BonusNegative", transform.position);

                _audioSystem.Play("UI-CountPoints", AudioSystem.ECategory.SFX);
            }
        }

        /// <summary>
        /// Single-value variant with no level preview. While counting, the delta label shows the
        /// distance still left (value - _currentValue), so it shrinks to nothing.
        /// </summary>
        public void SetValue(string valueFormatKey, float value, bool animated = false)
        {
            var valueFormat = LocalizationSystem.Localize(valueFormatKey, LocalizationSystem.ECategory.Attributes);

            if (animated)
            {
                DOTween.To(() => _currentValue, (x) =>
                {
                    _currentValue = x;

                    if (hideDecimals)
                    {
                        valueLabel.text = Mathf.FloorToInt(_currentValue).ToDotSeparated("N0");
                        // Counting from 10 to 15, this shows 5 at first, then 4, 3 and so on,
                        // floored, as the count advances.
                        valueDeltaLabel.text = string.Format(valueFormat, Mathf.FloorToInt(value - _currentValue).ToDotSeparated("N0"));
                    }
                    else
                    {
                        valueLabel.text = _currentValue.ToDotSeparated("0.##");
                        // Without hideDecimals, the remaining distance keeps two fixed decimals
                        // (N2), for example "2.50".
                        valueDeltaLabel.text = string.Format(valueFormat, (value - _currentValue).ToDotSeparated("N2"));
                    }

                    // Clears the label once the count is within 0.001 of the target, which also
                    // covers the final step.
                    if (Math.Abs(value - _currentValue) < 0.001f)
                        valueDeltaLabel.text = string.Empty;

                }, value, tweenDuration);

                // Compares the target with the value the count starts from. _currentDelta here is
                // whatever the levels overload last left.
                if (value > _currentValue || _currentDelta > 0f)
                    _oneShotFxSystem.Play("FX_BonusPositive", transform.position);
                else if (value < _currentValue || _currentDelta < 0f)
                    _oneShotFxSystem.Play("FX_BonusNegative", transform.position);

                _audioSystem.Play("UI-CountPoints", AudioSystem.ECategory.SFX);
            }
            else
            {
                // Stored so that a later animated call counts from this value.
                _currentValue = value;

                if (hideDecimals)
                    valueLabel.text = Mathf.FloorToInt(value).ToDotSeparated("N0");
                else
                    valueLabel.text = string.Format(valueFormat, value.ToDotSeparated("0.##"));
                
                valueDeltaLabel.text = string.Empty;
            }

        }

        /// <summary>
        /// Only switches the object off. _currentValue is kept, so the next animated call counts
        /// from it.
        /// </summary>
        public void Disable()
        {
            gameObject.SetActive(false);
        }
    }
}
