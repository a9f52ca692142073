/*
 * Lists the base camp's characters whose role matches the room (workers if the room has worker
 * slots, otherwise fighters) as pooled CharacterWidgetViews. Clicking one assigns it to, or
 * removes it from, this room's slots. In leader mode the click puts the character in fighter slot
 * 0 instead. The owner sets the room and callbacks, then calls Show. The in-animation start
 * creates the shared confirmation popup that clicks on characters from other rooms need. The
 * out-animation finish returns all views to the view controller. Each slot change refreshes the
 * title and interactable state, then reports through the slot and character callbacks.
 */
using Zaltanix.Zombies.Controllers.Characters;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Utils.Localization;
using Zaltanix.Zombies.Views.Characters;
using DoozyUI;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using TMPro;
using System.Collections.Generic;
using Zaltanix.Assets.Zaltanix.Zombies.Utils.Localization;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Controllers.Rooms;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.UI.Menus;
using zaltanix.ui;
using zaltanix.corebase.user;

namespace Zaltanix.Zombies.UI.Widgets
{
    public class AssignCharactersRoomWidget : Widget
    {
        /// <summary>
        /// index is the room slot that changed; added is true for an assignment and false for a
        /// removal.
        /// </summary>
        public delegate void OnRefreshSlot(int index, bool  added);
        public delegate void OnModifyCharacter(Character   character);
        public delegate void OnClose();
        
        [SerializeField] private RectTransform _charactersLayout       = null;
        [SerializeField] private ScrollRect    _charactersScrollRect   = null;

        [SerializeField] private TextMeshProUGUI                     _title                 = null;
        [SerializeField] private DoozyUI.UIElement                   _darkBackground        = null;
        [SerializeField] private Transform                           _confirmationPopupTransform;
        [SerializeField] private DoozyUI.UIElement                   _uiElement             = null;
        
        [Inject] private CharacterWidgetViewController _characterWidgetViewController = null;
        [Inject] private BaseCampController _baseCampController = null;
        [Inject] private MenuProvider       _menuProvider       = null;
        [Inject(Id = "localplayer")]private UserModel _user = null;
        [Inject] private RoomController _roomController = null;
        
        public  RoomModel room { get; private set; }
        public  bool      IsLeaderMode { get; private set; }
        public  bool      IsVisible => _uiElement.isVisible;

        private OnRefreshSlot        _refreshSlotCallback        = null;
        private OnModifyCharacter    _modifyCharacterCallback    = null;
        private OnClose              _closeCallback              = null;
        
        /// <summary>
        /// Last interactable state pushed to the views, so RefreshCharactersInteractable can skip
        /// the loop when nothing changed.
        /// </summary>
        private bool                 _wasInteractable            = false;
        
        /// <summary>
        /// Views are reused by position across RefreshCharacters calls and given back to the
        /// controller only in OnOutAnimationFinish.
        /// </summary>
        private readonly List<CharacterWidgetView> _characterWidgets                = new List<CharacterWidgetView>();
        private CharacterWidgetView _selectedWidgetView;
        private ConfirmationPopup _confirmationPopup;

        public void SetRoom(RoomModel newRoom)
        {
            room = newRoom;
        }

        public void EnableLeaderMode()
        {
            IsLeaderMode = true;
        }

        public void DisableLeaderMode()
        {
            IsLeaderMode = false;
        }

        public void SetRefreshSlotCallback(OnRefreshSlot refreshSlotCallback)
        {
            _refreshSlotCallback = refreshSlotCallback;
        }

        public void SetModifyCharacterCallback(OnModifyCharacter modifyCharacterCallback)
        {
            _modifyCharacterCallback = modifyCharacterCallback;
        }

        public void SetCloseCallback(OnClose closeCallback)
        {
            _closeCallback = closeCallback;
        }

        /// <summary>
        /// SetRoom must have been called first, because both refresh methods read room directly.
        /// Any selection pending from an earlier confirmation is dropped.
        /// </summary>
        public void Show()
        {
            _uiElement.Show(false);
            _selectedWidgetView = null;

            RefreshCharacters();
            RefreshTitle();
        }

