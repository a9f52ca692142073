/*
 * Drives the skill button for one character. Show points the skill model's callbacks and the
 * DraggableWidget input handlers at this view, loads the icons, binds the health bar and
 * subscribes to death events. Dragging over the base camp grid highlights the hovered room as
 * valid or invalid for the skill. Releasing over a valid room points the character at it and asks
 * SkillController to move and execute. The skill then reports back through OnSkillExecution, which
 * starts a cooldown that blocks dragging, or through OnSkillDisabled, which greys the button out.
 * Clean undoes that wiring, stops any cooldown and unsubscribes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zaltanix.Core.Analytics;
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Frameworks.Assertion.Systems;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Messaging;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Controllers.Battle;
using Zaltanix.Zombies.Controllers.Characters;
using Zaltanix.Zombies.Controllers.Rooms;
using Zaltanix.Zombies.Controllers.Skills;
using Zaltanix.Zombies.Controllers.Squads;
using Zaltanix.Zombies.Gameplay.Stats;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Model.Skills;
using Zaltanix.Zombies.Model.Skills.Actions;
using Zaltanix.Zombies.Systems;
using Zaltanix.Zombies.UI;
using Zaltanix.Zombies.UI.Widgets;
using Zaltanix.Zombies.Utils.Behaviours;
using static Zaltanix.Zombies.Utils.Behaviours.Health;
using Zaltanix.Zombies.Utils.Behaviours.Rooms;
using Zaltanix.Zombies.Utils.Data;
using Zaltanix.Zombies.Utils.Entities.Skill;
using Zaltanix.Zombies.Views.Characters;
using Zaltanix.Zombies.Views.Rooms;
using Zaltanix.Zombies.Views.Squads;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.Zombies.Views.Skills
{
    public class SkillView : View<Character>, ISelectableAction, ISelectable
    {
        public CooldownImage cooldownImage;
        public DesaturableImage skillImage;
        public Image pendingImage;
        public TransformByDistance transformByDistance;
        public DraggableWidget draggableWidget;
        public DesaturableImage faceImage;
        public HealthBar healthBar;
        [SerializeField] Image _backgroundBorder;
        [Inject] SkillController _skillController;
        [Inject] BaseCampController _baseCampController;
        [Inject] CharactersController _characterController;
        [Inject] IAssetProvider _assetProvider;
        [Inject] IconManager _iconManager;
        [Inject] BattleController _battleController;
        [Inject] RoomController _roomController;
        [Inject] FactionsSystem _factionSystem;
        [Inject] IWarehouse<zaltanix.core.model.character.Character> _charactersWarehouse;
        [Inject] SkillSystem _skillSystem;
        [Inject] IMessageBus _messageBus;
        [Inject] IAssertionSystem _assertion;

        /// <summary>
        /// True only between an accepted OnBeginDrag and the next OnEndDrag. OnDrag, OnEndDrag and
        /// OnClick all branch on it.
        /// </summary>
        private bool _isbeingDragged;
        private bool _isSelected;
        private RectTransform _rectTransform;
        /// <summary>
        /// Recorded on the first accepted drag after each Show. Clean writes it back to the
        /// RectTransform's anchoredPosition.
        /// </summary>
        private Vector3 _DraggableObjectStartPosition;
        private bool _isDragInitialized = false;
        /// <summary>
        /// False while a cooldown runs or after the skill is disabled. OnBeginDrag refuses to start
        /// a drag while it is false.
        /// </summary>
        private bool _isAbleToDrag = false;
        private Image[] _images;
        private Coroutine _cooldownCoroutine;
        private Color _initialPendingColor;
        private Color _finalPendingColor;
        private Action<ISelectableAction> _onSelectCallback;
        private ITargeteable _ownerView;
        private bool _isSubscribed = false;
        /// <summary>
        /// The room currently carrying a highlight from this view. It lets OnDrag repaint only when
        /// the hovered room changes, and tells HidePreviousHighlight which room to turn off.
        /// </summary>
        private RoomModel _previousHighlightedRoom = null;
        /// <summary>
        /// Kept so a new pending fade can first finish one that is still playing.
        /// </summary>
        private Tween _pendingTween;
        [Inject] IAnalyticsProvider _analytics;

        protected override void Show(Character model)
        {
            _rectTransform = GetComponent<RectTransform>();
            _isbeingDragged = false;
            _isDragInitialized = false;
            faceImage.Initialize();
            cooldownImage.Initialize();
            faceImage.sprite = _iconManager.Get(model.Skill.Id + "_face");
            cooldownImage.sprite = _iconManager.Get(model.Skill.Id);
            cooldownImage.EndCooldown(false);
            _isAbleToDrag = true;
            // Plain assignment replaces any handler the skill held before, so only the view most
            // recently shown for this character receives these calls.
            model.Skill.OnSkillExecution = OnSkillExecution;
            model.Skill.OnSkillDisabled = OnSkillDisabled;
            model.Skill.OnSkillHideFeedback = HidePendingFeedback;
            draggableWidget.OnDragStart = OnBeginDrag;
            draggableWidget.OnDragged = OnDrag;
            draggableWidget.OnDragEnd = OnEndDrag;
            draggableWidget.OnClick = OnClick;
            transformByDistance.Enable();
            transformByDistance.Disable();
            transformByDistance.ResetPosition();
            // The pending colour is read from the image as authored. The hidden colour is the same
            // colour with alpha 0. Example: an authored (1, 0.5, 0, 0.8) fades between itself and
            // (1, 0.5, 0, 0).
            _initialPendingColor = pendingImage.color;

            _finalPendingColor = _initialPendingColor;
            _finalPendingColor.a = 0f;

            // Stored so OnDeathEvent can recognise deaths of this button's own character.
            _ownerView = _characterController.FindView(model);

            CharacterView characterView = _characterController.FindViewByInstance(model.Id);

            // Without a CharacterView for this instance, Show stops here. In that case the health
            // bar stays unbound, pending feedback and selection are not reset, and no death
            // subscription is made.
            if (characterView == null)
            {
                return;
            }

            // Copies the character view's total Health stat into the model before the health bar
            // binds to it.
            model.HealthPoints = characterView.Stats.GetStatTotal(CharacterStats.EStat.Health);

            healthBar.Initialize();
            healthBar.BindTo(model);

            HidePendingFeedback();
            Deselect();
            SubscribeToEvents();
        }

        /// <summary>
        /// Guarded by _isSubscribed, so repeated Shows or calls register the death handler only
        /// once.
        /// </summary>
        public void SubscribeToEvents()
        {
            if (_isSubscribed)
            {
                return;
            }

            _messageBus.Subscribe<DeathEvent>(OnDeathEvent);
            _isSubscribed = true;
        }

        public void UnSubscribeToEvents()
        {
            if (!_isSubscribed)
            {
                return;
            }

            _messageBus.UnSubscribe<DeathEvent>(OnDeathEvent);
            _isSubscribed = false;
        }

        /// <summary>
        /// Begins a drag unless the skill is cooling down or disabled.
        /// </summary>
        public void OnBeginDrag(PointerEventData eventData)
        {
            if (!_isAbleToDrag)
            {
                return;
            }

            if (!_isDragInitialized)
            {
                _isDragInitialized = true;
                _DraggableObjectStartPosition = _rectTransform.anchoredPosition;
            }

            _isbeingDragged = true;

            // The select callback is invoked once, and a second time if this view then reports
            // itself selected. What that does to selection depends on the callback supplied
            // through SetOnSelectCallback.
            if (_onSelectCallback != null)
            {
                _onSelectCallback(this);

                if (IsSelected)
                {
                    _onSelectCallback(this); 
                }
            }
            
            transformByDistance.Enable();

            PointerEventData transformEventData = eventData;
            Vector2 scale = _skillController.GetScreenScale();
            // Turns on the base camp's mouse-to-grid tracking. OnDrag and OnEndDrag read the
            // hovered cell it produces, and Reset turns it off again.
            _baseCampController.ToggleMouseToGridLogic(true);

            if (transformByDistance != null)
            {
                transformByDistance.Enable();
            }
        }

        /// <summary>
        /// Repaints only on a change of room. Staying over room A does nothing. Moving from A to B
        /// turns A off and highlights B. Leaving the grid clears A.
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
            if (_isbeingDragged)
            {
                Vector2 hoveredCell = _baseCampController.View.mouseToGrid.HoveredCell;
                RoomModel targetRoom = _baseCampController.GetRoom(_baseCampController.View.Model, hoveredCell);

                if (targetRoom == null)
                {
                    HidePreviousHighlight();
                    return;
                }

                if (targetRoom == _previousHighlightedRoom)
                {
                    return;
                }

                HidePreviousHighlight();
                HighlightRoom(targetRoom);
            }
        }

        public void OnEndDrag(PointerEventData data)
        {
            if (!_isbeingDragged)
            {
                return;
            }

            _isbeingDragged = false;

            // The target is whatever room lies under the hovered cell at the moment of release.
            RoomModel targetRoomModel = _baseCampController.GetRoom(_baseCampController.View.Model, _baseCampController.View.mouseToGrid.HoveredCell);

            if (targetRoomModel != null)
            {
                RoomView targetRoomView = _roomController.FindView(targetRoomModel);
                ActivateActionOnRoom(targetRoomView);
                // The drag analytic is sent whenever a room was under the pointer, even if
                // ActivateActionOnRoom then rejects it as a target.
                SendDragMovementAnalytic();
            }

            HidePreviousHighlight();
            // Runs whether or not a room was hit, so grid tracking is switched off and the widget
            // returns to its resting place after every drag.
            Reset();
        }

        /// <summary>
        /// A click only triggers selection when no drag is in progress and a callback has been set.
        /// </summary>
        public void OnClick(PointerEventData data)
        {
            if (!_isbeingDragged && _onSelectCallback != null)
            {
                transformByDistance.Enable();
                _onSelectCallback(this);
            }
        }

        /// <summary>
        /// The target is validated with SkillSystem. On a valid target, the order is: aim the
        /// character view at the room, store it as the skill's TargettedRoom, request execution,
        /// then fade in the pending feedback. An invalid target only logs an error.
        /// </summary>
        public void ActivateActionOnRoom(RoomView targetRoomView)
        {
            if (targetRoomView == null)
            {
                return;
            }

            RoomModel targetRoomModel = targetRoomView.Model;
            if (_skillSystem.IsValidTarget(Model.Skill, targetRoomModel))
            {
                CharacterView characterView = _characterController.FindView(Model);
                characterView.SetRoomTargeting(targetRoomModel.X, targetRoomModel.Y);
                Model.Skill.TargettedRoom = targetRoomModel;
                AcceptSkillExecution(targetRoomModel.X, targetRoomModel.Y);
                ShowPendingFeedback();
            }
            else
            {
                Debug.LogError("Invalid target for the skill.");
            }
        }

        public void SetOnSelectCallback(Action<ISelectableAction> onSelectCallback)
        {
            _onSelectCallback = onSelectCallback;
        }

        public bool IsSelected
        {
            get { return _isSelected; }
        }

        /// <summary>
        /// Paints the border green and marks every base camp room valid or invalid for this skill.
        /// HighlightRoom leaves the last room in the list as _previousHighlightedRoom.
        /// </summary>
        public void Select()
        {
            _isSelected = true;

            _backgroundBorder.color = new Color32(43, 255, 78, 255);

            HighlightAllRooms();
        }

        /// <summary>
        /// Restores the white border and turns off the highlight on every room that has a view.
        /// </summary>
        public void Deselect()
        {
            _isSelected = false;

            _backgroundBorder.color = Color.white;

            TurnOffAllRooms();
        }

        #region Skill Logic
        /// <summary>
        /// Turns off the remembered room's highlight and forgets it. Does nothing when no room is
        /// remembered.
        /// </summary>
        private void HidePreviousHighlight()
        {
            if (_previousHighlightedRoom == null)
            {
                return;
            }

            RoomView previousHighlightedRoomView = _roomController.FindView(_previousHighlightedRoom);
            previousHighlightedRoomView.TurnOffHighlight();

            _previousHighlightedRoom = null;
        }

        /// <summary>
        /// Chooses the highlight from SkillSystem's verdict for this character's skill, then
        /// remembers the room so the next change can undo it.
        /// </summary>
        private void HighlightRoom(RoomModel targetRoom)
        {
            RoomView targetRoomView = _roomController.FindView(targetRoom);

            if (_skillSystem.IsValidTarget(Model.Skill, targetRoom))
            {
                targetRoomView.HighlightAsValid();
            }
            else
            {
                targetRoomView.HighlightAsInvalid();
            }

            _previousHighlightedRoom = targetRoom;
        }

        /// <summary>
        /// Each link of the base camp view, model and room list is checked, so Select does nothing
        /// before a base camp is shown.
        /// </summary>
        private void HighlightAllRooms()
        {
            if (_baseCampController.View == null)
            {
                return;
            }

            if (_baseCampController.View.Model == null)
            {
                return;
            }

            if (_baseCampController.View.Model.RoomList == null)
            {
                return;
            }

            foreach (var room in _baseCampController.View.Model.RoomList)
            {
                HighlightRoom(room);
            }
        }

        private void TurnOffAllRooms()
        {
            if (_baseCampController.View == null)
            {
                return;
            }

            if (_baseCampController.View.Model == null)
            {
                return;
            }

            if (_baseCampController.View.Model.RoomList == null)
            {
                return;
            }

            foreach (var room in _baseCampController.View.Model.RoomList)
            {
                RoomView roomView = _roomController.FindView(room);

                if (roomView == null)
                {
                    continue;
                }

                roomView.TurnOffHighlight();
            }
        }

        /// <summary>
        /// Puts the draggable widget back at its local origin, stops grid tracking and restores
        /// scale. Used after a drag ends and on the owner's death.
        /// </summary>
        private void Reset()
        {
            draggableWidget.transform.localPosition = Vector2.zero;
            _baseCampController.ToggleMouseToGridLogic(false);
            transform.localScale = Vector3.one;

            if (transformByDistance != null)
            {
                transformByDistance.Disable();
            }
        }

        private void AcceptSkillExecution(int x, int y)
        {
            CharacterView characterView = _characterController.FindView(Model);
            // Aim mode is requested only for skills whose target type is Room.
            bool aimMode = Model.Skill.TargetType == Skill.ETargetType.Room;

            _skillController.MoveAndExecuteSkill(Model.Skill, characterView, x, y, aimMode);
        }

        private void OnInvalidTarget()
        {
            HidePendingFeedback();
        }

        private void ShowPendingFeedback()
        {
            // A fade still playing is completed first, so the new 0.1 second fade starts from a
            // finished colour rather than from mid-fade.
            if (_pendingTween != null && _pendingTween.IsPlaying())
            {
                _pendingTween.Complete();
            }

            _pendingTween = pendingImage.DOColor(_initialPendingColor, 0.1f).SetEase(Ease.InCubic);
        }

        private void HidePendingFeedback()
        {
            if (_pendingTween != null && _pendingTween.IsPlaying())
            {
                _pendingTween.Complete();
            }

            _pendingTween = pendingImage.DOColor(_finalPendingColor, 0.1f).SetEase(Ease.OutCubic);
        }

        /// <summary>
        /// Each assertion uses Exception mode, and the method returns when it reports the problem.
        /// So a missing view, a missing Health component or a dead character all skip the cooldown
        /// and leave the feedback as it was.
        /// </summary>
        public void OnSkillExecution(bool success)
        {
            CharacterView characterView = _characterController.FindView(Model);

            if (_assertion.IsEqual(null, characterView, "Trying to execute skill of character " + Model.Template.id + " with no character view.", EErrorMode.Exception))
            {
                return;
            }

            if (_assertion.IsEqual(null, characterView.Health, "Trying to execute skill of character " + Model.Template.id + " with no Healh component", EErrorMode.Exception))
            {
                return;
            }

            if (_assertion.IsFalse(characterView.Health.IsAlive, "Trying to execute skill of a death character", EErrorMode.Exception))
            {
                return;
            }

            if (success)
            {
                // A successful execution starts the cooldown, using the length from the skill
                // template.
                _cooldownCoroutine = StartCoroutine(WaitForCooldownRoutine(Model.Skill.Template.cooldown));
            }
            else
            {
                HidePendingFeedback();
            }
        }

        /// <summary>
        /// Blocks dragging, hides pending feedback and shows the cooldown image. After waiting one
        /// end-of-frame, it subtracts each frame's deltaTime until the time runs out. Example: a
        /// cooldown of 1 at 60 frames per second lasts about 60 frames, then dragging is allowed
        /// again.
        /// </summary>
        public IEnumerator WaitForCooldownRoutine(float cooldown)
        {
            _isAbleToDrag = false;
            HidePendingFeedback();
            transformByDistance.Disable();
            draggableWidget.enabled = false;
            cooldownImage.gameObject.SetActive(true);
            cooldownImage.StartCooldown(cooldown);
            yield return new WaitForEndOfFrame();

            while (cooldown > 0)
            {
                cooldown -= Time.deltaTime;
                yield return null;
            }

            draggableWidget.enabled = true;
            _isAbleToDrag = true;
            _cooldownCoroutine = null;
        }

        /// <summary>
        /// Stops a running cooldown and ends its image, disables dragging and greys out both
        /// images. Nothing in this method turns them back; Clean restores the coloured skill image.
        /// </summary>
        public void OnSkillDisabled()
        {
            Debug.Log("Skill disabled for character " + Model.TemplateId);

            if (_cooldownCoroutine != null)
            {
                StopCoroutine(_cooldownCoroutine);
                _cooldownCoroutine = null;
                cooldownImage.EndCooldown(true);
            }

            draggableWidget.enabled = false;
            HidePendingFeedback();
            _isAbleToDrag = false;
            faceImage.AsGreyscale();
            skillImage.AsGreyscale();
        }
        #endregion

        /// <summary>
        /// Reacts only to DeathEvents whose target is this button's own character view. It then
        /// drops the subscription and resets the drag visuals.
        /// </summary>
        private void OnDeathEvent(IMessageBusEvent messageBusEvent)
        {
            DeathEvent deathEvent = messageBusEvent as DeathEvent;
            if (deathEvent == null)
            {
                return;
            }

            if (deathEvent.Target != _ownerView)
            {
                return;
            }

            UnSubscribeToEvents();
            Reset();
        }

        /// <summary>
        /// Stops the cooldown and detaches the execution and disabled callbacks from the current
        /// Model. It also restores the drag position, scale, pending colour and images, deselects,
        /// and unsubscribes, before the base cleanup.
        /// </summary>
        public override void Clean()
        {
            if (_cooldownCoroutine != null)
            {
                StopCoroutine(_cooldownCoroutine);
                _cooldownCoroutine = null;
            }

            Model.Skill.OnSkillExecution = null;
            Model.Skill.OnSkillDisabled = null;
            _isAbleToDrag = true;
            draggableWidget.enabled = true;
            _rectTransform.anchoredPosition = _DraggableObjectStartPosition;
            draggableWidget.transform.localPosition = Vector2.zero;
            transform.localScale = Vector3.one;
            pendingImage.color = _initialPendingColor;
            faceImage.Clean();
            cooldownImage.Clean();
            skillImage.AsColored();
            draggableWidget.gameObject.SetActive(true);
            Deselect();
            _onSelectCallback = null;
            UnSubscribeToEvents();
            base.Clean();
        }

        /// <summary>
        /// Sends a DRAG_MOVEMENT design event with empty parameters and the categories Gameplay and
        /// Movement.
        /// </summary>
        void SendDragMovementAnalytic()
        {
            Dictionary<string, string> data = new Dictionary<string, string>();
            List<string> categories = new List<string>() { "Gameplay", "Movement" };

            DesignEvent designEvent = new DesignEvent(
                eventName: "DRAG_MOVEMENT",
                parameters: data,
                categories: categories);

            _analytics.SendEvent(designEvent);
        }
    } 
}
