/*
 * A squad slot that shows either a character, through a view taken from the injected
 * CharacterWidgetViewController, or a level-requirement notice, along with its position label.
 * Clicks on the slot's button or on the character view both go to OnButtonClick, which reports the
 * slot's Index to the registered callback. The slot owns its view from Show until
 * SetCharacter(null) passes it back with FreeView. ShowEnabled and ShowDisabled fade and lock the
 * button, and the loop-animation methods drive the DoozyUI element.
 */
using Zaltanix.Zombies.Controllers.Characters;
using Zaltanix.Zombies.Extensions;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Services.Achievements;
using Zaltanix.Zombies.Utils.Data;
using Zaltanix.Zombies.Views.Characters;
using DoozyUI;
using System;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.Zombies.UI.Widgets
{
    public class SquadCharacterSlotWidget : Widget
    {
        /// <summary>
        /// The callback receives the slot's Index, not a character.
        /// </summary>
        [Serializable]
        public delegate void OnClicked(int index);

        [SerializeField]
        private Transform _characterWidgetTransform;

        [SerializeField]
        private TMPro.TextMeshProUGUI _levelRequirementLabel;

        [SerializeField]
        private GameObject _levelRequirementWidget;

        [SerializeField]
        private TMPro.TextMeshProUGUI _positionLabel;

        [SerializeField]
        private CanvasGroup _canvasGroup;

        [SerializeField]
        private Button _button;
        
        [SerializeField]
        private DoozyUI.UIElement _uiElement;

        [Inject]
        private CharacterWidgetViewController _characterWidgetViewController;

        /// <summary>
        /// Stays null until SetClickCallback is called, and clicks are ignored until then.
        /// </summary>
        private OnClicked _clickCallback;

        public CharacterWidgetView CharacterWidgetView { get; private set; }

        /// <summary>
        /// Derived from the requirement widget, not stored. activeInHierarchy is also false when
        /// any parent is inactive, so a hidden slot reports unlocked.
        /// </summary>
        public bool IsUnlocked => !_levelRequirementWidget.activeInHierarchy;

        /// <summary>
        /// Set only through SetIndex, which also updates the position label.
        /// </summary>
        public int Index { get; private set; }

        protected override void InitializeWidget()
        {
        }

        protected override void CleanWidget()
        {
        }

        public void SetClickCallback(OnClicked clickCallback)
        {
            _clickCallback = clickCallback;
        }

        /// <summary>
        /// A character hides the lock notice and either reuses the current view, updating it, or
        /// requests a new one under _characterWidgetTransform. A null character gives the view
        /// back.
        /// </summary>
        public void SetCharacter(Character character)
        {            
            if(character != null)
            {
                _levelRequirementWidget.SetActive(false);

                if(CharacterWidgetView == null)
                {
                    CharacterWidgetView = _characterWidgetViewController.Show(character, _characterWidgetTransform);
                }
                else
                {
                    CharacterWidgetView.UpdateView(character);
                }

                // Runs on both new and reused views, so state left from an earlier character is
                // reset.
                CharacterWidgetView.DisableStatus();
                CharacterWidgetView.SetRoom(null);
                // Sends the view's own click into the slot's callback, so clicking the character
                // reports this slot's index.
                CharacterWidgetView.SetClickCallback(OnCharacterWidgetViewClick);
                CharacterWidgetView.EnableLevelProgressWidget();
                CharacterWidgetView.DeselectNow();
                CharacterWidgetView.Enable();
                CharacterWidgetView.EnableInteractable();             
            }
            else
            {
                if(CharacterWidgetView != null)
                {
                    // Clearing the reference after FreeView makes the next SetCharacter request a
                    // fresh view instead of updating the freed one.
                    _characterWidgetViewController.FreeView(CharacterWidgetView);
                    CharacterWidgetView = null;
                }
                
            }
        }

        public void SetRequirementLevel(int level)
        {
            _levelRequirementWidget.SetActive(true);
            // Shows level + 1, so a stored 4 appears as 5.
            _levelRequirementLabel.text = string.Format(
                Language.Get("UI_SQUAD_CHARACTER_SLOT_WIDGET_REQUIREMENT", "UI"), (level + 1).ToString());
        }

        public void DisableRequirementWidget()
        {
            _levelRequirementWidget.SetActive(false);
        }

        public void SetIndex(int index)
        {
            Index = index;
            // Positions are one-based: index 0 gives position 1.
            SetSquadPosition(index + 1);
        }

        private void SetSquadPosition(int position)
        {
            // The key is built by appending the number, so position 3 reads
            // "UI_SQUAD_CHARACTER_SLOT_WIDGET_POSITION_3".
            _positionLabel.text = Language.Get("UI_SQUAD_CHARACTER_SLOT_WIDGET_POSITION_" + position, "UI");
        }

        public void ShowEnabled()
        {
            _canvasGroup.alpha = 1f;
            _button.interactable = true;
        }

        public void ShowDisabled()
        {
            // Half alpha together with a non-interactable button marks the slot as unavailable.
            _canvasGroup.alpha = 0.5f;
            _button.interactable = false;
        }

        private void OnCharacterWidgetViewClick(CharacterWidgetView widgetView)
        {
            OnButtonClick();
        }

        /// <summary>
        /// Does nothing when no callback has been set.
        /// </summary>
        public void OnButtonClick()
        {
            if(_clickCallback != null)
            {
                _clickCallback(Index);
            }
        }
        
        public void EnableLoopAnimation()
        {
            UIAnimator.StartLoopAnimations(_uiElement.GetRectTransform);
        }
        
        public void DisableLoopAnimation()
        {
            UIAnimator.StopLoopAnimations(_uiElement.GetRectTransform, _uiElement.GetInitialData);
        }        
    }
}