        /// <summary>
        /// The close callback runs after the hide animation is started, whether the widget was
        /// opened or not.
        /// </summary>
        public void Hide()
        {
            _uiElement.Hide(false);

            if (_closeCallback != null)
            {
                _closeCallback.Invoke();
            }
        }

        protected override void InitializeWidget()
        {
        }

        public void RefreshCharacters()
        {
            // A room with any worker slot is treated as a worker room; every other room lists
            // fighters.
            CharacterStaticModel.ERole role = room.WorkerSlotsCount > 0 ? CharacterStaticModel.ERole.Worker : CharacterStaticModel.ERole.Fighter;

            // Interactable while in leader mode or while a slot is free. Example: 3 of 3 slots
            // filled outside leader mode gives false, so each view falls back to its own
            // RefreshInteractable.
            bool isInteractable = IsLeaderMode || room.CharactersCount < room.CharactersSlotsCount;
            _wasInteractable = isInteractable;
            
            List<Model.Characters.Character> characters = _baseCampController.View.Model.Characters;

            int charactersCount = 0;

            for (int i = 0; i < characters.Count; i++)
            {
                Model.Characters.Character character = characters[i];

                if (character.Role != role) continue;

                CharacterWidgetView characterWidgetView;

                // charactersCount counts matching characters only, so the nth matching character
                // uses the nth pooled view. A new view is created only once the pool runs out.
                if (charactersCount < _characterWidgets.Count)
                {
                    characterWidgetView = _characterWidgets[charactersCount];
                }
                else
                {
                    characterWidgetView = _characterWidgetViewController.Show(character, _charactersLayout);
                    _characterWidgets.Add(characterWidgetView);
                }

                characterWidgetView.EnableStatus();
                characterWidgetView.SetRoom(room);
                characterWidgetView.SetClickCallback(OnCharacterWidgetViewClick);
                characterWidgetView.DisableLevelProgressWidget();
                characterWidgetView.DisableNewWidget();
                characterWidgetView.Unlock();
                characterWidgetView.DeselectNow();
                characterWidgetView.Enable();
                
                if (isInteractable)
                {
                    characterWidgetView.EnableInteractable();
                }
                else
                {
                    characterWidgetView.RefreshInteractable();
                }

                // Indexed names make each entry addressable during the tutorial, e.g.
                // AssignCharacter0, AssignCharacter1.
                if (_user.isTutorialRunning) characterWidgetView.name = $"AssignCharacter{charactersCount}";

                charactersCount++;
            }
        }

        /// <summary>
        /// Uses the same rule as RefreshCharacters but touches the views only when the result
        /// flips. Example: filling the last slot turns true into false.
        /// </summary>
        private void RefreshCharactersInteractable()
        {
            bool isInteractable = IsLeaderMode || room.CharactersCount < room.CharactersSlotsCount;
            
            if (isInteractable == _wasInteractable) return;

            _wasInteractable = isInteractable;

            for (int i = 0; i < _characterWidgets.Count; i++)
            {
                CharacterWidgetView characterWidgetView = _characterWidgets[i];

                if (isInteractable)
                {
                    characterWidgetView.EnableInteractable();
                }
                else
                {
                    characterWidgetView.RefreshInteractable();
                }
            }
        }

        /// <summary>
        /// Worker and fighter titles are format strings filled with the filled count and the slot
        /// count, e.g. 2 and 4. The leader title takes no arguments.
        /// </summary>
        private void RefreshTitle()
        {
            if (IsLeaderMode)
            {
                _title.text = LocalizationSystem.Localize("UI_ASSIGN_CHARACTERS_ROOM_WIDGET_TITLE_LEADER",
                                                          LocalizationSystem.ECategory.UI);
            }
            else if (room.WorkerSlotsCount > 0)
            {
                _title.text = string.Format(LocalizationSystem.Localize("UI_ASSIGN_CHARACTERS_ROOM_WIDGET_TITLE_WORKERS",
                                                       LocalizationSystem.ECategory.UI),
                                            room.WorkersCount,
                                            room.WorkerSlotsCount);
            }
            else
            {
                _title.text = string.Format(LocalizationSystem.Localize("UI_ASSIGN_CHARACTERS_ROOM_WIDGET_TITLE_FIGHTERS",
                                                       LocalizationSystem.ECategory.UI),
                                            room.FightersCount,
                                            room.FighterSlotsCount);
            }
        }

