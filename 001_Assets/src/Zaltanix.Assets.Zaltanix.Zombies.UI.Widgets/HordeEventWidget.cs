/*
 * Shows a countdown for one horde event and hides itself unless the guided tutorial is finished,
 * an event has been set, that event is not finished, the player's level is high enough to see it
 * and the event has been advised. When shown, it picks one of two layouts: running (200 tall,
 * localized title, time to finish) or incoming (100 tall, time to start plus a fill bar). After
 * setup it subscribes to the message bus's per-second server-time event, and each tick calls
 * Refresh. Refresh updates the labels, or cleans and re-initializes when the event changes phase.
 * SetEvent has to come before initialization, because every check reads the stored event.
 */
using System.Linq;
using Zaltanix.Messaging;
using Zaltanix.Zombies;
using Zaltanix.Zombies.Model.HordeEvent;
using Zaltanix.Zombies.Systems.HordeEvent;
using Zaltanix.Zombies.Systems.Tutorial;
using Zaltanix.Zombies.UI;
using Zaltanix.Zombies.UI.Widgets;
using Zaltanix.Zombies.Utils;
using Zaltanix.Zombies.Utils.Localization;
using zaltanix.coreserver.controllers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using zaltanix.corebase.user;
using zaltanix.ui;

namespace Zaltanix.Assets.Zaltanix.Zombies.UI.Widgets
{
    public class HordeEventWidget : Widget
    {
        [Header("Active event")]
        [SerializeField]private GameObject _activeObject;
        [SerializeField]private LocalizedLabel _name;
        [SerializeField]private TextMeshProUGUI _activeRemainingTime;

        [Header("Incoming event")]
        [SerializeField]private GameObject _incomingObject;
        [SerializeField]private Image _progressBar;
        [SerializeField]private TextMeshProUGUI _incomingRemainingTime;
        
        
        [Inject]private HordeEventSystem _hordeEventSystem;
        [Inject]IMessageBus _messageBus;
        [Inject]private ServerTimeController _serverTimeController;
        [Inject]private MenuProvider _menuProvider;
        [Inject]private UIController _uiController;
        [Inject]private UserController _userController;
        [Inject]private TutorialSystem _tutorialSystem;
        
        private HordeEventModel _hordeEvent;

        /// <summary>
        /// Phase chosen at initialization. Refresh compares it with the live state to detect that
        /// the event has started or finished.
        /// </summary>
        private bool _isEventRunning;

        protected override void InitializeWidget()
        {
            // The null test sits before the calls that take the event, so short-circuiting never
            // passes them a null event.
            if (!_tutorialSystem.IsTutorialGuidedFinished || _hordeEvent == null || _hordeEventSystem.IsEventFinished(_hordeEvent) || !_hordeEventSystem.HasEnoughtLevelToSeeTheEvent(_hordeEvent) || !_hordeEventSystem.HasEventBeenAdvised(_hordeEvent))
            {
                gameObject.SetActive(false);
                Clean();
                return;
            }
            gameObject.SetActive(true);
            _isEventRunning = _hordeEventSystem.IsEventRunning(_hordeEvent);
            RectTransform rect = transform as RectTransform;
            // The height depends on the phase: 200 for a running event and 100 for an incoming
            // one.
            rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _isEventRunning?200:100);
            
            _activeObject.SetActive(_isEventRunning);
            _incomingObject.SetActive(!_isEventRunning);
            
            // Rebuilds the parent layout at once, so sibling widgets reflow to the new height and
            // visibility in this frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate(transform.parent as RectTransform);

            if (_isEventRunning)
            {
                _name.key = _hordeEvent.TitleKey;
                _name.category = LocalizationSystem.ECategory.HordeEvents;
                _name.Localize();

                _activeRemainingTime.text = _hordeEventSystem.CalculateTimeToFinish(_hordeEvent).ToReadableTime();
            }
            else
            {
                _incomingRemainingTime.text = _hordeEventSystem.CalculateTimeToStart(_hordeEvent).ToReadableTime();
                RefreshIncomingBar();
            }

            // CleanWidget removes this same handler, so each clean-and-initialize pass swaps the
            // subscription instead of stacking it.
            _messageBus.Subscribe<ServerTimeController.SecondElapsedEvent>(OnSecondElapsed);
        }

        private bool HasEnoughLevel()
        {
            var currentLvl = _userController.GetUserCurrentLevel();
            return (currentLvl >= _hordeEvent.LevelRequired);
        }

        protected override void CleanWidget()
        {
            _messageBus.UnSubscribe<ServerTimeController.SecondElapsedEvent>(OnSecondElapsed);
            gameObject.SetActive(false);
        }

        public void OnSecondElapsed(IMessageBusEvent eventData)
        {
            Refresh();
        }

        public void SetEvent(HordeEventModel hordeEvent)
        {
            _hordeEvent = hordeEvent;
        }
        
        public void Refresh()
        {
            if (_hordeEvent == null)
            {
                Clean();
                return;
            }
            
            if (_isEventRunning)
            {
                if (_hordeEventSystem.IsEventFinished(_hordeEvent))
                {
                    // Once the event finishes, the widget takes the first entry of AvailableEvents
                    // and the break stops after it. With an empty list, the widget stays cleaned
                    // and hidden.
                    Clean();
                    //Pick a new one from list, if any
                    foreach (var evt in _hordeEventSystem.AvailableEvents)
                    {
                        SetEvent(evt);
                        Initialize();
                        break;
                    }
                    return;
                }
                _activeRemainingTime.text = _hordeEventSystem.CalculateTimeToFinish(_hordeEvent).ToReadableTime();
            }
            else
            {
                // An incoming event that has just started needs the running layout, so the widget
                // is rebuilt rather than updated in place.
                if (_hordeEventSystem.IsEventRunning(_hordeEvent))
                {
                    Clean();
                    Initialize();
                    return;
                }
                _incomingRemainingTime.text = _hordeEventSystem.CalculateTimeToStart(_hordeEvent).ToReadableTime();
                RefreshIncomingBar();
            }
        }

        private void RefreshIncomingBar()
        {
            // Timestamps are in seconds, with 86400 per countdown day. For StartTime 1,000,000 and
            // DaysCountdown 2: initial = 827,200 and total = 172,800. At server time 913,600,
            // current = 86,400, so the fill is 0.5.
            var initialTimestamp = _hordeEvent.StartTime - _hordeEvent.DaysCountdown * 86400;
            var totalTime = _hordeEvent.StartTime - initialTimestamp;
            var currentTime = _serverTimeController.GetServerTimestamp() - initialTimestamp;

            if (_progressBar != null)
            {
                // Before the countdown window opens, current time is negative, and Max clamps the
                // fill to 0.
                _progressBar.fillAmount = Mathf.Max(0.0f, ((float) currentTime / totalTime));
            }
        }

        public void OnClick()
        {
            // The model is bound before the transition, so the HordeEvent state has the event when
            // it opens.
            _uiController.BindModelToState(_hordeEvent, UIController.EState.HordeEvent);
            _uiController.TransitionTo(UIController.EState.HordeEvent);
        }
    }
}
