/*
 * Shows a character's fragment progress bar in one of three states: maxed, not acquired, or in
 * progress toward the next level. Both public overloads read the fragment count from the local
 * player's GameDynamicModel. The Character overload marks the character acquired and maxed when
 * Level equals MaxLevel. The CharacterStaticModel overload marks it not acquired and takes the
 * requirement from level_up_quantity[1]. Both call a private overload that stores the values and
 * repaints. AddFragments reuses those stored values with a higher count.
 */
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Zaltanix.Game;
using Zaltanix.Zombies.Model.Characters;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Zaltanix.Zombies.Utils.Localization;
using TMPro;

namespace Zaltanix.Zombies.UI.Widgets
{
    public class LevelProgressWidget : MonoBehaviour
    {
        [SerializeField]
        private Slider _levelProgressBar;
        [SerializeField]
        private Image _levelProgressBarForeground;
        [SerializeField]
        private Image _levelProgressBarBackground;
        [SerializeField]
        private Image _levelProgressIcon;
        [SerializeField]
        private TextMeshProUGUI _levelProgressLabel;
        [SerializeField]
        private LocalizedLabel _levelProgressLocalizedLabel;
        [SerializeField]
        private Image _levelProgressFrame;

        [SerializeField]
        private Color enoughtFragmentsColor;
        [SerializeField]
        private Color maxColor;
        [SerializeField]
        private Color normalBackgroundColor;
        [SerializeField]
        private Color normalForegroundColor;

        [Inject(Id = "localplayer")]
        private GameDynamicModel _gameDynamicModel;

        /// <summary>
        /// These defaults apply if AddFragments runs before either public overload, e.g.
        /// AddFragments(1) shows 1/2.
        /// </summary>
        private int _fragments = 0;
        private int _fragmentsRequired = 2;
        private bool _isMaxed = false;
        private bool _adquired;

        public void EnableLevelProgressWidget(Character Model)
        {
            if (Model != null)
            {
                EnableLevelProgressWidget(_gameDynamicModel.GetItemQuantity(Model.LevelUpItem), Model.FragmentsRequired, Model.Level == Model.MaxLevel, true);
            }
        }

        public void EnableLevelProgressWidget(CharacterStaticModel Model)
        {
            if (Model != null)
            {
                // Not maxed and not acquired, so this always shows the not-found text; count and
                // requirement are only stored.
                EnableLevelProgressWidget(_gameDynamicModel.GetItemQuantity(Model.level_up_item), Model.level_up_quantity[1], false,false);
            }
        }

        public void AddFragments(int fragments)
        {
            _fragments += fragments;
            // Always passes acquired true, so a widget showing the not-found state switches to the
            // progress view; e.g. stored 3/10 plus 2 shows 5/10.
            EnableLevelProgressWidget(_fragments, _fragmentsRequired, _isMaxed,true);
        }

        private void EnableLevelProgressWidget(int fragments, int fragmentsRequired, bool isMaxed, bool adquired)
        {
            _fragments = fragments;
            _fragmentsRequired = fragmentsRequired;
            _isMaxed = isMaxed;
            _adquired = adquired;

            // All three parts are reactivated before the branches hide some, so moving from one
            // state to another restores what an earlier call hid.
            _levelProgressFrame.gameObject.SetActive(true);
            _levelProgressIcon.gameObject.SetActive(true);
            _levelProgressBar.gameObject.SetActive(true);

            // Maxed wins over the acquired flag: icon hidden, everything in maxColor, label shows
            // only the count and the bar is full.
            if (isMaxed)
            {
                _levelProgressIcon.gameObject.SetActive(false);
                _levelProgressFrame.color = maxColor;
                _levelProgressBarBackground.color = maxColor;
                _levelProgressBarForeground.color = maxColor;

                _levelProgressLabel.text = fragments.ToDotSeparated();
                _levelProgressBar.value = 1f;
            }
            else if(!adquired)
            {
                _levelProgressIcon.gameObject.SetActive(false);
                _levelProgressBar.gameObject.SetActive(false);
                _levelProgressLocalizedLabel.key = "UI_CHARACTER_NOT_FOUND";
                _levelProgressLocalizedLabel.category = Utils.Localization.LocalizationSystem.ECategory.UI;
                _levelProgressLocalizedLabel.Localize();
            }
            else
            {
                // Reaching the requirement switches to the highlight color, e.g. 10 of 10 or 12 of
                // 10.
                if (fragments >= fragmentsRequired)
                {
                    _levelProgressIcon.color = enoughtFragmentsColor;
                    _levelProgressBarBackground.color = enoughtFragmentsColor;
                    _levelProgressBarForeground.color = enoughtFragmentsColor;
                }
                else
                {
                    _levelProgressIcon.color = normalForegroundColor;
                    _levelProgressBarBackground.color = normalBackgroundColor;
                    _levelProgressBarForeground.color = normalForegroundColor;
                }

                // Frame goes back to black because the maxed branch recolors it.
                _levelProgressFrame.color = Color.black;
                _levelProgressLabel.text = string.Concat(fragments.ToDotSeparated(), "/", fragmentsRequired.ToDotSeparated());
                // Float division gives the fill, e.g. 3/4 gives 0.75.
                _levelProgressBar.value = (float)fragments / fragmentsRequired;
            }
        }

        public void DisableLevelProgressWidget()
        {
            // Only the frame object is deactivated; icon and bar keep their own active state.
            _levelProgressFrame.gameObject.SetActive(false);
        }

    }
}