        protected override void CleanWidget()
        {
        }

        /// <summary>
        /// The popup is fetched and initialized only once per showing. A popup still visible from
        /// an earlier use is hidden when the widget opens.
        /// </summary>
        public void OnInAnimationStart()
        {
            if (_confirmationPopup == null)
            {
                _confirmationPopup = _menuProvider.GetMenuNow<ConfirmationPopup>("UI_ConfirmationPopup");
                _confirmationPopup.Initialize();
            }
            
            _darkBackground.Show(false);

            if(_confirmationPopup.IsVisible) _confirmationPopup.Hide(false);
        }

        /// <summary>
        /// Drops the popup reference so the next in-animation fetches it again, and clears any
        /// pending selection.
        /// </summary>
        public void OnOutAnimationStart()
        {
            _darkBackground.Hide(false);

            _selectedWidgetView = null;
            if (_confirmationPopup != null)
            {
                _confirmationPopup.Hide(false);
                _confirmationPopup = null;
            }
        }

        /// <summary>
        /// Returns every view to the controller and empties the list, so the next RefreshCharacters
        /// creates fresh views.
        /// </summary>
        public void OnOutAnimationFinish()
        {
            for (int i = 0; i < _characterWidgets.Count; i++)
            {
                CharacterWidgetView characterWidgetView = _characterWidgets[i];
                _characterWidgetViewController.FreeView(characterWidgetView);
            }
            
            _characterWidgets.Clear();
        }

        /// <summary>
        /// Four cases, checked in order. A leader clicked in leader mode gets a notification, and
        /// so does a leader clicked outside leader mode. A character assigned to a different room
        /// opens the confirmation popup and is remembered until accept or cancel. Any other
        /// character is toggled directly. The popup case relies on OnInAnimationStart having
        /// already created _confirmationPopup.
        /// </summary>
        private void OnCharacterWidgetViewClick(CharacterWidgetView widgetView)
        {
            RoomModel assignedRoom = widgetView.Model.AssignedRoom;

            if (IsLeaderMode && widgetView.Model.IsLeader)
            {
                string leaderRequiredMessage =
                    LocalizationSystem.Localize("UI_ASSIGN_CHARACTER_WARNING_LEADER_REQUIRED",
                                                LocalizationSystem.ECategory.UI);
                UIManager.ShowNotification("Notification-Zombies", 3.5f, false, leaderRequiredMessage, leaderRequiredMessage);
            }
            else if (!IsLeaderMode && widgetView.Model.IsLeader)
            {
                string removeLeaderMessage =
                    LocalizationSystem.Localize("UI_ASSIGN_CHARACTER_WARNING_REMOVE_LEADER",
                                                LocalizationSystem.ECategory.UI);
                UIManager.ShowNotification("Notification-Zombies", 3.5f, false, removeLeaderMessage, removeLeaderMessage);
            }
            else if (assignedRoom != null && assignedRoom != room)
            {
                _selectedWidgetView = widgetView;

                _confirmationPopup.SetPosition(_confirmationPopupTransform.position);
                _confirmationPopup.SetAcceptCallback(OnAssignAccepted);
                _confirmationPopup.SetCancelCallback(OnAssignCancelled);
                _confirmationPopup.SetDescription(Language.Get("UI_ASSIGN_CHARACTER_CONFIRMATION_OCCUPIED", "UI"));
                _confirmationPopup.SetAcceptText(Language.Get("UI_ACCEPT", "UI"));
                _confirmationPopup.SetCancelText(Language.Get("UI_CANCEL", "UI"));
                _confirmationPopup.EnableCancelButton();
                _confirmationPopup.Show(false);
            }
            else
            {
                RefreshCharacter(widgetView);
            }
        }

