/*
 * Shows a tutorial tip text in a menu, with an optional arrow. When a tip arrives while the menu
 * is already up, the label is swapped and the container does a short scale pulse instead of
 * reopening. Hiding the menu kills that pulse through Stop.
 */
using Zaltanix.Zombies.Utils.Localization;
using TMPro;
using UnityEngine;
using DG.Tweening;

namespace Zaltanix.Zombies.UI.Menus
{
    public class TutorialTipMenu: Menu
    {
        #region Variables

        [SerializeField]
        private RectTransform _tipContainer;
        [SerializeField]
        private TextMeshProUGUI _tipLabel;
        [SerializeField]
        private GameObject _arrow;

        private Sequence _currentSequence;

        #endregion Variables

        /// <summary>
        /// Always replaces the label and plays the tip sound. Only the visible case animates; the
        /// hidden case goes through the base Initialize and then Show.
        /// </summary>
        public void ShowTip(string tip)
        {
            _tipLabel.text = tip;
            
            if(IsVisible)
            {
                _currentSequence = DOTween.Sequence();
                // The pulse lasts 0.3 s in all: 0.15 s up to 1.2, then 0.15 s back to 1.
                _currentSequence.Append(_tipContainer.DOScale(1.2f, 0.15f));
                _currentSequence.Append(_tipContainer.DOScale(1f, 0.15f));
                
                // Runs on unscaled time, so the pulse still plays while Time.timeScale is 0.
                _currentSequence.SetUpdate(true);
                _currentSequence.Play();
            }
            else
            {
                Initialize();
                Show();
            }
            
            Audio.Play("UI-TipWidget");
        }

        public void Stop()
        {
            if(_currentSequence != null)
            {
                _currentSequence.Kill();
                _currentSequence = null;
            }
        }

        public void EnableArrow()
        {
            _arrow.SetActive(true);
        }

        public void DisableArrow()
        {
            _arrow.SetActive(false);
        }

        #region Menu Override

        protected override void InitializeMenu()
        {
        }

        protected override void CleanMenu()
        {
        }

        protected override void ShowMenu()
        {
        }

        protected override void HideMenu()
        {
            Stop();
        }
        #endregion Menu Override
    }
}