        /// <summary>
        /// First scans this room's slots for the clicked character and unassigns it if found.
        /// Outside leader mode that is a toggle-off: it reports the slot as removed and stops.
        /// Otherwise, in leader mode the character replaces fighter slot 0. Outside leader mode it
        /// goes into the first empty slot. Example: slot 0 filled and slot 1 empty gives
        /// AssignWorker/AssignFighter at 1 and RefreshSlot(view, 1, true). When no slot is empty,
        /// nothing is assigned and no callback runs.
        /// </summary>
        private void RefreshCharacter(CharacterWidgetView widgetView)
        {
            int slotsCount = (int) room.CharactersSlotsCount;

            for (int i = 0; i < slotsCount; i++)
            {
                Character character = null;

                if (room.WorkerSlotsCount > 0)
                {
                    character = room.GetWorker(i);
                }
                else
                {
                    character = room.GetFighter(i);
                }

                if (character == widgetView.Model)
                {
                    if (room.WorkerSlotsCount > 0)
                    {
                        room.UnassignWorker(i);
                    }
                    else
                    {
                        room.UnassignFighter(i);
                    }

                    if (!IsLeaderMode)
                    {
                        RefreshSlot(widgetView, i, false);

                        return;
                    }
                }
            }

            if (IsLeaderMode)
            {
                // The previous occupant of slot 0 is read before the replacement so its view can
                // be re-enabled and reported through the modify callback.
                Character prevLeader = room.GetFighter(0);
                
                room.ReplaceFighter(widgetView.Model, 0);

                if (prevLeader != null)
                {
                    for (int i = 0; i < _characterWidgets.Count; i++)
                    {
                        CharacterWidgetView characterWidgetView = _characterWidgets[i];
                        
                        if (prevLeader == characterWidgetView.Model)
                        {
                            characterWidgetView.Enable();

                            break;
                        }
                    }

                    ModifyCharacter(prevLeader);
                }

                RefreshSlot(widgetView, 0, true);
            }
            else
            {
                for (int i = 0; i < slotsCount; i++)
                {
                    Character character = null;

                    if (room.WorkerSlotsCount > 0)
                    {
                        character = room.GetWorker(i);
                    }
                    else
                    {
                        character = room.GetFighter(i);
                    }

                    if (character == null)
                    {
                        if (i >= 0 && i < room.CharactersSlotsCount)
                        {
                            if (room.WorkerSlotsCount > 0)
                            {
                                room.AssignWorker(widgetView.Model, i);
                            }
                            else
                            {
                                room.AssignFighter(widgetView.Model, i);
                            }

                            RefreshSlot(widgetView, i, true);
                        }

                        // Stops at the first empty slot, so a character is assigned at most once
                        // per click.
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Order matters: the title and interactable state are refreshed before the owner's
        /// callbacks run. The slot callback fires before the character callback.
        /// </summary>
        private void RefreshSlot(CharacterWidgetView widgetView, int index, bool added)
        {
            RefreshTitle();
            widgetView.Enable();
            RefreshCharactersInteractable();

            if (_refreshSlotCallback != null)
            {
                _refreshSlotCallback.Invoke(index, added);
            }

            ModifyCharacter(widgetView.Model);
        }

        private void ModifyCharacter(Character character)
        {
            if (_modifyCharacterCallback != null)
            {
                _modifyCharacterCallback.Invoke(character);
            }
        }

        /// <summary>
        /// Applies the click held back by the confirmation popup, then clears the selection.
        /// </summary>
        public void OnAssignAccepted()
        {
            RefreshCharacter(_selectedWidgetView);

            _selectedWidgetView = null;
        }

        public void OnAssignCancelled()
        {
            _selectedWidgetView = null;
        }

        public void OnCloseButtonClick()
        {
            Hide();
        }
    }
}
